/*
 * Runs the title screen. Awake sizes and places the background, parallax strips, title pieces,
 * buttons and penguin against this camera's view, then queues eased move and jump actions that
 * bring them in. Update advances those actions, scrolls the parallax and floats the title once a
 * short start delay has passed, and it also handles Escape and re-pins the title sides on resize.
 * On the first menu of a session, Init starts login and cloud loads whose callbacks run one-time
 * follow-up set-up. Settings and credits popups hide the buttons and call back by message name to
 * show them again, and LoadGame fades out and loads the next scene asynchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class MainMenu : MonoBehaviour
{
	public tk2dSprite titleBG;
	public Transform titleLeft;
	public Transform titleRight;
	public Transform titleText;
	public Transform parallax1;
	public Transform parallax2;
	public GameObject penguin;
	public GameObject playButton;
	public GameObject settingsBase;
	public GameObject facebookButton;
	public ScreenFade fade;
	
	/// <summary>
	/// Non-null while the sound menu is open. It blocks both Escape and a second opening.
	/// </summary>
	private GameObject soundMenu;
	/// <summary>
	/// Visible width and height of this camera in world units, computed once in Awake.
	/// </summary>
	private Vector3 camSize;
	/// <summary>
	/// Actions advanced each frame by BaseAction.UpdateActions. HideButtons empties it.
	/// </summary>
	private List<BaseAction> menuActions = new List<BaseAction>();
	private bool titleFloat;
	private Vector3 titlePosition;
	private float angle;
	/// <summary>
	/// Accumulated time. Nothing in menuActions or the parallax moves until it passes 0.2 s.
	/// </summary>
	private	float delay;
	private bool loading;
	/// <summary>
	/// Guard the two after-load set-ups so repeated cloud-load callbacks run each one at most once.
	/// </summary>
	private bool personal_init;
	private bool shared_init;
	public  static bool startWithFade = true;
	private	int screenWidth;
	private int screenHeight;
	private bool isFullscreen;
	
	/// <summary>
	/// Static, so it stays false when the menu scene is loaded again later in the same run, and
	/// Init's subscriptions and logins happen once.
	/// </summary>
	private static bool sessionFirstLaunch = true;

	private void Init()
	{
		if (sessionFirstLaunch)
		{
			sessionFirstLaunch = false;

			// After a successful login, loads personal cloud data unless
			// CloudPlayerPrefs.useGoogleSave is set.
			VelviTix.OnLogin += (success) =>
			{
				if (success && !CloudPlayerPrefs.useGoogleSave)
				{
					CloudPlayerPrefs.Ptr().LoadFromCloud();
				}
			};
			CloudPlayerPrefs.OnCloudLoad += OnCloudLoad;

			VelviTix.Ptr ().Login ();
			CloudPlayerPrefs.SharedPtr ().LoadFromCloud ();

			Initializer.InitAllIfNeeded();
			AchievementManager.Ptr();
			Localization.Ptr();
			UnityAdsHelper.InitIfNeeded();
		}		
	}
	
	private void Awake()
	{
		LevelManager.UnlockLevel(1);
		LevelManager.SetLevelPurchased(1);
		Application.targetFrameRate = 60;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.orientation = ScreenOrientation.AutoRotation;

		// Scales large screens down to 75%, for example 1920×1080 becomes 1440×810, fullscreen.
		if (Screen.currentResolution.width >= 1280)
		{
			Screen.SetResolution((int)(Screen.currentResolution.width * 0.75f), (int)(Screen.currentResolution.height * 0.75f), true);
		}
		// With orthographicSize 5 and aspect 1.5 this gives 15 by 10. SetParallax, SetBackground
		// and SetButtons all read camSize, so it must be set before they run.
		camSize = new Vector3(GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect * 2, GetComponent<Camera>().orthographicSize * 2, 0);
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		isFullscreen = Screen.fullScreen;
		SetParallax();
		SetBackground();
		SetButtons();
	}

	void OnCloudLoad(CloudPlayerPrefs prefs, bool success)
	{
		// Shared and personal loads take different branches, and each set-up runs at most once
		// because of its flag.
		if (prefs.IsShared())
		{
			InitAfterSharedLoad();
		}
		else
		{
			InitAfterPersonalLoad();
		}
	}

	void InitAfterPersonalLoad()
	{
		if (!personal_init)
		{
			personal_init = true;
			LoadOldSave();
			AchievementManager.Ptr ().SyncNativeAchievements ();
		}
	}

	void InitAfterSharedLoad()
	{
		if (!shared_init)
		{
			shared_init = true;
		}
	}

	private void Start()
	{
		// Adds a Reporter prefab only in debug builds, and only when the scene has none.
		if (Debug.isDebugBuild && FindObjectOfType<Reporter>() == null)
		{
			Instantiate(Resources.Load<GameObject>("Prefabs/Reporter"));
		}
		SoundManager.Ptr().PlayMenuMusic();
		
		if (startWithFade)
		{
			fade.StartFade(Color.black, new Color(0, 0, 0, 0), 0.1f, 0.4f);
		}
		
		LevelManager.UnlockStartLevels();

		Init();
	}
	
	private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
	{
		Debug.Log ("push:" + message);
	}

	/// <summary>
	/// paremeters[0] is the URL string and paremeters[1] the callback. The callback receives the
	/// response text only when there is no error and the text is not empty, and any exception it
	/// throws is logged.
	/// </summary>
	IEnumerator LoadOldSaveFromCloud(object[] paremeters)
	{
		string url = (string)(paremeters[0]);
		System.Action<string> response = (System.Action<string>)(paremeters[1]);

		WWW www = new WWW(url);
		yield return www;
		
		try
		{
			if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
			{
				response(www.text);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	void HandleOldSave(string xml)
	{
		try
		{
		
			// Cleared before parsing, so it is reset even when parsing later throws.
			CloudPlayerPrefs.Ptr().SetInt("LoadOldSaveNew", 0);


			bool somethingChanged = false;
			int keysUsable = 0;

			
			XMLNode rootNode = XMLParser.Parse(xml);
			
			XMLNodeList userDataAchs = rootNode.GetNodeList("hp_userdata>0>achievements>0>achievement");
			if (userDataAchs != null)
			{
				foreach(XMLNode n in userDataAchs)
				{
					string id = n.GetValue("@id");					
					CloudPlayerPrefs.Ptr().SetInt("ach_" + id, 1);
					somethingChanged = true;
				}		
			}
			
			XMLNodeList userDataLevels = rootNode.GetNodeList("hp_userdata>0>levels>0>level");
			if (userDataLevels != null)
			{
				int maxUnlockedLevel = 0;
				foreach(XMLNode n in userDataLevels)
				{
					// int.Parse throws on a missing or non-numeric attribute. Control then jumps
					// to the catch, and the remaining steps, Save included, are skipped.
					int levelNumber = int.Parse(n.GetValue("@n"));
					int rating = int.Parse(n.GetValue("@rating"));
					int key = int.Parse(n.GetValue("@key"));
					int purchased = 1;
					int locked = 0;

					// keysUsable counts imported levels whose key value is positive.
					if (key > 0)
					{
						keysUsable++;
					}

					if (levelNumber > maxUnlockedLevel)
					{
						maxUnlockedLevel = levelNumber;
					}
					
					// Every listed level is stored as unlocked and purchased, along with its
					// rating and key.
					CloudPlayerPrefs.Ptr().SetInt ("locked" + levelNumber, locked);
					CloudPlayerPrefs.Ptr ().SetInt("rating" + levelNumber, rating);
					CloudPlayerPrefs.Ptr ().SetInt("key" + levelNumber, key);
					CloudPlayerPrefs.Ptr ().SetInt("purchased" + levelNumber, purchased);
					
					somethingChanged = true;
				}
				
				//unlock next level also
				if (maxUnlockedLevel < 40)
				{
					// For example, a highest imported level of 12 unlocks level 13. A highest
					// level of 40 or more unlocks nothing extra.
					LevelManager.UnlockLevel(maxUnlockedLevel + 1);
				}
			}
						
			XMLNodeList inappsNode = rootNode.GetNodeList("hp_userdata>0>inapps>0>inapp");
			if (inappsNode != null)
			{
				foreach(XMLNode n in inappsNode)
				{
					string id = n.GetValue("@id");
					if (id == "SPECIAL_UNLOCK_ALL")
					{
						// Unlocks and purchases levels 41 through 49.
						for (int i=41; i<50; i++)
						{
							LevelManager.UnlockLevel(i);
							LevelManager.SetLevelPurchased(i);
						}
					}
					
					CloudPlayerPrefs.Ptr ().SetInt("inapp_" + id, 1);
					
					somethingChanged = true;
				}		
			}
			
			//icecreams
			XMLNode icecreamsNode = rootNode.GetNode("hp_userdata>0>icecreams>0");
			if (icecreamsNode != null)
			{
				int count = int.Parse(icecreamsNode.GetValue ("@count"));
				// Only raises the stored count, never lowers it. When no value is stored yet, the
				// comparison is against CloudPlayerPrefs.DefaultIcecreams.
				if (count > CloudPlayerPrefs.Ptr ().GetInt ("icecreams", CloudPlayerPrefs.DefaultIcecreams))
				{			
					CloudPlayerPrefs.Ptr ().SetInt ("icecreams", count);
					somethingChanged = true;
				}
			}

			if (somethingChanged)
			{
				CloudPlayerPrefs.Ptr().ChangeInt("icecreams", 1000, 500);
			}

			
			// Deducts 3, 5, 8, 10, 12 and 15 keys for levels 100 to 600 that are purchased, then
			// clamps at zero. For example, 10 keys with levels 100 and 200 purchased leaves 2, and
			// 4 keys with level 300 purchased leaves 0.
			if (LevelManager.IsLevelPurchased (100))
				keysUsable -= 3;
			
			if (LevelManager.IsLevelPurchased (200))
				keysUsable -= 5;
			
			if (LevelManager.IsLevelPurchased (300))
				keysUsable -= 8;
			
			if (LevelManager.IsLevelPurchased (400))
				keysUsable -= 10;

			if (LevelManager.IsLevelPurchased (500))
				keysUsable -= 12;

			if (LevelManager.IsLevelPurchased (600))
				keysUsable -= 15;
			
			if (keysUsable < 0)
				keysUsable = 0;
			
			// Runs after the level keys above are written and before keysUsable is stored and
			// everything is saved.
			LevelManager.ConvertUnlockedLevelsToPurchased();

			CloudPlayerPrefs.Ptr ().SetInt("keysUsable", keysUsable);

			CloudPlayerPrefs.Ptr().Save (true);
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	void LoadOldSave()
	{
	}
	
	private void ExitGame()
	{
		Application.Quit();
	}
	
	private void Update()
	{
		// Escape quits only when no sound menu is open and InfoPopup.shared is null or inactive.
		// When the shared SHOW_EXIT_AD value is 1, the quit happens in the ad callback whatever
		// the ad's result.
		if (Input.GetKeyDown(KeyCode.Escape) && soundMenu == null)
		{
			if ((InfoPopup.shared == null) ||  (!InfoPopup.shared.gameObject.activeInHierarchy))
			{
				if (CloudPlayerPrefs.SharedPtr().GetInt("SHOW_EXIT_AD", 0) == 1)
				{
					UnityAdsHelper.TryShowAd (delegate (UnityEngine.Advertisements.ShowResult result) {
						ExitGame ();
					});
				}
				else
				{
					ExitGame ();
				}
			}
		}
		
		delay += DeltaTime.time;
		if (delay > 0.2f)
		{
			BaseAction.UpdateActions(menuActions);
			UpdateParallax();
			
			if (titleFloat)
			{
				// The float runs at 2 rad per second with amplitude 0.13, one cycle about every
				// 3.14 s, around the position captured in StartTitleFloating.
				angle += DeltaTime.time * 2;
				titleText.localPosition = titlePosition + new Vector3(0f, Mathf.Sin(angle) * 0.13f, 0f);
			}
		}

		// On a resize only the two title sides are re-pinned. The other items keep the positions
		// computed from the Awake-time camSize.
		if (screenWidth != Screen.width || isFullscreen != Screen.fullScreen || screenHeight != Screen.height)
		{
			SetLeftRight();
		}
		
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		isFullscreen = Screen.fullScreen;
	}
	
	/// <summary>
	/// Called by name through Invoke once the title text has had time to slide in. The position at
	/// that moment becomes the float's centre.
	/// </summary>
	public void StartTitleFloating()
	{
		titleFloat = true;
		titlePosition = titleText.localPosition;
	}
	
	void SetButtons()
	{
		// Settings and share buttons start at local y -1.36, and ShowButtons moves them to +1.36.
		settingsBase.transform.localPosition = new Vector3(1.36f, -1.36f, settingsBase.transform.localPosition.z);
		facebookButton.transform.localPosition = new Vector3(-1.36f, -1.36f, facebookButton.transform.localPosition.z);
			
		Bounds bounds = playButton.GetComponent<Renderer>().bounds;
		// The play button starts below the view bottom by its own height. The penguin does the
		// same, placed 35% of the view width left of centre.
		playButton.transform.position = new Vector3(transform.position.x, transform.position.y- camSize.y * 0.5f - bounds.size.y, playButton.transform.position.z);
		bounds = penguin.GetComponentInChildren<Renderer>().bounds;

		penguin.transform.position = new Vector3(transform.position.x - camSize.x * 0.35f, transform.position.y - camSize.y * 0.5f - bounds.size.y, penguin.transform.position.z);

		ShowButtons(1.15f);
		
		PenguinJump();
	}
	
	void PlayButtonAnimation()
	{
	
	}
	
	public void ShowButtons(float delayTime)
	{
		// Each button waits delayTime, then moves for 0.8 s with elastic easing. The play button
		// ends 26% of the view height below centre.
		ActionMoveTo a1 = new ActionMoveTo(playButton, new Vector3(transform.position.x, transform.position.y- camSize.y * 0.26f, playButton.transform.position.z), 0.8f);
		EaseElasticOutAction e1 = new EaseElasticOutAction(a1, 0.65f);
		DelayAction d1 = new DelayAction(e1, delayTime);

		
		ActionMoveTo a2 = new ActionMoveTo(settingsBase, new Vector3(1.36f, 1.36f, settingsBase.transform.localPosition.z), 0.8f);
		EaseElasticOutAction e2 = new EaseElasticOutAction(a2, 0.65f);
		DelayAction d2 = new DelayAction(e2, delayTime);

		ActionMoveTo a3 = new ActionMoveTo(facebookButton, new Vector3(-1.36f, 1.36f, facebookButton.transform.localPosition.z), 0.8f);
		EaseElasticOutAction e3 = new EaseElasticOutAction(a3, 0.65f);
		DelayAction d3 = new DelayAction(e3, delayTime);

		menuActions.Add(d1);
		menuActions.Add(d2);
		menuActions.Add(d3);
	}

	void PenguinJump()
	{
		float jumpTime = 0.5f;
		// The penguin jumps after 0.56 s to 2% of the view height below centre. The arc is 80% of
		// the view height tall and lasts 0.5 s.
		ActionJumpTo a1 = new ActionJumpTo(penguin, new Vector3(transform.position.x, transform.position.y - camSize.y * 0.02f, penguin.transform.position.z), camSize.y * 0.8f, jumpTime);
		EaseSineOutAction e = new EaseSineOutAction(a1);
		DelayAction d = new DelayAction(e, 0.56f);
		menuActions.Add(d);
	}

	void SetParallax()
	{
		// Both strips use parallax1's bounds and are scaled uniformly so their width matches the
		// view. With a view 15 wide and a strip 5 wide the scale is 3. One strip starts at the
		// left edge and the other at the right edge, both along the top.
		Bounds bounds = parallax1.GetComponent<Renderer>().bounds;
		parallax1.position = new Vector3(transform.position.x - camSize.x * 0.5f, transform.position.y + camSize.y * 0.5f, parallax1.position.z);
		parallax1.localScale = new Vector3(camSize.x / bounds.size.x, camSize.x / bounds.size.x, 1);
		parallax2.position = new Vector3(transform.position.x + camSize.x * 0.5f, transform.position.y + camSize.y * 0.5f, parallax1.position.z);
		parallax2.localScale = new Vector3(camSize.x / bounds.size.x, camSize.x / bounds.size.x, 1);
	}

	void UpdateParallax()
	{
		parallax1.position += (new Vector3(0.8f, 0, 0) * DeltaTime.time);
		parallax2.position += (new Vector3(0.8f, 0, 0) * DeltaTime.time);

		// Strips scroll right at 0.8 units per second. A strip that passes the right edge jumps
		// back two view widths: with the view centred on 0 and 15 wide, x 7.6 becomes -22.4.
		if (parallax1.position.x > transform.position.x + camSize.x * 0.5f )
		{
			parallax1.position = new Vector3(parallax1.position.x - camSize.x * 2, parallax1.position.y, parallax1.position.z);
		}
		if (parallax2.position.x > transform.position.x + camSize.x * 0.5f )
		{
			parallax2.position = new Vector3(parallax2.position.x - camSize.x * 2, parallax2.position.y, parallax2.position.z);
		}
	}

	void SetLeftRight()
	{
		// Recomputes the view size from the camera as it is now instead of using camSize, because
		// the aspect can change with a resize.
		Vector3 camSize = new Vector3(GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect * 2, GetComponent<Camera>().orthographicSize * 2, 0);
		titleLeft.position = new Vector3(transform.position.x - camSize.x * 0.5f - 0.02f, transform.position.y - camSize.y * 0.5f, titleLeft.position.z);
		titleRight.position = new Vector3(transform.position.x + camSize.x * 0.5f + 0.02f, transform.position.y - camSize.y * 0.5f, titleRight.position.z);
	}

	void SetBackground()
	{
		Bounds bounds = titleBG.GetUntrimmedBounds();
		titleBG.transform.localPosition = new Vector3(transform.position.x, transform.position.y- camSize.y * 0.5f, titleBG.transform.localPosition.z);
		// The background is scaled so that its untrimmed width is twice the view width. It is
		// centred horizontally on the view's bottom edge.
		float ratio = camSize.x * 2 / bounds.size.x;
		titleBG.scale = new Vector3(ratio, ratio, 1);

		bounds = titleLeft.GetComponent<Renderer>().bounds;

		// Each side starts one of its own widths outside its edge and slides in over 0.8 s.
		titleLeft.position = new Vector3(transform.position.x - camSize.x * 0.5f - bounds.size.x, transform.position.y - camSize.y * 0.5f, titleLeft.position.z);
		ActionMoveTo a1 = new ActionMoveTo(titleLeft.gameObject, new Vector3(transform.position.x - camSize.x * 0.5f, transform.position.y - camSize.y * 0.5f, titleLeft.position.z), 0.8f);
		EaseSineOutAction e1 = new EaseSineOutAction(a1);
		menuActions.Add(e1);
		
		bounds = titleRight.GetComponent<Renderer>().bounds;

		titleRight.position = new Vector3(transform.position.x + camSize.x * 0.5f + bounds.size.x, transform.position.y - camSize.y * 0.5f, titleRight.position.z);
		ActionMoveTo a2 = new ActionMoveTo(titleRight.gameObject, new Vector3(transform.position.x + camSize.x * 0.5f, transform.position.y - camSize.y * 0.5f, titleRight.position.z), 0.8f);
		e1 = new EaseSineOutAction(a2);
		menuActions.Add(e1);

		bounds = titleText.GetComponentInChildren<Renderer>().bounds;
		
		// The title text starts 1.1 of its heights above the top edge and slides there over 1 s.
		// The same 1 s delay is passed to Invoke to start the float.
		titleText.position = new Vector3(transform.position.x, transform.position.y + camSize.y * 0.5f + bounds.size.y * 1.1f, titleText.position.z);

		float textDelay = 1f;
		ActionMoveTo a3 = new ActionMoveTo(titleText.gameObject, new Vector3(transform.position.x, transform.position.y + camSize.y * 0.5f, titleText.position.z), textDelay);

		EaseElasticOutAction a = new EaseElasticOutAction (a3, 0.5f);
		menuActions.Add(a);
		
		Invoke("StartTitleFloating", textDelay);
	}
	
	public void LoadGame()
	{
		// The loading flag stops a second tap from starting another fade and load.
		if (!loading)
		{
			CloudPlayerPrefs.Ptr();

			loading = true;
			fade.StartFade(new Color(0, 0, 0, 0), Color.black, 0f, 0.2f);
			StartCoroutine("LoadMap");
		}
	}
	
	public void OpenFacebook()
	{
		FacebookOpener.OpenFacebook();
	}

	public void HideButtons()
	{
		// Dropping every queued action, unfinished slides included, keeps them from moving the
		// buttons against the hide moves.
		menuActions.Clear();

		settingsBase.GetComponent<SettingsRollup>().ToggleSettings();

		ActionMoveTo a1 = new ActionMoveTo(playButton, new Vector3(transform.position.x, transform.position.y-camSize.y * 0.7f, playButton.transform.position.z), 0.2f);
		EaseSineInAction e1 = new EaseSineInAction(a1);
		
		ActionMoveTo a2 = new ActionMoveTo(settingsBase, new Vector3(1.36f, -2.36f, settingsBase.transform.localPosition.z), 0.2f);
		EaseSineInAction e2 = new EaseSineInAction(a2);
		
		ActionMoveTo a3 = new ActionMoveTo(facebookButton, new Vector3(-1.36f, -2.36f, facebookButton.transform.localPosition.z), 0.2f);
		EaseSineInAction e3 = new EaseSineInAction(a3);

		menuActions.Add(e1);
		menuActions.Add(e2);
		menuActions.Add(e3);

		Debug.Log ("hide buttons");
	}

	public void OpenSoundMenu()
	{
		if (soundMenu == null)
		{
			fade.StartFade(new Color(0.1f, 0.05f, 0.2f, 0), new Color(0.1f, 0.05f, 0.2f, 0.5f), 0f, 0.1f);

			HideButtons();
			
			
			// The popup is placed one view height above this camera at z -4. It gets the name
			// CloseSoundMenu to send back when it closes.
			soundMenu = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/SoundMenu"), Vector3.zero, Quaternion.identity);

			SoundMenu sm = soundMenu.GetComponent<SoundMenu>();
			sm.closeTarget = gameObject;
			sm.closeFunction = "CloseSoundMenu";
			soundMenu.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + camSize.y, -4f);
		}
	}
	
	public void CloseSoundMenu()
	{
		if (soundMenu != null)
		{
			// Cleared first so Escape and reopening work again.
			soundMenu = null;
			fade.StartFade(new Color(0.1f, 0.05f, 0.2f, 0.5f), new Color(0.1f, 0.05f, 0.2f, 0), 0f, 0.1f);
			ShowButtons(0.2f);
		}
	}
	
	public void OpenCredits()
	{
		fade.StartFade(new Color(0.1f, 0.05f, 0.2f, 0f), new Color(0.1f, 0.05f, 0.2f, 0.5f), 0f, 0.1f);
		HideButtons();
		
		// Same layout as the sound menu, with CloseCredits as the message to send back.
		GameObject info = Instantiate(Resources.Load<GameObject>("Prefabs/Popups/InfoPopup")) as GameObject;
		info.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + camSize.y, -4f);
		InfoPopup ins = info.GetComponent<InfoPopup>();
		ins.closeTarget = gameObject;
		ins.closeFunction = "CloseCredits";
	}
	
	public void CloseCredits()
	{
		fade.StartFade(new Color(0.1f, 0.05f, 0.2f, 0.5f), new Color(0.1f, 0.05f, 0.2f, 0), 0f, 0.1f);
		ShowButtons(0.2f);
	}
	
	IEnumerator LoadCredits()
	{
		Debug.Log("start load");
		AsyncOperation async = Application.LoadLevelAsync("credits");
		// The scene loads in the background, but activation is held until at least 0.3 s have
		// passed.
		async.allowSceneActivation = false;

		yield return new WaitForSeconds(0.3f);
		async.allowSceneActivation = true;
		yield return async;
	}

	IEnumerator LoadMap()
	{
		string sceneName = "WorldMap";
		// show_intro defaults to 1, so the first play goes to intro1 and clears the flag. Later
		// plays go to WorldMap.
		if (CloudPlayerPrefs.Ptr ().GetInt ("show_intro", 1) > 0)
		{
			sceneName = "intro1";
			CloudPlayerPrefs.Ptr ().SetInt ("show_intro", 0);
		}

		AsyncOperation async = Application.LoadLevelAsync(sceneName);
		async.allowSceneActivation = false;
		
		yield return new WaitForSeconds(0.3f);
		async.allowSceneActivation = true;
		yield return async;
	}
	
	void AdClickiOS()
	{
		string url = "https://itunes.apple.com/us/app/hopping-penguin-ice-cream/idAPP_STORE_ID";
		// Opens a fixed store page through Application.OpenURL.
		Application.OpenURL(url);
	}
	
	void AdClickAndroid()
	{
		string url = "https://play.google.com/store/apps/details?id=PLAY_STORE_PACKAGE_ID";
		Application.OpenURL(url);
	}
}
