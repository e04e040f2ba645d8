/*
 * Forwards Unity's OnGUI calls to the Reporter component on the same object, found once in Awake.
 */
using UnityEngine;



public class ReporterGUI : MonoBehaviour{

	private Reporter reporter;

	

	public ReporterGUI(){

	}

	

	private void Awake(){

		reporter = gameObject.GetComponent<Reporter>();

	}

	

	private void OnGUI(){
		reporter.OnGUIDraw();
	}
}
