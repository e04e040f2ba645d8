/*
 * Runs the world-map camera: it pans on drag, pinch-zooms an orthographic camera, flings with
 * momentum after release, and keeps the view inside the map with soft, springy edges and a hard
 * outer limit. On start it computes the map limits and the largest zoom, builds one batched sprite
 * set of path lines between level nodes, and places the camera on the level played last. Each
 * frame Update runs input handling (only while the HUD has nothing open), then momentum, then the
 * hard clamp. BackButton and OpenTrophyRoom fade out and load another scene; LoadAnimation shows
 * an animated loading label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldCameraController : MonoBehaviour
{
	Camera _camera;
 	public float moveSpeed = 1f;
	public float zoomSpeed = 1f;
	public float minZoom = 1.5f;
	public float maxZoom = 10f;

	/// <summary>
	/// Holds the pan deltas of the last three frames (see AddDeltaQueue); their average becomes the
	/// fling velocity on release.
	/// </summary>
	Queue<Vector3> avgDelta = new Queue<Vector3>();

	Vector3 oldTouchPosition;
	/// <summary>
	/// Fling velocity in screen pixels per frame, the same units as a drag delta, so MoveCamera can
	/// consume it directly.
	/// </summary>
	Vector3 mVelocity = Vector3.zero;
	/// <summary>
	/// Touch count and pinch distance from the previous frame; a change in count resets the pan and
	/// zoom baselines so the camera does not jump.
	/// </summary>
	int oldTouchCount;
	float oldDistance;

	public GameObject linePrefab;
	public tk2dStaticSpriteBatcher batcher;
	public tk2dSpriteCollectionData spriteCollection;

	public ScreenFade fade;
	public WorldMapHUDManager hudManager;
	[SerializeField]
	public Transform[] levelTransforms;
	[SerializeField]
	public Transform[] bonusTransforms;
	[SerializeField]
	public Transform[] additionalTransforms;
	[SerializeField]
	public Transform[] extraLevelTransforms;
	public Transform portalTransform;
	public Transform loadingLabel;

	/// <summary>
	/// Static, so the flag can be read without a reference to this instance; while true, Update
	/// skips input and only ticks the loading animation.
	/// </summary>
	public static bool loading = false;
	public static WorldCameraController shared;

	/// <summary>
	/// Half-extents of the visible area in world units; z stays at its initial 1 and is unused.
	/// </summary>
	Vector3 cameraSize = Vector3.one;
	/// <summary>
	/// Hard outer limits that KeepInsideMap enforces; mapMin and mapMax are 92% of these and act as
	/// soft limits that PushBack springs back to.
	/// </summary>
	Vector3 mapMinBorder = Vector3.zero;
	Vector3 mapMaxBorder = Vector3.zero;
	Vector3 mapMin = Vector3.zero;
	Vector3 mapMax = Vector3.zero;
	/// <summary>
	/// Set only after a frame with no touch and no held mouse button while the HUD is closed; pan
	/// and zoom input is processed only once it is true.
	/// </summary>
	bool noTouches = false;
	/// <summary>
	/// Set when a scene change starts, so repeated presses and all further camera input are
	/// ignored.
	/// </summary>
	public bool sceneSwitch;

	BaseAction loadingAnimation;

	void Start()
	{
		_camera = GetComponent<Camera>();
		Initializer.InitUnibill();

		SoundManager.Ptr().PlayMenuMusic();
		shared = this;

		loading = false;

		// With 13: mapMinBorder = (-19.5, -13), mapMaxBorder = (14.95, 22.1), and the soft limits
		// are (-17.94, -11.96) and (13.754, 20.332).
		float boundingX = 13f;

		mapMinBorder = new Vector3(-boundingX * 1.5f, -boundingX * 1.0f, 0f);
		mapMaxBorder = new Vector3(boundingX * 1.15f, boundingX * 1.7f, 0f);
		mapMin = mapMinBorder * 0.92f;
		mapMax = mapMaxBorder * 0.92f;

		float ratio = (GetComponent<Camera>().aspect / boundingX);

		// maxZoom = min(5, 13 / aspect). An aspect of 1.5 gives 8.67, so the cap is 5; only
		// aspects wider than 2.6 lower it.
		maxZoom = Mathf.Min(5f, 1f / ratio);
		Debug.Log("max zoom" + maxZoom);

		// Must run before StartAtPreviousLevel, because ClampToInnerBorder uses cameraSize.
		UpdateCameraSize();

		InitLevelLine();
		StartAtPreviousLevel();

		CheckAchievements();
	}

	void CheckAchievements()
	{
		// Gives the achievement manager the HUD camera before the checks; both scene-leaving
		// coroutines set this back to null.
		AchievementManager.Ptr().cam = hudManager.GetComponent<Camera>();
		AchievementManager.Ptr().CheckAchievement("THREE_STARS2");
		AchievementManager.Ptr().CheckAchievement("THREE_STARS3");
		AchievementManager.Ptr().CheckAchievement("THREE_STARS4");
		AchievementManager.Ptr().CheckAchievement("ALL_KEYS");
		AchievementManager.Ptr().CheckAchievement("UNLOCK_BONUS_LEVEL");
		AchievementManager.Ptr().CheckAchievement("UNLOCK_ALL_BONUS_LEVELS");
		AchievementManager.Ptr().CheckAchievement("COMPLETE_ALL_ACHIEVEMENTS");
	}

	/// <summary>
	/// Fades to black over 0.2 s and starts the loading label 2.5 half-heights below centre. An
	/// elastic ease moves it to the centre over 0.5 s. Update ticks the action only while loading
	/// is true.
	/// </summary>
	public void LoadAnimation()
	{
		loading = true;
		fade.StartFade(new Color(0, 0, 0, 0), Color.black, 0f, 0.2f);
		loadingLabel.gameObject.SetActive(true);

		loadingLabel.localPosition = new Vector3(0, -cameraSize.y * 2.5f, loadingLabel.localPosition.z);
		ActionMoveTo moveTo = new ActionMoveTo(loadingLabel.gameObject, new Vector3(0, 0, loadingLabel.localPosition.z), 0.5f);
		EaseElasticOutAction elasticMove = new EaseElasticOutAction(moveTo, 0.65f);
		loadingAnimation = elasticMove;
	}

	void InitLevelLine()
	{
		// One line per consecutive level pair, one per bonus node and one per pair of additional
		// transforms. For example, 41 levels, 3 bonuses and 4 additional transforms give 40 + 3 +
		// 2 = 45.
		tk2dBatchedSprite[] sprites = new tk2dBatchedSprite[levelTransforms.GetLength(0) - 1 + bonusTransforms.GetLength(0) + additionalTransforms.GetLength(0) / 2];

		//Get sprite id 
		int spriteId = spriteCollection.GetSpriteIdByName("line");

		Color unlockedColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		Color nextLevelColor = new Color(0.0f, 1.0f, 0.0f, 0.8f);
		Color lockedColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
	
		//Normal levels
		for(int i = 0; i < levelTransforms.GetLength(0) - 1; i++)
		{
			Vector2 diff = new Vector2(levelTransforms[i+1].localPosition.x - levelTransforms[i].localPosition.x, levelTransforms[i+1].localPosition.y - levelTransforms[i].localPosition.y);
			// Angle that turns the sprite's local +y axis toward the next node; atan2(-dx, dy) is
			// 0 when the target is straight up.
			float z = Mathf.Atan2(-diff.x, diff.y);
			float dist = Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y);
			sprites[i] = new tk2dBatchedSprite();
			sprites[i].spriteCollection = spriteCollection;
			sprites[i].spriteId = spriteId;
			sprites[i].color = unlockedColor;
			// The line is anchored at the start node, pushed one unit further along z and
			// stretched in y in proportion to the node distance, with a fixed width of 0.6.
			sprites[i].relativeMatrix.SetTRS(levelTransforms[i].localPosition + new Vector3(0, 0, 1), Quaternion.Euler(0, 0, z * Mathf.Rad2Deg), new Vector3(0.6f, dist * 3, 1));
		}
		int baseIndex = levelTransforms.GetLength(0) - 1;

		tk2dBatchedSprite tmp;

		//Bonus levels
		for(int i = 0; i < bonusTransforms.GetLength(0); i++)
		{
			// fromLevelNumber is 1-based, so a bonus node links back to
			// levelTransforms[fromLevelNumber - 1]. Its line starts at the bonus node and points
			// toward that level.
			int fromLevelIndex = bonusTransforms[i].GetComponent<BonusButton>().fromLevelNumber - 1;

			Vector2 diff = new Vector2(levelTransforms[fromLevelIndex].localPosition.x - bonusTransforms[i].localPosition.x, levelTransforms[fromLevelIndex].localPosition.y - bonusTransforms[i].localPosition.y);
			float z = Mathf.Atan2(-diff.x, diff.y);
			float dist = Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y);			
			tmp = new tk2dBatchedSprite();
			tmp.spriteCollection = spriteCollection;
			tmp.spriteId = spriteId;
			tmp.color = unlockedColor;
			tmp.relativeMatrix.SetTRS(bonusTransforms[i].localPosition + new Vector3(0, 0, 1), Quaternion.Euler(0, 0, z * Mathf.Rad2Deg), new Vector3(0.6f, dist * 3, 1));
			sprites[i + baseIndex] = tmp;
		}
		baseIndex += bonusTransforms.GetLength(0);

		//Additional
		int k = 0;
		// Transforms are consumed in pairs (0,1), (2,3) and so on, using world positions. With an
		// odd count the last one gets no line.
		for(int i = 0; i < additionalTransforms.GetLength(0) - 1; i += 2, k++)
		{
			Vector2 diff = new Vector2(additionalTransforms[i+1].position.x - additionalTransforms[i].position.x, additionalTransforms[i+1].position.y - additionalTransforms[i].position.y);
			float z = Mathf.Atan2(-diff.x, diff.y);
			float dist = Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y);			
			tmp = new tk2dBatchedSprite();
			tmp.spriteCollection = spriteCollection;
			tmp.spriteId = spriteId;
			tmp.color = unlockedColor;
			tmp.relativeMatrix.SetTRS(additionalTransforms[i].position + new Vector3(0, 0, 1), Quaternion.Euler(0, 0, z * Mathf.Rad2Deg), new Vector3(0.6f, dist * 3, 1));
			sprites[baseIndex + k] = tmp;
		}

		//Setting final sprites
		batcher.SetFlag(tk2dStaticSpriteBatcher.Flags.GenerateCollider, false);
		// Replaces the batcher's sprites in one assignment; Build generates the combined mesh.
		batcher.batchedSprites = sprites;
		batcher.Build();
	}

	void StartAtPreviousLevel()
	{
		// The stored number selects the node: above 60 it is a bonus, 41 to 60 is an extra level,
		// and anything else is a normal level. Each index is clamped into its array, so
		// out-of-range values land on the nearest valid node.
		int level = CloudPlayerPrefs.Ptr().GetInt("previousPlayedLevel", 1);

		if(level > 60)
		{
			// Bonus values are read as hundreds: 250 gives 250 / 100 - 1 = 1, the second bonus
			// node.
			int bonusIndex = Mathf.Clamp(level / 100 - 1, 0, bonusTransforms.Length - 1);
			Vector3 v = ClampToInnerBorder(bonusTransforms[bonusIndex].localPosition);
			v.z = this.transform.localPosition.z;
			this.transform.localPosition = v;	
		}	
		else if(level > 40)
		{
			int index = Mathf.Clamp(level - 41, 0, extraLevelTransforms.Length - 1);
			Vector3 v = ClampToInnerBorder(extraLevelTransforms[index].position);
			v.z = this.transform.localPosition.z;
			this.transform.localPosition = v;				
		}			
		else
		{		
			int index = Mathf.Clamp(level - 1, 0, levelTransforms.Length - 1);
			Vector3 v = ClampToInnerBorder(levelTransforms[index].localPosition);
			v.z = this.transform.localPosition.z;
			this.transform.localPosition = v;
		}

	}

	/// <summary>
	/// Moves a target point so the visible rectangle around it fits inside the soft limits. If the
	/// view is wider than the map, the right and top checks run last and win.
	/// </summary>
	Vector3 ClampToInnerBorder(Vector3 position)
	{
		float left 	= position.x - cameraSize.x;
		float right = position.x + cameraSize.x;
		float down 	= position.y - cameraSize.y;
		float up 	= position.y + cameraSize.y;

		if(left < mapMin.x)
		{
			position.x = mapMin.x + cameraSize.x; 
		}
	
		if(right > mapMax.x)
		{
			position.x = mapMax.x - cameraSize.x;
		}
	
		if(down < mapMin.y)
		{
			position.y = mapMin.y + cameraSize.y;
		}
	
		if(up > mapMax.y)
		{
			position.y = mapMax.y - cameraSize.y;
		}

		return position;
	}

	/// <summary>
	/// For an orthographic camera the half-height is orthographicSize and the half-width is that
	/// times aspect; call this after any change of size.
	/// </summary>
	void UpdateCameraSize()
	{
		cameraSize.x = _camera.orthographicSize * _camera.aspect;
		cameraSize.y = _camera.orthographicSize;
	}

	/// <summary>
	/// Drag multiplier when moving left: 1 while the left edge is inside the soft limit, otherwise
	/// a value that falls linearly from 0.5 at the soft limit to 0 at the hard border. With the
	/// start values the band is 1.56 wide, so halfway across it gives 0.25.
	/// </summary>
	float HitLeftBorder()
	{
		float left = transform.localPosition.x - cameraSize.x;
		
		if(left < mapMin.x)
		{
			float distBorderToMax = mapMin.x - mapMinBorder.x;
			float distBorderToScreen = Mathf.Abs(mapMinBorder.x - left); 
			return distBorderToScreen / distBorderToMax * 0.5f;	
		}
		
		return 1.0f;
	}
	
	/// <summary>
	/// Same resistance as HitLeftBorder, mirrored for the right edge.
	/// </summary>
	float HitRightBorder()
	{
		float right = transform.localPosition.x + cameraSize.x;
		
		if(right > mapMax.x)
		{
			float distBorderToMax = mapMaxBorder.x - mapMax.x;
			float distBorderToScreen = Mathf.Abs(mapMaxBorder.x - right); 
			return distBorderToScreen / distBorderToMax * 0.5f;	
		}
		
		return 1.0f;
	}
	
	/// <summary>
	/// Same resistance as HitLeftBorder, mirrored for the top edge.
	/// </summary>
	float HitTopBorder()
	{
		float up = transform.localPosition.y + cameraSize.y;
		
		if(up > mapMax.y)
		{
			float distBorderToMax = mapMaxBorder.y - mapMax.y;
			float distBorderToScreen = Mathf.Abs(mapMaxBorder.y - up); 
			return distBorderToScreen / distBorderToMax * 0.5f;	
		}
		
		return 1.0f;
	}
	
	/// <summary>
	/// Same resistance as HitLeftBorder, mirrored for the bottom edge.
	/// </summary>
	float HitBottomBorder()
	{
		float down = transform.localPosition.y - cameraSize.y;
	
		if(down < mapMin.y)
		{
			float distBorderToMax = mapMin.y - mapMinBorder.y;
			float distBorderToScreen = Mathf.Abs(mapMinBorder.y - down); 
			return distBorderToScreen / distBorderToMax * 0.5f;	
		}
		
		return 1.0f;
	}

	/// <summary>
	/// Runs only while nothing is held. Each edge past its soft limit eases back toward it at rate
	/// dt * 4, and the matching velocity component is damped twice as fast so a fling cannot keep
	/// pushing outward.
	/// </summary>
	void PushBack()
	{
		float strength = 4f;

		Vector3 position = transform.localPosition;

		float left	= position.x - cameraSize.x;
		float right = position.x + cameraSize.x;
		float down 	= position.y - cameraSize.y;
		float up 	= position.y + cameraSize.y;

		if(left < mapMin.x)
		{
			position.x = MyMath.Lerp(position.x, mapMin.x + cameraSize.x, DeltaTime.time * strength);
			mVelocity.x = MyMath.Lerp(mVelocity.x, 0f, DeltaTime.time * 8f);
		}

		if(right > mapMax.x)
		{
			position.x = MyMath.Lerp(position.x, mapMax.x - cameraSize.x, DeltaTime.time * strength);
			mVelocity.x = MyMath.Lerp(mVelocity.x, 0f, DeltaTime.time * 8f);
		}

		if(down < mapMin.y)
		{
			position.y = MyMath.Lerp(position.y, mapMin.y + cameraSize.y, DeltaTime.time * strength);
			mVelocity.y = MyMath.Lerp(mVelocity.y, 0f, DeltaTime.time * 8f);
		}

		if(up > mapMax.y)
		{
			position.y = MyMath.Lerp(position.y, mapMax.y - cameraSize.y, DeltaTime.time * strength);
			mVelocity.y = MyMath.Lerp(mVelocity.y, 0f, DeltaTime.time * 8f);
		}

		transform.localPosition = position;
	}

	/// <summary>
	/// Final hard clamp each frame. Any edge beyond the outer border is snapped back and that
	/// velocity component is zeroed.
	/// </summary>
	void KeepInsideMap()
	{
		Vector3 position = transform.localPosition;

		float left	= position.x - cameraSize.x;
		float right = position.x + cameraSize.x;
		float down 	= position.y - cameraSize.y;
		float up 	= position.y + cameraSize.y;

		if(left < mapMinBorder.x)
		{
			position.x = mapMinBorder.x + cameraSize.x;
			mVelocity.x = 0;
		}
	
		if(right > mapMaxBorder.x)
		{
			position.x = mapMaxBorder.x - cameraSize.x;
			mVelocity.x = 0;
		}
	
		if(down < mapMinBorder.y)
		{
			position.y = mapMinBorder.y + cameraSize.y;
			mVelocity.y = 0;
		}
	
		if(up > mapMaxBorder.y)
		{
			position.y = mapMaxBorder.y - cameraSize.y;
			mVelocity.y = 0;
		}

		transform.localPosition = position;
	}

	/// <summary>
	/// A positive amount grows orthographicSize and zooms out; a negative amount zooms in. The
	/// camera also shifts toward zoomTowards so that world point stays under the same screen
	/// position.
	/// </summary>
	void ZoomOrthoCamera(Vector3 zoomTowards, float amount)
	{
		float oldSize = GetComponent<Camera>().orthographicSize;

		// Trims the step so the new size lands exactly on maxZoom or minZoom instead of passing
		// it.
		if(oldSize + amount >= maxZoom)
		{
			amount = maxZoom - oldSize;
		}
		if(oldSize + amount <= minZoom)
		{
			amount = minZoom - oldSize;
		}

		// If the camera sits at z = -10, this keeps the shift below from changing its depth.
		zoomTowards.z = -10;

		// Fraction of the way to move toward the focus. For a size of 4 and an amount of -0.2 this
		// is 0.05: the camera moves 5% toward the point, and its offset shrinks to 3.8 / 4 of what
		// it was.
		float multipler = (1.0f / oldSize * -amount);
		transform.localPosition += (zoomTowards - transform.localPosition) * multipler;
		
		oldSize += amount;
		GetComponent<Camera>().orthographicSize = Mathf.Clamp(oldSize, minZoom, maxZoom);

		UpdateCameraSize();
	}

	/// <summary>
	/// Ignored while loading, switching scene or confirming a purchase. With a HUD overlay open it
	/// only closes overlays; otherwise it saves progress and leaves for the main menu.
	/// </summary>
	public void BackButton()
	{
		if (!loading && !sceneSwitch && !ConfirmingPurchase.active)
		{
			if(!hudManager.IsOpen())		
			{
				// Progress is saved before sceneSwitch blocks further input and the menu scene is
				// loaded.
				CloudPlayerPrefs.Ptr().Save(false);
				sceneSwitch = true;

				fade.StartFade(new Color(0, 0, 0, 0), Color.black, 0.0f, 0.2f);
				StartCoroutine("ToMainMenu");	
			}
			else
			{
				hudManager.CloseAll();
			}
		}
	}

	public void OpenTrophyRoom()
	{
		if (!loading && !sceneSwitch && !ConfirmingPurchase.active)
		{
			if(!hudManager.IsOpen())		
			{
				sceneSwitch = true;
				fade.StartFade(new Color(0, 0, 0, 0), Color.black, 0.0f, 0.2f);
				StartCoroutine("ToTrophyRoom");	
			}
			else
			{
				hudManager.CloseAll();
			}
		}
	}

	/// <summary>
	/// Loads the scene in the background but holds activation for 0.2 s, the length of the fade
	/// started by the caller, then lets it activate.
	/// </summary>
	IEnumerator ToTrophyRoom()
	{		
		AchievementManager.Ptr().cam = null;
		//Ta bort kameran från AchievementManager.instance.

		AsyncOperation async = Application.LoadLevelAsync("trophy_room");
		async.allowSceneActivation = false;
		yield return new WaitForSeconds(0.2f);
		async.allowSceneActivation = true;
		yield return async;
	}

	/// <summary>
	/// While idle, Escape goes to BackButton unless the loading popup is open. Input is read only
	/// when no HUD overlay is open.
	/// </summary>
	void Update()
	{

		if (!loading && !sceneSwitch)
		{	
			if(!LoadingPopup.IsOpen() && Input.GetKeyDown(KeyCode.Escape))
			{
				BackButton();
			}

			if(!hudManager.IsOpen())		
			{
				// Touch controls run only after a frame with no touches and no held mouse button.
				// A press that began while an overlay was open therefore cannot pan once the
				// overlay closes.
				if(noTouches)
				{
					UpdateTouchControls();
				}
				if(Input.touchCount == 0 && !Input.GetMouseButton(0))
				{
					noTouches = true;
				}
			}	
			else
			{
				noTouches = false;
			}
			// Momentum is applied before the hard clamp so a fling can never end up past the outer
			// border.
			ApplyVelocity();
			KeepInsideMap();		
		}	
		else
		{
			// While loading, no input is read; only the label animation advances.
			if(loading && loadingAnimation != null)
			{
				loadingAnimation.Tick(DeltaTime.time);
			}
		}
	}

	IEnumerator ToMainMenu()
	{		
		AchievementManager.Ptr().cam = null;
		//Ta bort kameran från AchievementManager.instance.

		AsyncOperation async = Application.LoadLevelAsync("mainmenu");
		async.allowSceneActivation = false;
		yield return new WaitForSeconds(0.2f);
		async.allowSceneActivation = true;
		yield return async;
	}

	/// <summary>
	/// Keeps a sliding window of at most three deltas, dropping the oldest.
	/// </summary>
	void AddDeltaQueue(Vector3 delta)
	{
		avgDelta.Enqueue(delta);
		if(avgDelta.Count > 3)
		{
			avgDelta.Dequeue();
		}
	}

	/// <summary>
	/// Mouse version of the touch controls: drag pans, release sets the fling velocity, and each
	/// scroll-wheel step changes the size by 0.2 * zoomSpeed toward the cursor.
	/// </summary>
	void UpdateMouseControls()
	{
		if(Input.GetMouseButtonDown(0))
		{
			//Save previous position
			oldTouchPosition = Input.mousePosition;
			avgDelta.Clear();
		}
		if(Input.GetMouseButton(0))
		{		
			Vector3 delta = oldTouchPosition - Input.mousePosition;
			AddDeltaQueue(delta);
			MoveCamera(delta);
		}
		else
		{	
			PushBack();
		}
		if(Input.GetMouseButtonUp(0))
		{	
			CalculateEndVelocity();
		}

		//Camera zoom
		if(Input.GetAxis("Mouse ScrollWheel") > 0)
		{
			ZoomOrthoCamera(GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition), -0.2f * zoomSpeed);
		}
		if(Input.GetAxis("Mouse ScrollWheel") < 0)
		{	
			ZoomOrthoCamera(GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition), 0.2f * zoomSpeed);
		}
		oldTouchPosition = Input.mousePosition;
	}

	/// <summary>
	/// Averages the buffered deltas and halves the result. Deltas of 10, 20 and 30 px give a
	/// velocity of 10 px per frame.
	/// </summary>
	void CalculateEndVelocity()
	{
		Vector3 total = Vector3.zero;
		foreach(Vector3 v in avgDelta)
		{
			total += v;
		}
		total /= avgDelta.Count;
		avgDelta.Clear();
		mVelocity = total * 0.5f;
	}

	/// <summary>
	/// Moves by the current velocity, then decays it toward zero at rate dt * 8.
	/// </summary>
	void ApplyVelocity()
	{
		MoveCamera(mVelocity);
		mVelocity = MyMath.Vector3Lerp(mVelocity, Vector3.zero, DeltaTime.time * 8f);
	}

	/// <summary>
	/// With two or more touches, the first two both pinch-zoom around their midpoint and pan by the
	/// midpoint's motion; one touch only pans. When all fingers lift, the view springs back and the
	/// recent deltas become a fling.
	/// </summary>
	void UpdateTouchControls()
	{
		int touchCount = Input.touchCount;

		//zoom
		Vector3 position = Vector3.zero;
		float dist = 0;
		
		if(touchCount >= 2)
		{
			Vector3 first = Input.touches[0].position;
			Vector3 second = Input.touches[1].position;

			Vector3 secondMinFirst = second - first;
			dist = secondMinFirst.magnitude;
			
			position = first + secondMinFirst / 2;

			// On the frame the count changes, the baselines take the current values, so this
			// frame's zoom and pan are zero.
			if(oldTouchCount != touchCount)
			{
				//No movement this frame but we need to reset these
				oldTouchPosition = position;
				oldDistance = dist; //Reset value for the new touch count
			}
	
			// Spreading the fingers by 50 px gives an amount of -0.5 * zoomSpeed, which zooms in.
			ZoomOrthoCamera(GetComponent<Camera>().ScreenToWorldPoint(position), 0.01f * zoomSpeed * -(dist - oldDistance));
		}
		
		//camera pan
		if(touchCount >= 1)
		{
			// With two touches, position is already the midpoint; a single touch uses its own
			// position.
			if(touchCount == 1)
			{	
				position = Input.touches[0].position;
				if(oldTouchCount != touchCount)
				{
					oldTouchPosition = position;
				}	
			}
			Vector3 delta = oldTouchPosition - position;	
            
			AddDeltaQueue(delta);
			MoveCamera(delta);

			// With one touch dist is 0, so going from one to two touches starts from a reset
			// baseline instead.
			oldDistance = dist; //Set distance for second touch
			oldTouchPosition = position;		
		}

		if(touchCount == 0)
		{
			PushBack();
		}

		// Runs once, on the frame the last finger lifts.
		if(touchCount == 0 && oldTouchCount > 0)
		{
			CalculateEndVelocity();
		}

		//Move set to old
		oldTouchCount = touchCount;
	}

	/// <summary>
	/// Converts a screen-pixel delta to a world offset, scales each axis by the edge resistance for
	/// its direction and adds the result to the position. The delta is the old position minus the
	/// new one, so the map follows the finger.
	/// </summary>
	void MoveCamera(Vector3 delta)
	{
		// ScreenToWorldPoint of (dx, dy) equals the bottom-left corner plus the scaled delta, so
		// subtracting the position and adding the half-extents leaves just the scaled delta.
		delta = GetComponent<Camera>().ScreenToWorldPoint(delta) - transform.localPosition + cameraSize;
		delta.z = 0;

		if(delta.x > 0)
		{
			delta.x *= HitRightBorder();
		}
		else if(delta.x < 0)
		{
			delta.x *= HitLeftBorder();
		}
		if(delta.y > 0)
		{
			delta.y *= HitTopBorder();
		}
		else if(delta.y < 0)
		{
			delta.y *= HitBottomBorder();
		}
		transform.localPosition += delta;
	}
}
