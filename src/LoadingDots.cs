/*
 * Animates a localized label with a cycling row of dots. Update counts time and steps the dot
 * count, and UpdateText rebuilds the string from the localized text on each step.
 */
using UnityEngine;

public class LoadingDots : MonoBehaviour {
    public string localizationKey;
    public TMPro.TextMeshPro text;

    public float interval = 1f;
    public int maxDots = 3;

    private int dots;
    private float timer;

    private void Start() {
        UpdateText();
    }

    private void Update() {
        timer += Time.deltaTime;
        // Subtracting the interval instead of zeroing the timer keeps leftover time, so ticks stay
        // on schedule. With interval 1 and maxDots 3, the label starts with no dots, then shows 1,
        // 2, 3, 1, 2 dots.
        if (timer >= interval) {
            timer -= interval;
            if (dots < maxDots) {
                dots ++;
            }
            else {
                dots = 1;
            }
            UpdateText();

        }
    }

    private void UpdateText() {
        if (text == null) {
            return;
        }

        string msg = GetLocalization();

        for (int i = 0; i < dots; i++) {
            msg += ".";
        }

        text.text = msg;
    }

    private string GetLocalization() {
        string msg = string.Empty;
        if (!string.IsNullOrEmpty(localizationKey)) {
            msg = Localization.GetLocalizedString(localizationKey);
        }

        // Any literal "..." in the translation is removed, so the animated dots are the only ones
        // shown.
        msg = msg.Replace("...", string.Empty);

        return msg;
    }
	
}
