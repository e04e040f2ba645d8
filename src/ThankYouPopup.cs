/*
 * Shows a popup that grants icecreamCount ice creams. On start it fills the localized description
 * and the count label, and if changeIcecreams is set it adds the count to the saved total and
 * saves. About half a second of paused time later it plays one sparkle effect and sound at
 * effectPosition.
 */
using UnityEngine;
using TMPro;

public class ThankYouPopup : MonoBehaviour {
	public bool changeIcecreams = true;
	private bool showEffect = true;
	public Transform effectPosition;
	public int icecreamCount;
	public TextMeshPro icecreamLabel;
	public TextMeshPro description;
	private float timer;
	public string descriptionID;

	// Use this for initialization
	void Start () {
		if (description != null){
			description.text = Localization.GetLocalizedString(descriptionID);
		}
		if (icecreamLabel != null){
			icecreamLabel.text = icecreamCount.ToString();
		}
		if (changeIcecreams){
			
			int currentIce = CloudPlayerPrefs.Ptr().GetInt("icecreams", CloudPlayerPrefs.DefaultIcecreams);
			CloudPlayerPrefs.Ptr().SetInt("icecreams",currentIce + icecreamCount);
			CloudPlayerPrefs.Ptr().Save(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (effectPosition != null){
			timer += DeltaTime.GetPausedTime();
			if (timer>0.5f && showEffect){
				ParticleManager.Sparkle.PowerupEffect(effectPosition.position + new Vector3(0,0,-4));
				SoundManager.Ptr().Icecream1Sound();
				showEffect = false;
			}
		}
	}
}
