using UnityEngine;

/// <summary>
/// Base for fixed colliders: subclasses fill mRect and override OnHit to react to the player.
/// </summary>
public class StaticCollider : MonoBehaviour {
	protected Rect mRect;
	protected bool init;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public virtual Rect GetRect () {
		return mRect;
	}

	public virtual void OnHit (Player player) {
		
	}
}
