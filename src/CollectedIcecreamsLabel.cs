/*
 * A MonoBehaviour whose Unity callbacks all do nothing.
 */
using UnityEngine;

public class CollectedIcecreamsLabel : MonoBehaviour
{
	private void Start()
	{
	}
	
	private void Update()
	{
	}
	
	private void OnDestroy()
	{
	}
}
