/*
 * Puts level collectables and static colliders into a grid of 10 × 10-unit cells. Each frame it
 * checks only the 3 × 3 block of cells around the camera. Objects are kept inactive until their
 * rect overlaps the camera view; once active, collectables are tested against the player by circle
 * distance and colliders by rect overlap. Awake publishes the instance in Ptr, Start builds the
 * grid and loads objects from RestoreManager, and LoadObjects can be called again to refill the
 * cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One entry in a grid cell. Only the component field matching type is filled, and rect is the xy
/// footprint of bounds.
/// </summary>
public class CellObject
{
	public CellObjectType type;
	public GameObject gameObject;
	public Collectable collectable;
	public StaticCollider collider;
	public Bounds bounds;
	public Rect rect;
}

public class VisibilityManager : MonoBehaviour
{
	public static VisibilityManager Ptr = null;

	public LevelCollisionData level;
	public Player player;

	int gridSizeX = 0;
	int gridSizeY = 0;
	bool init = false;

	int gridWidth = 10;
	int gridHeight = 10;	

	List<CellObject>[,] objectGrid;
	
	Vector3 camSize = Vector3.zero;

	void Awake()
	{
		Ptr = this;
	}

	void Start ()
	{		
		InitGrid();
		LoadObjects();
		
		camSize = new Vector3(Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize, 0);
	}

	void InitGrid()
	{
		// Rounds up, so partial cells are kept; for example, a width of 95 gives ceil(9.5) = 10
		// columns.
		gridSizeX = Mathf.CeilToInt((float)level.width / (float)gridWidth);
		gridSizeY = Mathf.CeilToInt((float)level.height / (float)gridHeight);

		objectGrid = new List<CellObject>[gridSizeX, gridSizeY];
		for(int x = 0; x < gridSizeX; x++)
		{
			for(int y = 0; y < gridSizeY; y++)
			{
				objectGrid[x, y] = new List<CellObject>();
			}
		}
	}

	void Clear()
	{		
		for(int x = 0; x < gridSizeX; x++)
		{
			for(int y = 0; y < gridSizeY; y++)
			{
				objectGrid[x, y].Clear();
			}
		}
	}

	public void LoadObjects()
	{		
		Clear();

		GetStaticColliders();
		GetCollectables();
	}

	void GetStaticColliders()
	{
		List<GameObject> staticColliders = RestoreManager.Ptr.GetStaticColliders();

		for(int i = 0; i < staticColliders.Count; i++)
		{
			// The object is switched on while it is measured because GetComponentsInChildren
			// without includeInactive skips inactive objects. It is switched off again below, so
			// it appears only once it is on screen.
			staticColliders[i].SetActive(true);

			Vector3 location = staticColliders[i].transform.position;
			// Casting to int truncates toward zero: x = 23.7 goes to column 2, and x = -5 also
			// goes to column 0.
			int cellX = (int)(location.x/gridWidth);
			int cellY = (int)(location.y/gridHeight);

			if(cellX >= 0 && cellY >= 0 && cellX < gridSizeX && cellY < gridSizeY)
			{
				CellObject cell = new CellObject();
				cell.gameObject = staticColliders[i];
				cell.type = CellObjectType.STATIC_COLLIDER;
				// Starts as a unit box at the object's position, then grows to enclose every child
				// renderer.
				cell.bounds = new Bounds(cell.gameObject.transform.position, Vector3.one);
				
				Renderer[] renderers = cell.gameObject.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in renderers)
				{
					cell.bounds.Encapsulate(renderer.bounds);			
				}
				cell.rect = new Rect(cell.bounds.min.x, cell.bounds.min.y, Mathf.Abs(cell.bounds.extents.x*2),Mathf.Abs(cell.bounds.extents.y*2));
				cell.collider = cell.gameObject.GetComponent<StaticCollider>();
				objectGrid[cellX, cellY].Add(cell);
			}
			else
			{
				Debug.Log("static collider out of bounds!");
			}

			staticColliders[i].SetActive(false);
		}		
	}

	void GetCollectables()
	{
		List<GameObject> collectables = RestoreManager.Ptr.GetCollectables();

		for(int i = 0; i < collectables.Count; i++)
		{
			collectables[i].SetActive(true);

			Vector3 location = collectables[i].transform.position;
			int cellX = (int)(location.x/gridWidth);
			int cellY = (int)(location.y/gridHeight);

			if(cellX >= 0 && cellY >= 0 && cellX < gridSizeX && cellY < gridSizeY)
			{
				CellObject cell = new CellObject();
				cell.gameObject = collectables[i];
				cell.type = CellObjectType.COLLECTABLE;
				cell.bounds = new Bounds(cell.gameObject.transform.position, Vector3.one);
				
				Renderer[] renderers = cell.gameObject.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in renderers)
				{
					cell.bounds.Encapsulate(renderer.bounds);			
				}
				cell.rect = new Rect(cell.bounds.min.x, cell.bounds.min.y, Mathf.Abs(cell.bounds.extents.x*2),Mathf.Abs(cell.bounds.extents.y*2));
				cell.collectable = cell.gameObject.GetComponent<Collectable>();
				objectGrid[cellX, cellY].Add(cell);
			}
			else
			{
				Debug.Log("collectable out of bounds!");
			}

			collectables[i].SetActive(false);
		}
	}

	void Update ()
	{
		Vector3 location = Camera.main.transform.position;
		// The camera's visible area in world units, used to decide when an object comes on.
		Rect screenRect = new Rect(location.x-camSize.x,  location.y-camSize.y, camSize.x*2, camSize.y*2);

		int x = (int)(location.x/gridWidth);
		int y = (int)(location.y/gridHeight);
		int totalObjects = 0;
		Vector2 playerCenter = player.GetCenter();
		Rect playerRect = player.GetRect();

		// Only cells next to the camera's cell are scanned; indexes outside the grid are skipped.
		for(int i = x-1; i <= x+1; i++)
		{
			for(int j = y-1; j <= y+1; j++)
			{
				if(i >= 0 && j >= 0 && i < gridSizeX && j < gridSizeY)
				{
					List<CellObject> objs = objectGrid[i, j];				
					for(int l = 0; l < objs.Count; l++)
					{
						CellObject cell = objs[l];
						if(cell != null)
						{
							// Objects are switched on here but never switched off by this loop.
							if(cell.gameObject.activeInHierarchy == false && screenRect.Overlaps(cell.rect))
							{
								cell.gameObject.SetActive(true);
							}
								
							if(cell.gameObject.activeInHierarchy)
							{		
								switch(cell.type)
								{
									case CellObjectType.COLLECTABLE:
									float distX = cell.gameObject.transform.localPosition.x - playerCenter.x;
									float distY = cell.gameObject.transform.localPosition.y - playerCenter.y;
									// Compares squared distance with the squared sum of radii to
									// avoid a square root; for radii 0.5 and 0.3, collection
									// happens when squaredDist ≤ 0.64.
									float squaredDist =  distX * distX + distY * distY;
									float maxDist = player.mCollisionRadius + cell.collectable.radius;
					
									if(squaredDist <= maxDist * maxDist)
									{
										// The object is registered with RestoreManager with its
										// restore type and original position before it is
										// collected.
										RestoreManager.Ptr.AddObject(cell.gameObject, cell.collectable.restoreType, cell.collectable.GetOriginalPosition());
										cell.collectable.Collect(player.icecreamParent);
										// Nulling the slot keeps the list length and indexes
										// unchanged while later frames skip this entry.
										objs[l] = null;
									}
									break;
									case CellObjectType.STATIC_COLLIDER:
									// OnHit is called on every frame in which the player's rect
									// overlaps the collider's rect.
									if(playerRect.Overlaps(cell.collider.GetRect()))
									{
										cell.collider.OnHit(player);
									}
									break;
								}
							}
						}
					}

					totalObjects+=objs.Count;
				}
			}
		}
	}
}
