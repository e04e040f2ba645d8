/*
 * Lays out a label and an icon as one row centred at start: the text on the left, the sprite on
 * the right, distance units apart, with the whole row shifted by offset.
 */
using UnityEngine;
using TMPro;

public class IcecreamContainer : MonoBehaviour {

    public TextMeshPro text;
    public tk2dSprite sprite;

    public float distance = 0f;
    public float offset = 0f;
    

	// Use this for initialization
	void Start () {
        CalculateWidth();
	}

    void CalculateWidth()
    {

        Vector3 textPos = this.text.transform.localPosition;
        Vector3 spritePos = this.sprite.transform.localPosition;

        Bounds spriteBounds = this.sprite.GetComponent<Renderer>().bounds;

        Bounds textBounds = this.text.GetComponent<Renderer>().bounds;
        
        // Widths come from renderer bounds. Example: a sprite of width 1, text of width 2 and
        // distance 0.5 give a total of 3.5, text x -0.75 and sprite x 1.25, leaving a 0.5 gap.
        float totalWidth = spriteBounds.size.x + textBounds.size.x + this.distance;

        textPos.x = -totalWidth / 2f + textBounds.size.x / 2 + this.offset;

        spritePos.x = totalWidth / 2f - spriteBounds.size.x / 2 + this.offset;

        this.text.transform.localPosition = textPos;
        this.sprite.transform.localPosition = spritePos;

        

    }

    // Update is called once per frame
    void Update () {
	
	}
}
