/*
 * One day's tile in the daily bonus popup. It reads its ice cream reward from the key
 * "DailyBonusDay" plus its day, defaulting to 100, and shows it. It changes its look to collected,
 * selected or dimmed, and GiveBonus adds the reward to the stored count.
 */
using UnityEngine;
using TMPro;

public class DailyBonusItem : MonoBehaviour
{
	public int day;
	public GameObject collected;
	public GameObject selected;
	public GameObject rewardRoot;
	public TextMeshPro reward;

	private int giveIcecreams;

	// Use this for initialization
	private void Start ()
	{
		giveIcecreams = CloudPlayerPrefs.SharedPtr().GetInt("DailyBonusDay" + day, 100);

		reward.text = giveIcecreams.ToString();
	}
	
	// Update is called once per frame
	private void Update ()
	{
	
	}

	public void SetSelected() {
		selected.transform.position = transform.position + new Vector3(0, 0, 0.05f);
	}

	public void SetCollected() {
		rewardRoot.SetActive(false);
		collected.SetActive(true);
	}

	public void SetInactive() {

		GetComponent<tk2dSlicedSprite>().color = new Color(1, 1, 1, 0.5f);
	}

	public void GiveBonus() {

		int ic = CloudPlayerPrefs.Ptr().GetInt("icecreams", CloudPlayerPrefs.DefaultIcecreams);

		// Nothing is saved here. The popup's OnCollect calls DailyBonus.SaveBonus afterwards, and
		// that saves.
		ic += giveIcecreams;
		
		CloudPlayerPrefs.Ptr().SetInt("icecreams", ic);

		Debug.Log("give daily bonus ice creams" + giveIcecreams);

	}
}
