/*
 * Opens and closes a settings menu by sliding two buttons out to fixed heights and back to y 0
 * while spinning an icon. ToggleSettings flips between the two states. Each time, it replaces the
 * action list with new moves, eases and a spin. Update advances that list every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsRollup : MonoBehaviour {

	public GameObject settingsBase;

	public GameObject soundButton;
	public GameObject creditsButton;

	public GameObject settingsIcon;

	bool settingsOpen = false;

	List<BaseAction> settingsActions = new List<BaseAction>();


	// Use this for initialization
	void Start () {

		// Both buttons start inactive; ToggleSettings activates them when opening.
		creditsButton.SetActive(false);
		soundButton.SetActive(false);


	}
	
	// Update is called once per frame
	void Update () {
		BaseAction.UpdateActions (settingsActions);
	}

	public void ToggleSettings()
	{
		if (!settingsOpen)
		{
			// Clearing first drops any actions still running from the previous toggle, so old and
			// new moves never act on the same buttons at once.
			settingsActions.Clear();

			creditsButton.SetActive(true);
			soundButton.SetActive(true);

			// Credits go to y 3.56 and sound to y 1.85 over 0.8 with elastic easing (0.65). Each
			// button's x becomes 0 and it keeps its own z.
			ActionMoveTo moveCredits = new ActionMoveTo(creditsButton, new Vector3(0, 3.56f, creditsButton.transform.localPosition.z),0.8f);
			EaseElasticOutAction bounceCredits = new EaseElasticOutAction(moveCredits, 0.65f);

			ActionMoveTo moveSound = new ActionMoveTo(soundButton, new Vector3(0, 1.85f, soundButton.transform.localPosition.z),0.8f);
			EaseElasticOutAction bounceSounds = new EaseElasticOutAction(moveSound, 0.65f);

			ActionRotateBy rotate = new ActionRotateBy(settingsIcon, 360, 0.4f);

			settingsActions.Add(bounceCredits);
			settingsActions.Add(bounceSounds);
			settingsActions.Add(rotate);


			settingsOpen = true;
		}
		else
		{
			settingsActions.Clear();

			ActionMoveTo moveCredits = new ActionMoveTo(creditsButton, new Vector3(0, 0, creditsButton.transform.localPosition.z),0.3f);
			EaseSineInAction sineCredits = new EaseSineInAction(moveCredits);

			ActionMoveTo moveSound = new ActionMoveTo(soundButton, new Vector3(0, 0, soundButton.transform.localPosition.z),0.3f);
			EaseSineInAction sineSounds = new EaseSineInAction(moveSound);

			// The icon spins back the other way, -360 degrees in 0.4.
			ActionRotateBy rotate = new ActionRotateBy(settingsIcon, -360, 0.4f);

			ActionSetActive setCreditsInactive = new ActionSetActive (creditsButton, false);
			ActionSetActive setSoundInactive = new ActionSetActive (soundButton, false);

			// Each sequence lets its button finish the 0.3 sine-in slide to y 0 before
			// deactivating it. Deactivating at once would hide the button before it moved.
			ActionSequence creditsSequence = new ActionSequence ();
			creditsSequence.AddAction (sineCredits);
			creditsSequence.AddAction (setCreditsInactive);

			ActionSequence soundSequence = new ActionSequence ();
			soundSequence.AddAction (sineSounds);
			soundSequence.AddAction (setSoundInactive);

			settingsActions.Add(creditsSequence);
			settingsActions.Add(soundSequence);
			settingsActions.Add(rotate);


			settingsOpen = false;
		}
	}

}
