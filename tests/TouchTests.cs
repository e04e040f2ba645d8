/*
 * These tests drive scenes through the engine harness. Each starts a scene and steps a frame, then
 * sends taps and drags in screen pixels. It then checks what the receiver heard, the slider value,
 * the saved volume and the sound source. The animation tests put a sprite and animator on a new
 * object, play one clip and record each change of sprite name over a fixed number of frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What a Button's target hears (the target of the buttons in tests/Scenes/touchTest.json).</summary>
public class TapProbe : MonoBehaviour
{
	/// <summary>
	/// Calls are appended in order, and tests compare the whole list, so a repeated or extra call
	/// fails them.
	/// </summary>
	public List<string> heard = new List<string>();

	/// <summary>
	/// Buttons name their handler as a string (targetFunction), so these private methods are
	/// reached by that name.
	/// </summary>
	private void Play() { heard.Add("Play"); }

	private void Hud() { heard.Add("Hud"); }
}

/// <summary>Host-style taps and drags through TouchManager on Buttons and Sliders; sprite animation clips.</summary>
public class TouchTests
{
	// touchTest: camera size 5 on 1280x720, so 72 px a unit; PlayButton (4x1) at (0, 2) is around (640, 504).
	private static TapProbe StartTouchScene()
	{
		TestGame.Start("touchTest");
		// Steps the loaded scene once before Receiver is looked up; if Find returns null,
		// GetComponent throws.
		Engine.Frame();
		return GameObject.Find("Receiver").GetComponent<TapProbe>();
	}

	[Fact]
	public void TapOnAButtonSendsItsTargetFunction()
	{
		TapProbe probe = StartTouchScene();

		Assert.True(Engine.TapObject("PlayButton"));

		Assert.Equal(new[] { "Play" }, probe.heard);
	}

	[Fact]
	public void PressThatSlidesOffTheButtonSendsNothing()
	{
		TapProbe probe = StartTouchScene();

		// 15 px, less than a swipe, from just inside the top edge (540) to outside it.
		Engine.Drag(640, 535, 640, 550);

		// The press started on the button, but the finger left it, so no call is made.
		Assert.Empty(probe.heard);
	}

	[Fact]
	public void SwipeThatEndsOnTheButtonSendsNothing()
	{
		TapProbe probe = StartTouchScene();

		// Both ends lie on PlayButton: 4 units are 288 px, spanning 496 to 784. The 160 px
		// distance, not the end point, is what keeps this from counting as a tap.
		Engine.Drag(560, 504, 720, 504);

		Assert.Empty(probe.heard);
	}

	[Fact]
	public void TouchGoesToTheColliderOfTheDeepestCameraThatSeesOne()
	{
		TapProbe probe = StartTouchScene();
		// The extra camera looks at x = 100 with depth 1. HudButton sits 2 units up there, like
		// PlayButton at (0, 2), so both are meant to lie under pixel (640, 504). Only "Hud" may be
		// heard.
		var hud = new GameObject("HUD Camera");
		hud.transform.position = new Vector3(100, 0, -10);
		hud.AddComponent<Camera>().depth = 1;
		var button = new GameObject("HudButton");
		button.transform.position = new Vector3(100, 2, 0);
		button.AddComponent<BoxCollider2D>();
		Button b = button.AddComponent<Button>();
		b.target = probe.gameObject;
		b.targetFunction = "Hud";

		Engine.Tap(640, 504);

		Assert.Equal(new[] { "Hud" }, probe.heard);
	}

	[Fact]
	public void DragOnASliderSetsItsValueAndTheSoundVolume()
	{
		StartTouchScene();
		Slider slider = GameObject.Find("SoundSlider").GetComponent<Slider>();
		Assert.Equal(0.5f, slider.GetValue());

		// The slider spans 300 px of sprite = 5 units across x = 0; 0.9 is 2 units right of its centre, at (784, 216).
		Engine.Drag(640, 216, 784, 216);

		Assert.Equal(0.9f, slider.GetValue(), 3);
		// The value is also saved under volume_sound. The fallback of 0 makes a missing save fail
		// the check.
		Assert.Equal(0.9f, PlayerPrefs.GetFloat("volume_sound", 0f), 3);
		Assert.Equal(0.9f, SoundManager.Ptr().soundSource.volume, 3);
	}

	[Fact]
	public void DragPastTheEndOfASliderMutesAndShowsTheOffButton()
	{
		StartTouchScene();
		Slider slider = GameObject.Find("SoundSlider").GetComponent<Slider>();

		// 300 px is 340 px left of centre, about 4.7 units, past the left end at 2.5 units (460
		// px). The value clamps to 0.
		Engine.Drag(640, 216, 300, 216);

		Assert.Equal(0f, slider.GetValue());
		Assert.Equal(0f, SoundManager.Ptr().soundSource.volume);
		// At zero volume the slider's button swaps its sprite to soundOff.
		Assert.Equal("soundOff", slider.button.buttonSprite.spriteName);
	}

	private static List<string> PlayClip(string clip, string spriteBase, bool backSwitch, int frames)
	{
		TestGame.Start("introMain");
		var go = new GameObject("Penguin");
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		MySpriteAnimation anim = go.AddComponent<MySpriteAnimation>();
		anim.AddAnimationClip(clip, spriteBase, 3, 0.3f, backSwitch);
		anim.PlayAnimation(clip);
		// Starts with the sprite shown right after PlayAnimation.
		var shown = new List<string> { sprite.spriteName };
		for (int i = 0; i < frames; i++)
		{
			Engine.Frame();
			// Only changes are recorded, so the result is the order of sprites, whatever the
			// number of frames each one stays.
			if (sprite.spriteName != shown.Last()) shown.Add(sprite.spriteName);
		}
		return shown;
	}

	[Fact]
	public void BackSwitchClipStepsBackAndForthThroughItsSprites()
	{
		// In 57 frames the three sprites run 1, 2, 3, 2, 1 and again, ending on walk2.
		List<string> shown = PlayClip("walk", "walk", true, 57);

		Assert.Equal(new[] { "walk1", "walk2", "walk3", "walk2", "walk1", "walk2", "walk3", "walk2", "walk1", "walk2" }, shown);
	}

	[Fact]
	public void OneShotClipStopsOnItsLastFrame()
	{
		List<string> shown = PlayClip("jump", "jump", false, 60);

		// However many frames pass, the one-shot clip stays on jump3.
		Assert.Equal(new[] { "jump1", "jump2", "jump3" }, shown);
	}
}
