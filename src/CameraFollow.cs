/*
 * Makes an orthographic camera trail the player and scrolls six background sprites, in three
 * pairs, at different rates. Each sprite is wrapped so that every pair stays around the view.
 * Start fills in the sprite transforms from a theme prefab if they are unset. It then has
 * MoveToPlayer measure the view and place the camera, and CreateBackground scale, lay out and save
 * the sprites. Each Update eases the camera toward a point ahead of the player, toward the goal in
 * the JUMPTOGOAL state, or with a random shake. UpdateBackground then moves the layers by that
 * frame's camera movement. Checkpoint saves the layer layout through the static shared instance,
 * and MoveToPlayer restores it.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so it stays null until this camera's Start has run; Checkpoint calls
	/// SaveBackgroundPosition through it.
	/// </summary>
	public static CameraFollow shared = null;
	public Player player;
	
	[SerializeField]
	public Transform bg1Transform;
	[SerializeField]
	public Transform bg2Transform;
	
	[SerializeField]
	public Transform p1Transform;
	[SerializeField]
	public Transform p2Transform;
	
	[SerializeField]
	public Transform c1Transform;
	[SerializeField]
	public Transform c2Transform;
	
	/// <summary>
	/// Camera position at the start of the current frame. UpdateBackground moves the layers by the
	/// difference between it and the new position.
	/// </summary>
	private Vector3 previousCameraPosition;
	/// <summary>
	/// Half-width and half-height of the view in world units: (orthographicSize × aspect,
	/// orthographicSize, 0). For example, size 5 and aspect 1.5 give (7.5, 5, 0). Set only in
	/// MoveToPlayer.
	/// </summary>
	private Vector3 cameraSize;
	private Bounds backgroundBounds;
	
	private bool shaking = false;
	private float shakeTimer = 0.0f;
	private float shakeDuration;
	private Vector3 shakeStrength;
	private Transform thisTransform;
	
	/// <summary>
	/// Saved local positions, in the fixed order bg1, bg2, p1, p2, c1, c2.
	/// </summary>
	private Vector3[] bgPositions = new Vector3[6];
	
	/// <summary>
	/// Z offsets from the camera; the background is deepest and the clouds are nearest.
	/// </summary>
	private float backgroundDepth = 40;
	private float parallaxDepth = 35;
	private float cloudDepth = 30;
	
	/// <summary>
	/// Easing rate used while shaking, replaced by every StartShake call; the other follow modes
	/// use 4.1.
	/// </summary>
	private float shakeLerp = 16.0f;
	
	private void Start()
	{
		thisTransform = transform;
		
		shared = this;
		// MoveToPlayer must come before CreateBackground because it sets cameraSize, which the
		// sizing and layout read. Its RestoreBackgroundPosition call here writes the still-zero
		// saved slots, which CreateBackground then overwrites.
		InitBackground();
		MoveToPlayer();
		CreateBackground();
	}

	private void InitBackground()
	{
		// The prefab is loaded only when bg1 is unassigned. All six transforms then come from the
		// ParallaxHelper of a new instance of the prefab named after LevelManager.currentTheme.
		if(bg1Transform == null)
		{
		GameObject bgPrefab = Resources.Load<GameObject>("Prefabs/Theme" + LevelManager.currentTheme + "BG");
		GameObject bg = (GameObject) Instantiate(bgPrefab);
		ParallaxHelper ph = bg.GetComponent<ParallaxHelper>();
		bg1Transform = ph.bg1;
		bg2Transform = ph.bg2;
		p1Transform = ph.p1;
		p2Transform = ph.p2;
		c1Transform = ph.c1;
		c2Transform = ph.c2;
		}
	}
	
	private void CreateBackground()
	{
		ResizeBackground();
		ResetBackgroundPosition();
		SaveBackgroundPosition();
	}
	
	private void ResizeBackground()
	{
		// Scales each sprite so that its untrimmed extents match cameraSize, meaning one sprite
		// covers the whole view. Each new scale multiplies the sprite's current scale, so any
		// starting scale works. Example: extents.x 4 at scale 1 with cameraSize.x 8 gives 8.008/4
		// ≈ 2.002.
		Bounds b = bg1Transform.GetComponent<tk2dSprite>().GetUntrimmedBounds();
		
		Vector3 cs = cameraSize;
		
		// Only the x size is widened; every y scale uses the unwidened cameraSize.y.
		cs.x *= 1.001f; // just to make sure it covers everything
		
		Vector3 scale = bg1Transform.GetComponent<tk2dSprite>().scale;
		
		bg1Transform.GetComponent<tk2dSprite>().scale = new Vector3(
			cs.x / b.extents.x * scale.x,
			cameraSize.y / b.extents.y * scale.y,
			1.0f);
		
		// bg2 is scaled with the bounds measured from bg1, and likewise p2 with p1's and c2 with
		// c1's.
		scale = bg2Transform.GetComponent<tk2dSprite>().scale;
		bg2Transform.GetComponent<tk2dSprite>().scale = new Vector3(
			cs.x / b.extents.x * scale.x,
			cameraSize.y / b.extents.y * scale.y,
			1.0f);
		
		//Parallax stuff
		
		b = p1Transform.GetComponent<tk2dSprite>().GetUntrimmedBounds();
		
		scale = p1Transform.GetComponent<tk2dSprite>().scale;
		
		p1Transform.GetComponent<tk2dSprite>().scale = new Vector3(
			cs.x / b.extents.x * scale.x,
			cameraSize.y / b.extents.y * scale.y,
			1.0f);
		
		scale = p2Transform.GetComponent<tk2dSprite>().scale;
		p2Transform.GetComponent<tk2dSprite>().scale = new Vector3(
			cs.x / b.extents.x * scale.x,
			cameraSize.y / b.extents.y * scale.y,
			1.0f);
		
		
		//Cloud stuff
		
		b = c1Transform.GetComponent<tk2dSprite>().GetUntrimmedBounds();
		
		scale = c1Transform.GetComponent<tk2dSprite>().scale;
		
		c1Transform.GetComponent<tk2dSprite>().scale = new Vector3(
			cs.x / b.extents.x * scale.x,
			cameraSize.y / b.extents.y * scale.y,
			1.0f);
		
		scale = c2Transform.GetComponent<tk2dSprite>().scale;
		c2Transform.GetComponent<tk2dSprite>().scale = new Vector3(
			cs.x / b.extents.x * scale.x,
			cameraSize.y / b.extents.y * scale.y,
			1.0f);
	}
	
	private void ResetBackgroundPosition()
	{
		// The first sprite of each pair is centred on the camera. The second is offset by
		// cameraSize.x × 2, one full view width, so after ResizeBackground it sits edge to edge on
		// the right.
		bg1Transform.position = thisTransform.position + new Vector3(0, 0, backgroundDepth);
		bg2Transform.position = thisTransform.position + new Vector3(cameraSize.x * 2.0f, 0, backgroundDepth);
		
		p1Transform.position = thisTransform.position + new Vector3(0f, 0f, parallaxDepth);
		p2Transform.position = thisTransform.position + new Vector3(cameraSize.x * 2.0f, 0f, parallaxDepth);
		
		c1Transform.position = thisTransform.position + new Vector3(0f, 0f, cloudDepth);
		c2Transform.position = thisTransform.position + new Vector3(cameraSize.x * 2.0f, 0f, cloudDepth);
	}

	/// <summary>
	/// Snapshots the local positions so a later RestoreBackgroundPosition can bring back this exact
	/// layout.
	/// </summary>
	public void SaveBackgroundPosition()
	{
		bgPositions[0] = bg1Transform.localPosition;
		bgPositions[1] = bg2Transform.localPosition;
		bgPositions[2] = p1Transform.localPosition;
		bgPositions[3] = p2Transform.localPosition;
		bgPositions[4] = c1Transform.localPosition;
		bgPositions[5] = c2Transform.localPosition;
	}
	
	public void RestoreBackgroundPosition()
	{
		bg1Transform.localPosition = bgPositions[0];
		bg2Transform.localPosition = bgPositions[1];
		p1Transform.localPosition = bgPositions[2];
		p2Transform.localPosition = bgPositions[3];
		c1Transform.localPosition = bgPositions[4];
		c2Transform.localPosition = bgPositions[5];
	}
	
	public void MoveToPlayer()
	{
		// The view size is recomputed only here, so later changes to orthographicSize or aspect
		// take effect on the next MoveToPlayer.
		cameraSize = new Vector3(GetComponent<Camera>().orthographicSize
			* GetComponent<Camera>().aspect,
			GetComponent<Camera>().orthographicSize, 0);
		
		Vector2 center = player.GetCenter();
		
		// The target is ahead of the player by a quarter of the view width, times GetDirection().
		// For example, cameraSize.x 7.5 and a direction of -1 put the camera 3.75 units left of
		// the player's centre.
		Vector3 position = new Vector3(
			center.x + cameraSize.x * 0.5f * player.GetDirection(),
			center.y, thisTransform.position.z);
		
		// Snaps with no easing. Setting previousCameraPosition means the next UpdateBackground
		// does not treat this jump as movement.
		thisTransform.localPosition = position;
		
		previousCameraPosition = thisTransform.localPosition;
		RestoreBackgroundPosition();
	}
	
	/// <summary>
	/// Calling this again restarts the timer and replaces the strength and rate of a running shake.
	/// </summary>
	public void StartShake(float duration, Vector3 strength, float lerp = 16.0f)
	{
		shakeLerp = lerp;
		shaking = true;
		shakeDuration = duration;
		shakeTimer = 0.0f;
		shakeStrength = strength;
	}
	
	private void Update()
	{
		// Captured before any movement so UpdateBackground's delta covers exactly this frame.
		previousCameraPosition = thisTransform.localPosition;
		
		// In the JUMPTOGOAL state shaking is ignored and its timer does not advance.
		if(player.GetState() != PlayerState.JUMPTOGOAL)
		{
			if(shaking)
			{
				shakeTimer += DeltaTime.time;
				if(shakeTimer < shakeDuration)
				{
					// Each axis gets a random offset within ±half its strength; for example,
					// strength (0.4, 0.2) gives x in [-0.2, 0.2]. Z is never shaken.
					Vector3 strength = new Vector3(shakeStrength.x * Random.Range(-0.5f,0.5f), shakeStrength.y * Random.Range(-0.5f,0.5f), 0.0f);
					
					Vector2 center = player.GetCenter();
		
					Vector3 position = new Vector3(
						center.x + cameraSize.x * 0.5f * player.GetDirection(),
						center.y, previousCameraPosition.z) + strength;
		
					// The rate argument is frame time × shakeLerp, for example about 0.0167 × 16 ≈
					// 0.27 per frame.
					thisTransform.localPosition = MyMath.Vector3LerpFast(previousCameraPosition, position, DeltaTime.time * shakeLerp);
				}
				else
				{
					// The camera is not moved on the frame the shake ends; the normal follow
					// resumes on the next frame.
					shaking = false;
				}
			}
			else
			{
				Vector2 center = player.GetCenter();
		
				Vector3 position = new Vector3(
					center.x + cameraSize.x * 0.5f * player.GetDirection(),
					center.y, previousCameraPosition.z);
		
				thisTransform.localPosition = MyMath.Vector3LerpFast(previousCameraPosition, position, DeltaTime.time * 4.1f);
			}
		}
		else
		{
			// Centres on the goal horizontally and sits a quarter of the half-height above it.
			Vector3 center = player.GetGoalPosition();
			
			Vector3 position = new Vector3(
				center.x,
				center.y + cameraSize.y * 0.25f, previousCameraPosition.z);
		
			thisTransform.localPosition = MyMath.Vector3LerpFast(previousCameraPosition, position, DeltaTime.time * 4.1f);
		}
	
		
		// Runs after the camera has moved so the layers follow this frame's delta.
		UpdateBackground();
	}
	
	private void UpdateBackground()
	{
		Vector3 currentCameraPosition = thisTransform.localPosition;
		Vector3 cameraDelta = currentCameraPosition - previousCameraPosition;
		// halfBgWidth is one sprite's width (twice the half-view width) and bgWidth is a whole
		// pair's width. Example: cameraSize.x 7.5 gives 15 and 30.
		float halfBgWidth = cameraSize.x * 2.0f;
		float bgWidth = halfBgWidth * 2.0f;
		
		
		// A sprite whose x is more than one sprite width from the camera jumps a pair width to the
		// other side. Example: camera at 100, sprite at 84 < 85, so it moves to 114.
		float leftRange = currentCameraPosition.x - halfBgWidth;
		float rightRange = currentCameraPosition.x + halfBgWidth;
		
		
		// The far layer keeps 0.8 of the camera's x movement, so on screen it drifts back at 0.2
		// of the camera's speed. It tracks the camera's y exactly.
		bg1Transform.localPosition = new Vector3(bg1Transform.localPosition.x + cameraDelta.x * 0.8f, currentCameraPosition.y, backgroundDepth);
		bg2Transform.localPosition = new Vector3(bg2Transform.localPosition.x + cameraDelta.x * 0.8f, currentCameraPosition.y, backgroundDepth);
		
		// The parallax and cloud layers follow 0.85 of the vertical movement, kept between two
		// view-heights below and 0.3 of a half-height above the camera.
		float yMin = currentCameraPosition.y - cameraSize.y * 2.0f;
		float yMax = currentCameraPosition.y + cameraSize.y * 0.3f;
		
		// The parallax layer keeps 0.6 of the x movement and the clouds keep 0.45, so the clouds
		// drift the most on screen.
		p1Transform.localPosition = new Vector3(
			p1Transform.localPosition.x + cameraDelta.x * 0.6f,
			Mathf.Clamp(p1Transform.localPosition.y + cameraDelta.y * 0.85f, yMin, yMax), parallaxDepth);
		
		p2Transform.localPosition = new Vector3(
			p2Transform.localPosition.x + cameraDelta.x * 0.6f,
			Mathf.Clamp(p2Transform.localPosition.y + cameraDelta.y * 0.85f, yMin, yMax), parallaxDepth);
		
		c1Transform.localPosition = new Vector3(
			c1Transform.localPosition.x + cameraDelta.x * 0.45f,
			Mathf.Clamp(c1Transform.localPosition.y + cameraDelta.y * 0.85f, yMin, yMax), cloudDepth);
		
		c2Transform.localPosition = new Vector3(
			c2Transform.localPosition.x + cameraDelta.x * 0.45f,
			Mathf.Clamp(c2Transform.localPosition.y + cameraDelta.y * 0.85f, yMin, yMax), cloudDepth);
		
		// Each bound is tested once per frame, so each sprite can shift by at most one pair width
		// per frame.
		if(bg1Transform.localPosition.x < leftRange)
		{
			bg1Transform.localPosition = new Vector3(bg1Transform.localPosition.x + bgWidth, currentCameraPosition.y, backgroundDepth);
		}
			
		if(bg1Transform.localPosition.x > rightRange)
		{
			bg1Transform.localPosition = new Vector3(bg1Transform.localPosition.x - bgWidth, currentCameraPosition.y, backgroundDepth);
		}
		if(bg2Transform.localPosition.x < leftRange)
		{
			bg2Transform.localPosition = new Vector3(bg2Transform.localPosition.x + bgWidth, currentCameraPosition.y, backgroundDepth);
		}
			
		if(bg2Transform.localPosition.x > rightRange)
		{
			bg2Transform.localPosition = new Vector3(bg2Transform.localPosition.x - bgWidth, currentCameraPosition.y, backgroundDepth);
		}
		
		// Unlike the far layer, the parallax and cloud sprites keep their clamped y when they
		// wrap.
		if(p1Transform.localPosition.x < leftRange)
		{
			p1Transform.localPosition = new Vector3(p1Transform.localPosition.x + bgWidth, p1Transform.localPosition.y, parallaxDepth);
		}
			
		if(p1Transform.localPosition.x > rightRange)
		{
			p1Transform.localPosition = new Vector3(p1Transform.localPosition.x - bgWidth, p1Transform.localPosition.y, parallaxDepth);
		}
		if(p2Transform.localPosition.x < leftRange)
		{
			p2Transform.localPosition = new Vector3(p2Transform.localPosition.x + bgWidth, p2Transform.localPosition.y, parallaxDepth);
		}
			
		if(p2Transform.localPosition.x > rightRange)
		{
			p2Transform.localPosition = new Vector3(p2Transform.localPosition.x - bgWidth, p2Transform.localPosition.y, parallaxDepth);
		}
		
		if(c1Transform.localPosition.x < leftRange)
		{
			c1Transform.localPosition = new Vector3(c1Transform.localPosition.x + bgWidth, c1Transform.localPosition.y, cloudDepth);
		}
			
		if(c1Transform.localPosition.x > rightRange)
		{
			c1Transform.localPosition = new Vector3(c1Transform.localPosition.x - bgWidth, c1Transform.localPosition.y, cloudDepth);
		}
		if(c2Transform.localPosition.x < leftRange)
		{
			c2Transform.localPosition = new Vector3(c2Transform.localPosition.x + bgWidth, c2Transform.localPosition.y, cloudDepth);
		}
			
		if(c2Transform.localPosition.x > rightRange)
		{
			c2Transform.localPosition = new Vector3(c2Transform.localPosition.x - bgWidth, c2Transform.localPosition.y, cloudDepth);
		}
	}
}
