using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Once enabled, loads the mesh file at path (a URL, e.g. file:///…xml.ground) into this object's
/// MeshFilter and draws it with material. The file is text, numbers split by spaces with '.'
/// decimals: the first line holds the vertex count n, the next n lines one vertex each as
/// "x y z u v", and each line after them one triangle as three vertex indices "a b c".
/// </summary>
public class MeshUnserializer : MonoBehaviour
{
	public Material material;
	public string path;

	IEnumerator Start()
	{
		WWW www = new WWW(path);
		yield return www;

		if (www.error != null)
		{
			Debug.LogError("could not load mesh " + path + ": " + www.error);
			yield break;
		}

		string[] lines = www.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		char[] space = new char[] { ' ' };

		int count = int.Parse(lines[0], CultureInfo.InvariantCulture);
		Vector3[] vertices = new Vector3[count];
		Vector2[] uv = new Vector2[count];
		Color[] colors = new Color[count];
		for (int i = 0; i < count; i++)
		{
			string[] v = lines[1 + i].Split(space, StringSplitOptions.RemoveEmptyEntries);
			vertices[i] = new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture));
			uv[i] = new Vector2(float.Parse(v[3], CultureInfo.InvariantCulture), float.Parse(v[4], CultureInfo.InvariantCulture));
			colors[i] = Color.white;
		}

		int[] triangles = new int[(lines.Length - 1 - count) * 3];
		for (int i = 0; i < triangles.Length; i += 3)
		{
			string[] t = lines[1 + count + i / 3].Split(space, StringSplitOptions.RemoveEmptyEntries);
			triangles[i] = int.Parse(t[0], CultureInfo.InvariantCulture);
			triangles[i + 1] = int.Parse(t[1], CultureInfo.InvariantCulture);
			triangles[i + 2] = int.Parse(t[2], CultureInfo.InvariantCulture);
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uv;
		// White vertex colours, whose alpha the x-ray power-up lowers (GameItem).
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();

		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		filter.mesh = mesh;

		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer == null)
		{
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		meshRenderer.sharedMaterial = material;
	}
}
