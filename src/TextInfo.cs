using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Holds a list of BaseAction items that are advanced once per frame through
/// BaseAction.UpdateActions.
/// </summary>
public class TextInfo : MonoBehaviour {
    public Transform background;
    public TextMeshPro text;
    private float width;
    /// <summary>
    /// Starts empty; nothing in this class adds to it.
    /// </summary>
    List<BaseAction> actions = new List<BaseAction>();
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
        BaseAction.UpdateActions(actions);
	}
}
