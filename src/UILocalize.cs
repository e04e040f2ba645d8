/*
 * Sets the text of the attached TextMeshPro, or failing that its tk2dTextMesh, to the localized
 * string for key, once at Start and again on each Force call.
 */
using UnityEngine;
using TMPro;

public class UILocalize : MonoBehaviour
{
	public string key;
	void Start ()
	{
		TextMeshPro t = GetComponent<TextMeshPro>();
		if(t != null)
		{
			t.text = Localization.GetLocalizedString(key);
		}
		else
		{
			tk2dTextMesh t2 = GetComponent<tk2dTextMesh>();
			t2.text = Localization.GetLocalizedString(key);
            // A tk2d text mesh rebuilds its geometry only when Commit is called.
            t2.Commit();
        }
	}

	public void Force()
	{
		TextMeshPro t = GetComponent<TextMeshPro>();
		if(t != null)
			t.text = Localization.GetLocalizedString(key);
		else
		{
			tk2dTextMesh t2 = GetComponent<tk2dTextMesh>();
			t2.text = Localization.GetLocalizedString(key);
            t2.Commit();
		}
	}
}
