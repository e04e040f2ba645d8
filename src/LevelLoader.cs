/*
 * Builds a level from an XML file in Resources. It reads the size, has the Level object create its
 * ground data, then walks each layer, decoding base64 tile runs into sprite batches, collision
 * tiles, hazards and placed objects. Each run is a 4-byte record: a 16-bit start cell read with
 * BitConverter, an instance count, and a type byte, so one record covers consecutive cells. Every
 * non-empty layer becomes one static sprite batcher, and each sits 1 unit lower in z than the one
 * before, starting at 4.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// contains logic for loading a level XML file and instantiating all the objects in the file into the scene
public static class LevelLoader {
	public static Vector3 startPosition = Vector3.zero;
	
	public static void LoadLevel(string path){
		Level level = Level.Ptr;
		RestoreManager rm = RestoreManager.Ptr;
		
		TextAsset textAsset = Resources.Load(path) as TextAsset;
		
		// A missing asset is logged, and the level is left without ground data.
		if (!textAsset){
			Debug.Log(path+" not found");
			return;	
		}
		
		XMLNode xmlmap = XMLParser.Parse(textAsset.text);
		
		// Size is in tile units and must be set before any layer writes into the ground data.
		int width = int.Parse(xmlmap.GetValue("level>0>size>0>@x"));
		int height = int.Parse(xmlmap.GetValue("level>0>size>0>@y"));
		
		level.CreateGroundData(width, height);
		
		Debug.Log("level size: "+width+" "+height);
		
		XMLNodeList layers = xmlmap.GetNodeList("level>0>layers>0>layer");
		
		
		float layerDepth = 4;
		
		// stupid hack to make foreground collections work (need a reference to background collection)
		tk2dSpriteCollectionData backgroundCollection = null;
		
		for (int i=0;i<layers.Count;i++){
			XMLNode node = (XMLNode)layers[i];
			string name = node.GetValue("@name");
			string collectionName = node.GetValue("@tileset");
			
			int d = int.Parse(node.GetValue("@double"));
						
			byte[] rawData = Convert.FromBase64String(node.GetValue("tiles>0>@data"));
			
			if (rawData.GetLength(0) > 0){
				GameObject go = new GameObject();
				tk2dStaticSpriteBatcher batcher = go.AddComponent<tk2dStaticSpriteBatcher>();
				
				List<tk2dBatchedSprite> sprites = new List<tk2dBatchedSprite>();
				
				tk2dSpriteCollectionData collection;
				
				// GROUND, FOREGROUND and OBJECT layers reuse the collection of the last layer
				// named BACKGROUND, so a BACKGROUND layer has to come earlier in the file. Other
				// layers load the tileset named by the layer plus "Sprites".
				if (name != "FOREGROUND" && name != "GROUND" && name != "OBJECT"){
					collection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(collectionName+"Sprites");
				} else {
					collection = backgroundCollection;
				}
				
				if (name == "BACKGROUND") backgroundCollection = collection;
				
				tk2dSpriteDefinition[] defs = collection.spriteDefinitions;
				Dictionary<int,int> spriteLookup = new Dictionary<int, int>();
				// create a lookup dictionary using the TILEID as the key
				for (int k = 0; k < defs.GetLength(0); k++) {
					// Sprite definitions carry a tile id before a '#', so "12#..." maps tile id 12
					// to that sprite's id. This lets the type bytes below be looked up directly.
					spriteLookup[int.Parse(defs[k].name.Split('#')[0])] = collection.GetSpriteIdByName(defs[k].name);
				}
				
				int rawDataSize = rawData.GetLength(0);
				
				if (name == "OBJECT"){
					// objects layer
					for (int j=0;j<rawDataSize;j+=4){
						
						// read data
						ushort tileID = System.BitConverter.ToUInt16(rawData, j);
						byte instances = rawData[j+2];
						byte objectType = rawData[j+3];
						
						for (int x=0;x<instances;x++){	
							// calculate position
							int p = tileID + x;
							// Objects sit on a half-unit grid twice the level width. With width
							// 100, cell index 250 is column 50, row 1, placed at (25, 0.5).
							float positionX = p%(width*2);
							float positionY = (p/(width*2));
							
							switch ((ObjectTile)objectType)
							{
							case ObjectTile.START:
								// START faces right (1), START2 left (-1); the player takes its facing from the RestoreManager.
								rm.startDirection = 1;
								rm.SetRestorePosition(new Vector3(positionX*0.5f, positionY*0.5f, layerDepth-1.2f));
								break;
							case ObjectTile.START2:
								rm.startDirection = -1;
								rm.SetRestorePosition(new Vector3(positionX*0.5f, positionY*0.5f, layerDepth-1.2f));
								break;
							case ObjectTile.GOAL:
							case ObjectTile.GOAL2:
								break;
							case ObjectTile.ICECREAM:
							case ObjectTile.ICECREAM2:
							case ObjectTile.ICECREAM3:
								// The three icecream types are passed on as an offset from the
								// type byte.
								rm.CreateIcecream(new Vector3(positionX*0.5f, positionY*0.5f, 0.7f), objectType-19);
								break;
							case ObjectTile.SIGN_LEFT:
							case ObjectTile.SIGN_RIGHT:
								rm.CreateSign(new Vector3(positionX*0.5f, positionY*0.5f - 1.04f, layerDepth-0.6f), (ObjectTile)objectType);
								break;
							case ObjectTile.CHECKPOINT:
								rm.CreateCheckpoint(new Vector3(positionX*0.5f-0.421f, positionY*0.5f-1.2f, layerDepth-0.6f));
								break;
							case ObjectTile.KEY:
								rm.CreateKey(new Vector3(positionX*0.5f, positionY*0.5f, 1.6f));
								break;
							
							case ObjectTile.POWUP_DOUBLEJUMP:
							case ObjectTile.POWUP_SPEED:
								rm.CreatePowerup(new Vector3(positionX*0.5f, positionY*0.5f, 0), (ObjectTile)objectType);
								break;
							case ObjectTile.ENEMY_WALRUS:
							case ObjectTile.ENEMY_WALRUS_MIRROR:
								break;
							default:
								
								// hazards
								// the hazard size is just a bit smaller than the tile size (by a lot of decimal points)
								if ((ObjectTile)objectType == ObjectTile.SPIKE_UP || (ObjectTile)objectType == ObjectTile.SPIKE_DOWN){
									// Spike hazards are rects centred on the object position. Full
									// spikes are 0.833 by 0.25 units, turned upright for left and
									// right, and small spikes are half as long.
									level.AddHazard(new Rect(positionX*0.5f - 0.4166f, positionY*0.5f - 0.125f, 0.833f, 0.25f));
								} else if ((ObjectTile)objectType == ObjectTile.SPIKE_LEFT || (ObjectTile)objectType == ObjectTile.SPIKE_RIGHT){
									level.AddHazard(new Rect(positionX*0.5f - 0.125f, positionY*0.5f - 0.4166f, 0.25f, 0.833f));
								} else if ((ObjectTile)objectType == ObjectTile.SMALL_SPIKE_UP || (ObjectTile)objectType == ObjectTile.SMALL_SPIKE_DOWN){
									level.AddHazard(new Rect(positionX*0.5f - 0.208f, positionY*0.5f - 0.125f, 0.4166f, 0.25f));
								} else if ((ObjectTile)objectType == ObjectTile.SMALL_SPIKE_LEFT || (ObjectTile)objectType == ObjectTile.SMALL_SPIKE_RIGHT){
									level.AddHazard(new Rect(positionX*0.5f - 0.125f, positionY*0.5f - 0.208f, 0.25f, 0.4166f));	
								}
								
								// Every type that reaches the default case, spike or not, is drawn
								// from the collection by its type byte at the layer's depth.
								tk2dBatchedSprite spriteBatch = new tk2dBatchedSprite();
								spriteBatch.spriteCollection = collection;
								spriteBatch.spriteId = spriteLookup[objectType];
								spriteBatch.relativeMatrix.SetTRS(new Vector3(positionX*0.5f, positionY*0.5f, layerDepth), Quaternion.identity, Vector3.one);
								sprites.Add(spriteBatch);
								break;
							}
						}
					}
				} else if (name == "GROUND" || name == "FOREGROUND"){
					// special case for ground layers

					byte[,] lData;
					// GROUND and FOREGROUND write into separate grids held by the Level object,
					// indexed as [column, row].
					if (name == "GROUND"){
						lData = level.GetGroundData();
					} else {
						lData = level.GetForegroundData();	
					}
					
					
					for (int j=0;j<rawDataSize;j+=4){
						// read data
						ushort tileID = System.BitConverter.ToUInt16(rawData, j);
						byte instances = rawData[j+2];
						byte tileType = rawData[j+3];

						// gradient tiles
						// checks from long to smaller widths first and skips to the optimized tile id for that width
						
						if (tileType == 2 && instances > 1){
							// Runs of type 2 longer than one cell are drawn in chunks of up to
							// five, with one wide sprite each (ids 130 to 133 for widths 2 to 5).
							// With 7 instances, the first pass fills 5 cells with id 133 and
							// offset 2, and the next fills 2 cells with id 130 and offset 0.5.
							int id = tileType;
							float offsetX = 0;
							for (int x=0;x<instances;x++)
							{
								// calculate position
								int p = tileID + x;
								float positionX = p%width;
								float positionY = (p/width);
								
								// Each chunk writes its cells into the grid and skips x past them.
								// The loop's own increment then moves to the next chunk start.
								if (x+4 < instances) {
									lData[(int)positionX, (int)positionY] = (byte)tileType;
									lData[(int)positionX+1, (int)positionY] = (byte)tileType;
									lData[(int)positionX+2, (int)positionY] = (byte)tileType;
									lData[(int)positionX+3, (int)positionY] = (byte)tileType;
									lData[(int)positionX+4, (int)positionY] = (byte)tileType;
									id = 133;
									offsetX = 2;
									x+=4;
								} else if (x+3 < instances) {
									lData[(int)positionX, (int)positionY] = (byte)tileType;
									lData[(int)positionX+1, (int)positionY] = (byte)tileType;
									lData[(int)positionX+2, (int)positionY] = (byte)tileType;
									lData[(int)positionX+3, (int)positionY] = (byte)tileType;
									id = 132;
									offsetX = 1.5f;
									x+=3;
								} else if (x+2 < instances) {
									lData[(int)positionX, (int)positionY] = (byte)tileType;
									lData[(int)positionX+1, (int)positionY] = (byte)tileType;
									lData[(int)positionX+2, (int)positionY] = (byte)tileType;
									id = 131;
									offsetX = 1;
									x+=2;
								} else if (x+1 < instances) {
									lData[(int)positionX, (int)positionY] = (byte)tileType;
									lData[(int)positionX+1, (int)positionY] = (byte)tileType;
									id = 130;
									offsetX = 0.5f;
									x++;
								} else {
									lData[(int)positionX, (int)positionY] = (byte)tileType;
									id = tileType;
									offsetX = 0;
								}
								
								
								tk2dBatchedSprite spriteBatch = new tk2dBatchedSprite();
								spriteBatch.spriteCollection = collection;
								spriteBatch.spriteId = spriteLookup[id];
								// The offset moves the wide sprite to the chunk's middle, so a
								// 5-wide chunk starting at column 5 is centred at 7.5.
								spriteBatch.relativeMatrix.SetTRS(new Vector3(positionX + 0.5f + offsetX, positionY + 0.5f, layerDepth), Quaternion.identity, Vector3.one);
								sprites.Add(spriteBatch);
							}
						} else {
							// create individual tiles
							for (int x=0;x<instances;x++)
							{
								// calculate position
								int p = tileID + x;
								// Ground cells are whole units, so with width 100 cell index 205
								// is column 5, row 2, drawn centred at (5.5, 2.5).
								float positionX = p%width;
								float positionY = (p/width);
							
								// add to hard sprite
								if (name == "GROUND"){
									lData[(int)positionX, (int)positionY] = (byte)tileType;
								} else {
									lData[(int)positionX, (int)positionY] = (byte)tileType;
								}
							
								// Type 80 is still stored in the grid but gets no sprite.
								if (tileType != 80){
									tk2dBatchedSprite spriteBatch = new tk2dBatchedSprite();
									spriteBatch.spriteCollection = collection;
									spriteBatch.spriteId = spriteLookup[tileType];
									spriteBatch.relativeMatrix.SetTRS(new Vector3(positionX + 0.5f, positionY + 0.5f, layerDepth), Quaternion.identity, Vector3.one);
									sprites.Add(spriteBatch);
								}
							}
						}
					}
				} else {
					// all other layers
					int tileOffset = 0;
					for (int j=0;j<rawDataSize;j+=4){

						// read data
						ushort tileID = System.BitConverter.ToUInt16(rawData, j);
						byte instances = rawData[j+2];
						
						// Decorative layers look up sprites at the type byte plus 150, so type 3
						// uses tile id 153.
						tileOffset = rawData[j+3] + 150;
						
						for (int x=0;x<instances;x++)
						{
							// calculate position
							int p = tileID + x;
							float positionX = p%width;
							float positionY = (p/width);
							
							tk2dBatchedSprite spriteBatch = new tk2dBatchedSprite();
							spriteBatch.spriteCollection = collection;
							spriteBatch.spriteId = spriteLookup[tileOffset];
							spriteBatch.relativeMatrix.SetTRS(new Vector3(positionX + 0.5f, positionY + 0.5f, layerDepth), Quaternion.identity, Vector3.one);
							sprites.Add(spriteBatch);
						}
					}
				}

				// set data
				batcher.batchedSprites = sprites.ToArray();
				// Colliders are turned off before Build, so the batch only draws.
				batcher.SetFlag(tk2dStaticSpriteBatcher.Flags.GenerateCollider, false);
				batcher.Build();
				
				// Only layers that produced a batcher move the depth 1 unit, so the third
				// non-empty layer sits at z 2.
				layerDepth -= 1.0f;
			}
		}
	}
}
