/*
 * Shows the level-failed screen. Start attaches it to the main camera, resets the session icecream
 * count, queues fade, text and button animations, and spawns a penguin. Update advances the queued
 * actions each frame, and the button handlers pick the next scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelFailed : MonoBehaviour {
	public static LevelFailed shared;
	
	public GameObject fade;
	public Transform buttonAnchor;
	public Transform text;
	
	List<BaseAction> actions = new List<BaseAction>();
	
	// Use this for initialization
	void Start () {
		shared = this;
		Icecream.SessionIcecreams = 0;
		
		transform.parent = Camera.main.transform;
		transform.localPosition = Vector3.zero;
		
		// fade screen out
		Color c = fade.GetComponent<Renderer>().material.color;
		float alpha = c.a;
		c.a = 0;
		fade.GetComponent<Renderer>().material.color = c;
		actions.Add(new ActionFadeTo(fade, alpha, 0.2f));
		
		
		// animate the text
		if (text != null){
			actions.Add(new EaseElasticOutAction(new ActionMoveTo(text.gameObject, new Vector3(text.transform.localPosition.x, 1, text.transform.localPosition.z), 0.8f), 0.5f));
		}
		
		// animate the buttons
		foreach (Transform b in buttonAnchor){
			actions.Add(new EaseElasticOutAction(new ActionMoveTo(b.gameObject, new Vector3(b.localPosition.x, 1.8f, b.localPosition.z), 2), 0.5f));	
		}
		
		GameObject pen;
		// A continue penguin appears when the player reached a checkpoint, otherwise a sad one.
		// Both sit at local z 0.
		if (Player.shared.hitCheckpoint){
			pen = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/ContinuePenguin"), Vector3.zero, Quaternion.identity);
			pen.transform.parent = transform;
			Vector3 pos = pen.transform.localPosition;
			pos.z = 0;
			pen.transform.localPosition = pos;
		} else {
			pen = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/SadPenguin"), Vector3.zero, Quaternion.identity);
			pen.transform.parent = transform;
			Vector3 pos = pen.transform.localPosition;
			pos.z = 0;
			pen.transform.localPosition = pos;	
		}
		
		// Anchored children are repositioned once the screen has been moved under the camera.
		CameraAnchor[] anchors = GetComponentsInChildren<CameraAnchor>();
		foreach (CameraAnchor a in anchors)
		{
			a.RePosition();
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		BaseAction.UpdateActions(actions);
	}
	
	public void Restart(){
		// Level numbers of 1000 or more restart in "special" and continue to "PortalMenu". Other
		// levels reload the current scene or go to "WorldMap".
		if (LevelManager.currentLevel >= 1000){
			Application.LoadLevel("special");
		} else {
			Application.LoadLevel(Application.loadedLevel);
		}
	}
	public void Continue(){
		if (LevelManager.currentLevel >= 1000){
			Application.LoadLevel("PortalMenu");	
		} else {
			Application.LoadLevel("WorldMap");
		}
	}
	
	void OnDestroy(){
		shared = null;
	}
}
