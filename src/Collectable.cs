/*
 * Base for pickups: it keeps the position to return to on restore, a restore type, a pickup radius
 * and a collected flag. The base Collect only sets the flag, and each pickup is deactivated once
 * it leaves the view.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
	protected Vector3 originalPosition;
	
	protected float mEffect;
	
	public RestoreType restoreType;

	protected bool mCollected = false;
	protected Vector3 collectTo;
	
	protected bool init = false;
	
	protected float mLife = 0.35f;
	protected float originalLife = 0.35f;

	public float radius = 0.3f;
	
	protected bool mShowParticles = true;
		
	private void Start()
	{
	}
	
	public Vector3 GetOriginalPosition()
	{
		return originalPosition;
	}
	
	public void SetOriginalPosition(Vector3 position)
	{
		originalPosition = position;
	}
	
	private void Update()
	{
	}

	private void OnBecameInvisible()
	{
	   gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Sets mCollected. The player transform is not used in this base version.
	/// </summary>
	public virtual void Collect(Transform playerTransform)
	{
		mCollected = true;
	}
}
