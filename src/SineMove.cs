/*
 * Bobs the object up and down around its starting local position on a sine wave.
 */
using UnityEngine;

public class SineMove : MonoBehaviour 
{
	public float radius;
	public float multiplier = 2.0f;

	private Vector3 originalPosition;
	private float timer;

	void Start()
	{
		originalPosition = transform.localPosition;
	}

	void Update()
	{
		timer += Time.deltaTime * multiplier;
		// Y offset stays within ±radius.
		transform.localPosition = originalPosition + new Vector3( 0.0f, (Mathf.Sin(timer)) * radius, 0.0f);
	}
}
