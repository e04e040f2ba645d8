/*
 * Drives one in-game shop entry. On start it either shows a price or greys out and hides the
 * entry, using LevelSettings for the current level and the cloud-stored cost. On purchase it
 * spends the stored ice-cream balance and applies the item's effect by ID. The cost set in Start
 * is what OnTryPurchase charges.
 */
using UnityEngine;
using TMPro;

public class GameItem : MonoBehaviour 
{
	public string ID;
	public GameObject sprite;
	public GameObject notAvailable;
	public GameObject button;
	public TextMeshPro priceLabel;
	public GameObject infoButton;
	public GameObject purchased;
	
	/// <summary>
	/// Stays 50 when the item is unavailable; otherwise Start overwrites it.
	/// </summary>
	private int cost = 50;
	
	void Start () 
	{
		bool available = false;
		
		if( LevelSettings.Ptr().GetValue( LevelManager.currentLevel, ID ) )
			available = true;
		
		if( available ) 
		{
			cost = CloudPlayerPrefs.SharedPtr().GetInt( ID + "_COST", 50 );
			
			//FULL GAME
			if( LevelManager.IsFullGame() ) 
			{
				// Full-game mode charges a flat 1 regardless of stored cost.
				cost = 1;
			}
			
			priceLabel.text = cost.ToString();
		} 
		else 
		{
			//Hide all
			infoButton.SetActive(false);
			sprite.SetActive(false);
			button.SetActive(false);
			notAvailable.SetActive(true);
			this.GetComponent<tk2dSlicedSprite>().color = new Color(1.0f,1.0f,1.0f,0.5f);
		}
	}
	
	void Update () 
	{
	
	}
	
	public void OnTryPurchase()
	{
		// Only acts when at most one popup is open.
		if( Popup.count <= 1 ) 
		{
			// A missing balance reads as 500; e.g. 500 with cost 50 leaves 450 saved.
			int ice = CloudPlayerPrefs.Ptr().GetInt( "icecreams", 500 );
			if( ice >= cost ) 
			{
				ice -= cost;
				CloudPlayerPrefs.Ptr().SetInt( "icecreams", ice );
				
				switch( ID ) 
				{
					case "GODMODE":
						Player.shared.ActivatePowerup( PowerupType.INVINCIBILITY );
						break;
					
					case "DOUBLEJUMP":
						Player.shared.ActivatePowerup( PowerupType.DOUBLEJUMP );
						break;
					
					case "XRAY":
						HUDManager.shared.ActivatePowerupIndicator( PowerupType.XRAY );
						GameObject foreground = GameObject.Find("foreground");
						Mesh mesh = foreground.GetComponent<MeshFilter>().mesh;
						Color[] colors = mesh.colors;
	     				for ( int i = 0; i < colors.GetLength(0); ++i ) {
	     					colors[i].a = 0.4f;
						}
	     				mesh.colors = colors;
	     				foreground.GetComponent<MeshFilter>().mesh = mesh;
						break;
				}
				
				button.SetActive(false);
				purchased.SetActive(true);
				ParticleManager.Sparkle.SmallEffect( button.transform.position + new Vector3(0, 0, -4) );
				SoundManager.Ptr().CheckpointSound();
				GA.API.Design.NewEvent( "InGameShop:" + ID, (float)cost );
			}
			else 
			{
				Instantiate( Resources.Load<GameObject>( "Prefabs/Popups/ShopPopup" ), new Vector3( 0, 0, -30 ), Quaternion.identity);
			}
		}
	}
}
