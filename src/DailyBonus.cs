using UnityEngine;

public static class DailyBonus
{
	private static int bonusDay = 0;

	/// <summary>
	/// Returns true, and raises OnBonusGiven with the day, when at least one calendar day has passed
	/// since the last claim. Only bonusDay is set here; nothing is stored until SaveBonus runs.
	/// </summary>
	public static bool Check() {
		int prev = CloudPlayerPrefs.Ptr().GetInt("dailybonus", 1);
		int latest = CloudPlayerPrefs.Ptr().GetInt("dailybonus_latest", 0);

		// On first launch today's stamp is recorded, so no bonus is given until the next day.
		if(latest == 0) {
			Debug.Log("Not giving daily bonus because first launch");
			latest = DayStamp();
			CloudPlayerPrefs.Ptr().SetInt("dailybonus_latest", latest);
			CloudPlayerPrefs.Ptr().Save(false);
		}

		int days = DayStamp() - latest;

		if(days > 0) {

			// Missing a day resets the streak to day 1. The streak is not capped here; the popup
			// clamps it to 5.
			if(days > 1) {
				Debug.Log("Resetting bonus because more than one day elapsed: " + days);
				prev = 1;
			}
			else {
				Debug.Log("Increasing bonus");
				prev ++;
			}

			bonusDay = prev;

			if(OnBonusGiven != null) OnBonusGiven(bonusDay);

			return true;
		}

		return false;
	}

	public static int GetBonusDay() {
		return bonusDay;
	}

	static int DayStamp() {

		// Whole days since the epoch, in UTC seconds divided by 86400.
		int stamp = CloudPlayerPrefs.TimeStamp() / 86400;

		return stamp;
	}

	public static event System.Action<int> OnBonusGiven;

	public static void SaveBonus() {
		Debug.Log("Give bonus for day " + bonusDay);

		CloudPlayerPrefs.Ptr().SetInt("dailybonus_latest", DayStamp());
		CloudPlayerPrefs.Ptr().SetInt("dailybonus", bonusDay);

		CloudPlayerPrefs.Ptr().IncreaseSaveProgress();

		CloudPlayerPrefs.Ptr().Save(false);
	}
}
