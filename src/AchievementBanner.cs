/*
 * Drives a single slide-down notification banner that is parented to a camera and animated through
 * a queued action sequence. ShowTransition builds the sequence, Update advances it each frame via
 * BaseAction.UpdateActions, and the sequence's last step calls Disable through SendMessage to
 * detach and hide the object. The Set methods fill in the text and dim the look before or instead
 * of animating.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class AchievementBanner : MonoBehaviour 
{
	const float TRANSITION_TIME_IN = 1.2f;
	const float TRANSITION_TIME_OUT = 0.45f;
	const float SHOWTIME = 1.2f;

	public TextMeshPro header;
	public TextMeshPro text;
	public TextMeshPro points;
	public tk2dSlicedSprite background;
	public tk2dSprite iconBackground;
	public tk2dSprite icon;
	/// <summary>
	/// Holds at most the one sequence built by ShowTransition; it is cleared on each call, so a new
	/// show replaces one still running.
	/// </summary>
	private List<BaseAction> m_actions = new List<BaseAction>();

	// Use this for initialization
	void Start () {
	}

	public void ShowTransition(Camera cam)
	{
		m_actions.Clear();
		transform.parent = cam.transform;
		// Half-extents of an orthographic view in camera-local units; only the vertical
		// half-height is used for the positions below.
		Vector2 screenSize = new Vector2(cam.orthographicSize*cam.aspect, cam.orthographicSize);
		// Twice the half-height puts the banner fully above the top edge. With orthographicSize 5,
		// closed is y 10 and open is y 4.85.
		Vector3 closedPosition = new Vector3(0, screenSize.y*2f, -20);
		Vector3 openPosition = new Vector3(0, screenSize.y-0.15f, -20);
		
		transform.localPosition = closedPosition;
		
		ActionSequence sequence = new ActionSequence();
		// Runs slide in (1.2 s, elastic), hold (1.2 s), slide out (0.45 s), then Disable, in that
		// order.
		sequence.AddAction(new EaseElasticOutAction(new ActionMoveTo(gameObject, openPosition, TRANSITION_TIME_IN), 0.3f));
		sequence.AddAction(new DelayTime(SHOWTIME));
		sequence.AddAction(new EaseSineOutAction(new ActionMoveTo(gameObject, closedPosition, TRANSITION_TIME_OUT)));
		// Disable is reached by name through SendMessage, so renaming that method breaks the hide
		// step.
		sequence.AddAction(new ActionCallFunc(gameObject, "Disable"));
		m_actions.Add(sequence);
	}

	public void Disable()
	{
		// Unparents first so the inactive banner does not stay attached to the camera.
		transform.parent = null;
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		BaseAction.UpdateActions(m_actions);
	}

	public void SetUncompleted()
	{
		// Grey at half alpha, with the icon swapped for the lock sprite and shrunk to 60%, marks
		// an achievement not yet earned.
		background.color = new Color(0.65f, 0.65f, 0.65f, 0.50f);
		icon.spriteId = icon.GetSpriteIdByName("lockIcon");
		icon.scale = new Vector3(0.6f, 0.6f, 1f);
	}

	public void SetText(string text)
	{
		this.text.text = text;
	}

	public void SetHeader(string header)
	{
		this.header.text = header;
	}

	public void SetPointsText(string points)
	{
		this.points.text = points;
	}
}
