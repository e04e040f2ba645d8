using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A level built from a tile file by LevelLoader.LoadLevel.</summary>
public class LevelLoaderTests
{
	/// <summary>A layer as LevelLoader reads it: base64 runs of (first tile as ushort, count, type).</summary>
	private static string Layer(string name, params int[] runs)
	{
		byte[] data = new byte[runs.Length / 3 * 4];
		for (int i = 0; i < runs.Length / 3; i++)
		{
			BitConverter.GetBytes((ushort)runs[3 * i]).CopyTo(data, 4 * i);
			data[4 * i + 2] = (byte)runs[3 * i + 1];
			data[4 * i + 3] = (byte)runs[3 * i + 2];
		}
		return "<layer name=\"" + name + "\" tileset=\"Ice\" double=\"0\"><tiles data=\"" + Convert.ToBase64String(data) + "\"/></layer>";
	}

	[Fact]
	public void LoadLevelBuildsGroundObjectsAndTheStartFacingFromATileFile()
	{
		string data = TestGame.Start();
		Level level = new GameObject("Level").AddComponent<Level>();
		// A second Level destroys itself; the level is built in the first.
		new GameObject("SecondLevel").AddComponent<Level>();
		RestoreManager rm = new GameObject("RestoreManager").AddComponent<RestoreManager>();
		rm.icecream1Prefab = new GameObject("Icecream");
		tk2dSpriteCollectionData tiles = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("IceSprites");
		foreach (string sprite in new[] { "150#sky", "1#ice", "31#spike" }) tiles.GetSpriteIdByName(sprite);
		// 4x3 tiles: sky at tile 0, ice along the bottom row; on the half-tile object grid (8 wide)
		// START2 at cell 18, two ice creams from cell 20, a spike at cell 5.
		File.WriteAllText(Path.Combine(data, "tiny.xml"), "<level><size x=\"4\" y=\"3\"/><layers>"
			+ Layer("BACKGROUND", 0, 1, 0) + Layer("GROUND", 0, 4, 1) + Layer("OBJECT", 18, 1, 17, 20, 2, 20, 5, 1, 31) + "</layers></level>");

		LevelLoader.LoadLevel(Path.Combine(data, "tiny"));

		Assert.Equal(new byte[] { 1, 1, 1, 1, 0 }, new[] { level.GetData(0, 0), level.GetData(1, 0), level.GetData(2, 0), level.GetData(3, 0), level.GetData(0, 1) });
		Assert.Equal(-1, rm.startDirection);
		Assert.True(Vector3.Distance(new Vector3(1, 1, 0.8f), rm.GetRestorePosition()) < 1e-4f);
		Assert.Equal(new[] { new Vector3(2, 1, 0.7f), new Vector3(2.5f, 1, 0.7f) }, rm.GetCollectables().Select(c => c.transform.position));
		Assert.Equal(new[] { 1, 4, 1 }, UnityEngine.Object.FindObjectsOfType<tk2dStaticSpriteBatcher>().Select(b => b.batchedSprites.Length));
	}
}
