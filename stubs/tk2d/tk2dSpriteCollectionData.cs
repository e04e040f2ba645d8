// Stand-in for tk2dSpriteCollectionData and tk2dSpriteDefinition (2D Toolkit): placeholder art where any sprite name gets an id on first use.
using System;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : UnityEngine.Object
{
	/// <summary>Size of a placeholder sprite: 60 pixels, one world unit.</summary>
	internal const float PixelsPerUnit = 60f;

	private static tk2dSpriteCollectionData defaultCollection;

	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// <summary>The shared placeholder collection of sprites that have none set.</summary>
	internal static tk2dSpriteCollectionData Default
	{
		get { return defaultCollection ?? (defaultCollection = new tk2dSpriteCollectionData { name = "default" }); }
	}

	/// <summary>The id of the named sprite; a name not seen before is added. The empty name is 0.</summary>
	public int GetSpriteIdByName(string name)
	{
		if (string.IsNullOrEmpty(name)) return 0;
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i].name == name) return i;
		Array.Resize(ref spriteDefinitions, spriteDefinitions.Length + 1);
		spriteDefinitions[spriteDefinitions.Length - 1] = new tk2dSpriteDefinition { name = name };
		return spriteDefinitions.Length - 1;
	}

	/// <summary>The name of the sprite with this id; "" for an id the collection does not have.</summary>
	internal string GetSpriteName(int id)
	{
		return id >= 0 && id < spriteDefinitions.Length ? spriteDefinitions[id].name : "";
	}
}
