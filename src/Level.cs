/*
 * Holds a level's tile data and a coarse grid of hazard rectangles, with a single instance kept in
 * Ptr. CreateGroundData must run before any hazard is added or queried. It allocates zeroed ground
 * and foreground arrays and a grid of 10-by-10 cells. AddHazard files a rectangle by its corner,
 * and CheckHazards tests the player's rectangle against the nearby cells. CheckEnemies turns a
 * player overlap into a stomp or a death. GetData and GetForegroundData return 0 outside the level
 * bounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level : MonoBehaviour
{
    public static Level Ptr { get; private set; }

    public int levelNumber = 1;
    public Player player;
    public int width;
    public int height;

    /// <summary>
    /// Indexed [x, y] and sized width by height, where 0 means empty.
    /// </summary>
    private byte[,] mData;
    private byte[,] mForegroundData;

    private int gridWidth = 10;
    private int gridHeight = 10;
    private int gridSizeX;
    private int gridSizeY;
    /// <summary>
    /// Each cell lists the hazards whose lower-left corner falls inside it.
    /// </summary>
    private List<Rect>[,] hazardGrid;

    private List<BaseEnemy> enemies = new List<BaseEnemy>();

    void Start()
    {

    }

    void Update()
    {
    }

    void Awake()
    {
        // Keeps a single instance; a second one destroys its object and leaves Ptr as it is.
        if (Ptr != null && Ptr != this)
        {
            Destroy(gameObject);
            return;
        }
        Ptr = this;
    }

    public void AddHazard(Rect r)
    {
        // Only the rectangle's corner chooses the cell, so a rectangle that spans cells is stored
        // once. Corners outside the grid are dropped.
        int x = (int)(r.x / gridWidth);
        int y = (int)(r.y / gridHeight);

        if (x >= 0 && y >= 0 && x < gridSizeX && y < gridSizeY)
        {
            List<Rect> list = hazardGrid[x, y];
            list.Add(r);
        }
    }

    public bool CheckHazards(Vector2 position)
    {
        int x = (int)(position.x / gridWidth);
        int y = (int)(position.y / gridHeight);
        // hx and hy give the fractional position inside the cell, from 0 to 1.
        float hx = position.x / gridWidth - x;
        float hy = position.y / gridHeight - y;

        int count = 0;

        int grx = 0;
        int glx = 0;

        int gry = 0;
        int gly = 0;

        // Near a cell edge, the search widens by one cell in that direction. For example, x 27
        // gives cell 2 with hx 0.7, so only cell 2 is searched, while x 29 gives hx 0.9 and
        // searches cells 2 and 3.
        if (hx >= 0.8f)
            grx = 1;
        else if (hx <= 0.2f)
            glx = -1;

        if (hy >= 0.8f)
            gry = 1;
        else if (hy <= 0.2f)
            gly = -1;

        // The player's own rectangle is what gets tested; the position only chooses which cells to
        // search.
        Rect prect = player.GetRect();

        for (int i = (x + glx); i <= (x + grx); i++)
        {
            for (int j = (y + gly); j <= (y + gry); j++)
            {
                if (i >= 0 && j >= 0 && i < gridSizeX && j < gridSizeY)
                {
                    List<Rect> list = hazardGrid[i, j];
                    count += list.Count;

                    for (int a = 0; a < list.Count; a++)
                    {
                        Rect r = list[a];
                        float z = -1;
                        // Returns at the first overlap, and the rectangles checked before it are
                        // drawn in red as debug lines.
                        if (prect.Overlaps(r))
                            return true;

                        Debug.DrawLine(new Vector3(r.x, r.y, z), new Vector3(r.xMax, r.y, z), Color.red);
                        Debug.DrawLine(new Vector3(r.x, r.yMax, z), new Vector3(r.xMax, r.yMax, z), Color.red);
                        Debug.DrawLine(new Vector3(r.x, r.y, z), new Vector3(r.x, r.yMax, z), Color.red);
                        Debug.DrawLine(new Vector3(r.xMax, r.y, z), new Vector3(r.xMax, r.yMax, z), Color.red);
                    }
                }
            }
        }

        return false;
    }

    public void CheckEnemies(bool yCheck)
    {
        Rect r = player.GetRect();

        // The loop runs backwards because a stomped enemy is removed from the list during it.
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (r.Overlaps(enemies[i].GetRect()))
            {
                Debug.Log("hit enemy");
                // A stomp needs yCheck and a killable enemy. Any other overlap kills the player,
                // and the loop still checks the remaining enemies.
                if (yCheck && enemies[i].canKill)
                {
                    enemies[i].Kill();
                    enemies.RemoveAt(i);
                    player.AutoJump();
                }
                else
                {
                    player.Die();
                }
            }
        }
    }

    public void CreateGroundData(int w, int h)
    {
        width = w;
        height = h;
        // Calling this again replaces both arrays and the hazard grid, which drops any earlier
        // hazards.
        mData = new byte[w, h];
        mForegroundData = new byte[w, h];

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                mData[i, j] = 0;
                mForegroundData[i, j] = 0;
            }
        }

        InitHazards();
    }

    private void InitHazards()
    {
        // Rounding up lets a partial cell cover the edge; for example, a width of 95 gives 10
        // cells.
        gridSizeX = Mathf.CeilToInt((float)width / (float)gridWidth);
        gridSizeY = Mathf.CeilToInt((float)height / (float)gridHeight);

        hazardGrid = new List<Rect>[gridSizeX, gridSizeY];

        for (int i = 0; i < gridSizeX; i++)
        {
            for (int j = 0; j < gridSizeY; j++)
            {
                hazardGrid[i, j] = new List<Rect>();
            }
        }
    }

    public Vector3 GetGroundPosition(Vector3 position)
    {
        int px = (int)position.x;
        // Scans five rows downward, starting one row above the position; for example, y 7.3 checks
        // rows 8 down to 4.
        int py = (int)position.y + 1;

        for (int i = py; i > py - 5; i--)
        {
            int d = GetData(px, i);
            if (d > 0)
            {
                // Returns the top surface of the first solid tile, one unit above its row.
                return new Vector3(position.x, (float)i + 1, position.z);
            }
        }

        // If no ground is found in range, the position is returned unchanged.
        return position;
    }

    public byte[,] GetGroundData()
    {
        // Returns the array itself, so writes by a caller change the level.
        return mData;
    }

    public byte[,] GetForegroundData()
    {
        return mForegroundData;
    }

    public byte GetData(int x, int y)
    {
        if (x >= 0 && y >= 0 && x < width && y < height)
        {
            return mData[x, y];
        }
        else
        {
            return 0;
        }
    }

    public byte GetForegroundData(int x, int y)
    {
        if (x >= 0 && y >= 0 && x < width && y < height)
        {
            return mForegroundData[x, y];
        }
        else
        {
            return 0;
        }
    }
}
