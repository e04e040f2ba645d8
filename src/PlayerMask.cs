/*
 * Grows the player mask's renderer while a foreground tile lies 1.5 player widths ahead of the
 * player's centre in the look direction, and shrinks it otherwise. The renderer is disabled once
 * the scale falls below 2.
 */
using UnityEngine;

public class PlayerMask : MonoBehaviour {
	
	public static PlayerMask shared = null; 
	
	public Player player = null;
	public LevelCollisionData level;

	bool active = false;
	
	void Start () {
		PlayerMask.shared = this;
		GetComponent<Renderer>().enabled = false;
	}
	
	void Update () {
		Vector3 pos = (Vector3)player.GetCenter();
		if(level.GetForegroundData((int)(pos.x+player.mSizeFloat.x*1.5f * player.GetLookDirection()), (int)pos.y) > 0){
			Activate();
		}
		else{
			Deactivate();
		}
		
		if(active){
			// Grows at 16 units/s up to a scale of 9 and shrinks at 24 units/s, changing only x
			// and y.
			float s = Mathf.MoveTowards(transform.localScale.x,9f,DeltaTime.time*16);
			transform.localScale = new Vector3(s,s,transform.localScale.z);
		}
		else{
			if(GetComponent<Renderer>().enabled)
			{
				float s = Mathf.MoveTowards(transform.localScale.x,0f,DeltaTime.time*24);
				transform.localScale = new Vector3(s,s,transform.localScale.z);
				
				if(s < 2){
					GetComponent<Renderer>().enabled = false;
				}
			}
		}
	}
	
	void Activate(){
		GetComponent<Renderer>().enabled = true;
		active = true;
	}
	public void Deactivate(){
		active = false;
	}
}
