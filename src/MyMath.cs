using UnityEngine;

/// <summary>
/// Interpolation helpers; all but Vector3LerpFast clamp t to 0..1, so a step of DeltaTime.time
/// times a rate never overshoots the target.
/// </summary>
public static class MyMath
{
	public static float Lerp(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		return from + (to - from) * t;
	}

	public static Vector3 Vector3Lerp(Vector3 from, Vector3 to, float t)
	{
		t = Mathf.Clamp01(t);
		return Vector3LerpFast(from, to, t);
	}

	public static Vector3 Vector3LerpFast(Vector3 from, Vector3 to, float t)
	{
		return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
	}

	public static Color ColorLerp(Color from, Color to, float t)
	{
		t = Mathf.Clamp01(t);
		return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
	}
}
