/*
 * Shakes its own transform. Activate records the current pose and an intensity. Update jitters
 * position and rotation around that pose while the intensity runs down, then disables the
 * component.
 */
using UnityEngine;

public class Shake : MonoBehaviour {

	/// <summary>
	/// Points at the most recently started instance. OnDestroy clears it only if it still points at
	/// that instance, so destroying another one leaves it in place.
	/// </summary>
	public static Shake cameraShake = null;

	void Start () {
		cameraShake = this;
	}

	void OnDestroy () {
		if (cameraShake == this) {
			cameraShake = null;
		}
	}

	private Vector3 originPosition;
	private Quaternion originRotation;

	private float shake_decay;
	private float shake_intensity;

	private bool shaked = false;

	void Update ()
	{
		if (shake_intensity > 0) {
			transform.position = originPosition + Random.insideUnitSphere * shake_intensity;
			transform.rotation = new Quaternion(
				originRotation.x + Random.Range (-shake_intensity, shake_intensity) * .2f,
				originRotation.y + Random.Range (-shake_intensity, shake_intensity) * .2f,
				originRotation.z + Random.Range (-shake_intensity, shake_intensity) * .2f,
				originRotation.w + Random.Range (-shake_intensity, shake_intensity) * .2f);
			// Example: the defaults 0.05 and 0.2 end the shake once DeltaTime.time has summed to
			// 0.25.
			shake_intensity -= shake_decay * DeltaTime.time;
			
			if (shake_intensity <= 0)
			{
				shaked = true;
			}
		}

		if (shaked) {
			this.enabled = false;
		}
	}

	public void Activate(float intensity = .05f, float decay = .2f) {
		originPosition = transform.position;
		originRotation = transform.rotation;
		shake_intensity = intensity;
		shake_decay = decay;
		// Clearing shaked and enabling the component lets a finished shake run again.
		shaked = false;

		this.enabled = true;
	}

}
