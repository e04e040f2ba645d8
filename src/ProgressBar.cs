/*
 * Sizes a sliced sprite's width to show progress from 0 to 1.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {
    public float progress = 0.5f;
    public float maxLength = 200f;
    private float minLength;

    public tk2dSlicedSprite progressBar;

    void Start()
    {
        progress = 0f;
        minLength = 30f;
    }

    void Update()
    {
        // Length runs from minLength to maxLength; progress 0.5 with 30 and 200 gives 30 + 170 *
        // 0.5 = 115.
        float length = minLength + ((maxLength - minLength) * Mathf.Clamp(progress, 0f, 1f));
        progressBar.dimensions = new Vector2(length, progressBar.dimensions.y);
    }
}
