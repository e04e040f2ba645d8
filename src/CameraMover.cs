using UnityEngine;


public class CameraMover : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
       // Moves upward at 2.3 units per second regardless of frame rate, since the step scales by
       // frame time.
       this.transform.position += new Vector3(0, Time.deltaTime * 2.3f,0);
    }

}
