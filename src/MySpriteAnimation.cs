using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays frame clips on the tk2d sprite of this object, timed by DeltaTime.time. A clip shows the
/// sprites spriteBase1 … spriteBaseN, each for duration / N. A backSwitch clip runs back and forth
/// (1 … N … 1) until another clip starts; any other clip stops on its last frame.
/// </summary>
public class MySpriteAnimation : MonoBehaviour
{
	private class Clip
	{
		public string spriteBase;
		public int frames;
		public float duration;
		public bool backSwitch;
	}

	private Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
	private string currentName;
	private Clip current;
	private float timer;
	private int frame;
	private tk2dBaseSprite sprite;

	public void AddAnimationClip(string name, string spriteBase, int frames, float duration, bool backSwitch)
	{
		Clip clip = new Clip();
		clip.spriteBase = spriteBase;
		clip.frames = frames;
		clip.duration = duration;
		clip.backSwitch = backSwitch;
		clips[name] = clip;
	}

	/// <summary>
	/// Starts the clip unless it is already the current one; force restarts it anyway.
	/// </summary>
	public void PlayAnimation(string name, bool force = false)
	{
		if (!force && name == currentName)
		{
			return;
		}

		StartAnimation(name);
	}

	/// <summary>
	/// Starts the clip from its first frame.
	/// </summary>
	public void StartAnimation(string name)
	{
		currentName = name;
		current = clips[name];
		timer = 0;
		frame = 0;
		ShowFrame();
	}

	public void ClearClips()
	{
		clips.Clear();
		currentName = null;
		current = null;
	}

	/// <summary>
	/// True while the object is inside the view of one of the cameras.
	/// </summary>
	public bool IsVisible()
	{
		foreach (Camera cam in Camera.allCameras)
		{
			Vector3 p = cam.WorldToViewportPoint(transform.position);
			if (p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1)
			{
				return true;
			}
		}

		return false;
	}

	void Update()
	{
		if (current == null)
		{
			return;
		}

		timer += DeltaTime.time;
		float frameTime = current.duration / current.frames;
		int index;

		if (current.backSwitch && current.frames > 1)
		{
			// 1, 2, … N, N-1, … 2, then 1 again.
			int period = (current.frames - 1) * 2;
			timer %= frameTime * period;
			index = (int)(timer / frameTime);
			if (index >= current.frames)
			{
				index = period - index;
			}
		}
		else
		{
			index = Mathf.Min((int)(timer / frameTime), current.frames - 1);
		}

		if (index != frame)
		{
			frame = index;
			ShowFrame();
		}
	}

	private void ShowFrame()
	{
		if (sprite == null)
		{
			sprite = GetComponent<tk2dBaseSprite>();
		}

		sprite.SetSprite(current.spriteBase + (frame + 1));
	}
}
