/*
 * Fills the shop popup and tracks the open instance. Awake initializes Unibill, registers itself
 * in the static shared field and creates shop item prefabs from Resources under scrollRoot. It
 * skips LikeUs once the liked flag is set and skips FullGame when the full game is owned.
 * ClosePopup and IsOpen let other code reach the popup through shared, and OnDestroy clears that
 * field.
 */
using UnityEngine;

/*
 * Main logic behind the In-app purchases
 */

public class PurchasePopup : MonoBehaviour
{
    public Transform scrollRoot;
    public GameObject icecreamNote;

    private static PurchasePopup shared = null;

    public static void ClosePopup()
    {
        if(IsOpen())
        {
            shared.OnCloseShop();
        }
    }

    public static bool IsOpen()
    {
        // The gameObject check uses Unity's overloaded null test, which treats a destroyed object
        // as null.
        return shared != null && shared.gameObject != null;
    }
    
    public void Awake()
    {
        Initializer.InitUnibill(null);
        shared = this;

        int icecreams = CloudPlayerPrefs.Ptr().GetInt("icecreams", 500);
        icecreamNote.SetActive(false);

        if (CloudPlayerPrefs.Ptr().GetInt("facebook_popup_liked", 0) == 0)
        {
            GameObject item = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/ShopItems/LikeUs"));
            item.transform.parent = scrollRoot;
            // Every item gets the same local position; only their order of creation differs.
            item.transform.localPosition = new Vector3(0f, 0f, -2f);
        }

        GameObject video = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/ShopItems/Video"));
        video.transform.parent = scrollRoot;
        video.transform.localPosition = new Vector3(0f, 0f, -2f);

        GameObject icecreamsObj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/ShopItems/Icecreams"));
        icecreamsObj.transform.parent = scrollRoot;
        icecreamsObj.transform.localPosition = new Vector3(0f, 0f, -2f);

        if (LevelManager.IsFullGame() == false)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/ShopItems/FullGame"));
            go.transform.parent = scrollRoot;
            go.transform.localPosition = new Vector3(0f, 0f, -2f);
        }

        GameObject donate = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/ShopItems/Donate"));
        donate.transform.parent = scrollRoot;
        donate.transform.localPosition = new Vector3(0f, 0f, -2f);
    }

    public void RestorePurchases()
    {
        Unibiller.restoreTransactions();
    }

    void OnDestroy()
    {
        shared = null;
    }

	// Use this for initialization
	void Start()
    {
	
	}
	
	// Update is called once per frame
	void Update()
    {

    }

    public void OnCloseShop()
    {
        Popup p = GetComponent<Popup>();
        if (p != null)
        {
            // With a Popup component the popup closes through it; otherwise the object is
            // destroyed directly.
            p.ForceClose();
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
