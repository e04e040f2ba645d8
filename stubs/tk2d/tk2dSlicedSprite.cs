// Stand-in for tk2dSlicedSprite (2D Toolkit): a sprite stretched to a size in pixels.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] private Vector2 _dimensions = new Vector2(tk2dSpriteCollectionData.PixelsPerUnit, tk2dSpriteCollectionData.PixelsPerUnit);

	/// <summary>Size in pixels.</summary>
	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}

	protected override Vector2 Size { get { return _dimensions / tk2dSpriteCollectionData.PixelsPerUnit; } }
}
