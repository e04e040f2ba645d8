/*
 * Integer rectangle covering cells x to x + width - 1 and y to y + height - 1, with an overlap
 * test and a debug outline.
 */
using UnityEngine;

public class Rectangle
{
    public int x, y;
    public int width, height;

    public Rectangle(int nx, int ny, int nwidth, int nheight)
    {
        x = nx;
        y = ny;
        width = nwidth;
        height = nheight;
    }

    public bool Overlap(Rectangle b)
    {
        // Ranges are inclusive, so rectangles that only touch do not overlap. (0,0,4,4) ends at x
        // 3 and misses (4,0,4,4); shifting the second one to x 3 makes them overlap.
        return !(x > b.x + b.width - 1 || x + width - 1 < b.x || y > b.y + b.height - 1 || y + height - 1 < b.y);
    }

    public void DebugRender(float intScale, float z)
    {
        // Draws the four edges, with the far edges at x + width and y + height, scaled down by
        // intScale, at depth z.
        Debug.DrawLine(new Vector3(x / intScale, y / intScale, z), new Vector3((x + width) / intScale, y / intScale, z));
        Debug.DrawLine(new Vector3(x / intScale, (y + height) / intScale, z), new Vector3((x + width) / intScale, (y + height) / intScale, z));

        Debug.DrawLine(new Vector3((x + width) / intScale, y / intScale, z), new Vector3((x + width) / intScale, (y + height) / intScale, z));
        Debug.DrawLine(new Vector3(x / intScale, y / intScale, z), new Vector3(x / intScale, (y + height) / intScale, z));
    }
}
