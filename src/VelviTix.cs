/*
 * Client for a web backend that handles login, cross-promotion ads, cloud saves and highscores.
 * Ptr creates a single instance on demand from a prefab and a JSON config resource, and that
 * instance survives scene loads. Most calls build a JsonObject, pass it through
 * GetValidatedParameters to add identity, token and hash fields, and post it as a form field named
 * json. A coroutine runs the WWW request and hands the finished response to a callback. Login has
 * to succeed before calls that need the stored player id, such as PostScore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;
using MD5Helper;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Lets the component's Unity callbacks run in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class VelviTix : MonoBehaviour {
	/// <summary>
	/// Static connection settings, where -1 and empty strings mean not loaded; Ptr fills them from
	/// the config resource when any is missing.
	/// </summary>
	public static int game_id = -1;
	public static string baseURL = string.Empty;
	public static string token = string.Empty;

	public enum HighscoreType
	{
        ALLTIME,
        WEEK,
        TODAY
	}

    /// <summary>
    /// One parsed row of a highscore list reply.
    /// </summary>
    public class HighScoreValue
    {
        public int rank;
        public int score;
        public string name;
        public int countryCode;
    }

    /// <summary>
    /// Describes an ad returned by RequestAd, whose ids are reused to fetch its image and to report
    /// clicks.
    /// </summary>
    public class CrossPromoImage {
        public int imageID;
        public int campaignID;
        public int width;
        public int height;
        public string targetUrl;

        public CrossPromoImage( int imageID, int campaignID, int width, int height, string targetUrl) {
            this.imageID = imageID;
            this.campaignID = campaignID;
            this.width = width;
            this.height = height;
            this.targetUrl = targetUrl;
        }

        /// <summary>
        /// Fetches the texture with a GET request. On an error it only logs, so onRequestComplete
        /// is not called.
        /// </summary>
        public void LoadImage(Action<Texture2D> onRequestComplete)
        {
            string url = GetBackendURL("/crosspromo/image.php?campaign=" + campaignID + "&image=" + imageID);
            VelviTix.Ptr().Request(url, (WWWForm)null, www =>
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    onRequestComplete(www.texture);
                }
                else
                {
                    Debug.LogError(www.error);
                }
            });
        }

        /// <summary>
        /// The click report is started before the link opens; it runs in a coroutine and nothing
        /// waits for it.
        /// </summary>
        public void OnClick()
        {
            VelviTix.Ptr().AdClicked(imageID,campaignID);
            Application.OpenURL(targetUrl);
        }
    }

    /// <summary>
    /// Returns null when the resource is absent; a file whose root is not a JSON object makes the
    /// cast throw.
    /// </summary>
    public static JsonObject LoadConfig() {
        TextAsset configFile = (TextAsset)Resources.Load("VelviTix/config");
        if (configFile != null) {
            JsonObject json = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(configFile.text);
            return json;
        }else{
            return null;
        }
    }

    public static void SaveConfig(JsonObject json) {
	}

    public static string GetBackendURL(string path) {
        string backendURL = baseURL;
        if (!backendURL.EndsWith("/") && !path.StartsWith("/"))
        {
            backendURL += "/";
        }
        return backendURL + path;
    }


    private static VelviTix ptr;
    /// <summary>
    /// Creates the singleton lazily, and reads config only when a setting is missing, so values
    /// already set on the static fields are kept. Logs and returns null when the config or prefab
    /// cannot be loaded; a non-numeric game_id makes int.Parse throw.
    /// </summary>
    public static VelviTix Ptr() {
        
        //This is the way to make sure it exists.
        if( ptr == null ) {
            //First, if the details are not loaded, load them from the config resource
            if ( string.IsNullOrEmpty(baseURL) || string.IsNullOrEmpty(token) || game_id <= 0) {
                JsonObject json = LoadConfig ();
                if( json == null ) {
                    Debug.LogError("Resources/VelviTix/config.json could not be located.");
                    return null;
                } 
                
                baseURL    = json["url"].ToString();
                game_id    = int.Parse(json["game_id"].ToString());
                token      = json["token"].ToString();
            }

            //Then, create the object and make sure it exists...
            GameObject infogetter = (GameObject)Resources.Load("VelviTix/VelviTix");
            if( infogetter == null ) {
                Debug.LogError("Assets/Resources/VelviTix/VelviTix.prefab could not be located.");
                return null;
            }
            // If the prefab lacks the component, ptr stays null after the log, so the next call
            // instantiates the prefab again.
            GameObject instance = (GameObject)GameObject.Instantiate(infogetter);
			ptr = instance.GetComponent<VelviTix> ();
            if (ptr == null) {
                Debug.LogError("VelviTix Component not found in Assets/Resources/VelviTix/VelviTix.prefab");
            }
        }
        
        return ptr;
    }

    /// <summary>
    /// Login state shared across the class; IsLoggingIn makes Login refuse a second call while one
    /// is in flight.
    /// </summary>
    public static bool IsLoggedIn;
    public static bool IsLoggingIn;

    /// <summary>
    /// Raised from the Login callback with true when the server replies ok, and with false on
    /// errors.
    /// </summary>
    public static event Action<bool> OnLogin;

    /// <summary>
    /// Resets the singleton and login flags, so the next Ptr call builds a fresh instance and a new
    /// Login is allowed.
    /// </summary>
    private void OnDestroy(){
        ptr = null;
        IsLoggedIn = false;
        IsLoggingIn = false;
    }

    /// <summary>
    /// Gift values parsed from the last login reply, held until GiveGifts writes them out.
    /// </summary>
    private Dictionary<string, int> giftInts = new Dictionary<string, int>();
    private Dictionary<string, float> giftFloats = new Dictionary<string, float>();
    private Dictionary<string, string> giftStrings = new Dictionary<string, string>();

    private int player_id;
    private int country_id;


    /// <summary>
    /// Restores ids saved by an earlier successful Login, where 0 means none yet.
    /// </summary>
    private void Awake() {
        DontDestroyOnLoad(this.gameObject);
        //Load from playerprefs
        player_id = PlayerPrefs.GetInt("player_id",0);
        country_id = PlayerPrefs.GetInt("country_id",0);
    }

    public int GetCountryId() {
        return this.country_id;
    }

    public int GetPlayerId() {
        return this.player_id;
    }

    /// <summary>
    /// Starts _Request by name and packs the arguments into one object array, because the string
    /// form of StartCoroutine passes a single argument. Exceptions raised while starting are logged
    /// and not rethrown.
    /// </summary>
    public void Request( string url, WWWForm form, Action<WWW> onRequestComplete = null )
    {
        try {
        
        this.StartCoroutine("_Request", new object[] { url, form, onRequestComplete } );
        
        } catch( Exception ex )
        {
            Debug.LogException(ex);
        }

    }

    /// <summary>
    /// Overwrites any caller keys named game, platform, player, device, token or hash with the
    /// current values; country only when the caller set none.
    /// </summary>
    JsonObject GetValidatedParameters(JsonObject parameters = null)
    {
        // A null argument gets a fresh object; a caller's object is filled in place and returned.
        if (parameters == null)
        {
            parameters = new JsonObject();
        }

        int platform_id = GetPlatformId();

        parameters["game"] = game_id;
        parameters["platform"] = platform_id;
        parameters["player"] = player_id;
        parameters["device"] = GetDeviceIDString();
        parameters["token"] = token;
        if (!parameters.ContainsKey("country"))
            parameters["country"] = country_id;

        // The hash covers game, platform, device and token joined with fixed strings. It does not
        // cover the player id or any caller fields.
        parameters["hash"] = MD5(
            "IG" + game_id + "<HASH_SALT_1>" + platform_id + "Super" + GetDeviceIDString() + "<HASH_SALT_2>" + token
            );

        return parameters;
    }


    /// <summary>
    /// Unity's per-device identifier, used both as a request field and inside the hash.
    /// </summary>
    public static string GetDeviceIDString() {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// All parameters travel as one string form field, and the log line prints them with the token
    /// and hash included.
    /// </summary>
    public void Request( string url, JsonObject parameters = null, Action<WWW> onRequestComplete = null )
    {
        parameters = GetValidatedParameters(parameters);

        WWWForm form = new WWWForm();
        
        form.AddField("json", parameters.ToString());

        Debug.Log(parameters.ToString());

        this.Request( url, form, onRequestComplete );
    }




    



    private IEnumerator _Request(object[] p )
    {
        

        string url = (string)p[0];
        WWWForm form = (WWWForm)p[1];
        Action<WWW> onRequestComplete = (Action<WWW>)p[2];

        WWW www;

        if (form != null){
            www = new WWW( url, form );
        }else{
            www = new WWW( url );
        }

        yield return www;
        
        if( onRequestComplete != null ) {
            onRequestComplete(www);
        }
    }



    /// <summary>
    /// lang is the numeric value of Unity's SystemLanguage enum.
    /// </summary>
    public void RequestAdRaw(int width, int height, Action<WWW> onRequestComplete ) {
        JsonObject parameters = new JsonObject();
        parameters["w"] = width;
        parameters["h"] = height;
        parameters["lang"] = (int) Application.systemLanguage;


        // Has no leading slash, so GetBackendURL adds one when baseURL lacks it.
        string url = GetBackendURL("crosspromo/requestAd.php");

        this.Request( url, parameters, onRequestComplete );
    }

    /// <summary>
    /// Builds a CrossPromoImage when the status is found. Otherwise, or when parsing throws,
    /// onComplete gets null.
    /// </summary>
    public void RequestAd( int width, int height, Action<CrossPromoImage> onComplete ) {
        this.RequestAdRaw( width, height, www => {
            try {
                JsonObject json = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(www.text);
                if (json["status"].ToString() == "found")
                {
                    int campaignID = int.Parse(json["campaign"].ToString());
                    int imageID = int.Parse(json["image"].ToString());
                    int crossWidth = int.Parse(json["w"].ToString());
                    int crossHeight = int.Parse(json["h"].ToString());
                    string targetURL = json["url"].ToString();
                    CrossPromoImage res = new CrossPromoImage(imageID, campaignID, crossWidth, crossHeight, targetURL);

                    onComplete(res);
                }
                else
                {
                    onComplete(null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Ad request error");
                Debug.LogException(ex);
                onComplete(null);
            }
        });
    }

    /// <summary>
    /// Sends the click with the usual validated fields, and the callback is optional.
    /// </summary>
    public void AdClicked( int image, int campaign, Action<WWW> onRequestComplete = null )
    {
        JsonObject parameters = new JsonObject();
        parameters["image"] = image;
        parameters["campaign"] = campaign;

        string url = GetBackendURL("crosspromo/click.php");
        
        this.Request( url, parameters, onRequestComplete );
    }



	/// <summary>
	/// The given playerid replaces the stored one; the hash is unaffected because it does not cover
	/// the player field.
	/// </summary>
	public void SendBytesToCloud( byte[] bytes, int playerid, Action<WWW> onRequestComplete = null )
	{
        string url = GetBackendURL("cloudsave/save.php");

		JsonObject parameters = GetValidatedParameters (null);
		parameters ["player"] = playerid;

        WWWForm form = new WWWForm();
        // The save bytes go as a binary file part named save, next to the json field.
        form.AddBinaryData("save", bytes, "save", "application/octet-stream" );
			
		form.AddField("json", parameters.ToString() );

		this.Request( url, form, onRequestComplete );
	}

	/// <summary>
	/// Posts only the json field with no binary part, and playerid replaces the stored player as in
	/// SendBytesToCloud.
	/// </summary>
	public void LoadBytesFromCloud(int playerid, Action<WWW> onRequestComplete = null)
	{
		string url = GetBackendURL("cloudsave/load.php");
		
        JsonObject parameters = GetValidatedParameters();
        parameters["player"] = playerid;
		
		WWWForm form = new WWWForm();
		form.AddField("json", parameters.ToString());
		this.Request( url, form, onRequestComplete );
	}


    /// <summary>
    /// Clears the previous gifts even when the reply has none. Values that fail int or float
    /// parsing are skipped, and an error partway through keeps what was already parsed and logs.
    /// </summary>
    private void ParseGifts( JsonObject json) {

        giftInts.Clear();
        giftFloats.Clear();
        giftStrings.Clear();

        if (!json.ContainsKey("gifts"))
        {
            return;
        }

        JsonObject giftObj = (JsonObject)json["gifts"];
        try {
            if (giftObj.ContainsKey("ints")) {
                JsonObject intsObj = (JsonObject)giftObj["ints"];
                foreach (string key in intsObj.Keys) {
                    int val;
                    if (int.TryParse(intsObj[key].ToString(),out val)) {
                        giftInts[key] = val;
                    }
                }
            }

            if (giftObj.ContainsKey("floats")) {
                JsonObject floatsObj = (JsonObject)giftObj["floats"];

                foreach (string key in floatsObj.Keys) {
                    float val;
                    if (float.TryParse(floatsObj[key].ToString(),out val)) {
                        giftFloats[key] = val;
                    }
                }
            }

            if (giftObj.ContainsKey("strings")) {
                JsonObject stringsObj = (JsonObject)giftObj["strings"];

                foreach (string key in stringsObj.Keys) {
                    string val = stringsObj[key].ToString();
                    giftStrings[key] = val;
                }

            }

        } catch (Exception e) {
            Debug.LogError("Error while parsing gifts");
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Writes every pending gift to CloudPlayerPrefs, then clears them, so a second call gives
    /// nothing; it returns whether any gifts existed. Ints replace stored values, except icecreams,
    /// which go through ChangeInt.
    /// </summary>
    public bool GiveGifts() {
        bool hasGifts = giftInts.Count + giftFloats.Count + giftStrings.Count > 0;

        foreach (KeyValuePair<string, int> pair in giftInts)
        {
            //HACK: adding icecreams
            if (pair.Key == "icecreams") {
                CloudPlayerPrefs.Ptr().ChangeInt(pair.Key, pair.Value, 500);
            } else {
                CloudPlayerPrefs.Ptr().SetInt(pair.Key, pair.Value);
            }
        }

        foreach (KeyValuePair<string, float> pair in giftFloats)
        {
            CloudPlayerPrefs.Ptr().SetFloat(pair.Key, pair.Value);
        }

        foreach (KeyValuePair<string, string> pair in giftStrings)
        {
            CloudPlayerPrefs.Ptr().SetString(pair.Key, pair.Value);
        }

        giftInts.Clear();
        giftFloats.Clear();
        giftStrings.Clear();

        return hasGifts;
    }
	
	
	/// <summary>
	/// Posts the validated identity fields to login.php. On status ok it stores player and country
	/// ids in PlayerPrefs, parses gifts and sets IsLoggedIn. When the reply arrives, IsLoggingIn is
	/// cleared before anything else, and the result is reported through OnLogin.
	/// </summary>
	public void Login()
	{
        if (IsLoggingIn) {
            Debug.LogError("Already logging in!");
            return;
        }

        JsonObject parameters = GetValidatedParameters( null );

		string url = GetBackendURL("login.php");

        // Set before the request starts, so a call made while waiting is refused.
        IsLoggingIn = true;
        Debug.Log("Logging in to " + url);

        Request(url, parameters, www => {
            IsLoggingIn = false;
            try {
                // The outer catch handles exceptions outside the inner block, such as a throwing
                // OnLogin handler in the error branch. It logs the raw response and error.
                if (string.IsNullOrEmpty(www.error)) {
                    try {
                        JsonObject json = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(www.text);
                        string status = json["status"].ToString();
                        if (status == "ok") {
                            player_id = int.Parse(json["id"].ToString());
                            //Store the new player id
                            PlayerPrefs.SetInt("player_id",player_id);
                            country_id = int.Parse(json["country"].ToString());
                            PlayerPrefs.SetInt("country_id",country_id);

                            PlayerPrefs.Save();

                            ParseGifts(json);

                            IsLoggedIn = true;
                            Debug.Log("Login successful! Player id: " + player_id + " / " + GetDeviceIDString());

                            if (OnLogin != null) {
                                OnLogin ( true );
                            }
                        }
                        else {
                            Debug.LogError(json.ToString());

                            if (OnLogin != null) {
                                OnLogin ( false );
                            }
                        }
                    } catch (Exception e) {
                        Debug.LogError("Could not log in");
                        Debug.LogException(e);
                        if (OnLogin != null) {
                            OnLogin ( false );
                        }
                    }

                }
                else {
                    Debug.LogError(www.error);
                    if (OnLogin != null) {
                        OnLogin ( false );
                    }

                }
            } catch (Exception e) {
                Debug.LogException(e);
                if (www.text != null) {
                    Debug.Log("www response:");
                    Debug.Log(www.text);
                }
                if (!string.IsNullOrEmpty(www.error)) {
                    Debug.Log("www error:");
                    Debug.Log(www.error);
                }
                if (OnLogin != null) {
                    OnLogin ( false );
                }
            }
        } );

	}

	/// <summary>
	/// Needs a player id from Login; without one it logs and returns without calling
	/// onRequestComplete.
	/// </summary>
	public void PostScore( int gamemode, int score, Action<WWW> onRequestComplete = null  )
	{

        if (player_id <= 0) {
            Debug.LogError("Tried to post score but not logged in.");
            return;
        }

        // Only the player id, gamemode and score feed this hash.
        string scorehash = MD5(player_id + "<SCORE_SECRET>" + gamemode + "<SCORE_SALT>" + score );

        JsonObject parameters = new JsonObject();
        parameters["gamemode"] = gamemode;
        parameters["score"]    = score;
        parameters["scorehash"]= scorehash;

        string url = GetBackendURL("highscores/post.php");

        this.Request( url, parameters, onRequestComplete );
	}

    /// <summary>
    /// Goes to Unity's Social API instead of the backend, and leaderboard is the platform's
    /// leaderboard id.
    /// </summary>
    public void PostScoreNative(int score, string leaderboard, Action<bool> callback = null)
    {
        Social.ReportScore(score,leaderboard,callback);
    }


	public void HighscoresListJson( int gamemode, int start, int count, int country_id = 0, HighscoreType type = HighscoreType.ALLTIME, Action<WWW> onRequestComplete = null )
	{

        JsonObject parameters = new JsonObject();
		parameters["gamemode"] = gamemode;
		parameters["start"] = start;
		parameters["count"] = count;
		// game is also set later by GetValidatedParameters inside Request.
		parameters["game"] = game_id;

        // ALLTIME has no case and sends no time field.
        switch (type)
        {
            case HighscoreType.TODAY:
                parameters["time"] = "today";
                break;
            case HighscoreType.WEEK:
                parameters["time"] = "week";
                break;

        }

        // Zero or less means all countries, sent as country 0.
        if (country_id > 0)
        {
            parameters["country"] = country_id;
        }
        else
        {
            parameters["country"] = 0;
        }

		string url = GetBackendURL("highscores/list.php");

        this.Request(url, parameters, onRequestComplete);
	}

	/// <summary>
	/// Parses the reply into HighScoreValue rows. The callback gets the full list on status ok, or
	/// the rows parsed so far if parsing throws. A transport error or any other status produces no
	/// call.
	/// </summary>
	public void HighscoresList( int gamemode, int start, int count, int country_id = 0, HighscoreType type = HighscoreType.ALLTIME, Action<List<HighScoreValue>> onRequestComplete = null ) {
        this.HighscoresListJson(gamemode, start, count, country_id, type, www => {
            if (string.IsNullOrEmpty(www.error) && onRequestComplete != null)
            {
                List<HighScoreValue> scores = new List<HighScoreValue>();
                try
                {
                    JsonObject json = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(www.text);
                    if (json["status"].ToString() == "ok")
                    {
                        JsonArray scoresArray = (JsonArray)json["scores"];

                        foreach (JsonObject jsonScore in scoresArray)
                        {
                            HighScoreValue newScore = new HighScoreValue();
                            newScore.name = jsonScore["name"].ToString();
                            newScore.score = int.Parse(jsonScore["score"].ToString());
                            newScore.countryCode = int.Parse(jsonScore["country_id"].ToString());
                            newScore.rank = int.Parse(jsonScore["rank"].ToString());

                            scores.Add(newScore);
                        }

                        onRequestComplete(scores);
                    }

                }
                catch (Exception ex)
                {
                    Debug.LogError("Highscore list fetch error");
                    Debug.LogException(ex);
                    onRequestComplete(scores);
                }
            }
        });


	}

	/// <summary>
	/// Requests baseURL with GET and reports true only when there is no error and the body contains
	/// a fixed marker string.
	/// </summary>
	public void CheckInternetConnection( Action<bool> callback )
	{
        
		this.Request (baseURL, (WWWForm)null, www => {
            if( !string.IsNullOrEmpty(www.error)) {
                callback(false);
            } else if( www.text.Contains("SAMPLE STUDIO") ) {
                callback(true);
            } else {
                callback(false);
            }
        });
	}
	
    /// <summary>
    /// Numeric value of Unity's RuntimePlatform enum, sent as platform and mixed into the hash.
    /// </summary>
    public static int GetPlatformId() {

        return (int)Application.platform;
    }
	

	/// <summary>
	/// Hands hashing to MD5Helper, and is used for both the request hash and the score hash.
	/// </summary>
	public static string MD5( string strToEncrypt )
	{
		return MD5Helper.MD5.GetMd5String(strToEncrypt);
	}

}
