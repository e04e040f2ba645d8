using UnityEngine;

/// <summary>
/// Placeholder behaviour; its name shadows the GameAnalytics library class in this scope.
/// </summary>
public class GameAnalytics : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
