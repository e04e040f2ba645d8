/*
 * On Awake, scales its tk2d sprite uniformly to cover the whole orthographic view of cam. It fits
 * the height first and fits the width instead when the height-fitted sprite would be too narrow.
 */
using UnityEngine;

public class SpriteRelativeScaler : MonoBehaviour {
	
	public Camera cam;
	
	void Awake () 
	{ 
		float screenHeight = cam.orthographicSize * 2.0f;
 		float screenWidth = screenHeight * cam.aspect;

		tk2dSprite sprite = this.GetComponent<tk2dSprite>();
		
		float xWidth = sprite.GetBounds().size.x;
		float yHeight = sprite.GetBounds().size.y;
		
		
	    float heightScale = screenHeight / yHeight;
		
		
		if( xWidth * heightScale >= screenWidth)
		{
			sprite.scale = new Vector2(heightScale, heightScale);
		}
		else
		{ 
			heightScale = screenWidth / xWidth; 
			sprite.scale = new Vector2(heightScale, heightScale);
			
		}
		
	}
	
	void Start () 
	{ 
			
	}
	
	void Update () 
	{
	}
}
