// Stand-in for tk2dTextMesh (2D Toolkit): text shown on the object (the dump prints it); it is the object's renderer and draws nothing.
using UnityEngine;

public class tk2dTextMesh : MeshRenderer
{
	[SerializeField] private string _text = "";
	[SerializeField] private Color _color = Color.white;

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	/// <summary>Rebuilds the text mesh in 2D Toolkit; here there is no mesh to build.</summary>
	public void Commit() { }

	internal override string DumpInfo() { return "\"" + _text + "\""; }
}
