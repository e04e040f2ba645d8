// Stand-in for tk2dBaseSprite (2D Toolkit): sprite name/id in its collection, colour, scale, flips and bounds; it is the object's renderer and draws nothing.
using UnityEngine;

public class tk2dBaseSprite : MeshRenderer
{
	[SerializeField] private tk2dSpriteCollectionData collection;
	[SerializeField] private string _spriteName = "";
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;

	/// <summary>The sprite collection; a sprite with none set uses the shared placeholder collection.</summary>
	public tk2dSpriteCollectionData Collection
	{
		get { return collection != null ? collection : tk2dSpriteCollectionData.Default; }
		set { collection = value; }
	}

	public int spriteId
	{
		get { return Collection.GetSpriteIdByName(_spriteName); }
		set { SetSprite(value); }
	}

	/// <summary>The sprite's name in its collection (what prefabs set and the dump shows).</summary>
	public string spriteName
	{
		get { return _spriteName; }
		set { SetSprite(value); }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public bool FlipX
	{
		get { return _scale.x < 0; }
		set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
	}

	public void SetSprite(int newSpriteId) { _spriteName = Collection.GetSpriteName(newSpriteId); }

	public bool SetSprite(string name)
	{
		_spriteName = name ?? "";
		Collection.GetSpriteIdByName(_spriteName);
		return true;
	}

	public int GetSpriteIdByName(string name) { return Collection.GetSpriteIdByName(name); }

	/// <summary>Size in world units before scaling: a placeholder sprite is one unit square.</summary>
	protected virtual Vector2 Size { get { return Vector2.one; } }

	/// <summary>Local bounds of the sprite, centred, scaled by <see cref="scale"/>.</summary>
	public Bounds GetBounds()
	{
		Vector2 size = Size;
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(size.x * _scale.x), Mathf.Abs(size.y * _scale.y), 0f));
	}

	/// <summary>Placeholder sprites are not trimmed, so the same as <see cref="GetBounds"/>.</summary>
	public Bounds GetUntrimmedBounds() { return GetBounds(); }

	/// <summary>World bounds: the local sprite bounds through the transform.</summary>
	public override Bounds bounds
	{
		get
		{
			Bounds local = GetBounds();
			var b = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
			b.Encapsulate(transform.TransformPoint(new Vector3(local.min.x, local.max.y, 0f)));
			b.Encapsulate(transform.TransformPoint(new Vector3(local.max.x, local.min.y, 0f)));
			b.Encapsulate(transform.TransformPoint(local.max));
			return b;
		}
	}

	internal override string DumpInfo() { return _spriteName; }
}
