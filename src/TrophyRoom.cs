/*
 * Controls the trophy-room camera. On start it shows the button set matching Everyplay support,
 * computes horizontal scroll bounds from the background and fills the achievement points text.
 * Touch drags move the camera sideways, and a release starts a fling that decays. When not
 * dragging, the camera eases back inside the bounds, with a hard stop endSpacing beyond them. The
 * back button or Escape closes the achievement menu if it is open, and otherwise fades out and
 * loads the world map. Scrolling is ignored while that menu is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class TrophyRoom : MonoBehaviour {
    public GameObject achievementButton;
    public GameObject achievementMenu;
    public GameObject title;
    public TextMeshPro achievementProgressText;
    public GameObject buttonsWithEverplay;
    public GameObject buttonsWithoutEveryplay;
    public ScreenFade fade;
    public float endSpacing = 0.5f;
    public Renderer background;
	private float minX;
	private float maxX;
    private float camWidth;
	private Vector3 moveDelta = Vector3.zero;
    private bool scrolling;
    private Vector3 startPos;
    private Vector3 startMousePos;
	private float startTime;

	// Use this for initialization
	void Start () {
		if (Everyplay.IsSupported()){
			buttonsWithEverplay.SetActive(true);
			buttonsWithoutEveryplay.SetActive(false);
		}else{
			buttonsWithEverplay.SetActive(false);
			buttonsWithoutEveryplay.SetActive(true);
		}

        // Orthographic size times aspect is half the visible width, so the bounds keep the view
        // edges inside the background. Example: extents.x 10, size 5 and aspect 1.6 give camWidth
        // 8, minX -1.5 and maxX 1.5.
        camWidth = GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect;
        
        minX = -background.bounds.extents.x+camWidth + endSpacing;
        maxX = background.bounds.extents.x-camWidth - endSpacing;
        SetAchievementProgressText();
	}

    public void OnEveryPlay()
    {
        Everyplay.Show();
    }

    void SetAchievementProgressText()
    {
        // Loop throug all achievments and count the maximum and completed achievments
        if (achievementProgressText != null)
        {
            int currentAchievments = 0;
            int maxAchievments = 0;
            foreach (KeyValuePair<string, MyAchievement> KeyValue in AchievementManager.Ptr().GetAchievements())
            {

                // Totals achievement points rather than counts, so the label reads as earned
                // points over possible points.
                maxAchievments += KeyValue.Value.points;
                if (KeyValue.Value.IsCompleted())
                {
                    currentAchievments += KeyValue.Value.points;
                }
            }

            achievementProgressText.text = currentAchievments+"/"+maxAchievments;
        }
    }

    public void OnBackButton()
    {
        if (achievementMenu.activeInHierarchy)
        {
            HideCustomAchievementUI();
        }else
        {
            OpenWorldMap();
        }
    }

    public void OpenWorldMap()
    {
        fade.StartFade(new Color(0,0,0,0), Color.black,0,0.2f);
        StartCoroutine("ToWorldMap");
    }

    private IEnumerator ToWorldMap()
    {
        AchievementManager.Ptr().cam = null;		
        AsyncOperation async = Application.LoadLevelAsync("WorldMap");
        // Activation is held for 0.2 s so the 0.2 s fade to black finishes before the new scene
        // appears.
        async.allowSceneActivation = false;
        yield return new WaitForSeconds (0.2f);
        async.allowSceneActivation = true;
        yield return async;
    }


    void ShowCustomAchievementUI()
    {
        Vector3 centerPos = transform.localPosition;
        centerPos.x = 0;
        transform.localPosition = centerPos;
        achievementButton.SetActive(false);
        title.SetActive(false);
        achievementMenu.SetActive(true);
    }

    void HideCustomAchievementUI()
    {
        achievementButton.SetActive(true);
        title.SetActive(true);
        achievementMenu.SetActive(false);
    }
    public void OnAchievementButton()
    {
        if (!Social.localUser.authenticated)
        {
            // Authenticates first and opens the achievements screen only if that succeeds.
            Initializer.InitSocial(delegate (bool success) {
                if (success == true)
                {
                    Social.ShowAchievementsUI();
                }
                else
                {
                    Debug.LogError("Social authentication failed");
                }
            });
        }
        else
        {
            Social.ShowAchievementsUI();
        }
    }

	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackButton();
        }

        
        UpdateScroll();
	}

    void UpdateScroll()
    {
        if (achievementMenu.activeInHierarchy)
            return;

        if (!scrolling)
        {
            Vector3 v = transform.localPosition;
            if (v.x < minX)
            {
                // Targets 0.01 inside the bound so the eased position ends up back in range and
                // this branch stops firing; the fling is cancelled while easing.
                transform.localPosition = Vector3.Lerp(v, new Vector3(minX + 0.01f, 0, -5), Time.deltaTime * 8.0f);
				moveDelta = Vector3.zero;
            }else if (transform.localPosition.x > maxX)
            {
                transform.localPosition = Vector3.Lerp(v, new Vector3(maxX - 0.01f, 0, -5), Time.deltaTime * 8.0f);
				moveDelta = Vector3.zero;
            }else if(moveDelta.magnitude>0){
				// moveDelta acts as a velocity in units per second, shrinking toward zero by a
				// factor tied to frame time.
				transform.localPosition += moveDelta*Time.deltaTime;
				moveDelta = Vector3.Lerp(moveDelta,Vector3.zero,Time.deltaTime*10);
			}
        }
        Vector3 p = transform.localPosition;
        // Hard limit even mid-drag: with the example bounds the camera never goes past -2 or 2.
        if(p.x < minX-endSpacing)
        {
            p.x = minX - endSpacing;
            transform.localPosition = p;
        }else if (p.x > maxX+endSpacing)
        {
            p.x = maxX + endSpacing;
            transform.localPosition = p;
        }

    }


    void OnTouchBegan(MyTouch t)
    {
		if (achievementMenu.activeInHierarchy)
            return;
		
        scrolling = true;
		
		startPos = transform.position;
        startMousePos = t.position;
		startTime = Time.realtimeSinceStartup;

    }


	void OnTouchMoved (MyTouch t)
    {
		if (achievementMenu.activeInHierarchy)
            return;
		
        // Only the horizontal world-space offset from the touch start is used, and subtracting it
        // moves the view opposite to the finger so the content follows it.
        Vector3 targetPos = Camera.main.ScreenToWorldPoint(t.position) - Camera.main.ScreenToWorldPoint(startMousePos);
        targetPos.y = 0;
        targetPos.z = 0;
		transform.position = startPos - targetPos;

    }

    public void OnTouchEnded(MyTouch t)
    {
		if (achievementMenu.activeInHierarchy)
            return;
			
		float duration = Time.realtimeSinceStartup - startTime;
		Vector3 target  = Camera.main.ScreenToWorldPoint(t.position) - Camera.main.ScreenToWorldPoint(startMousePos);
		// Fling speed is the whole drag distance over its duration, negated: 3 units in 0.5 s
		// gives a moveDelta.x of -6.
		moveDelta = new Vector3(-target.x/duration,0,0);
        scrolling = false;

    }

}
