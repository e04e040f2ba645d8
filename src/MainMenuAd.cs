/*
 * Slides the object in after a delay, starting five units to the right of a point beside a target.
 * The move uses a bounce-eased action that BaseAction.UpdateActions steps each frame.
 */
using UnityEngine;

using System.Collections.Generic;


public class MainMenuAd : MonoBehaviour {
    public Transform target;
    public Vector3 targetLocalPosition;

    public float duration = 1f;

    public float startDelay = 1.5f;

	// Use this for initialization
	void Awake () {
        // The object starts inactive, and Start does not run until other code activates it.
        gameObject.SetActive(false);
    	
	}
	
	void Start () {
        Vector3 targetPosition = target.TransformPoint(targetLocalPosition);
        transform.position = targetPosition + Vector3.right * 5;

        // Invoke looks up the method by name after startDelay seconds, so renaming
        // MoveToTargetPosition stops the call without a compile error.
        Invoke("MoveToTargetPosition", startDelay);
        
	}
	
    void Update() {
        BaseAction.UpdateActions(actions);
    }

    List < BaseAction > actions = new List<BaseAction>();

    void MoveToTargetPosition() {

        // Clearing first stops a repeated call from running two moves at once.
        actions.Clear();

        // Moves to the world point beside the target that the start point was computed from.
        ActionMoveTo moveTo = new ActionMoveTo(gameObject, target.TransformPoint(targetLocalPosition), duration);

        EaseBounceOutAction result = new EaseBounceOutAction(moveTo);


        actions.Add(result);
    }
}
