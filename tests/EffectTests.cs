/*
 * Each fade test starts the game at introMain, builds objects by hand, then steps the Engine
 * harness frame by frame and checks colours part-way and at the end. Action-based fades only
 * advance when BaseAction.UpdateActions is called after each Engine.Frame, while the ScreenFade
 * component runs on the frames alone. The mesh tests write a ground file into Engine.DataPath and
 * point a MeshUnserializer at it as a file URI. Between them sits a single check of the VelviTix
 * MD5 helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Fades, the MD5 digest, and a mesh loaded from a file.</summary>
public class EffectTests
{
	[Fact]
	public void FadeToFadesATk2dSpriteToItsTargetAlpha()
	{
		TestGame.Start("introMain");
		var go = new GameObject("Sprite");
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.color = new Color(1f, 0.5f, 0.25f, 1f);
		// The fade's second argument, 0.2, is the alpha the sprite must end at; the start colour
		// has alpha 1.
		var actions = new List<BaseAction> { new ActionFadeTo(go, 0.2f, 0.5f) };

		for (int i = 0; i < 15; i++) { Engine.Frame(); BaseAction.UpdateActions(actions); }
		// After 15 frames the alpha must sit strictly between its start of 1 and its target of
		// 0.2, proving the fade is gradual rather than a jump.
		Assert.InRange(sprite.color.a, 0.3f, 0.9f);
		for (int i = 0; i < 30; i++) { Engine.Frame(); BaseAction.UpdateActions(actions); }

		// A finished action is taken out of the list by UpdateActions, so the list empties once
		// the fade completes.
		Assert.Empty(actions);
		Assert.Equal(0.2f, sprite.color.a, 4);
		// Only alpha changes: red, green and blue keep 1, 0.5 and 0.25.
		Assert.Equal(new Color(1f, 0.5f, 0.25f, sprite.color.a), sprite.color);
	}

	[Fact]
	public void FadeToFadesTheMaterialOfAPlainRenderer()
	{
		TestGame.Start("introMain");
		var go = new GameObject("Mesh");
		MeshRenderer render = go.AddComponent<MeshRenderer>();
		// With no tk2dSprite on the object, the fade has to reach the renderer's material colour
		// instead.
		var actions = new List<BaseAction> { new ActionFadeTo(go, 0f, 0.25f) };

		for (int i = 0; i < 30; i++) { Engine.Frame(); BaseAction.UpdateActions(actions); }

		Assert.Equal(0f, render.material.color.a, 4);
	}

	[Fact]
	public void Md5GivesTheKnownDigest()
	{
		// The expected value is 32 lowercase hex digits, so the digest must be written in
		// lowercase with no separators.
		Assert.Equal("5d41402abc4b2a76b9719d911017c592", VelviTix.MD5("hello"));
	}

	[Fact]
	public void ScreenFadeWaitsItsDelayThenReachesTheEndColour()
	{
		TestGame.Start("introMain");
		var go = new GameObject("Fade");
		MeshRenderer render = go.AddComponent<MeshRenderer>();
		ScreenFade fade = go.AddComponent<ScreenFade>();
		Color from = new Color(0f, 0f, 0f, 0f), to = new Color(0.2f, 0.4f, 0.6f, 1f);
		// The assertions treat the third argument (0.25) as a wait before any change and the
		// fourth (0.5) as the fade length.
		fade.StartFade(from, to, 0.25f, 0.5f);

		Engine.Frame(10);
		// Ten frames in, the wait is not over, so the material still shows the start colour
		// exactly.
		Assert.Equal(from, render.material.color);
		Engine.Frame(20);
		Assert.InRange(fade.CurrentColor().a, 0.05f, 0.95f);
		Engine.Frame(30);

		Assert.Equal(to, fade.CurrentColor());
		Assert.Equal(to, render.material.color);
		// An opaque end colour leaves the renderer on; compare the next test, where a transparent
		// end switches it off.
		Assert.True(render.enabled);
	}

	[Fact]
	public void ScreenFadeToTransparentHidesTheRenderer()
	{
		TestGame.Start("introMain");
		var go = new GameObject("Fade");
		MeshRenderer render = go.AddComponent<MeshRenderer>();
		ScreenFade fade = go.AddComponent<ScreenFade>();
		fade.StartFade(Color.black, new Color(0f, 0f, 0f, 0f), 0f, 0.25f);

		Engine.Frame(5);
		Assert.True(render.enabled);
		Engine.Frame(20);

		// Once the fade reaches alpha 0, the renderer is disabled rather than left drawing an
		// invisible quad.
		Assert.False(render.enabled);
	}

	[Fact]
	public void MeshUnserializerBuildsTheMeshOfAFile()
	{
		TestGame.Start("introMain");
		string file = Path.Combine(Engine.DataPath, "level1.xml.ground");
		// Format as the assertions read it: a vertex count (4), then one "x y z u v" line per
		// vertex, then three indices per triangle line. The third vertex, "2 1.5 0 1 1", gives
		// position (2,1.5,0) and uv (1,1).
		File.WriteAllText(file, "4\n0 0 0 0 0\n2 0 0 1 0\n2 1.5 0 1 1\n0 1.5 0 0 1\n0 1 2\n0 2 3\n");
		var go = new GameObject("Ground");
		MeshUnserializer loader = go.AddComponent<MeshUnserializer>();
		loader.enabled = false;
		var material = new Material { name = "ground" };
		loader.material = material;
		// The loader takes a file URI built with Uri.AbsoluteUri, not a plain file-system path.
		loader.path = new Uri(file).AbsoluteUri;
		loader.enabled = true;

		Engine.Frame(3);

		Mesh mesh = go.GetComponent<MeshFilter>().mesh;
		Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 1.5f, 0), new Vector3(0, 1.5f, 0) }, mesh.vertices);
		Assert.Equal(new Vector2(1, 1), mesh.uv[2]);
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, mesh.triangles);
		// Assert.Same requires the very material object passed in, set as the shared material, not
		// a copy.
		Assert.Same(material, go.GetComponent<MeshRenderer>().sharedMaterial);
	}

	[Fact]
	public void MeshUnserializerLogsAMissingFileAndBuildsNothing()
	{
		TestGame.Start("introMain");
		var go = new GameObject("Ground");
		MeshUnserializer loader = go.AddComponent<MeshUnserializer>();
		loader.path = new Uri(Path.Combine(Engine.DataPath, "missing.xml.ground")).AbsoluteUri;

		Engine.Frame(3);

		Assert.True(TestGame.Printed("could not load mesh"));
		// A failed load logs its message and adds no MeshFilter at all.
		Assert.Null(go.GetComponent<MeshFilter>());
	}
}
