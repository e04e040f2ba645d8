/*
 * Drives one entry of the special-level list. PortalMenu calls Set once after creating the prefab.
 * Set fills the labels, attaches a ShopItem for the level's own product, starts the thumbnail load
 * and chooses which of the buy, play or offline controls to show. LoadLevel is guarded by a static
 * loading flag shared by every entry; it starts LoadFromWWW, which downloads the level data when
 * it is absent or outdated and then opens the special scene. While that download runs, Update
 * feeds its progress to PortalMenu.shared.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class PortalMenuItem : MonoBehaviour
{
    public tk2dTextMesh idLabel;
    public tk2dTextMesh difficultyLabel;
    public tk2dTextMesh priceLabel;
    public MeshRenderer screenshot;
    public tk2dSprite starSprite;
    public GameObject key;
    public GameObject buyButton, playButton;
    /// <summary>
    /// Price in ice creams parsed from the price text, or 0 if it is not a number.
    /// </summary>
    private int icecreams;
    private int levelID;
    public GameObject offlineContainer;
    public Texture2D offlineLevelPicture;

    /// <summary>
    /// Level data version from the list, compared with the saved version to decide whether to
    /// download.
    /// </summary>
    private int version = 1;
    private string particles = string.Empty;

    string assetBundleScene = string.Empty;
    string imageURL = string.Empty;
    string bundleURL = string.Empty;

    /// <summary>
    /// Static, so only one level loads at a time across all entries; LoadFromWWW clears it when
    /// done.
    /// </summary>
    public static bool loading = false;

    Inapp inapp;

    ShopItem shop_item;

    void Start()
    {
    }

    public void Set(int id, int difficulty, string price, string particles, int rating, int version)
    {
        this.version = version;
        levelID = id;

        // Per-level product id; level 1000 gives SPECIAL1000.
        inapp = new Inapp("SPECIAL" + levelID, false, "none");

        // Button state depends only on inapp and PortalMenu.IsOffline, so it can run before the
        // labels are filled.
        UpdateButtons();

        // A positive rating picks the sprite named levelStar plus the rating; 0 or less hides the
        // star.
        if (rating > 0)
        {
            starSprite.SetSprite("levelStar" + rating);
        }
        else
        {
            starSprite.gameObject.SetActive(false);
        }

        if (LevelManager.IsKeyCollected(levelID))
        {
            key.SetActive(true);
        }
        else
        {
            key.SetActive(false);
        }

        this.particles = particles;

        // Indexed directly by difficulty, so values outside 0 to 4 throw; index 0 is a
        // placeholder.
        string[] difs = { "NOT_USED", "EASY", "NORMAL", "HARD", "IMPOSSIBLE" };
        // The display number counts from 1000, so id 1000 shows Special 1.
        idLabel.text = "Special " + (id-999);
        idLabel.Commit();
        difficultyLabel.text = Localization.GetLocalizedString(difs[difficulty]);
        // Each difficulty from 1 to 4 gets its own color; 0 keeps the label's existing color.
        if (difficulty == 1)
            difficultyLabel.color = new Color(133f / 255f, 255f / 255f, 110f / 255f);
        else if (difficulty == 2)
            difficultyLabel.color = new Color(255f / 255f, 255f / 255f, 110f / 255f);
        else if (difficulty == 3)
            difficultyLabel.color = new Color(255f / 255f, 133f / 255f, 76f / 255f);
        else if (difficulty >= 4)
            difficultyLabel.color = new Color(102f / 255f, 102f / 255f, 102f / 255f);

        int.TryParse(price, out icecreams);

        difficultyLabel.Commit();
        priceLabel.text = price;
        priceLabel.Commit();

        imageURL = VelviTix.GetBackendURL("/hp_special_levels/picture.php?level=" + id);
        StartCoroutine("LoadImage");

        bundleURL = VelviTix.GetBackendURL("/hp_special_levels/levels/special" + id + ".txt");

        shop_item = this.gameObject.AddComponent<ShopItem>();
        shop_item.id = inapp.id;
        shop_item.iap = inapp;
        // The cost is stored as a negative ice cream amount with no real-money price.
        shop_item.icecreams = -icecreams;
        shop_item.realMoney = 0;
    }

    IEnumerator LoadImage()
    {
        // Cached thumbnail path. When the file exists it is loaded from disk and not written
        // again.
        string path = Application.persistentDataPath + "/SpecialLevels/img" + levelID + ".png";
        bool saveCache = true;
        if(File.Exists(path))
        {
            saveCache = false;
            imageURL = "file://" + path;
        }

        // This local www shadows the field, so thumbnail progress is not reported to the menu.
        WWW www = new WWW(imageURL);
        yield return www;

        Texture tex = null;
        if(www.error != null)
        {
            // Any load error falls back to the bundled picture.
            tex = offlineLevelPicture;
        }
        else
        {
            tex = www.texture;
            if (saveCache)
            {
                string dir = Path.GetDirectoryName(path);
                if (Directory.Exists(dir) == false)
                {
                    Directory.CreateDirectory(dir);
                }

                FileStream file = new FileStream(path, FileMode.Create);
                file.Write(www.bytes, 0, www.bytes.Length);
                file.Close();
            }
        }

        screenshot.material.mainTexture = tex;
    }

    void Update()
    {
        // The field is non-null only while LoadFromWWW is downloading.
        if (www != null)
        {
            PortalMenu.shared.loadingProgress = www.progress * 100f;
        }
    }

    public void UpdateButtons()
    {
        // Owning either this level's product or the unlock-all product counts as bought.
        if (inapp.IsBought() || InappManager.Ptr().GetInapp("SPECIAL_UNLOCK_ALL").IsBought())
        {
            
            string path = GetLevelPath(levelID);
            // Bought, offline, and with no local copy as .xml or .compressed: the level cannot be
            // fetched, so only the offline note shows.
            if(File.Exists(path) == false && File.Exists(path + ".compressed") == false && PortalMenu.IsOffline)
            {
                buyButton.SetActive(false);
                playButton.SetActive(false);
                offlineContainer.SetActive(true);
            }
            else
            {
                buyButton.SetActive(false);
                playButton.SetActive(true);
                offlineContainer.SetActive(false);
            }
        }
        else
        {
            playButton.SetActive(false);
            // Not bought: offline hides the buy button and online shows it; play stays hidden
            // either way.
            if(PortalMenu.IsOffline)
            {
                offlineContainer.SetActive(true);
                buyButton.SetActive(false);
            }
            else
            {
                offlineContainer.SetActive(false);
                buyButton.SetActive(true);
            }
        }
    }

    public void OnTryPurchasePortalItem()
    {
        // Buttons are re-evaluated after the purchase flow so a completed purchase is reflected.
        shop_item.SetAfterPurchaseCallback(UpdateButtons);
        shop_item.OnTryPurchase();
    }

    public void LoadLevel()
    {
        // Ignores taps while any entry is already loading.
        if (loading)
        {
            return;
        }

        CloudPlayerPrefs.Ptr().SetInt("previousPlayedLevel", levelID);
        LevelManager.currentLevel = levelID;
        string name = "special" + levelID;
        CloudPlayerPrefs.Ptr().SetString("special_levelname", name);

        loading = true;
        StartCoroutine("LoadFromWWW");

        // Assigned after StartCoroutine returns, which is still before the scene change, because
        // LoadFromWWW always yields at least once before loading the scene.
        SpecialLevelImporter.loadedParticleSystem = particles;
    }

    public static string GetLevelPath(int levelNumber)
    {
        // The download is saved beside this path with .compressed appended; either name counts as
        // a local copy.
        string levelPath = Application.persistentDataPath + "/SpecialLevels/special" + levelNumber + ".xml";
        return levelPath;
    }

    WWW www = null;
    IEnumerator LoadFromWWW()
    {
        string levelName = "special" + levelID;
        string path = GetLevelPath(levelID);

        Debug.Log("Load bundleURL: " + bundleURL);
        PortalMenu.shared.SetLoad();

        // Downloads when neither local file exists or the saved version is older. A saved version
        // 1 with a listed version 2 triggers a new download.
        if ((File.Exists(path) == false && File.Exists(path + ".compressed") == false) || CloudPlayerPrefs.Ptr().GetInt(levelName + "version", 0) < version)
        {
            PortalMenu.shared.EnableProgressBar();

            www = new WWW(bundleURL);
            yield return www;
            // A failed download writes nothing and keeps the old version, so it is tried again.
            if (www.error == null)
            {
                string dir = Path.GetDirectoryName(path);
                if (Directory.Exists(dir) == false)
                {
                    Directory.CreateDirectory(dir);
                }

                FileStream file = new FileStream(path + ".compressed", FileMode.Create);
                file.Write(www.bytes, 0, www.bytes.Length);
                file.Close();

                CloudPlayerPrefs.Ptr().SetInt(levelName + "version", version);
                CloudPlayerPrefs.Ptr().Save();
            }
        }

        // Waits once more; when no download was needed, www is null and this only delays one
        // frame.
        yield return www;
        // The flag and the field are cleared before the scene change so later loads can start.
        loading = false;
        www = null;
        Application.LoadLevel("special");

        yield return null;
    }
}
