/*
 * Deactivates its GameObject at Start when the running platform is in the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableOnPlatform : MonoBehaviour
{
	public List<RuntimePlatform> disableOnThesePlatforms = new List<RuntimePlatform>();

	private void Start() {
		foreach(RuntimePlatform p in disableOnThesePlatforms) {
			if(p == Application.platform) {
				gameObject.SetActive(false);
				break;
			}
		}
	}
}
