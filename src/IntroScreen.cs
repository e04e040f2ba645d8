/*
 * A camera-attached controller for an intro sequence. It scales the intro image to the camera
 * width, gathers every IntroMesh cover in the scene sorted by delay, and slides a next button into
 * the bottom-right corner after buttonDelay. A mouse press moves the first cover still waiting,
 * and all covers after it, forward by that cover's remaining time, and shortens the button delay
 * by the same amount. Escape loads backScene, NextIntro loads nextScene asynchronously with a
 * short hold, and SkipIntro loads skipScene directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class IntroScreen : MonoBehaviour
{
    public string nextScene = string.Empty;
    public string skipScene = string.Empty;
    public string backScene = string.Empty;
    public float sceneDelay = 0.2f;

    public GameObject intro;
    public float buttonDelay = 5.2f;

    public GameObject nextButton;

    public static float introScale = 0.5f;
    private Vector3 camSize;

    private bool loading;

    private List<BaseAction> actions = new List<BaseAction>();
    private List<IntroMesh> intros;
    private DelayAction buttonDelayAction;

    void Start()
    {
        // These are the half-extents of the orthographic view in world units: the size times the
        // aspect for x, and the size for y.
        camSize = new Vector3(GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect, GetComponent<Camera>().orthographicSize, 0);

        Bounds bounds = intro.GetComponent<Renderer>().bounds;
        // Matching half-widths makes the image span the view; for example, a camera half-width of
        // 5 and an image half-width of 10 give a scale of 0.5.
        introScale = camSize.x / bounds.extents.x;
        intro.transform.localScale = new Vector3(introScale, introScale, introScale);

        CreateButtonTransition(buttonDelay);

        intros = new List<IntroMesh>(GameObject.FindObjectsOfType<IntroMesh>());
        // Sorting ascending by delay lets SkipToNextImage meet the covers in reveal order.
        intros.Sort(delegate(IntroMesh _a, IntroMesh _b)
        {
            if (_a.delay > _b.delay)
                return 1;
            else if (_b.delay > _a.delay)
                return -1;
            return 0;
        });
    }

    private void SkipToNextImage()
    {
        // Starting negative makes the first cover with time left set the amount. For example,
        // times left of -0.1, 1.5 and 3.0 give an amount of 1.5; the second cover then opens and
        // the third is left with 1.5.
        float amount = -1;

        for (int i = 0; i < intros.Count; i++)
        {
            if (amount <= 0)
            {
                amount = intros[i].GetTimeLeft();
                if (amount > 0 && buttonDelayAction != null)
                    buttonDelayAction.IncreaseElapsed(amount);
            }

            if (amount > 0)
                intros[i].IncreaseTime(amount);
        }
    }

    private void CreateButtonTransition(float delayTime)
    {
        // The button starts two units below the bottom edge and 1.2 in from the right, then rises
        // to 1.2 above the bottom edge.
        nextButton.transform.localPosition = new Vector3(transform.localPosition.x + camSize.x - 1.2f, transform.localPosition.y - camSize.y - 2, nextButton.transform.localPosition.z);

        ActionMoveTo moveto = new ActionMoveTo(nextButton, new Vector3(transform.localPosition.x + camSize.x - 1.2f, transform.localPosition.y - camSize.y + 1.2f, nextButton.transform.localPosition.z), 0.9f);
        EaseElasticOutAction action = new EaseElasticOutAction(moveto, 0.5f);

        buttonDelayAction = new DelayAction(action, delayTime);
        actions.Add(buttonDelayAction);
    }

    void Update()
    {
		BaseAction.UpdateActions(actions);

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel(backScene);
        }

        if ( Input.GetMouseButtonDown( 0 ) )
        {
            SkipToNextImage();
        }
    }

    public void NextIntro()
    {
        if (!loading)
        {
            // The flag ignores repeat calls, so only one load coroutine ever starts.
            loading = true;
            actions.Clear();

            StartCoroutine("LoadNext");
        }
    }

    IEnumerator LoadNext()
    {
        AsyncOperation lvlAsync = Application.LoadLevelAsync(nextScene);
        // Holding activation lets the scene load in the background for sceneDelay seconds before
        // the switch.
        lvlAsync.allowSceneActivation = false;

        yield return new WaitForSeconds(sceneDelay);

        lvlAsync.allowSceneActivation = true;

        yield return lvlAsync;
    }

    public void SkipIntro()
    {
        // Clearing the actions stops the button animation before the synchronous load.
        actions.Clear();
        Application.LoadLevel(skipScene);
    }
}
