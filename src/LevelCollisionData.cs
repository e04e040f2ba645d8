using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Wrapper so a list of hazard rectangles can be stored per grid cell and serialized by Unity.
/// </summary>
[Serializable]
public class HazardList
{
	public List<Rect> hazards = new List<Rect>();
}

// this class keeps track of all the level's tile data and object data.
// it is used for collision detection with the player, other objects, and for enemies
// it also stores information about the stars for that level (copied to the StarValues class to be used by HUD)
public class LevelCollisionData : MonoBehaviour {
	
	// width and height of the level in grid units
	public int width;
	public int height;
	
	// star thresholds
	public int starValue1;
	public int starValue2;
	public int starValue3;
	
	// unique level number
	public int levelNumber;
	public int themeNumber;
	
	// total amount of possible stars in this level
	public int total;
	
	// byte array that stores 2D tiles data inside a 1D array
	[SerializeField]
	public byte[] mData;
	// byte array that stores the data for the tiles in the foreground layer
	[SerializeField]
	public byte[] mForegroundData;
	
	// grid of hazard lists (each hazard uses a Rect)
	[SerializeField]
	public HazardList[] mHazardGrid;
	
	[SerializeField]
	public int gridSizeX;
	[SerializeField]
	public int gridSizeY;

	[SerializeField]
	public int gridWidth = 10;
	[SerializeField]
	public int gridHeight = 10;
	
	void Start () {
		LevelManager.currentTheme = themeNumber;
		
		SoundManager.Ptr().PlayThemeMusic();
		
		StarValues.star1 = starValue1;
		StarValues.star2 = starValue2;
		StarValues.star3 = starValue3;
		StarValues.total = total;
		
	}
	
	
	void Update () {
	
	}
	
	/// <summary>
	/// Must run before any tile data or hazards are added; it sizes both tile arrays and rebuilds
	/// the empty hazard grid.
	/// </summary>
	public void CreateGroundData(int w, int h){
		width = w;
		height = h;
		mData = new byte[w*h];
		mForegroundData = new byte[w*h];

		for (int i=0;i<w*h;i++){
			mData[i] = mForegroundData[i] = 0;
		}
		
		InitHazards();
	}
	
	void InitHazards(){
		// Cells are rounded up so partial edges are covered, e.g. width 25 with 10-wide cells
		// gives 3 columns.
		gridSizeX = Mathf.CeilToInt((float)width / (float)gridWidth);
		gridSizeY = Mathf.CeilToInt((float)height / (float)gridHeight);
		mHazardGrid = new HazardList[gridSizeX*gridSizeY];
		for (int i=0;i<gridSizeX*gridSizeY;i++)	mHazardGrid[i] = new HazardList();
		Debug.Log("hazards init size: "+gridSizeX*gridSizeY);
	}
	
	public void AddHazard(Rect r){
		// A hazard is filed only in the cell holding its bottom-left corner; one outside the grid
		// is silently dropped.
		int x = (int)(r.x/gridWidth);
		int y = (int)(r.y/gridHeight);
		
		if (x >= 0 && y >= 0 && x < gridSizeX && y < gridSizeY){
			int i = y*gridSizeX + x;
			mHazardGrid[i].hazards.Add(r);
		}
	}
	
	// pass in the players position and Rect
	public bool CheckHazards(Vector2 position, Rect checkRect){
		int x = (int)(position.x/gridWidth);
		int y = (int)(position.y/gridHeight);
		
		// u and v are the position's fraction inside its cell, from 0 to 1.
		float u = (position.x/gridWidth - x);
		float v = (position.y/gridHeight - y);
		
		int total = 0;
		
		int xMin = 0;
		int xMax = 0;
		int yMin = 0;
		int yMax = 0;
		
		// first 20% of grid square, add extra to the left
		if (u >= 0.8f){
			xMax = 1;
		} else if (u <= 0.2f){
			xMin = -1;
		}
		if (v >= 0.8f){
			yMax = 1;
		} else if (v <= 0.2f){
			yMin = -1;
		}
		
		for (int xx=x+xMin;xx<=x+xMax;xx++){
			for (int yy=y+yMin;yy<=y+yMax;yy++){
				if (xx >= 0 && yy >= 0 && xx < gridSizeX && yy < gridSizeY){
					HazardList list = mHazardGrid[yy*gridSizeX + xx];
					total += list.hazards.Count;
					
					// loop through all available hazards
					for (int i=0;i<list.hazards.Count;i++){
						if (checkRect.Overlaps (list.hazards[i])) return true;	
					}
					
				}
			}
		}
		
		return false;
	}
	
	// gets grid based position of the nearest ground block under the position given
	public Vector3 GetGroundPosition(Vector3 position){
		// Scans from one tile above the position down through 10 tiles and returns the top of the
		// first solid tile, or the position unchanged if none is found.
		int x = (int)position.x;
		int start = (int)position.y + 1;
		
		for (int y=start;y>start-10;y--){
			if (GetData(x, y) > 0){
				return new Vector3(position.x,y+1,position.z);
			}
		}
		
		return position;
	}
	// same as above, except doesn't count ice blocks
	public Vector3 GetGroundPosition2(Vector3 position){
		int x = (int)position.x;
		int start = (int)position.y + 1;
		
		for (int y=start;y>start-5;y--){
			// Tile value 80 is skipped here; the search also covers only 5 tiles.
			if (GetData(x, y) > 0 && GetData(x, y) != 80){
				return new Vector3(position.x,y+1,position.z);
			}
		}
		
		return position;
	}
	// same as other GetGroundPosition except multiplies the amount of steps if the normalized direction vector passed in
	public Vector3 GetGroundPositionWithDirection(Vector3 pos, Vector3 direction, int steps = 5){
		Vector3 start = pos;
		// Step back once so the first loop step tests the start tile itself.
		pos -= direction;
		
		for (int i=0;i<steps;i++){
			pos += direction;
			if (GetData((int)pos.x, (int)pos.y) > 0) {
				return new Vector3((int)pos.x, (int)pos.y, start.z);
			} 
		}
		return start;
		
	}
	
	public byte[] GetGroundData(){
		return mData;
	}
	
	public byte[] GetForegroundData(){
		return mForegroundData;	
	}
	
	/// <summary>
	/// Tiles are stored row by row at y*width+x; anything outside the level reads as empty.
	/// </summary>
	public byte GetData(int x, int y){
		if (x >= 0 && y >= 0 && x < width && y < height){
			return mData[y*width+x];
		}
		return 0;
	}
	
	public void SetData(int x, int y, byte data){
		if (x >= 0 && y >= 0 && x < width && y < height) {
			mData[y*width+x] = data;
		}
	}
	
	public byte GetForegroundData(int x, int y){
		if (x >= 0 && y >= 0 && x < width && y < height){
			return mForegroundData[y*width+x];
		}
		return 0;
	}
}
