// Stand-in for tk2dSystem (2D Toolkit): loads sprite collections by name from the resources folder.
using System;
using UnityEngine;

public static class tk2dSystem
{
	/// <summary>
	/// Loads the named asset. A sprite collection is a placeholder; a text resource of the same name,
	/// if there is one, lists its sprite names one a line, in id order.
	/// </summary>
	public static T LoadResourceByName<T>(string name) where T : UnityEngine.Object
	{
		T asset = Resources.Load<T>(name);
		tk2dSpriteCollectionData collection = asset as tk2dSpriteCollectionData;
		if (collection != null && collection.spriteDefinitions.Length == 0)
		{
			TextAsset list = Resources.Load<TextAsset>(name);
			if (list != null)
				foreach (string line in list.text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
					collection.GetSpriteIdByName(line.Trim());
		}
		return asset;
	}
}
