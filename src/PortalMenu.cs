/*
 * Builds and scrolls the list of special levels. Start asks the backend for the level list through
 * VelviTix. A successful reply is cached in PlayerPrefs and parsed; an error falls back to the
 * cached copy. ParseLevels creates one levelPrefab per level under scrollList, stacks the items
 * downward, totals their height and star counts, and sets init so Update starts accepting drag and
 * back input. Update turns mouse drags into moveBase movement with momentum and eases moveBase
 * back between 0 and totalHeight + (scrollBottom.y - scrollTop.y). PortalMenuItem reaches this
 * instance through the static shared field to switch on loading and report progress.
 */
using System;
using UnityEngine;

public class PortalMenu : MonoBehaviour
{
    public GameObject levelPrefab;
    public GameObject scrollList;
    public Transform moveBase;
    public Transform scrollTop, scrollBottom;
    public Camera cam;
    public GameObject loadingObj;
    /// <summary>
    /// Set by SetLoad when a level download begins. While true, Update and BackButton ignore input
    /// and only the progress bar advances.
    /// </summary>
    public bool loading;
    public ProgressBar loadingProgressBar;
    /// <summary>
    /// Download progress in percent (0 to 100), written each frame by the loading PortalMenuItem
    /// and read by Update.
    /// </summary>
    public float loadingProgress;
    /// <summary>
    /// Mouse position from the previous frame. Update overwrites it at the end of every frame, so
    /// drag deltas are per frame.
    /// </summary>
    public Vector3 oldMousePosition;
    private bool moving;
    /// <summary>
    /// Scroll speed in world units per second; it grows while dragging and decays toward zero
    /// otherwise.
    /// </summary>
    private float velocity;
    /// <summary>
    /// Summed height of all list items, which sets the lower scroll limit.
    /// </summary>
    private float totalHeight;
    private int maxStars;
    private int collectedStars;
    public tk2dTextMesh starLabel;
    /// <summary>
    /// Becomes true once ParseLevels runs; until then Update ignores scrolling and the back key.
    /// </summary>
    private bool init = false;
    public GameObject loadingText;

    /// <summary>
    /// Stays true unless the backend list request succeeds. PortalMenuItem reads it to choose
    /// between the buy, play and offline states.
    /// </summary>
    public static bool IsOffline = true;

    /// <summary>
    /// Current menu instance, set in Start and used by PortalMenuItem to drive the loading overlay.
    /// </summary>
    public static PortalMenu shared = null;

    Inapp inapp;
    public tk2dTextMesh iapLabel;
    public ShopItem shop_item;

    public void SetLoad()
    {
        loading = true;
        loadingObj.SetActive(true);
    }

    void Start()
    {
        // Reset on every visit so an earlier success does not carry over; LoadSpecialLevels clears
        // it only on a successful fetch.
        IsOffline = true;
        Icecream.SessionIcecreams = 0;
        SoundManager.Ptr().PlayMenuMusic();

        inapp = new Inapp("SPECIAL_UNLOCK_ALL", false, "none");

        // Uses the store price if one has been recorded for this product id, otherwise a fixed
        // fallback text.
        if (ShopItem.iapPrices.ContainsKey(inapp.id))
        {
            iapLabel.text = ShopItem.iapPrices[inapp.id];
        }
        else
        {
            iapLabel.text = "$2.0";
        }

        // When the unlock-all product is owned, the first child of moveBase is removed.
        if (inapp.IsBought())
        {
            Destroy(moveBase.GetChild(0).gameObject);
        }

        shared = this;
        CloudPlayerPrefs.Ptr().SetInt("previousPlayedLevel", 700);
        AchievementManager.Ptr().cam = null;

        // get special level count
        Debug.Log("Loading special level list...");
        // The request is asynchronous, so the list appears and input unlocks only when ParseLevels
        // later runs.
        LoadSpecialLevels();
    }

