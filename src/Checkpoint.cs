/*
 * A level trigger that records the restore state when the player first touches it, then switches
 * its flag to the active animation and plays an effect and a sound. Start builds its hit rectangle
 * and the two looping clips once, guarded by the inherited init flag. OnHit runs OnCheckpoint and
 * then Activate.
 */
using UnityEngine;

public class Checkpoint : StaticCollider
{
	private bool active = false;
	
	public tk2dSprite flag;
	
	private float angle = 0;
	
	private bool rotateFinished = false;
	
	private Vector3 effectPosition;
		
	private string activeString = "active";
	
	public MySpriteAnimation animator;
	
	private void Start()
	{
		if(!init)
		{
			init = true;
			// Fixed once at start, slightly right of and above the flag, for the activation
			// effect.
			effectPosition = flag.transform.position + new Vector3(0.5f, 0.1f, 0.0f);
			// Hit area 1.5 wide centred on the object's x and 3.33 tall upward from its y.
			mRect = new Rect(transform.position.x - 0.75f, transform.position.y, 1.5f, 3.33f);
			animator.AddAnimationClip("inactive", "iaflag", 5, 0.6f, true);
			animator.AddAnimationClip("active", "flag", 5, 0.6f, true);
			animator.PlayAnimation("inactive", false);
		}
	}
	
	private void Update()
	{

	}
	
	public override void OnHit(Player player)
	{
		// Only the first hit counts; after Activate sets active, further hits do nothing.
		if(!active)
		{
			OnCheckpoint(player, this);
			Activate();
			SoundManager.Ptr().CheckpointSound();
		}
	}
	
	public static void OnCheckpoint(Player player, Checkpoint checkpoint)
	{
		// A null checkpoint records the player's own position instead.
		Vector3 position = checkpoint != null ? checkpoint.transform.position : player.transform.position;	
		
		RestoreManager.Ptr.SetRestorePosition(position);
		RestoreManager.Ptr.checkpointDirection = (int) player.GetDirection();
		// Needs CameraFollow.shared to exist, so the camera's Start must already have run.
		CameraFollow.shared.SaveBackgroundPosition();
		RestoreManager.Ptr.ClearCollectables();
		
		player.hitCheckpoint = true;
		RestoreManager.Ptr.SetDoubleJump(Player.DoubleJump);
		RestoreManager.Ptr.SetSpeedAdd(Player.SpeedAdd);
		
		// The per-checkpoint ice cream counts are zeroed and the session total is remembered as
		// the new baseline.
		Icecream.icecream1Count= 0;
		Icecream.icecream2Count = 0;
		Icecream.SessionIcecreamsAtLastCheckpoint = Icecream.SessionIcecreams;
		
		if(Key.SessionCollected)
		{
			Key.Secured = true;
		}
		
		foreach(BaseEnemy be in RestoreManager.Ptr.enemies)
		{
			// Enemies that are inactive at this moment are flagged not to be restored.
			if(!be.gameObject.activeInHierarchy)
				be.SetShouldRestore(false);
		}
	}

	public void Activate()
	{
		ParticleManager.Sparkle.CheckpointEffect(effectPosition + new Vector3(0.0f, 0.15f, 0.0f));
		
		animator.PlayAnimation(activeString, false);
		
		active = true;
	}
	
	public bool IsActive()
	{
		return active;
	}
	
	private void OnBecameInvisible()
	{
	   // The checkpoint is deactivated once it leaves every camera's view.
	   gameObject.SetActive(false);
	}
}
