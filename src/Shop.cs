/*
 * A swipeable carousel of shop items that snaps to the nearest one. Awake spaces shopItems
 * itemDistance apart along x, and Start caches each item's ShopItem at the same index. Update
 * starts a drag only on a press over shopCollider and moves moveBase with the pointer. After
 * release it coasts until |velocity| drops below 3, then eases the nearest item into place.
 * UpdateScale runs every frame to enlarge and whiten the nearest item and publish it through the
 * static selected field.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shop : MonoBehaviour
{
    public Transform moveBase;

    public Vector3 oldMousePosition;
    bool moving;

    float velocity = 0;

    public List<Transform> shopItems;

    List<ShopItem> shopItemList = new List<ShopItem>();

    public float itemDistance = 3.8f;

    public Camera cam;

    public Collider2D shopCollider;

    public List<BaseAction> actions = new List<BaseAction>();

    public static ShopItem selected = null;

    /// <summary>
    /// Points both CameraAnchor components at the given camera, enables them and has them
    /// reposition. cam is also the camera Update uses for hit tests and drag deltas.
    /// </summary>
    public void SetCamera(Camera cmr)
    {
        cam = cmr;

        piggy.cam = cam;
        bathtub.cam = cam;

        piggy.enabled = true;
        bathtub.enabled = true;

        piggy.RePosition();
        bathtub.RePosition();
    }

    public CameraAnchor piggy;
    public CameraAnchor bathtub;

    public static Shop shared;

    void Awake()
    {
        for (int i = 0; i < shopItems.Count; i++)
        {
            Vector3 p = shopItems[i].transform.localPosition;
            // Only x changes: item i sits at i × itemDistance, which is 0, 3.8 and 7.6 with the
            // default.
            p.x = i * itemDistance;

            shopItems[i].transform.localPosition = p;
        }
    }

    // Use this for initialization
    void Start()
    {
        shared = this;

        oldMousePosition = Input.mousePosition;

        shopItemList.Clear();
        for (int i = 0; i < shopItems.Count; i++)
        {
            // shopItemList[i] must match shopItems[i], because UpdateScale indexes both with the
            // same i.
            shopItemList.Add(shopItems[i].GetComponent<ShopItem>());
        }

        UpdateScale();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            oldMousePosition = Input.mousePosition;
            // A press starts a drag only if the 2D collider under the pointer is shopCollider.
            Collider2D collider = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(Input.mousePosition));

            if (collider == shopCollider)
            {
                moving = true;
            }
        }

        UpdateScale();

        if (Input.GetMouseButtonUp(0))
        {
            moving = false;
        }

        if (Input.GetMouseButton(0) && moving)
        {
            Vector3 move = cam.ScreenToWorldPoint(Input.mousePosition) - cam.ScreenToWorldPoint(oldMousePosition);
            velocity += move.x * 3;
            Move(move.x);
        }
        else
        {
            if (Mathf.Abs(velocity) < 3)
            {
                // Snap target: the item whose x is nearest -moveBase.x, with ties going to the
                // lower index. Example: itemDistance 3.8 and moveBase.x -5 give distances 5, 1.2
                // and 2.6, so item 1 wins and moveBase eases toward -3.8.
                int selectedIndex = -1;
                float minVal = 1000000;
                for (int i = 0; i < shopItems.Count; i++)
                {
                    float itemPos = i * itemDistance;
                    float basePos = -moveBase.localPosition.x;

                    float val = Mathf.Abs(basePos - itemPos);

                    if (val < minVal)
                    {
                        selectedIndex = i;
                        minVal = val;
                    }
                }

                if (selectedIndex >= 0)
                {
                    float move = -selectedIndex * itemDistance;

                    float newPos = MyMath.Lerp(moveBase.localPosition.x, move, DeltaTime.time * 6);
                    moveBase.localPosition = new Vector3(newPos, moveBase.localPosition.y, moveBase.localPosition.z);
                }

                // Zeroing velocity keeps coasting from undoing the snap on the next frame.
                velocity = 0;
            }
            else
            {
                Move(velocity * DeltaTime.time);
            }

            velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8);
        }

        oldMousePosition = Input.mousePosition;
    }

    void UpdateScale()
    {
        // The same nearest-item search as the snap in Update. With no items, selectedIndex stays
        // -1 and selected keeps its old value.
        int selectedIndex = -1;
        float minVal = 1000000;
        for (int i = 0; i < shopItems.Count; i++)
        {
            float itemPos = i * itemDistance;
            float basePos = -moveBase.localPosition.x;

            float val = Mathf.Abs(basePos - itemPos);

            if (val < minVal)
            {
                selectedIndex = i;
                minVal = val;
            }
        }

        Color32 color = new Color32(190, 190, 200, 255);

        for (int i = 0; i < shopItems.Count; i++)
        {
            if (shopItems[i].localScale.x > 1)
            {
                float endS = MyMath.Lerp(shopItems[i].localScale.x, 1.0f, DeltaTime.time * 10);
                // A non-selected item that is shrinking back is set to exactly 1 once it falls
                // below 1.01, so it doesn't creep toward 1 forever.
                if (endS < 1.01f && selectedIndex != i)
                {
                    endS = 1;
                }
                shopItems[i].localScale = new Vector3(endS, endS, endS);
            }
            if (selectedIndex != i)
            {
                shopItemList[i].SetColor(color);
            }
        }

        if (selectedIndex >= 0 && selectedIndex < shopItems.Count)
        {
            // The selected item has already been pulled toward 1 in the loop above this frame,
            // before it is pulled toward 1.2 here.
            float s = MyMath.Lerp(shopItems[selectedIndex].localScale.x, 1.2f, DeltaTime.time * 8);
            shopItems[selectedIndex].localScale = new Vector3(s, s, s);
            shopItemList[selectedIndex].SetColor(Color.white);
            selected = shopItemList[selectedIndex];
        }
    }


    public void Move(float amount)
    {
        float currentPosX = moveBase.localPosition.x;

        // x 0 is where item 0 snaps and -(count - 1) × itemDistance is where the last item snaps.
        // Outside that range any move, in either direction, is halved and velocity is damped. With
        // 5 items at 3.8 the lower limit is -15.2.
        if (currentPosX > 0 || currentPosX < -((shopItems.Count - 1) * itemDistance))
        {
            moveBase.localPosition += new Vector3(amount * 0.5f, 0, 0);
            velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8);
        }
        else
        {
            moveBase.localPosition += new Vector3(amount, 0, 0);
        }
    }
}
