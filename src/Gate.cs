/*
 * Static trigger box that strips the player's powerups on contact and deactivates itself once off
 * screen.
 */
using UnityEngine;

public class Gate : StaticCollider 
{
	void Start () 
	{
		if( !init )
		{
			init = true;
			mRect = new Rect( transform.position.x - 0.5833333f, transform.position.y, 1.1666666f, 3.3333333f );
		}
	}
	
	public override void OnHit( Player player )
	{
		player.RemovePowerups();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnBecameInvisible()
	{
		gameObject.SetActive(false);
	}	
}
