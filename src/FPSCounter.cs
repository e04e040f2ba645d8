/*
 * Averages the last 20 frame times into a whole frames-per-second count.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour 
{
	int index;
	float[] previousDeltaTimes = new float[20];
	float minFPS = 60;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	int CalculateFPS()
	{
		previousDeltaTimes[index] = DeltaTime.time;
		index++;
		if( index >= 20 ) 
			index = 0;
		
		float sum = 0;
		for( int i = 0; i < 20; ++i ) 
			sum += previousDeltaTimes[i];
		
		// Unfilled slots stay 0: one stored 0.02 s frame averages 0.001 s, giving 1000.
		float deltaTime = sum / 20;
		
		float frame = 1.0f / deltaTime;
		return (int)frame;
	}
	
	void OnGUI() 
	{
	}
}
