/*
 * Draws an immediate-mode menu of buttons, and each button that has a body loads a scene by name
 * when clicked.
 */
using UnityEngine;

public class IntroMain : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// Unity may call OnGUI several times per frame, but GUILayout.Button returns true only on the
    /// event pass that holds the click, so each click triggers one load.
    /// </summary>
    public void OnGUI()
    {

        if (GUILayout.Button("Logo sequense")) {
            Application.LoadLevel("trailer_logo");

        }

        if (GUILayout.Button("Trailer intro 1")) {
            Application.LoadLevel("trailer_intro1");

        }

        if (GUILayout.Button("Trailer intro 2")) {
            Application.LoadLevel("trailer_intro2");

        }

        if (GUILayout.Button("World map sequense"))
        {
            Application.LoadLevel("worldmaptest");
        }

        if (GUILayout.Button("End sequense"))
        {
        }
        
    }
        
}
