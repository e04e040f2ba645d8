// Stand-in for TMPro.TextMeshPro (TextMesh Pro): text and colours shown on the object (the dump prints the text); it is the object's renderer and draws nothing.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MeshRenderer
	{
		/// <summary>Placeholder glyph size in world units at scale 1: half a unit wide, one unit per line.</summary>
		private const float CharWidth = 0.5f, LineHeight = 1f;

		[SerializeField] private string m_text = "";
		[SerializeField] private Color m_fontColor = Color.white;
		[SerializeField] private Color32 m_faceColor = new Color32(255, 255, 255, 255);

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public Color color
		{
			get { return m_fontColor; }
			set { m_fontColor = value; }
		}

		public Color32 faceColor
		{
			get { return m_faceColor; }
			set { m_faceColor = value; }
		}

		/// <summary>World bounds of the text, centred on the object: the longest line by the number of lines.</summary>
		public override Bounds bounds
		{
			get
			{
				string[] lines = m_text.Split('\n');
				int longest = 0;
				foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x) * longest * CharWidth, Mathf.Abs(s.y) * lines.Length * LineHeight, 0f));
			}
		}

		internal override string DumpInfo() { return "\"" + m_text + "\""; }
	}
}
