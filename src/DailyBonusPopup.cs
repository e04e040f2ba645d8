/*
 * Shows the daily bonus days. Earlier days are marked collected, the current day is selected and
 * gets the collect button, and later days are dimmed. Collecting grants that day's reward and, on
 * day five, also unlocks level 50 and marks it purchased. It then saves the bonus and closes the
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class DailyBonusPopup : MonoBehaviour
{
	public Transform selected;
	public Transform collectButton;

	DailyBonusItem current;

	public List<DailyBonusItem> bonuses = new List<DailyBonusItem>();

	int bonusDay = 0;

	private void Start()
	{
		// Streak days above five stay at day five, so the day-five tile is offered again.
		bonusDay = Mathf.Clamp(DailyBonus.GetBonusDay(), 1, 5);

		for(int i = 0; i < bonuses.Count; i ++) {
			if(bonuses[i].day < bonusDay) {
				bonuses[i].SetCollected();
			}
			else if(bonuses[i].day == bonusDay) {
				current = bonuses[i];

				bonuses[i].SetSelected();
			}
			else
				bonuses[i].SetInactive();
		}

		collectButton.parent = current.transform;

		collectButton.localPosition = new Vector3(0, -1.6f, -0.1f);

		selected.position = selected.transform.position + new Vector3(0, 0.2f, 0.01f);
	}

	private void Update() {

	}

	public void OnCollect() {		

		if(current != null) {

			if(bonusDay == 5) {
				LevelManager.UnlockLevel(50);
				LevelManager.SetLevelPurchased(50);

				GameObject g = GameObject.Find("Day5Level");
				if(g != null) {
					g.GetComponent<LevelButton>().Start();
				}

			}
				
			current.GiveBonus();

			transform.parent.GetComponent<WorldMapHUDManager>().IcecreamEffect();

			DailyBonus.SaveBonus();
		}

		GetComponent<Popup>().Close();

		transform.parent.GetComponent<WorldMapHUDManager>().FadeDailyBonusOut();
	}
}
