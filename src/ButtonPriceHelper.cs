/*
 * Writes a given price as plain integer text into the TextMeshPro label.
 */
using UnityEngine;

public class ButtonPriceHelper : MonoBehaviour 
{
	// Unity Object References
	public TMPro.TextMeshPro priceLabel;
	public tk2dSprite icon;

	void Start () 
	{

	}

	void Update () 
	{
	
	}

	public void SetPrice(int price)
	{
		priceLabel.text = price.ToString();
	}
}
