/*
 * Holds one achievement's definition and keeps its state in CloudPlayerPrefs under "ach_<id>"
 * (completion flag) and "ach_<id>_value" (progress). Value changes complete it once progress
 * reaches 1; Complete sets the flag, reports to Social when possible and queues a banner through
 * the manager, which later calls ShowBanner.
 */
using UnityEngine;
using System;

public class MyAchievement
{
	public string id;
	public bool hidden;
	public string sprite;
	public int points;
	public float requiredValue;
	public string googlePlayId;

	public override string ToString()
	{
		string str = string.Empty;
		str += "id: " + id;
		str += ", hidden: " + hidden.ToString();
		str += ", sprite: " + sprite;
		str += ", points: " + points.ToString();
		str += ", completed: " + IsCompleted().ToString();
		str += ", value: " + GetValue().ToString();
		str += ", requiredValue: " + requiredValue.ToString();
		str += ", googlePlayId: " + googlePlayId;
		return str;
	}

	public bool IsCompleted()
	{
		return CloudPlayerPrefs.Ptr().GetInt("ach_" + id, 0) > 0;
	}

	public float GetValue()
	{
		return CloudPlayerPrefs.Ptr().GetFloat("ach_" + id + "_value", 0f);
	}

	/// <summary>
	/// Reads then writes the stored value; returns true only if this call completed the
	/// achievement.
	/// </summary>
	public bool IncreaseValue(float inc)
	{
		return SetValue(GetValue() + inc);
	}

	public bool SetValue(float val)
	{
		CloudPlayerPrefs.Ptr().SetFloat("ach_" + id + "_value", val);
		// With requiredValue 10, a value of 7 plus an increase of 3 gives progress 1.0 and
		// completes it.
		if(!IsCompleted() && GetProgress() >= 1f)
		{
			return Complete(true);
		}
		return false;
	}

	public float GetProgress()
	{
		// A requiredValue of 0 keeps progress at 0, so such achievements never complete through
		// SetValue.
		if(requiredValue == 0f)
			return 0f;
		return GetValue() / requiredValue;
	}

	public void RemoveCompletion()
	{
		CloudPlayerPrefs.Ptr().SetInt("ach_" + id, 0);
	}

	public bool Complete(bool show_banner = true)
	{
		if(!IsCompleted())
		{
			// The flag is stored before reporting, so a failed or pending platform report does not
			// undo local completion.
			CloudPlayerPrefs.Ptr().SetInt("ach_" + id, 1);
			string socialId = googlePlayId;
			if(!string.IsNullOrEmpty(socialId) && Social.localUser.authenticated)
			{
				// When reported to the platform, a local banner is queued only if the report fails
				// and show_banner is true.
				Social.ReportProgress(socialId, 100.0, success => {
					Debug.Log(socialId + " earned: " + success);
					if(!success && show_banner)
					{
						QueueBanner();
					}
				});
			}
			else if(show_banner)
			{
				QueueBanner();
			}
			GA.API.Design.NewEvent("Achievements:Complete:" + id);
			// True only on the first completion; already completed achievements log and return
			// false.
			return true;
		}
		Debug.Log(id + " is already completed");
		return false;
	}

	public void QueueBanner()
	{
		AchievementManager.Ptr().QueueBanner(this);
	}

	public void ShowBanner(AchievementBanner banner, Camera cam)
	{
		banner.gameObject.SetActive(true);
		banner.header.text = Localization.GetLocalizedString(id + "_HEADER");
		banner.text.text = Localization.GetLocalizedString(id + "_COMPLETED");
		banner.points.text = points + Localization.GetLocalizedString("POINTS");
		// Ids starting with SOUVENIER get a smaller icon; any other id resets the scale to 1.
		if(id.StartsWith("SOUVENIER"))
			banner.icon.scale = Vector3.one * 0.7f;
		else
			banner.icon.scale = Vector3.one;
		banner.ShowTransition(cam);
	}
}
