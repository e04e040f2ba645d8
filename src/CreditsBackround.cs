/*
 * Lays out the credits backdrop around this object, sized from the main camera's world view. Two
 * parallax strips are placed side by side and scroll rightward in a loop. A title background and
 * left and right pieces slide in from off screen through eased move actions, which
 * BaseAction.UpdateActions steps each frame. With useParallax off, nothing is placed or scrolled.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsBackround : MonoBehaviour
{
	public tk2dSprite titleBG;

	public Transform titleLeft;
	public Transform titleRight;

	public Transform parallax1;
	public Transform parallax2;

	Vector3 camSize;
	public bool useParallax = true;

	List<BaseAction> menuActions = new List<BaseAction>();

	private void Awake()
	{
		Camera cam = Camera.main;
		
		// The full view in world units. Orthographic size is half the height, and times aspect it
		// gives half the width.
		camSize = new Vector3(cam.orthographicSize * cam.aspect * 2.0f, cam.orthographicSize * 2.0f, 0);

		if(useParallax) {

			SetParallax();

			SetBackground();

		}
	}
	
	private void Update ()
	{
		BaseAction.UpdateActions(menuActions);

		if(useParallax) {
			UpdateParallax();

		}
	}

	void SetParallax() {
		Bounds b = parallax1.GetComponent<Renderer>().bounds;

		parallax1.position = new Vector3(transform.position.x - camSize.x * 0.5f, transform.position.y + camSize.y * 0.5f, parallax1.position.z);

		// Both strips are scaled from parallax1's bounds, each fitted to one view width with its
		// aspect kept.
		parallax1.localScale = new Vector3(camSize.x / b.size.x, camSize.x / b.size.x, 1);

		parallax2.position = new Vector3(transform.position.x + camSize.x * 0.5f, transform.position.y + camSize.y * 0.5f, parallax1.position.z);

		parallax2.localScale = new Vector3(camSize.x / b.size.x, camSize.x / b.size.x, 1);
	}

	void UpdateParallax() {
		parallax1.position += new Vector3(0.8f, 0, 0) * DeltaTime.time;
		parallax2.position += new Vector3(0.8f, 0, 0) * DeltaTime.time;

		// A strip that passes the right edge jumps back two view widths. With a view width of 10
		// and centre 0, a strip reaching x 5.01 moves to -14.99.
		if(parallax1.position.x > transform.position.x + camSize.x * 0.5f) {
			parallax1.position = new Vector3(parallax1.position.x - camSize.x * 2, parallax1.position.y, parallax1.position.z);
		}

		if(parallax2.position.x > transform.position.x + camSize.x * 0.5f) {
			parallax2.position = new Vector3(parallax2.position.x - camSize.x * 2, parallax2.position.y, parallax2.position.z);
		}
	}

	void SetBackground() {

		Bounds b = titleBG.GetUntrimmedBounds();

		titleBG.transform.localPosition = new Vector3(transform.position.x, transform.position.y - camSize.y * 0.5f, titleBG.transform.localPosition.z);

		// The background is scaled uniformly to twice the view width.
		float scale = camSize.x * 2.0f / b.size.x;
		titleBG.scale = new Vector3(scale, scale, 1);

		//left
		b = titleLeft.GetComponent<Renderer>().bounds;
		// Each piece starts its own width beyond the screen edge and eases in over 0.8 seconds.
		// The left target uses 0.501 of the view width, against 0.5 on the right.
		titleLeft.position = new Vector3(transform.position.x - camSize.x * 0.5f - b.size.x, 
             	transform.position.y - camSize.y * 0.5f, titleLeft.position.z);

		ActionMoveTo move1 = new ActionMoveTo(titleLeft.gameObject, 
                new Vector3(transform.position.x - camSize.x * 0.501f, transform.position.y - camSize.y * 0.5f, titleLeft.position.z), 0.8f);
		EaseSineOutAction a1 = new EaseSineOutAction(move1);

		menuActions.Add(a1);


		//Right

		b = titleRight.GetComponent<Renderer>().bounds;
		titleRight.position = new Vector3(transform.position.x + camSize.x * 0.501f + b.size.x, 
             	transform.position.y - camSize.y * 0.5f, titleRight.position.z);

		ActionMoveTo move2 = new ActionMoveTo(titleRight.gameObject, 
                new Vector3(transform.position.x + camSize.x * 0.5f, transform.position.y - camSize.y * 0.5f, titleRight.position.z), 0.8f);
		EaseSineOutAction a2 = new EaseSineOutAction(move2);
		
		menuActions.Add(a2);


	}
}