    void LoadSpecialLevels()
    {
        string url = VelviTix.GetBackendURL("/hp_special_levels/list.php");
        // The callback either falls back to the cache on error or caches and parses the reply.
        VelviTix.Ptr().Request(url, (WWWForm)null, (www) =>
        {
            if (www.error != null)
            {
                Debug.LogError(www.error);
                LoadOffline();
            }
            else
            {
                // cache
                PlayerPrefs.SetString("special_levels_cache", www.text);
                // The raw reply is stored before parsing, so the cache holds the last successful
                // response even if parsing it then fails.
                PlayerPrefs.Save();

                IsOffline = false;
                ParseLevels(www.text);
            }
        });
    }

    void LoadOffline()
    {
        // If no earlier fetch succeeded, the cache is empty and ParseLevels never runs. init then
        // stays false, so the menu keeps ignoring scrolling and the back button.
        string levels = PlayerPrefs.GetString("special_levels_cache", string.Empty);

        if (!string.IsNullOrEmpty(levels))
        {
            ParseLevels(levels);
        }
    }

    void ParseLevels(string xml)
    {
        // Set before parsing so input is unlocked even if the XML throws.
        init = true;
        try
        {
            XMLNode rootNode = XMLParser.Parse(xml);
            loadingText.SetActive(false);

            maxStars = 0;
            collectedStars = 0;
            totalHeight = 0f;

            float height = 0f;
            // Each level element under the first special_levels node yields one list item.
            foreach (XMLNode levelNode in rootNode.GetNodeList("special_levels>0>level"))
            {
                int levelIndex = 0;
                // int.TryParse writes 0 on failure. A missing or non-numeric attribute therefore
                // gives 0 here, and also for version and difficulty below, replacing their initial
                // values.
                int.TryParse(levelNode.GetValue("@number"), out levelIndex);

                int version = 1;
                int.TryParse(levelNode.GetValue("@version"), out version);

                // Each level is worth three stars; the player's best rating for it is added to the
                // collected total.
                maxStars += 3;
                int rating = LevelManager.GetLevelRating(levelIndex);
                collectedStars += rating;
                string price = levelNode.GetValue("@icecreams");

                int difficulty = 0;
                int.TryParse(levelNode.GetValue("@difficulty"), out difficulty);

                string particles = levelNode.GetValue("@particles");

                GameObject go = (GameObject)Instantiate(levelPrefab);
                PortalMenuItem item = go.GetComponent<PortalMenuItem>();
                item.Set(levelIndex, difficulty, price, particles, rating, version);

                Vector2 dim = go.GetComponent<tk2dSlicedSprite>().dimensions;
                // Item spacing in world units is the sprite height divided by 60, plus a 5 percent
                // gap. A 120-unit sprite gives 120 / 60 * 1.05 = 2.1.
                height = dim.y / 60f * 1.05f;
                go.transform.parent = scrollList.transform;
                // childCount - 1 is the index of the child just added, so items sit at 0, -2.1,
                // -4.2 and so on down the list.
                go.transform.localPosition = -new Vector3(0f, height) * (scrollList.transform.childCount - 1);
            }

            // The two thresholds are checked independently, so 45 or more stars completes both
            // achievements.
            if (collectedStars >= 45)
            {
                AchievementManager.Ptr().GetAchievement("THREE_STARS3_SPECIAL").Complete(true);
            }
            if (collectedStars >= 15)
            {
                AchievementManager.Ptr().GetAchievement("THREE_STARS2_SPECIAL").Complete(true);
            }

            // Multiplies the last item's height by the child count, so totalHeight is exact only
            // when all items share one height. Ten items at 2.1 give 21.
            totalHeight += height * scrollList.transform.childCount;
            starLabel.text = collectedStars + "/" + maxStars;
            CloudPlayerPrefs.Ptr().SetInt("portal_stars_collected", collectedStars);
            CloudPlayerPrefs.Ptr().SetInt("portal_stars_mx", maxStars);
            CloudPlayerPrefs.Ptr().Save();
            starLabel.Commit();
        }
        catch (Exception e)
        {
            // Any exception, including one thrown by an item's Set, stops the loop and leaves the
            // list partly built; the error is only logged.
            Debug.LogException(e);
        }
    }

    public void BackButton()
    {
        // Ignored until the list is parsed and while a level is loading.
        if (!init || loading)
        {
            return;
        }

        Application.LoadLevel("WorldMap");
    }

    public void EnableProgressBar()
    {
        loadingProgressBar.gameObject.SetActive(true);
    }

