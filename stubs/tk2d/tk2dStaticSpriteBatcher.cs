// Stand-in for tk2dStaticSpriteBatcher and tk2dBatchedSprite (2D Toolkit): many sprites drawn as one object; keeps them and draws nothing.
using System;
using UnityEngine;

[Serializable]
public class tk2dBatchedSprite
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public Color color = Color.white;
	public Matrix4x4 relativeMatrix = Matrix4x4.identity;
}

public class tk2dStaticSpriteBatcher : MonoBehaviour
{
	[Flags]
	public enum Flags { None = 0, GenerateCollider = 1 }

	public tk2dBatchedSprite[] batchedSprites = new tk2dBatchedSprite[0];
	[SerializeField] private Flags flags = Flags.GenerateCollider;
	[SerializeField] private int builtCount = -1;

	public void SetFlag(Flags mask, bool value) { flags = value ? flags | mask : flags & ~mask; }

	/// <summary>Builds the batch from <see cref="batchedSprites"/>; here it only counts them.</summary>
	public void Build() { builtCount = batchedSprites == null ? 0 : batchedSprites.Length; }

	internal override string DumpInfo() { return builtCount < 0 ? null : builtCount + " sprites"; }
}
