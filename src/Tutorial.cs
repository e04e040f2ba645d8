/*
 * Plays an animated how-to-play panel. It slides in from above the camera view, builds a penguin
 * from the equipped skin and repeats a demo move chosen by tutorialID (1, 2, 3 or 5), with a hand
 * sprite and an expanding circle marking each tap. Animations are action objects held in three
 * lists that Update advances: baseActions for the panel, text and close button, djActions for the
 * double-jump pickup, and actions for the current jump. A per-ID state machine driven by
 * penguinStateTimer decides when each jump starts, when animations switch and when the penguin
 * lands. CloseTutorial, reached from Escape or from outside, starts the player's run, slides the
 * panel down and destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Scrolled left and wrapped by UpdateGround; tutorial 3 reads groundParts[0].y for its jump
	/// target, so the list needs at least one entry there.
	/// </summary>
	public List<Transform> groundParts = new List<Transform>();
	public tk2dSprite hand;
	public Transform circle;
	/// <summary>
	/// Half-width and half-height of the orthographic view; camSize.y * 2 is one full screen
	/// height, used to park the panel above or below the view.
	/// </summary>
	Vector3 camSize;
	/// <summary>
	/// Local position copied from playerPlace; the jumps in tutorials 1, 2 and 5 start and land
	/// here.
	/// </summary>
	Vector3 penguinStart;

	Animator penguinAnimator;
	GameObject penguin;
	public GameObject closeButton;
	public GameObject textInfo;
	public Transform playerPlace;

	/// <summary>
	/// Placeholders until CreateHandAnimation looks up "hand1" and "hand2"; hand2 is shown at the
	/// tap and hand1 once it is released.
	/// </summary>
	int hand1ID = 0;
	int hand2ID = 1;

	public GameObject leftAnchor;
	public GameObject rightAnchor;
	public GameObject doubleJump;
	public int tutorialID = 1;


	public bool overrideSize = false;

	/// <summary>
	/// Either +1 or -1, flipped on each wall landing in tutorial 3; it sets the jump target side,
	/// the sprite mirroring and the smoke offsets.
	/// </summary>
	int penguinJumpDirection = 1;

	/// <summary>
	/// Seconds spent in the current state; reset when a jump starts and when the penguin lands.
	/// </summary>
	float penguinStateTimer = 0.0f;
	TutorialState penguinState = TutorialState.READY;

	/// <summary>
	/// Until this passes 0.6 s (0.2 s in tutorial 3) the demo waits and the ground scrolls at 0.3
	/// speed.
	/// </summary>
	float startDelay = 0.0f;
	bool close = false;
	/// <summary>
	/// Tutorial 5 only: false sends FALLING into the second jump, and true sends it into landing.
	/// </summary>
	bool doublejump = false;

	/// <summary>
	/// Its Update result gates each smoke puff while the penguin waits or slides.
	/// </summary>
	Timer particleTimer = new Timer(0.12f);

	List<BaseAction> baseActions = new List<BaseAction>();
	List<BaseAction> djActions = new List<BaseAction>();
	List<BaseAction> actions = new List<BaseAction>();

	/// <summary>
	/// camSize must be set before the panel is positioned and before ShowTutorial and CloseTutorial
	/// use it, and the penguin must exist before the state updates run.
	/// </summary>
	void Start ()
	{
		closeButton.SetActive(false);		
		leftAnchor.SetActive(false);
		rightAnchor.SetActive(false);
		camSize = new Vector3(Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize, 0);
		// Starts one screen height above centre, so ShowTutorial's move to y = 0 slides the panel
		// down into view.
		transform.localPosition = new Vector3(0.0f, camSize.y * 2, transform.localPosition.z);
		LoadTutorialPenguin();
		CreateHandAnimation();	
		ShowTutorial();

		if(tutorialID == 3)
		{
			// A timer already past tutorial 3's 0.65 s delay makes the first wall jump start on
			// the first update.
			penguinStateTimer = 10;
		}
		if(tutorialID == 5)
		{
			SetDoubleJump();
		}
	}
	
	/// <summary>
	/// Counts from Start even after closing; the close button pops in once it reaches 3 s.
	/// </summary>
	float closeTimer  = 0.0f;

	void Update ()
	{
		closeTimer+=DeltaTime.time;

		// Once the button is active this test fails, so the pop-in is queued only a single time
		// while it stays active.
		if(closeTimer >= 3.0f && closeButton.activeInHierarchy == false)
		{
			closeButton.SetActive(true);
				closeButton.transform.localScale = Vector3.one*0.1f;
			ActionScaleTo closeScaleTo = new ActionScaleTo(closeButton, Vector3.one*0.75f, 0.5f);
			EaseElasticOutAction closeScaleEE = new EaseElasticOutAction(closeScaleTo, 0.4f);
			baseActions.Add(closeScaleEE);
		}

		if(!close)
		{
			startDelay += DeltaTime.time;

			if(Input.GetKeyDown(KeyCode.Escape))
			{
				CloseTutorial();
			}

			// && binds tighter than ||, so this reads startDelay > 0.6 or (tutorial 3 and
			// startDelay > 0.2); at startDelay 0.3 only tutorial 3 runs.
			if(startDelay > 0.6f || tutorialID == 3 && startDelay > 0.2f)
			{
				penguinStateTimer += DeltaTime.time;

				if(tutorialID == 1)
				{
					UpdateTutorial1();					
				}
				else if(tutorialID == 2)
				{
					UpdateTutorial2();
				}
				else if(tutorialID == 3)
				{
					UpdateTutorial3();
				}
				else if(tutorialID == 5)
				{
					UpdateTutorial5();
				}

				// The jump and pickup actions advance only while the panel is open and past the
				// start delay; tutorial 3 shows a wall, so its ground is never scrolled.
				BaseAction.UpdateActions(djActions);
				BaseAction.UpdateActions(actions);
				if(tutorialID != 3)UpdateGround(1);
			}
			else
			{
				if(tutorialID != 3)UpdateGround(0.3f);
			}
		}

		// Runs even after closing, because baseActions carries the slide-out move.
		BaseAction.UpdateActions(baseActions);

	}

	void OnTouchBegan(MyTouch t)
	{
	}

	/// <summary>
	/// Clearing baseActions first stops any slide-in or pop-in still running from fighting the
	/// slide-out; the 0.3 s move matches the 0.3 s destroy delay.
	/// </summary>
	public void CloseTutorial()
	{
		leftAnchor.SetActive(true);
		rightAnchor.SetActive(true);
		close = true;		
		Player.shared.StartRun();
		
		baseActions.Clear();

		ActionMoveTo moveTo = new ActionMoveTo(this.gameObject, new Vector3(0.0f, -camSize.y * 2.0f, transform.localPosition.z), 0.3f);
		EaseSineOutAction es = new EaseSineOutAction(moveTo);
		baseActions.Add(es);

		GameObject.Destroy(this.gameObject, 0.3f);
		
		ParticleManager.Smoke.RemoveAllParticles();
	}

	/// <summary>
	/// Single jump in place: READY, then JUMPING, then FALLING, then RUNNING. RUNNING has no branch
	/// here, so the jump is shown once and the penguin then keeps hopping.
	/// </summary>
	void UpdateTutorial1()
	{
		float handShowDelay = 0.425f;
		float jumpDuration = 0.8f;
		float jumpHeight = 0.83f;

		if(penguinState == TutorialState.READY && penguinStateTimer >= handShowDelay)
		{
			penguinState = TutorialState.JUMPING;
			penguinStateTimer = 0.0f;
			penguinAnimator.Play("jumpAnim");

			// The target is penguinStart, so the arc lands where it began; the jump waits 0.017 s
			// behind DelayAction.
			ActionJumpTo jumpTo = new ActionJumpTo(penguin, penguinStart, jumpHeight, jumpDuration);
			DelayAction delay = new DelayAction(jumpTo, 0.017f);

			actions.Clear();
			actions.Add(delay);

			hand.spriteId = hand2ID;
			circle.GetComponent<tk2dSprite>().color = Color.white;
			circle.localScale = Vector3.one;

			// With a 0.8 s jump the circle grows from 1 to 2 over 0.4 s and fades over 0.24 s
			// starting at 0.16 s, so both finish at 0.4 s.
			ActionScaleTo scaleTo = new ActionScaleTo(circle.gameObject, Vector3.one*2.0f, jumpDuration*0.5f);			
			ActionFadeTo alphaTo = new ActionFadeTo(circle.gameObject, 0.0f, jumpDuration*0.3f);
			DelayAction delay2 = new DelayAction(alphaTo, jumpDuration*0.2f);
			actions.Add(scaleTo);
			actions.Add(delay2);
		}
		else if(penguinState == TutorialState.READY)
		{
			if(particleTimer.Update(DeltaTime.time))
			{
				// Puffs start at the penguin's feet. sin(rand) lies in [-1, 1], so each drifts
				// left with x in [-2.5, -0.5] and y in [-0.3, 0.3].
				Vector3 pos = penguin.transform.position;
				pos.x-=0.166f;
				pos.y-=0.5f;
				pos.z-=0.1f;

				Vector3 move = Vector3.zero;
				float rand = UnityEngine.Random.Range(0.0f, Mathf.PI*2.0f);
				move.x = -1.5f+Mathf.Sin(rand);
				move.y = Mathf.Sin(rand)*0.3f;

				ParticleManager.Smoke.SpawnRandomSmoke(pos, move, 0.0f, 0.75f);
			}
		}
		else if(penguinState == TutorialState.JUMPING)
		{
			// With the 0.8 s jump the hand lifts at 0.24 s, the fall animation starts at the 0.4 s
			// apex and landing comes at 0.8 s.
			if(penguinStateTimer >= jumpDuration*0.3f && hand.spriteId != hand1ID)
			{
				hand.spriteId = hand1ID;
			}
			
			if(penguinStateTimer >= jumpDuration*0.5f)
			{
				penguinState = TutorialState.FALLING;
				penguinAnimator.Play("fallAnim");
			}
		}
		else if(penguinState == TutorialState.FALLING && penguinStateTimer >= jumpDuration)
		{
			penguinState = TutorialState.RUNNING;
			penguinStateTimer = 0.0f;

			Vector3 pos = penguin.transform.position;
			ParticleManager.Smoke.JumpEffect(new Vector3(pos.x-0.166f, pos.y-0.5f,pos.z), 0.0f);
			penguinAnimator.Play("hopAnim");
		}
	}

	/// <summary>
	/// Same one-time jump as tutorial 1, but higher (1.5) and longer (1.265 s), with a 0.8 s wait
	/// before it starts.
	/// </summary>
	void UpdateTutorial2()
	{
		float handShowDelay = 0.8f;
		float jumpDuration = 1.265f;
		float jumpHeight = 1.5f;

		if(penguinState == TutorialState.READY && penguinStateTimer >= handShowDelay)
		{
			penguinState = TutorialState.JUMPING;
			penguinStateTimer = 0.0f;
			penguinAnimator.Play("jumpAnim");
			hand.spriteId = hand2ID;

			ActionJumpTo jumpTo = new ActionJumpTo(penguin, penguinStart, jumpHeight, jumpDuration);
			DelayAction delay = new DelayAction(jumpTo, 0.017f);

			actions.Clear();
			actions.Add(delay);

			// The circle appears at 1.2 scale when the jump starts; after 0.55 × 1.265 ≈ 0.70 s it
			// grows and fades together over ≈ 0.19 s.
			circle.GetComponent<tk2dSprite>().color = Color.white;
			circle.localScale = Vector3.one*1.2f;

			ActionScaleTo scaleTo = new ActionScaleTo(circle.gameObject, Vector3.one*2.0f, jumpDuration*0.15f);
			DelayAction scaleDelay = new DelayAction(scaleTo, jumpDuration*0.55f);
			ActionFadeTo alphaTo = new ActionFadeTo(circle.gameObject, 0.0f, jumpDuration*0.15f);
			DelayAction alphaDelay = new DelayAction(alphaTo, jumpDuration*0.55f);
			actions.Add(scaleDelay);
			actions.Add(alphaDelay);
		}
		else if(penguinState == TutorialState.READY)
		{
			if(particleTimer.Update(DeltaTime.time))
			{
				Vector3 pos = penguin.transform.position;
				pos.x-=0.166f;
				pos.y-=0.5f;
				pos.z-=0.1f;

				Vector3 move = Vector3.zero;
				float rand = UnityEngine.Random.Range(0.0f, Mathf.PI*2.0f);
				move.x = -1.5f+Mathf.Sin(rand);
				move.y = Mathf.Sin(rand)*0.3f;

				ParticleManager.Smoke.SpawnRandomSmoke(pos, move, 0.0f, 0.75f);
			}
		}
		else if(penguinState == TutorialState.JUMPING)
		{		
			// At the apex (≈ 0.63 s) the hand lifts and the fall animation begins together, with
			// no earlier release as in tutorial 1.
			if(penguinStateTimer >= jumpDuration*0.5f)
			{
				hand.spriteId = hand1ID;
				penguinState = TutorialState.FALLING;
				penguinAnimator.Play("fallAnim");
			}
		}
		else if(penguinState == TutorialState.FALLING && penguinStateTimer >= jumpDuration)
		{
			penguinState = TutorialState.RUNNING;
			penguinStateTimer = 0.0f;
			penguinAnimator.Play("hopAnim");

			Vector3 pos = penguin.transform.position;
			ParticleManager.Smoke.JumpEffect(new Vector3(pos.x-0.166f, pos.y-0.5f, pos.z), 0.0f);
		}
	}

	/// <summary>
	/// Endless wall-jump loop: SLIDING, then JUMPING, then FALLING, then SLIDING again, with the
	/// side alternating each time. The target is recomputed every frame but is only used when a
	/// jump starts.
	/// </summary>
	void UpdateTutorial3()
	{
		float handShowDelay = 0.65f;
		float jumpDuration = 0.85f;
		float jumpHeight = 1.2f;
		float moveValue = 1.05f;

		// The ground is not scrolled in this tutorial, so groundParts[0].y is a fixed height
		// offset; each jump lands 1.05 units to the side of penguinStart at that height.
		Vector3 targetLocation = penguinStart+new Vector3(0.0f, groundParts[0].localPosition.y, 0.0f);
		if(penguinJumpDirection == 1)targetLocation+=new Vector3(moveValue, 0.0f, 0.0f);
		else if(penguinJumpDirection == -1)targetLocation-=new Vector3(moveValue, 0.0f, 0.0f);

		if(penguinState == TutorialState.READY || penguinState == TutorialState.SLIDING)
		{
			if(penguinStateTimer >= handShowDelay)
			{
				penguinState = TutorialState.JUMPING;
				penguinStateTimer = 0.0f;
				// Mirrors the skin toward the jump side; 0.9 matches the scale set in
				// LoadTutorialPenguin.
				penguinAnimator.transform.localScale = new Vector3(penguinJumpDirection * 0.9f, 0.9f, 0.9f);
				penguinAnimator.Play("jumpAnim");

				ActionJumpTo jumpTo = new ActionJumpTo(penguin, targetLocation, jumpHeight, jumpDuration);

				actions.Clear();
				actions.Add(jumpTo);

				hand.spriteId = hand2ID;
				circle.GetComponent<tk2dSprite>().color = Color.white;
				circle.localScale = Vector3.one;

				ActionScaleTo scaleTo = new ActionScaleTo(circle.gameObject, Vector3.one*2.0f, jumpDuration*0.5f);			
				ActionFadeTo alphaTo = new ActionFadeTo(circle.gameObject, 0.0f, jumpDuration*0.3f);
				DelayAction delay = new DelayAction(alphaTo, jumpDuration*0.2f);

				actions.Add(scaleTo);
				actions.Add(delay);
			}
		}
		
		if(penguinState == TutorialState.SLIDING)
		{
			// Slides down 1.6 units per second, about 1.04 units during the 0.65 s wait; the next
			// jump's fixed target restores the height.
			penguin.transform.localPosition-= new Vector3(0.0f, 1.6f, 0.0f)*DeltaTime.time;
			if(particleTimer.Update(DeltaTime.time))
			{
				Vector3 pos = penguin.transform.position;
				pos.x-=penguinJumpDirection*0.433f;
				pos.y+=0.23f;
				pos.z-=0.1f;

				Vector3 move = Vector3.zero;
				float rand = UnityEngine.Random.Range(0.0f, Mathf.PI*2.0f);
				// For direction +1 the angle is -90°, so the base drift is (0, -1) × -1 = (0, +1);
				// for -1 it is +90° times +1, also (0, +1). The smoke drifts up, with a random
				// offset of radius 0.6.
				float dirInRad = (penguinJumpDirection*-90.0f) * Mathf.Deg2Rad;
				move.x = Mathf.Cos(dirInRad)*-penguinJumpDirection+Mathf.Cos(rand)*0.6f;
				move.y = Mathf.Sin(dirInRad)*-penguinJumpDirection+Mathf.Sin(rand)*0.6f;

				ParticleManager.Smoke.SpawnRandomSmoke(pos, move, penguinJumpDirection*90.0f, 0.75f);
			}
		}
		else if(penguinState == TutorialState.JUMPING)
		{		
			if(penguinStateTimer >= jumpDuration*0.5f)
			{
				hand.spriteId = hand1ID;
				penguinState = TutorialState.FALLING;
				penguinAnimator.Play("fallAnim");
			}
		}
		else if(penguinState == TutorialState.FALLING && penguinStateTimer >= jumpDuration)
		{			
			penguinStateTimer = 0.0f;
			penguinState = TutorialState.SLIDING;
			// Drops the finished jump action so that nothing else moves the penguin while it
			// slides.
			actions.Clear();
			penguinAnimator.Play("fallToWallAnim");
			penguinAnimator.transform.localScale = new Vector3(penguinJumpDirection * 0.9f, 0.9f, 0.9f);

			Vector3 pos = penguin.transform.position;
			// The impact puff sits on the wall side and is rotated 90°. The direction flips only
			// after the facing and this effect have used it, so the penguin faces the wall it
			// landed on.
			ParticleManager.Smoke.JumpEffect(new Vector3(pos.x+penguinJumpDirection*0.5f, pos.y-0.5f,pos.z-0.1f), 90.0f);
			penguinJumpDirection *= -1;
		}
	}

		/// <summary>
		/// Double-jump demo, shown once. The first jump's timer is not reset on entering FALLING,
		/// so the second jump fires 0.64 s after the first began. That second jump restarts the
		/// timer, lifts the hand at 0.4 s, falls at 0.8 s and lands as soon as FALLING sees the
		/// timer at or past 0.8 s.
		/// </summary>
		void UpdateTutorial5()
	{
		float handShowDelay = 1.2f;
		float jumpDuration = 0.8f;
		float jumpHeight = 0.9f;

		if(penguinState == TutorialState.READY && penguinStateTimer >= handShowDelay)
		{
			penguinState = TutorialState.JUMPING;
			penguinStateTimer = 0.0f;
			doublejump = false;
			penguinAnimator.Play("jumpAnim");

			ActionJumpTo jumpTo = new ActionJumpTo(penguin, penguinStart, jumpHeight, jumpDuration);

			actions.Clear();
			actions.Add(jumpTo);

			circle.GetComponent<tk2dSprite>().color = Color.white;
			circle.localScale = Vector3.one;

			ActionScaleTo scaleTo = new ActionScaleTo(circle.gameObject, Vector3.one*2.0f, jumpDuration*0.5f);			
			ActionFadeTo alphaTo = new ActionFadeTo(circle.gameObject, 0.0f, jumpDuration*0.3f);
			DelayAction delay = new DelayAction(alphaTo, jumpDuration*0.2f);
			actions.Add(scaleTo);
			actions.Add(delay);

			hand.spriteId = hand2ID;
		}
		else if(penguinState == TutorialState.READY)
		{
			if(particleTimer.Update(DeltaTime.time))
			{
				Vector3 pos = penguin.transform.position;
				pos.x-=0.166f;
				pos.y-=0.5f;
				// These puffs use a 0.01 depth offset, where tutorials 1 and 2 use 0.1.
				pos.z-=0.01f;

				Vector3 move = Vector3.zero;
				float rand = UnityEngine.Random.Range(0.0f, Mathf.PI*2.0f);
				move.x = -1.5f+Mathf.Sin(rand);
				move.y = Mathf.Sin(rand)*0.3f;

				ParticleManager.Smoke.SpawnRandomSmoke(pos, move, 0.0f, 0.75f);
			}
		}
		else if(penguinState == TutorialState.FALLING && penguinStateTimer >= jumpDuration*0.8f && doublejump == false)
		{
			penguinStateTimer = 0.0f;
			actions.Clear();
			penguinAnimator.Play("doubleJumpAnim");

			// Starts a fresh arc from the mid-air position back to penguinStart, 1.5 times as high
			// (1.35).
			ActionJumpTo jumpTo = new ActionJumpTo(penguin, penguinStart, jumpHeight*1.5f, jumpDuration);

			actions.Clear();
			actions.Add(jumpTo);

			circle.GetComponent<tk2dSprite>().color = Color.white;
			circle.localScale = Vector3.one;

			ActionScaleTo scaleTo = new ActionScaleTo(circle.gameObject, Vector3.one*2.0f, jumpDuration*0.5f);			
			ActionFadeTo alphaTo = new ActionFadeTo(circle.gameObject, 0.0f, jumpDuration*0.3f);
			DelayAction delay = new DelayAction(alphaTo, jumpDuration*0.2f);
			actions.Add(scaleTo);
			actions.Add(delay);

			penguinState = TutorialState.DOUBLEJUMP;
			doublejump = true;
			hand.spriteId = hand2ID;		
		}
		else if(penguinState == TutorialState.JUMPING)
		{
			if(penguinStateTimer >= jumpDuration*0.3f && hand.spriteId != hand1ID)
			{
				hand.spriteId = hand1ID;
			}
			
			if(penguinStateTimer >= jumpDuration*0.5f)
			{
				penguinState = TutorialState.FALLING;
				penguinAnimator.Play("fallAnim");
			}
		}
		else if(penguinState == TutorialState.DOUBLEJUMP)
		{
			if(penguinStateTimer >= jumpDuration*0.5f && hand.spriteId != hand1ID)
			{
				hand.spriteId = hand1ID;
			}

			if(penguinStateTimer >= jumpDuration)
			{
				penguinState = TutorialState.FALLING;
				penguinAnimator.Play("fallAnim");
			}
		}
		else if(penguinState == TutorialState.FALLING && penguinStateTimer >= jumpDuration && doublejump == true)
		{
			penguinState = TutorialState.RUNNING;
			penguinStateTimer = 0.0f;

			Vector3 pos = penguin.transform.position;
			ParticleManager.Smoke.JumpEffect(new Vector3(pos.x-0.166f, pos.y-0.5f,pos.z), 0.0f);
			penguinAnimator.Play("hopAnim");
		}
	}

	/// <summary>
	/// Replaces the default IDs with the IDs the hand's sprite collection holds for these names.
	/// </summary>
	void CreateHandAnimation()
	{
		hand1ID = hand.Collection.GetSpriteIdByName("hand1");
		hand2ID = hand.Collection.GetSpriteIdByName("hand2");
	}

	/// <summary>
	/// Uses the equipped in-app skin's atlas name, or "DefaultPenguin" if none is equipped, to load
	/// a prefab from Resources/Prefabs/PlayerSkins. The empty parent holds the position, and the
	/// skin inside it is offset down 0.24 and carries the Animator.
	/// </summary>
	void LoadTutorialPenguin()
	{		
		Inapp inapp = Inapp.GetEquippedInapp();

		string atlas = "DefaultPenguin";
		if(inapp != null)
		{
			atlas = inapp.atlas;
		}

		penguin = new GameObject();
		penguin.transform.parent = this.transform;
		
		// The chained assignment places the penguin at playerPlace and records that spot as the
		// jump start.
		penguinStart = penguin.transform.localPosition = playerPlace.localPosition;
		penguin.transform.localScale = Vector3.one;

		GameObject skin = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/PlayerSkins/" + atlas))as GameObject;
		skin.transform.parent = penguin.transform;
		skin.transform.localPosition = new Vector3(0.0f, -0.24f, -0.1f);
		skin.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		penguinAnimator = skin.GetComponent<Animator>();
		penguinAnimator.Play("hopAnim");
	}

	/// <summary>
	/// The panel springs from above to y = 0 over 1 s. The text is pushed 0.3 half-heights down,
	/// made active after 0.7 s, then springs back to its original position.
	/// </summary>
	void ShowTutorial()
	{
		ActionMoveTo moveTo = new ActionMoveTo(this.gameObject, new Vector3(0.0f, 0.0f, transform.localPosition.z), 1.0f);		
		EaseElasticOutAction ee = new EaseElasticOutAction(moveTo, 0.5f);
		baseActions.Add(ee);

		Vector3 textLocation = textInfo.transform.localPosition;
		textInfo.transform.localPosition = textInfo.transform.localPosition-new Vector3(0.0f, camSize.y * 0.3f, 0.0f);		
		ActionSequence seq = new ActionSequence();

		ActionSetActive sa = new ActionSetActive(textInfo, true);
		DelayAction delay = new DelayAction(sa, 0.7f);
		seq.AddAction(delay);
		
		moveTo = new ActionMoveTo(textInfo, textLocation, 1.0f);		
		ee = new EaseElasticOutAction(moveTo, 0.5f);
		seq.AddAction(ee);			

		baseActions.Add(seq);
	}

	/// <summary>
	/// The pickup icon grows from 0.01 to 0.7 scale while moving 2 units left over 0.8 s; the
	/// delayed call to CollectDoubleJump is set to the same 0.8 s.
	/// </summary>
	void SetDoubleJump()
	{
		doubleJump.transform.localScale = Vector3.one*0.01f;
		ActionScaleTo scaleTo = new ActionScaleTo(doubleJump, Vector3.one*0.7f, 0.4f);
		EaseElasticOutAction ee = new EaseElasticOutAction(scaleTo, 0.7f);
		djActions.Add(ee);
		
		ActionMoveTo moveTo = new ActionMoveTo(doubleJump, doubleJump.transform.localPosition - new Vector3(2.0f,0.0f), 0.8f);
		djActions.Add(moveTo);		

		ActionCallFunc cf = new ActionCallFunc(this.gameObject, "CollectDoubleJump");
		DelayAction delay = new DelayAction(cf, 0.8f);
		djActions.Add(delay);
	}

	void CollectDoubleJump()
	{
		float dur = 0.2f;
		// The target is the penguin's position at the moment of the call, pulled 2 units toward
		// the camera in z; the icon shrinks on the way.
		ActionMoveTo moveTo = new ActionMoveTo(doubleJump, penguin.transform.localPosition + new Vector3(0.0f, 0.0f, -2.0f), dur);
		djActions.Add(moveTo);

		ActionScaleTo scaleTo = new ActionScaleTo(doubleJump, Vector3.one*0.01f, dur);
		djActions.Add(scaleTo);

		ActionDestroy destroy = new ActionDestroy(doubleJump);
		// The icon is destroyed at 0.3 s, after the 0.2 s move and shrink, and the sparkle fires
		// at 0.2 s as it arrives.
		DelayAction delay = new DelayAction(destroy, dur*1.5f);
		djActions.Add(delay);

		ActionCallFunc cf = new ActionCallFunc(this.gameObject, "DoubleJumpEffect");
		DelayAction delay2 = new DelayAction(cf, dur);
		djActions.Add(delay2);
	}

	void DoubleJumpEffect()
	{
		ParticleManager.Sparkle.MediumEffect(penguin.transform.position);
	}

	/// <summary>
	/// Moves every part left by 2.4 × speed units per second and wraps any part that passes x = 0
	/// forward by loopLength (7.2, or 10 in tutorial 2). For example, a part reaching x = -0.03
	/// jumps to 7.17.
	/// </summary>
	void UpdateGround(float speed)
	{
		float loopLength = 7.2f;
		if(tutorialID == 2)
		{
			loopLength = 10;
		}

		for(int i = 0; i < groundParts.Count; i++)
		{
			groundParts[i].localPosition += new Vector3(-2.4f*DeltaTime.time*speed, 0.0f, 0.0f);
			
			if(groundParts[i].localPosition.x < 0.0f)
			{
				groundParts[i].localPosition += new Vector3(loopLength, 0.0f, 0.0f);	
			}
		}
	}
}
