using TMPro;
using UnityEngine;

/// <summary>
/// Shows the player's ice creams in the TextMeshPro beside it while enabled.
/// </summary>
public class CurrencyLabel : MonoBehaviour
{
	void Update()
	{
		GetComponent<TextMeshPro>().text = CloudPlayerPrefs.Ptr().GetInt("icecreams", CloudPlayerPrefs.DefaultIcecreams).ToString();
	}
}
