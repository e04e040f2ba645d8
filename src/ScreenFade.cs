/*
 * Fades a renderer's _Color material property from one colour to another after a delay, timed with
 * DeltaTime.GetPausedTime. StartFade activates the object, shows the renderer and arms the fade.
 * Update waits out the delay, blends by elapsed time over duration, and at the end hides the
 * renderer if the final colour is almost fully transparent.
 */
using UnityEngine;

public class ScreenFade : MonoBehaviour
{

    Color mColor;
    Color StartColor;
    Color EndColor;
    bool fading = false;

    float duration;
    float timer;
    float delayTimer;
    float delay;

    Renderer render;

    // Use this for initialization
    void Start()
    {
        render = GetComponent<Renderer>();

        // StartFade can run before Start because it activates the object and fetches the renderer
        // itself. So the renderer is hidden here only if no fade is already under way.
        if (!fading)
        {
            render.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (fading)
        {
            delayTimer += DeltaTime.GetPausedTime();
            if (delayTimer >= delay)
            {
                timer += DeltaTime.GetPausedTime();

                // Fraction of the fade done: for example timer 0.5 with duration 2 gives 0.25.
                float inter = timer / duration;

                mColor = MyMath.ColorLerp(StartColor, EndColor, inter);
                render.material.SetColor("_Color", mColor);


                if (inter >= 1)
                {
                    fading = false;

                    // Only an end alpha of 0.01 or less hides the renderer; fades to a visible
                    // colour leave it shown.
                    if (mColor.a <= 0.01f)
                    {
                        render.enabled = false;
                    }
                }
            }
        }
    }

    public void StartFade(Color startColor, Color endColor, float delay, float duration)
    {
        gameObject.SetActive(true);

        if (render == null)
        {
            render = GetComponent<Renderer>();
        }

        mColor = StartColor = startColor;
        EndColor = endColor;

        render.enabled = true;
        render.material.SetColor("_Color", mColor);
        this.duration = duration;

        timer = 0;
        fading = true;

        delayTimer = 0;
        this.delay = delay;
    }

    public void Hide()
    {
        render.enabled = false;
    }

    public Color CurrentColor()
    {
        return mColor;
    }
}
