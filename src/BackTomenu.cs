using UnityEngine;

public class BackTomenu : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Escape is also the Android back button, so this returns to the intro menu from any scene
        // holding this component.
        if( Input.GetKeyDown( KeyCode.Escape ) ) {
            Application.LoadLevel("introMain");
        }
    }
}
