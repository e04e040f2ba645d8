/*
 * On/off switch whose active flag drives its label, handle position and colours. Start applies the
 * initial state, and a touch that ends on the collider plays a click, flips the flag and redraws.
 */
using UnityEngine;
using TMPro;

public class ToggleSlider : MonoBehaviour {
	public bool active;
	public Transform handle;
	public TextMeshPro text;

	public float width = 0.25f;
	// Use this for initialization
	void Start () {
		UpdateSlider();
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnTouchBegan (MyTouch touch)
	{
		
    }

    void OnTouchMoved (MyTouch touch)
    {
	}

	void OnTouchEnded(MyTouch touch)
    {
        if (touch.hitCollider)
        {
            SoundManager.Ptr().ButtonSound();
			Toggle();
			UpdateSlider();
        }
	}
	
	void Toggle (){
		active = !active;
	}
	
	/// <summary>
	/// On puts the handle at +width in white; off puts it at -width in red, and the track gets the
	/// same tint at 0.6 alpha.
	/// </summary>
	public void UpdateSlider (){
		if (active){
			text.text = "On";
			Vector3 p = handle.transform.localPosition;
			p.x = width;
			handle.transform.localPosition = p;
			handle.GetComponent<tk2dSprite>().color = new Color(1,1,1);
			GetComponent<tk2dSprite>().color = new Color(1,1,1,0.6f);
		}else{
			text.text = "Off";
			Vector3 p = handle.transform.localPosition;
			p.x = -width;
			handle.transform.localPosition = p;
			handle.GetComponent<tk2dSprite>().color = new Color(1,0.07f,0.17f);
			GetComponent<tk2dSprite>().color = new Color(1,0.07f,0.17f,0.6f);
		}
	}

}
