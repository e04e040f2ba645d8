/*
 * Runs the end-of-level score screen. OnLevelFinish saves level data, cloud icecream totals and
 * achievements. Start then queues delayed actions on one list so that the stars, the star base
 * squash, the balloon and base slide-outs, the rising buttons, the end of Everyplay recording and
 * the music follow a single timeline. Update advances that list every frame and counts the
 * icecream label up to the session total. The button handlers choose the next scene from the
 * current level number.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreMenu : MonoBehaviour {

    public tk2dSprite penguinSprite;

    public GameObject everyplayShareButton;

    public Transform base1;
    public Transform base2;
    public Transform base3;

    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public GameObject starBase;
    public GameObject starEffectPrefab;
    public GameObject balloonBase;

    public GameObject continueButton;
    public GameObject restartButton;
    public GameObject menuButton;
    public GameObject shareButton;

    public TMPro.TextMeshPro rating1Label;
    public TMPro.TextMeshPro rating2Label;
    public TMPro.TextMeshPro rating3Label;
    public TMPro.TextMeshPro icecreamCount;

    private int icecreamCountNumber = 0;

    private const float starDelay = 0.8f;
    private const float starAppearTime = 0.3f;
    private const float delayBetween = 0.8f;
    private const float endDelay = 1.3f;

    /// <summary>
    /// Update raises the displayed icecream count by one each time this timer reports true.
    /// </summary>
    private Timer icecreamTimer = new Timer(0.04f);
    
    private Vector3 camSize;

    public static ScoreMenu shared;

    /// <summary>
    /// Subscribers get the star count and key count from LevelManager once Start has built the
    /// animations.
    /// </summary>
    public static event System.Action<int,int> UpdateTile;

    static public void OnLevelFinish() {
        LevelManager.SaveLevelData();
        
        CloudPlayerPrefs.Ptr().ChangeInt("icecreams", Icecream.SessionIcecreams, 500);

        // The THREE_STARS1_SPECIAL achievement is only for a three-star rating on a level numbered
        // above 700.
        int rating = StarValues.GetRating();
        if(rating == 3) {
            AchievementManager.Ptr().GetAchievement("THREE_STARS1").Complete(true);
            if (LevelManager.currentLevel > 700) {
                AchievementManager.Ptr().GetAchievement("THREE_STARS1_SPECIAL").Complete(true);
            }
        }
        AchievementManager.Ptr().CheckAchievement("ICEWORLD_COMPLETE");


        CloudPlayerPrefs.Ptr().Save(true);
    }

    private void Start () {

        // Uses the atlas of the equipped in-app item, or DefaultPenguin when nothing is equipped.
        Inapp item = Inapp.GetEquippedInapp();
        string atlas = "DefaultPenguin";
        if(item != null)
            atlas = item.atlas;

        penguinSprite.SetSprite(atlas);

        DeltaTime.Resume ();
            
        ScoreMenu.shared = this;
        // Runs after shared is set, so the save and achievement work happens once per score screen
        // before any animation is queued.
        OnLevelFinish();
        
        // Size of the orthographic view in world units: width is orthographicSize times aspect
        // times 2, height is orthographicSize times 2. Later positions are fractions of this.
        camSize = new Vector3(GetComponent<Camera>().orthographicSize*GetComponent<Camera>().aspect*2, GetComponent<Camera>().orthographicSize*2, 0);

        // The first star always animates, whatever the rating. Its move starts at starDelay 0.8
        // and lasts starAppearTime 0.3, so StarEffect1 fires when it lands at 1.1 seconds.
        CreateStarAnimation(star1, 0);
        CreateStarBaseAnimation(0);

        ActionCallFunc acfStar1 = new ActionCallFunc(gameObject, "StarEffect1");
        DelayAction acfStar1Delayed = new DelayAction(acfStar1, starAppearTime + starDelay);

        actions.Add(acfStar1Delayed);

        // Base end time is 0.3 + 0.8 + 1.3 = 2.4 seconds, and each extra star adds delayBetween.
        // Example: rating 3 gives 2.4 + 0.8 + 0.8 = 4.0 seconds for the balloon, base, music and
        // end of recording, and 4.5 seconds for the buttons.
        float time = starAppearTime + starDelay + endDelay;

        int rating = StarValues.GetRating();
        if(rating >= 2) {   
            CreateStarAnimation(star2, delayBetween);
            ActionCallFunc acfStar2 = new ActionCallFunc(gameObject, "StarEffect2");
            // The effect times 1.13 + delay match the start of the star's scale pop in
            // CreateStarAnimation, not the end of its move.
            DelayAction acfStar2Delayed = new DelayAction(acfStar2, 1.13f + delayBetween);

            actions.Add(acfStar2Delayed);
        
            CreateStarBaseAnimation(delayBetween);
            time += delayBetween;
        }
     
        if(rating >= 3) {
            CreateStarAnimation(star3, 2*delayBetween);
            ActionCallFunc acfStar3 = new ActionCallFunc(gameObject, "StarEffect3");
            DelayAction acfStar3Delayed = new DelayAction(acfStar3, 1.13f + 2 * delayBetween);
            
            actions.Add(acfStar3Delayed);

            CreateStarBaseAnimation(2*delayBetween);
            time += delayBetween;
        }
    
        CreateBalloonTransition(time);
        CreateBaseTransition(time);
        // Button positions are chosen now, in Start. Everyplay is therefore still recording at
        // this point, because StopRecording only runs later at time.
        CreateButtonTransition(time + 0.5f);

        actions.Add(new DelayAction(new ActionCallFunc(gameObject, "StopRecording"), time));
        ActionCallFunc acfStartMusic = new ActionCallFunc(gameObject, "StartMusic");
        DelayAction acfStartMusicDelayed = new DelayAction(acfStartMusic, time);

        actions.Add(acfStartMusicDelayed);
        
        rating1Label.text = StarValues.star1.ToString();
        rating2Label.text = StarValues.star2.ToString();
        rating3Label.text = StarValues.star3.ToString();
        
        if(UpdateTile != null)
            UpdateTile(LevelManager.GetStarCount(),LevelManager.GetKeyCount());
    }

    /// <summary>
    /// Squashes the star base to 0.82 over 0.08 seconds and back to full size over 0.12 seconds. It
    /// starts at 1.1 + extraDelay, just as the matching star lands.
    /// </summary>
    void CreateStarBaseAnimation(float extraDelay) {
        float scaleTime = 0.08f;
        DelayTime dt1 = new DelayTime(starAppearTime + starDelay + extraDelay);
        ActionScaleTo ast1 = new ActionScaleTo(starBase, new Vector3(0.82f, 0.82f, 0.82f), scaleTime);
        ActionScaleTo ast2 = new ActionScaleTo(starBase, Vector3.one, scaleTime*1.5f);
        EaseSineOutAction ease1 = new EaseSineOutAction(ast1);
        EaseSineOutAction ease2 = new EaseSineOutAction(ast2);
        ActionSequence sequence1 = new ActionSequence();
        sequence1.AddAction(dt1);
        sequence1.AddAction(ease1);
        sequence1.AddAction(ease2);
        
        actions.Add(sequence1);
    }

    void CreateBaseTransition(float delayTime) {
        DelayTime dt1 = new DelayTime(delayTime);

        // Target x is the camera's x plus 13 percent of the view width. The base keeps its current
        // local y and z and slides there over 1.5 seconds.
        ActionMoveTo baseMove1 = new ActionMoveTo(starBase, new Vector3(transform.position.x + camSize.x*0.13f, starBase.transform.localPosition.y, starBase.transform.localPosition.z), 1.5f);
        EaseSineOutAction ease1 = new EaseSineOutAction(baseMove1);

        ActionSequence sequence1 = new ActionSequence();
              
        sequence1.AddAction(dt1);
        sequence1.AddAction(ease1);
        
        actions.Add(sequence1);
    }
    
    /// <summary>
    /// Move and scale are separate delayed actions that run at the same time. The balloon drifts to
    /// 35 percent of the view width left of the camera at z 5 while shrinking to 0.9 over 1.2
    /// seconds.
    /// </summary>
    void CreateBalloonTransition(float delayTime) {
        ActionMoveTo s2 = new ActionMoveTo(balloonBase, new Vector3(transform.position.x - camSize.x*0.35f, transform.position.y, 5), 1.2f);
        EaseSineInOutAction ease2 = new EaseSineInOutAction(s2);
        DelayAction delay2 = new DelayAction(ease2, delayTime);
        
        ActionScaleTo s3 = new ActionScaleTo(balloonBase, new Vector3(0.9f, 0.9f, 0.9f), 1.2f);
        EaseSineInOutAction ease3 = new EaseSineInOutAction(s3);
        DelayAction delay3 = new DelayAction(ease3, delayTime);
        
        actions.Add(delay2);
        actions.Add(delay3);
    }

    /// <summary>
    /// Two parallel tracks. The first slides the star to local x and y of zero after starDelay +
    /// extraDelay. The second waits 1.13 + extraDelay, then pops the scale to 1.4 over 0.13 seconds
    /// and bounces back to 1 over 0.36 seconds.
    /// </summary>
    void CreateStarAnimation(GameObject star, float extraDelay) {
        ActionMoveTo asm1 = new ActionMoveTo(star, new Vector3(0, 0, star.transform.localPosition.z), starAppearTime);
        EaseOutAction easeOut1 = new EaseOutAction(asm1, 1);
        DelayAction dc1 = new DelayAction(easeOut1, starDelay + extraDelay);
        
        actions.Add(dc1);

        DelayTime dt = new DelayTime(1.13f + extraDelay);
        ActionScaleTo asm2 = new ActionScaleTo(star, new Vector3(1.4f, 1.4f, 1.4f), 0.13f);
        ActionScaleTo asm3 = new ActionScaleTo(star, Vector3.one, 0.36f);
        EaseSineOutAction ease1 = new EaseSineOutAction(asm2);
        EaseBounceOutAction ease2 = new EaseBounceOutAction(asm3);
        ActionSequence scale1 = new ActionSequence();
        scale1.AddAction(dt);
        scale1.AddAction(ease1);
        scale1.AddAction(ease2);
        
        actions.Add(scale1);
    }

    /// <summary>
    /// Each StarEffect hides the matching empty base, plays sparkles at its spot and plays the star
    /// sound for that star number. Delayed ActionCallFunc entries call these by name, so renaming
    /// one breaks its timeline call.
    /// </summary>
    public void StarEffect1()
    {
        base1.GetComponent<Renderer>().enabled = false;
        ParticleManager.Sparkle.ScoreEffect(base1.position);
        SoundManager.Ptr().StarSound(1);
    }

    public void StarEffect2()
    {
        base2.GetComponent<Renderer>().enabled = false;
        ParticleManager.Sparkle.ScoreEffect(base2.position);
        SoundManager.Ptr().StarSound(2);
    }

    public void StarEffect3()
    {
        base3.GetComponent<Renderer>().enabled = false;
        ParticleManager.Sparkle.ScoreEffect(base3.position);
        SoundManager.Ptr().StarSound(3);
    }

    void CreateStarEffect(Transform pos) {
    }
    
    void CreateButtonTransition(float delayTime) {
        float moveOffset = 2.15f;
        // Uses the same target as CreateBaseTransition, so the buttons line up under the star base
        // after it slides.
        Vector3 finalDestination = new Vector3(transform.position.x+camSize.x*0.13f, starBase.transform.localPosition.y, starBase.transform.localPosition.z);

        // Buttons start 7 units below and spring up to 1.85 below the target. Example: with a
        // target x of 3, continue ends at 5.15, restart at 3, menu at 0.85 and share at 0.55.
        continueButton.transform.localPosition = new Vector3(finalDestination.x+moveOffset, finalDestination.y-7, finalDestination.z);
        restartButton.transform.localPosition =  new Vector3(finalDestination.x, finalDestination.y-7, finalDestination.z);

        GameObject activeEndButton = menuButton;
        // While Everyplay is recording, the share button takes the left slot in place of the menu
        // button.
        if(Everyplay.IsRecording())
            activeEndButton = shareButton;
        if(activeEndButton == menuButton)
            activeEndButton.transform.localPosition = new Vector3(finalDestination.x-moveOffset, finalDestination.y-7, finalDestination.z);
        else
            activeEndButton.transform.localPosition = new Vector3(finalDestination.x-moveOffset-camSize.x*0.02f, finalDestination.y-7, finalDestination.z);

    
        ActionMoveTo buttonMove1 = new ActionMoveTo(continueButton, new Vector3(finalDestination.x+moveOffset, finalDestination.y-1.85f, finalDestination.z), 0.9f);
        EaseElasticOutAction ease1 = new EaseElasticOutAction(buttonMove1, 0.5f);
        DelayAction delay1 = new DelayAction(ease1, delayTime);
  
        actions.Add(delay1);

        ActionMoveTo buttonMove2 = new ActionMoveTo(restartButton, new Vector3(finalDestination.x, finalDestination.y-1.85f, finalDestination.z), 1);
        EaseElasticOutAction ease2 = new EaseElasticOutAction(buttonMove2, 0.5f);
        DelayAction delay2 = new DelayAction(ease2, delayTime);

        actions.Add(delay2);

        // The share button's end x is shifted left by starAppearTime, 0.3, on top of the offset.
        float moveValue = finalDestination.x-moveOffset;
        if(activeEndButton == shareButton)
            moveValue -= starAppearTime;

        ActionMoveTo buttonMove3 = new ActionMoveTo(activeEndButton, new Vector3(moveValue, finalDestination.y-1.85f, finalDestination.z), 1.1f);
        EaseElasticOutAction ease3 = new EaseElasticOutAction(buttonMove3, 0.5f);
        DelayAction delay3 = new DelayAction(ease3, delayTime);

        actions.Add(delay3);
    }

    void StopRecording() {
        if(Everyplay.IsRecording()) {
            Everyplay.StopRecording();
        }
    }

    void ShareRecording() {
        Everyplay.SetMetadata("level", LevelManager.currentLevel);
        Everyplay.SetMetadata("icecreams", Icecream.SessionIcecreams);
        Everyplay.SetMetadata("stars", StarValues.GetRating());
        Everyplay.ShowSharingModal();
    }

    void Update () {
        BaseAction.UpdateActions(actions);
        // The count climbs one step per timer tick until it reaches SessionIcecreams. Example: 25
        // icecreams need 25 ticks.
        if(icecreamTimer.Update(DeltaTime.time)) {
            if(icecreamCountNumber < Icecream.SessionIcecreams) {
                icecreamCountNumber++;
                icecreamCount.text = icecreamCountNumber.ToString();
            }
        }
    }

    public void OnContinue() {
        // Levels numbered 1000 or higher return to PortalMenu, and all others return to WorldMap.
        if(LevelManager.currentLevel >= 1000) {
            Application.LoadLevel("PortalMenu");
        }
        else {
            Application.LoadLevel("WorldMap");
        }
    }

    public void OnRestart() {
        // Scene names come from the level number: below 100 loads level plus the number, 1000 and
        // above load special, and the rest load bonus plus the number, so level 150 loads
        // bonus150.
        if(LevelManager.currentLevel < 100)
            Application.LoadLevel("level" + LevelManager.currentLevel.ToString());
        else if(LevelManager.currentLevel >= 1000) {
            Application.LoadLevel("special");
        }
        else
            Application.LoadLevel("bonus" + LevelManager.currentLevel.ToString());
    }

    public void OnMenu() {
        if(LevelManager.currentLevel >= 1000) {
            Application.LoadLevel("PortalMenu");
        }
        else {
            Application.LoadLevel("WorldMap");
        }
    }

    public void StartMusic() {
        SoundManager.Ptr().ScoreMenuMusic();
    }

    public void PurchasePopup()
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Popups/ShopPopup");
        GameObject popupObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
        Popup pop = popupObject.GetComponent<Popup>();
        // Hands the popup this camera.
        pop.cam = this.GetComponent<Camera>();
    }

    public ShopItem shop_item;
    /// <summary>
    /// Filled in Start, emptied of nothing here, and advanced every frame by
    /// BaseAction.UpdateActions in Update.
    /// </summary>
    private List<BaseAction> actions = new List<BaseAction>();

    private bool wasRecording;

    private Vector3 balloonPos;
}
