/*
 * Each test builds the objects a component needs by hand, sets the component's public fields and
 * drives it with Engine frames, drags and simulated seconds. It then checks positions, active
 * flags or the events heard. Tests that change static state, the XAMLCommunicator events or
 * VelviTix.baseURL, undo it in finally blocks, so later tests do not see those subscribers or that
 * URL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The small components that no scene of the host runs (scroll lists, platform switch, host-app events, thunder, the menu ad).</summary>
public class ComponentTests
{
	// Camera size 5 on 1280x720: 72 pixels a unit.
	private static void StartWithCamera()
	{
		TestGame.Start();
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>().orthographicSize = 5;
		new GameObject("DeltaTime").AddComponent<DeltaTime>();
	}

	[Fact]
	public void ScrollAreaFollowsTheDragAndSpringsBackInsideItsLimits()
	{
		StartWithCamera();
		var left = new GameObject("Left").transform;
		var right = new GameObject("Right").transform;
		// The scroll area runs from x 0 to x 10.
		right.position = new Vector3(10, 0, 0);
		var list = new GameObject("List");
		for (int i = 0; i < 4; i++)
		{
			var item = new GameObject("Item" + i);
			// The renderer gives each item bounds, which the scroll limits are worked out from.
			item.AddComponent<MeshRenderer>();
			item.transform.parent = list.transform;
		}
		ScrollArea area = list.AddComponent<ScrollArea>();
		area.moveBase = list.transform;
		area.scrollLeft = left;
		area.scrollRight = right;
		Engine.Frame();

		// Items 0.6, 4.6, 8.6, 12.6 (bounds -0.5..13.1) in an area 10 wide: the list rests between -3.1 and 0.
		Engine.Drag(900, 360, 540, 360);
		// 360 pixels left is 5 units at 72 pixels a unit, so following the drag puts the list near
		// -5, past its resting limit of -3.1.
		Assert.InRange(list.transform.position.x, -5f, -3.2f);
		Engine.RunSeconds(2f);
		// The limit is 10 - 13.1 = -3.1, where the list springs back to.
		Assert.Equal(-3.1f, list.transform.position.x, 1);

		// 360 pixels right moves it 5 units, from -3.1 to about 1.9, past the other limit, so it
		// springs back to 0.
		Engine.Drag(400, 360, 760, 360);
		Engine.RunSeconds(2f);
		Assert.Equal(0f, list.transform.position.x, 1);
	}

	[Fact]
	public void SwipeScrollingMovesAgainstTheDragAndStopsAtItsLimit()
	{
		StartWithCamera();
		var limit = new GameObject("Limit").transform;
		limit.position = new Vector3(11, 0, 0);
		SwipeScrolling swipe = new GameObject("Content").AddComponent<SwipeScrolling>();
		swipe.lock_y = true;
		swipe.scrollLimitTop = swipe.scrollLimitBottom = limit;
		Engine.Frame();

		// 72 pixels left is one unit of drag, and the content moves the other way, to the right.
		// The range allows for movement that carries on after the drag.
		Engine.Drag(700, 360, 628, 360);
		Engine.RunSeconds(1f);
		Assert.InRange(swipe.transform.position.x, 1f, 3f);
		// lock_y keeps the content at y 0 whatever the drag does.
		Assert.Equal(0f, swipe.transform.position.y);

		// 864 pixels is 12 units, which would carry the content well past x 10, so the stop shows
		// the limit at work.
		Engine.Drag(1100, 360, 236, 360);
		Engine.RunSeconds(1f);
		Assert.Equal(10f, swipe.transform.position.x, 2);
	}

	[Fact]
	public void DisableOnPlatformTurnsItsObjectOffOnAListedPlatform()
	{
		TestGame.Start();
		var listed = new GameObject("Listed").AddComponent<DisableOnPlatform>();
		// The current platform is listed, so this object is turned off, while Other, listing only
		// Android, stays on.
		listed.disableOnThesePlatforms.Add(Application.platform);
		var other = new GameObject("Other").AddComponent<DisableOnPlatform>();
		other.disableOnThesePlatforms.Add(RuntimePlatform.Android);
		Engine.Frame();

		Assert.False(listed.gameObject.activeSelf);
		Assert.True(other.gameObject.activeSelf);
	}

	[Fact]
	public void XAMLCommunicatorRaisesEachEventToItsSubscriber()
	{
		// OpenAdvertisement answers false without a connection, as the next test shows, so the
		// server must run for the ad to answer true.
		TestGame.StartServer();
		TestGame.Start();
		var heard = new List<string>();
		Action rate = () => heard.Add("rate"), facebook = () => heard.Add("facebook");
		Action<string> url = u => heard.Add(u);
		Action<Action<bool>> ad = answer => answer(true);
		Action<Action<string>> device = answer => answer("device-1");
		XAMLCommunicator.OpenRate += rate;
		XAMLCommunicator.OpenFacebook += facebook;
		XAMLCommunicator.OpenURLEvent += url;
		XAMLCommunicator.OpenAd += ad;
		XAMLCommunicator.DeviceID += device;
		try
		{
			XAMLCommunicator.OpenReviewMenu();
			XAMLCommunicator.OpenFacebookWP8();
			XAMLCommunicator.OpenURL("https://games.example");
			XAMLCommunicator.GetDeviceID(heard.Add);
			XAMLCommunicator.OpenAdvertisement(shown => heard.Add("ad " + shown));
			// Two frames let answers that arrive later land before the list is checked.
			Engine.Frame(2);
		}
		finally
		{
			XAMLCommunicator.OpenRate -= rate;
			XAMLCommunicator.OpenFacebook -= facebook;
			XAMLCommunicator.OpenURLEvent -= url;
			XAMLCommunicator.OpenAd -= ad;
			XAMLCommunicator.DeviceID -= device;
		}

		// One entry for each call, in the order the calls were made.
		Assert.Equal(new[] { "rate", "facebook", "https://games.example", "device-1", "ad True" }, heard);
	}

	[Fact]
	public void XAMLOpenAdvertisementAnswersFalseWithNoSubscriberOrNoConnection()
	{
		TestGame.StartServer();
		TestGame.Start();
		var answers = new List<bool>();
		// With no subscriber the answer is false.
		XAMLCommunicator.OpenAdvertisement(answers.Add);
		Engine.Frame(2);

		Action<Action<bool>> ad = answer => answer(true);
		XAMLCommunicator.OpenAd += ad;
		string url = VelviTix.baseURL;
		// Pointing baseURL at the offline path makes the answer false even though a subscriber
		// would say true.
		VelviTix.baseURL = VelviTix.GetBackendURL("offline/");
		try
		{
			XAMLCommunicator.OpenAdvertisement(answers.Add);
			Engine.Frame(2);
		}
		finally
		{
			XAMLCommunicator.OpenAd -= ad;
			VelviTix.baseURL = url;
		}

		Assert.Equal(new[] { false, false }, answers);
	}

	[Fact]
	public void ThunderFlashesAfterANewRandomWaitEachTime()
	{
		TestGame.Start();
		new GameObject("DeltaTime").AddComponent<DeltaTime>();
		var go = new GameObject("Thunder");
		// In this test setup tk2dSprite is itself a MeshRenderer, so GetComponent<Renderer> finds
		// the sprite.
		go.AddComponent<Thunder>().sprite = go.AddComponent<tk2dSprite>();
		Renderer flash = go.GetComponent<Renderer>();

		// A wait runs from the start of one flash to the start of the next; the sprite's renderer is on from the start.
		var starts = new List<int>();
		// Starting as on means the renderer being on from the start is not counted as a flash.
		bool wasOn = true;
		// The cap of 3600 frames keeps the loop from running forever if flashes stop.
		for (int frame = 0; frame < 60 * 60 && starts.Count < 4; frame++)
		{
			Engine.Frame();
			if (flash.enabled && !wasOn) starts.Add(frame);
			wasOn = flash.enabled;
		}

		Assert.Equal(4, starts.Count);
		// Three waits that all differ give a set of three, showing a new random wait is drawn each
		// time.
		Assert.Equal(3, new HashSet<int> { starts[1] - starts[0], starts[2] - starts[1], starts[3] - starts[2] }.Count);
	}

	[Fact]
	public void MenuAdSlidesInBesideItsTarget()
	{
		TestGame.Start();
		new GameObject("DeltaTime").AddComponent<DeltaTime>();
		var target = new GameObject("Target").transform;
		target.position = new Vector3(2, 1, 0);
		var ad = new GameObject("Ad").AddComponent<MainMenuAd>();
		ad.target = target;
		// The ad's resting point is the target plus this offset: (2,1,0) + (1,0,0) = (3,1,0).
		ad.targetLocalPosition = new Vector3(1, 0, 0);
		ad.gameObject.SetActive(true);
		Engine.Frame();
		// The ad starts 5 units to the right of its resting point, at (8,1,0).
		Assert.Equal(new Vector3(8, 1, 0), ad.transform.position);

		Engine.RunSeconds(3f);
		// After three seconds the slide has finished at the target plus the offset.
		Assert.Equal(new Vector3(3, 1, 0), ad.transform.position);
	}
}
