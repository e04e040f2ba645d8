/*
 * Drives a horizontal volume slider for either sound or music. Touches become a 0–1 value, which
 * moves the handle, resizes the progress bar, swaps the button sprite, saves the value to
 * PlayerPrefs and updates the SoundManager volume. Start loads the saved value through the same
 * SetValue path.
 */
using UnityEngine;

public class Slider : MonoBehaviour 
{
	private float value = 0.0f;

    public GameObject bg;
	public tk2dSprite handle;
	public tk2dSlicedSprite progress;
	public Button button;
		
	private float sliderWidth;
	
	public SliderType type;

	public string buttonOn;
	public string buttonOff;

	private tk2dSprite buttonSprite;

	void Start()
	{
		buttonSprite = button.GetComponent<tk2dSprite>();
		sliderWidth = bg.GetComponent<tk2dSlicedSprite>().dimensions.x;

	 	// Any type other than SOUND is treated as music, and both default to 0.5 when nothing is
	 	// saved.
	 	if (type == SliderType.SOUND)
		{
			float v = PlayerPrefs.GetFloat ("volume_sound", 0.5f);
			SetValue(v);
		}
		else
		{
			float v = PlayerPrefs.GetFloat ("volume_music", 0.5f);
			SetValue(v);
		}
	}

    void Update()
    {
    }
	
	public float GetValue()
	{
		return value;
	}

    public void SetValue(float value)
    {
        this.value = Mathf.Clamp(value, 0.0f, 1.0f);
        // Example: with width 240 and value 0.75, position is 0.25*240/60 = 1.0, inside the ±1.96
        // clamp, and the bar is 180 wide, never under 8.
        float position = (this.value - 0.5f) * sliderWidth / 60.0f;
        position = Mathf.Clamp(position, -0.49f * sliderWidth / 60.0f, 0.49f * sliderWidth / 60.0f);
        
        handle.transform.localPosition = new Vector3(position, 0, -1);
        progress.dimensions = new Vector2(Mathf.Clamp(this.value * sliderWidth, 8, sliderWidth), progress.dimensions.y);
		CheckButtonSprite();
		UpdateVolume();
	}

    //Touch Began
    void OnTouchBegan(MyTouch touch)
    {
        SetSlider(touch);
		handle.color = new Color(0.7f, 0.7f, 1f);
    }

    //Touch Moved
    void OnTouchMoved(MyTouch touch)
    {
        SetSlider(touch);
    }

    //Touch Ended
    void OnTouchEnded(MyTouch touch)
    {
        SetSlider(touch);
		handle.color = Color.white;
    }

	private void UpdateVolume()
	{
		if(type == SliderType.SOUND)
		{
			PlayerPrefs.SetFloat("volume_sound", value);
			SoundManager.Ptr().UpdateSoundVolume();
		}
		else
		{
			PlayerPrefs.SetFloat("volume_music", value);
			SoundManager.Ptr().UpdateMusicVolume();
		}
	}

    private void SetSlider(MyTouch t)
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint((Vector3)t.position);
        float x = pos.x - transform.position.x;
        // Inverse of SetValue's position formula, so points past either end are clamped there.
        float newValue = (x/(sliderWidth/60.0f)) + 0.5f;
        SetValue(newValue);
    }

	public void CheckButtonSprite()
	{
		if(button != null)
		{
			string sprite = value > 0.0f ? buttonOn : buttonOff;
			button.SetButton(sprite, sprite);
		}
	}
}
