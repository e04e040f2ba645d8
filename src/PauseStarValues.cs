using UnityEngine;

public class PauseStarValues : MonoBehaviour {
    public TMPro.TextMeshPro star1label;
    public TMPro.TextMeshPro star2label;
    public TMPro.TextMeshPro star3label;

	// Use this for initialization
	void Start () {
        // Shows the star thresholds once when the menu opens; later changes are not reflected.
        star1label.text = StarValues.star1.ToString();
        star2label.text = StarValues.star2.ToString();
        star3label.text = StarValues.star3.ToString();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
