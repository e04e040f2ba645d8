/*
 * A touch button that swaps its sprite between a normal and a pressed frame. It also wobbles the
 * sprite's scale every frame and pushes a child sprite and any extra text labels down while held.
 * Start records the original scale, positions, colour and sprite ids, which Press and Release then
 * switch between, so Start has to run before any touch arrives. The OnTouch handlers call Press
 * and Release, and Update reads isPressed to pick the wobble speed. A touch that ends over the
 * collider after little movement plays a sound and sends targetFunction to target.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class Button : MonoBehaviour
{
	public tk2dSprite buttonSprite;
	public tk2dSlicedSprite buttonSpriteSliced;
	public string pressed = string.Empty;
	public bool useScale = true;
	
	/// <summary>
	/// Sprite ids in the assigned collection. If both buttonSprite and buttonSpriteSliced are set,
	/// the sliced sprite's ids win because they are assigned second, and both sprites then get the
	/// same id.
	/// </summary>
	private int normalID;
	private int pressedID;
	
	/// <summary>
	/// Wobble phase in radians. It starts at a random value in [0, 2π) so that several buttons
	/// wobble out of step.
	/// </summary>
	private float mEffect;
	private Vector3 scale = new Vector3(1, 1, 1);
	private Vector3 origScale = Vector3.one;
	private Vector3 childOrigScale = Vector3.one;
	private Color childOrigColor = Color.white;
	private Color pressedColor = new Color(0.7f, 0.78f, 1f);
	private bool isPressed;
	public bool useSpriteScale;
	
	public GameObject target;
	public string targetFunction;
	
	public tk2dSprite child;
	private Vector3 childPosition;
	public List<TextMeshPro> additionalChilds = new List<TextMeshPro>();
	private List<Vector3> origPositions = new List<Vector3>();
	public float offsetMultiplier = 1f;

	private void Start()
	{
		if (buttonSprite != null)
		{
			origScale = buttonSprite.scale;
		}
		
		mEffect = Random.Range(0f, 2f * Mathf.PI);
		
		if (buttonSprite != null)
		{
			normalID = buttonSprite.spriteId;
			pressedID = buttonSprite.Collection.GetSpriteIdByName(pressed);
		}

		if (buttonSpriteSliced != null)
		{
			normalID = buttonSpriteSliced.spriteId;
			pressedID = buttonSpriteSliced.Collection.GetSpriteIdByName(pressed);
		}

		if (child)
		{
			childPosition = child.transform.localPosition;
			childOrigScale = child.scale;
			childOrigColor = child.color;
		}
		
		if (additionalChilds.Count > 0)
		{
			InitTexts();
		}
	}
	
	private void InitTexts()
	{
		for (int i=0; i<additionalChilds.Count; i++)
		{
			// Filled once here. Press checks that origPositions holds an entry for every label
			// before it uses them.
			origPositions.Add(additionalChilds[i].transform.localPosition);
		}
	}

	/// <summary>
	/// Replaces both ids and shows the normal frame at once, even while the button is held.
	/// </summary>
	public void SetButton(string normalString, string pressedString)
	{
		if (buttonSprite != null)
		{
			normalID = buttonSprite.Collection.GetSpriteIdByName(normalString);
			pressedID = buttonSprite.Collection.GetSpriteIdByName(pressedString);
			buttonSprite.spriteId = normalID;
		}
		
		if (buttonSpriteSliced != null)
		{
			normalID = buttonSpriteSliced.Collection.GetSpriteIdByName(normalString);
			pressedID = buttonSpriteSliced.Collection.GetSpriteIdByName(pressedString);
			buttonSpriteSliced.spriteId = normalID;
		} 
	}
	
	void Update()
	{	
		if (useScale)
		{
			if (isPressed)
			{
				// Held: the phase advances 5 rad per second and x swings ±0.05 around origScale.
				// Idle: 3 rad per second and ±0.02. Sin and cos are a quarter turn apart, so x and
				// y peak alternately. With origScale 1, a held x ranges from 0.95 to 1.05.
				this.mEffect += DeltaTime.GetPausedTime() * 5f;
				this.scale.x = origScale.x + Mathf.Sin(this.mEffect) * 0.05f;
				this.scale.y = origScale.y + Mathf.Cos(this.mEffect) * 0.025f;
			}
			else
			{
				this.mEffect += DeltaTime.GetPausedTime() * 3f;
				this.scale.x = origScale.x + Mathf.Sin(this.mEffect) * 0.02f;
				this.scale.y = origScale.y + Mathf.Cos(this.mEffect) * 0.012f;
			}
			
			if (buttonSprite != null)
			{
				buttonSprite.scale = scale;
			}
			
			if (child != null)
			{
				// The child follows the same relative scale. With origScale.x 2 and scale.x 2.1
				// the ratio is 1.05, so a child at 0.5 becomes 0.525.
				child.scale = new Vector3(childOrigScale.x * (scale.x / origScale.x), childOrigScale.y * (scale.y / origScale.y), 1);
			}
		}
	}
	
	private void OnTouchBegan(MyTouch touch) 
	{
		Press();
	}
	
	private void OnTouchMoved(MyTouch touch) 
	{
		// Sliding off the collider releases and sliding back on presses again, so the press state
		// follows the finger.
		if (touch.hitCollider)
		{
			Press();
		}
		else
		{
			Release();
		}
	}
	
	private void Press()
	{
		if (buttonSprite != null)
		{
			buttonSprite.spriteId = pressedID;
		}
		if (buttonSpriteSliced != null)
		{
			buttonSpriteSliced.spriteId = pressedID;
		}
		
		isPressed = true;
		
		if (child)
		{
			child.color = pressedColor;
			// The offset is applied to the stored position rather than the current one, so
			// repeated Press calls from OnTouchMoved do not add up.
			child.transform.localPosition = childPosition + new Vector3(0f, -0.12f * offsetMultiplier, 0f);
		}

		if (additionalChilds.Count > 0 && origPositions.Count >= additionalChilds.Count)
		{
			for (int i=0; i<additionalChilds.Count; i++)
			{
				additionalChilds[i].faceColor = pressedColor;
				additionalChilds[i].transform.localPosition = origPositions[i] + new Vector3(0f, -0.12f * offsetMultiplier, 0f);
			}
		}
	}
	
	void Release()
	{
		if (buttonSprite != null)
		{
			buttonSprite.spriteId = normalID;
		}
		if (buttonSpriteSliced != null)
		{
			buttonSpriteSliced.spriteId = normalID;
		}
		
		isPressed = false;
		if (child)
		{
			child.color = childOrigColor;
			child.transform.localPosition = childPosition;
		}

		if (additionalChilds.Count > 0)
		{
			for (int i=0; i<additionalChilds.Count; i++)
			{
				// Labels go back to white, not to a stored original colour.
				additionalChilds[i].faceColor = Color.white;
				additionalChilds[i].transform.localPosition = origPositions[i];
			}
		}
	}
	
	private void OnTouchEnded(MyTouch touch) 
	{
		float delta = touch.deltaFromStart().magnitude;
		
		// Fires only if the touch ended over the collider and moved at most 5% of the screen
		// height. On a 1080-pixel screen that is 54 pixels. Release runs either way.
		if (touch.hitCollider && delta <= Screen.height * 0.05f)
		{
			SoundManager.Ptr().ButtonSound();
			target.SendMessage(targetFunction);
		}

		Release();
	}
	
	
}
