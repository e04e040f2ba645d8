/*
 * Base class for enemies. It holds shared flags and state, and subclasses override GetRect, Kill
 * and Reset. The static UnscheduleEnemies and ScheduleEnemies walk every enemy registered in
 * RestoreManager to freeze and reset them, then re-enable them. Cannon bullets and bubbles are
 * skipped when freezing but are still resumed.
 */
using UnityEngine;

public class BaseEnemy : MonoBehaviour
{
	#region Variables and Properties

	protected EnemyState mState;

	protected float speed;

	protected Rect mRect;

	private bool shouldRestore = true;


	public bool canKill = true;

	public bool killsPlayer = true;

	public bool shakeOnDeath = true;

	public bool countTowardsAchievement = true;

	public bool canOnlyBeKilledFromAbove = true;

	protected Vector3 originalPosition;

	protected bool originalPositionSet = false;

	protected int originalDirection;

	#endregion

	public void SetOriginalDirection(int dir) {
		originalDirection = dir;
	}

	public bool GetShouldRestore() {
		return shouldRestore;
	}

	public void SetShouldRestore(bool shouldRestore) {
		this.shouldRestore = shouldRestore;
	}

	#region Monobehaviours

	private void Start()
	{
	}

	private void Update()
	{
	}

	#endregion

	#region Class Methods

	public virtual Rect GetRect()
	{
		return mRect;
	}

	public virtual void Kill()
	{
	}

	public bool IsDead() {
		return mState == EnemyState.DIE ;
	}

	private void Pause() {
		// Disabling the component stops Unity from calling its Update. The sprite animation, if
		// there is one, is frozen as well.
		enabled = false;
		MySpriteAnimation anim = GetComponent<MySpriteAnimation>();
		if(anim)
			anim.enabled = false;
	}

	protected virtual void Reset() {
		
	}

	private void Resume() {
		enabled = true;
		MySpriteAnimation anim = GetComponent<MySpriteAnimation>();
		if(anim)
			anim.enabled = true;
	}

	public static void UnscheduleEnemies() {

		foreach(BaseEnemy enemy in RestoreManager.Ptr.enemies) {

			if(enemy.GetComponent<CannonBullet>() != null || enemy.GetComponent<Bubble>() != null)
				continue;

			enemy.Pause(); 
			
			// Reset runs after Pause, so each enemy is put back while it cannot update.
			enemy.Reset(); 
		}

	}

	public static void ScheduleEnemies() {
		foreach(BaseEnemy enemy in RestoreManager.Ptr.enemies)
			enemy.Resume();
	}

	#endregion
}