    void Update()
    {
        // While a purchase confirmation is showing, the whole menu freezes, including the progress
        // bar.
        if (ConfirmingPurchase.active)
        {
            return;
        }

        if (loading && loadingProgressBar.gameObject.activeInHierarchy)
        {
            // Truncated to whole percent: 57.8 becomes 57 and is shown as 0.57.
            int progress = (int)loadingProgress;
            loadingProgressBar.progress = ((float)progress) / 100f;
        }

        if (!init || loading)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButton();
        }

        // drag support
        if (Input.GetMouseButtonDown(0))
        {
            oldMousePosition = Input.mousePosition;
        }
        if (Input.GetMouseButton(0))
        {
            // Both positions go through the same camera, so the difference is this frame's pointer
            // movement in world units.
            Vector3 worldDelta = cam.ScreenToWorldPoint(Input.mousePosition) - cam.ScreenToWorldPoint(oldMousePosition);
            // Velocity builds at 14 times the drag and is eased toward zero each frame, so
            // releasing after a quick flick leaves momentum.
            velocity += worldDelta.y * 14f;
            velocity = MyMath.Lerp(velocity, 0f, DeltaTime.time * 8f);
            Move(worldDelta.y);
        }
        else
        {
            // check boundaries
            if ((moveBase.localPosition.y) < 0f)
            {
                // top, move up
                moveBase.localPosition = new Vector3(0f, MyMath.Lerp(moveBase.localPosition.y, 0f, DeltaTime.time * 8f), -2.2f);
                // Momentum is damped while springing back so the list settles at the edge.
                velocity = MyMath.Lerp(velocity, 0f, DeltaTime.time * 8f);
            }
            else if ((moveBase.localPosition.y - totalHeight) > (scrollBottom.localPosition.y - scrollTop.localPosition.y))
            {
                // bottom, move down
                moveBase.localPosition = new Vector3(0f, MyMath.Lerp(moveBase.localPosition.y, (scrollBottom.localPosition.y - scrollTop.localPosition.y) + totalHeight, DeltaTime.time * 8f), -2.2f);
                velocity = MyMath.Lerp(velocity, 0f, DeltaTime.time * 8f);
            }
            else
            {
                // Inside the bounds, the remaining momentum keeps scrolling the list.
                Move(velocity * DeltaTime.time);
            }

            // Extra decay applied on every frame without a drag.
            velocity = MyMath.Lerp(velocity, 0f, DeltaTime.time * 6f);
        }

        oldMousePosition = Input.mousePosition;
    }

    public void Move(float amount)
    {
        // Moves moveBase by amount, but applies only 40 percent of it when the list is already
        // past an edge and amount pushes further past it. The edges are y below 0 and y above
        // totalHeight + (scrollBottom.y - scrollTop.y); momentum is also damped in those cases.
        // With totalHeight 21 and a span of -8 the lower limit is 13, so at y 14 a move of 1
        // shifts the list only 0.4.
        float newY = moveBase.localPosition.y;

        if (newY < 0f && amount < 0f)
        {
            moveBase.localPosition += new Vector3(0f, amount * 0.4f, 0f);
            velocity = MyMath.Lerp(velocity, 0f, DeltaTime.time * 8f);
        }
        else if ((newY - totalHeight) > (scrollBottom.localPosition.y - scrollTop.localPosition.y) && amount > 0f)
        {
            moveBase.localPosition += new Vector3(0f, amount * 0.4f, 0f);
            velocity = MyMath.Lerp(velocity, 0f, DeltaTime.time * 8f);
        }
        else
        {
            moveBase.localPosition += new Vector3(0f, amount, 0f);
        }
    }

    public void OnTryPurchasePortalMenu()
    {
        // The callback is set before the purchase starts, so it is in place when the ShopItem
        // calls back.
        shop_item.SetAfterPurchaseCallback(AfterPurchase);
        shop_item.OnTryPurchase();
    }

    public void AfterPurchase()
    {
        // Removes every child of moveBase, then asks for the list to be loaded again.
        for (int i = 0; i < moveBase.childCount; i++)
        {
            Destroy(moveBase.GetChild(i).gameObject);
        }

        StartCoroutine("LoadSpecialLevels");
    }
}
