/*
 * A drag-scrollable horizontal strip with inertia and elastic edges. Start lays this object's
 * children out in a row, measures their combined bounds, and takes the visible width as the gap
 * between scrollLeft and scrollRight. Update turns pointer drags into horizontal motion of
 * moveBase through Move, which resists overscroll. After release the strip coasts on velocity,
 * eases back inside its limits, or eases to a fixed spot when moveBase holds one or two children.
 */
using UnityEngine;

public class ScrollArea : MonoBehaviour
{
    Vector3 firstPos = Vector3.zero;

    float totalWidth;
    Camera cam;
    Vector3 oldMousePosition;
    bool moving = false;

    float velocity = 0;

    public Transform moveBase;
    public Transform scrollLeft;
    public Transform scrollRight;

    Bounds b;
    float areaWidth;
    public float widthAdd;
    float itemOffset = 0;

    public float childDistance = 4;

    // Use this for initialization
    void Start()
    {
        cam = Camera.main;
        // A GameObject named HUDCamera, if present, replaces the main camera for turning screen
        // points into world points.
        GameObject hudCamera = GameObject.Find("HUDCamera");
        if (hudCamera != null)
        {
            cam = hudCamera.GetComponent<Camera>();
        }

        areaWidth = Mathf.Abs(scrollRight.position.x - scrollLeft.position.x);

        if (transform.childCount > 0)
        {
            // The first child must have a MeshRenderer. Its half-width becomes itemOffset and sets
            // where the row starts: 1.2 × that half-width, at z -1.
            b = transform.GetChild(0).GetComponent<MeshRenderer>().bounds;
            itemOffset = b.extents.x;

            firstPos = new Vector3(b.extents.x * 1.2f, 0, -1);
            transform.GetChild(0).localPosition = firstPos;
        }

        for (int i = 1; i < transform.childCount; i++)
        {
            // Later children sit childDistance apart from the first; for example childDistance 4
            // puts child 3 at firstPos.x + 12.
            transform.GetChild(i).localPosition = firstPos + new Vector3(childDistance * i, 0, 0);
            b.Encapsulate(transform.GetChild(i).GetComponent<MeshRenderer>().bounds);
        }

        // With no children, b stays an empty default Bounds, so totalWidth is only widthAdd.
        totalWidth = b.size.x + widthAdd;
    }

    // Update is called once per frame
    void Update()
    {
        if (LoadingPopup.IsOpen())
        {
            return;
        }


        if (Input.GetMouseButtonDown(0))
        {
            // Resetting here gives zero movement on the first frame of a press, instead of a jump
            // from where the pointer last was.
            oldMousePosition = Input.mousePosition;
        }




        if (Input.GetMouseButton(0))
        {
            // World-space pointer movement since the last frame, because oldMousePosition is
            // refreshed at the end of every Update.
            Vector3 move = cam.ScreenToWorldPoint(Input.mousePosition) - cam.ScreenToWorldPoint(oldMousePosition);
            velocity += move.x * 14f;

            velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8);

            Move(move.x);
        }
        else
        {
            if (moveBase.childCount == 1 || moveBase.childCount == 2)
            {
                Vector3 pos = moveBase.localPosition;
                // With one or two children the strip is not scrolled but eased to a fixed x:
                // childDistance 4 gives 3.4 for one child and 1.4 for two.
                pos.x = -0.6f + childDistance / moveBase.childCount;

                moveBase.localPosition = Vector3.Lerp(moveBase.localPosition, pos, DeltaTime.time * 8);
                velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 14);
            }
            else if (moveBase.localPosition.x + totalWidth - areaWidth - itemOffset < 0)
            {
                // Reached when the strip's right end has been pulled past the left limit. Example:
                // totalWidth 20, areaWidth 8 and itemOffset 1 put the limit at x -11, so a strip
                // at -12 (-12 + 20 - 8 - 1 = -1) eases back toward -11.
                moveBase.localPosition = new Vector3(MyMath.Lerp(moveBase.localPosition.x, areaWidth + itemOffset - totalWidth, DeltaTime.time * 8), moveBase.localPosition.y, moveBase.localPosition.z);
                velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 14);
            }
            else if (moveBase.localPosition.x + areaWidth > scrollRight.localPosition.x)
            {
                // The mirror case: the strip eases back until moveBase.x + areaWidth equals
                // scrollRight's local x.
                moveBase.localPosition = new Vector3(MyMath.Lerp(moveBase.localPosition.x, scrollRight.localPosition.x - areaWidth, DeltaTime.time * 8), moveBase.localPosition.y, moveBase.localPosition.z);
                velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 14);
            }
            else
            {
                Move(velocity * DeltaTime.time);
            }

            // This damping applies on every released frame, on top of any damping in the branches
            // above.
            velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 10);
        }

        oldMousePosition = Input.mousePosition;
    }


    public void Move(float amount)
    {
        float currentPosX = moveBase.localPosition.x;

        // Past either limit and pushing farther out, only 40% of the movement is applied and
        // velocity is damped, which gives the elastic feel. Moves back inward are applied in full.
        if (moveBase.localPosition.x + totalWidth - areaWidth - itemOffset < 0 && amount < 0)
        {
            moveBase.localPosition += new Vector3(amount * 0.4f, 0, 0);
            velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8);
        }
        else if (moveBase.localPosition.x + areaWidth > scrollRight.localPosition.x && amount > 0)
        {
            moveBase.localPosition += new Vector3(amount * 0.4f, 0, 0);
            velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8);
        }
        else
        {
            moveBase.localPosition += new Vector3(amount, 0, 0);
        }
    }
}
