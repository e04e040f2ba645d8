/*
 * Builds a quad from four marker transforms and covers it with a black material that fades to
 * transparent, revealing what lies behind it. The fade waits until delayTimer passes delay and
 * then lasts duration seconds. IntroScreen reads GetTimeLeft and calls IncreaseTime to skip ahead.
 */
using UnityEngine;

public class IntroMesh : MonoBehaviour
{
    public Transform p1;
    public Transform p2;
    public Transform p3;
    public Transform p4;

    public Shader shader;

    private float delayTimer;
    public float delay;
    private float timer;
    private Color startColor;
    private Color endColor;
    private bool fading = true;
    private float duration = 0.4f;
    private Material mMaterial;

    void Start()
    {
        MeshFilter mf = GetComponent<MeshFilter>();
        Mesh mh = mf.sharedMesh;

        if (mh == null)
        {
            // If no mesh is assigned, a new one is created, and sharedMesh is read back to work on
            // it.
            mf.mesh = new Mesh();
            mh = mf.sharedMesh;
        }

        mMaterial = new Material(shader);
        mMaterial.color = Color.black;

        GetComponent<Renderer>().material = mMaterial;

        mh.Clear();
        mh.vertices = new Vector3[] { p1.localPosition, p2.localPosition, p3.localPosition, p4.localPosition };
        // Uses two triangles, 0-1-2 and 0-2-3, so p1 to p4 must be ordered around the quad's edge.
        mh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        mh.RecalculateBounds();
        mh.Optimize();

        // Uses the static scale that IntroScreen sets in its Start, or the 0.5 default if it has
        // not been set yet.
        transform.localScale = new Vector3(IntroScreen.introScale, IntroScreen.introScale, IntroScreen.introScale);

        startColor = Color.black;
        endColor = new Color(0, 0, 0, 0);
    }

    private void Update()
    {
        if (fading)
        {
			delayTimer += DeltaTime.GetPausedTime();

            if (delayTimer >= delay)
            {
				timer += DeltaTime.GetPausedTime();
                float t = timer / duration;

                mMaterial.color = MyMath.ColorLerp(startColor, endColor, t);

                // Once t reaches 1 the fade stops, and the renderer is disabled if the colour
                // ended almost fully transparent.
                if (t >= 1.0f)
                {
                    fading = false;

                    if (GetComponent<Renderer>().material.color.a <= 0.01f)
                    {
                        GetComponent<Renderer>().enabled = false;
                    }
                }
            }
        }
    }

    public float GetTimeLeft()
    {
        // This becomes zero or negative once the fade may begin.
        return (delay - delayTimer);
    }

    public void IncreaseTime(float amount)
    {
        delayTimer += amount;
    }
}
