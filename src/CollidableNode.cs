/*
 * Moves a body through a tile grid. Each CheckCollision gathers the non-empty tiles in a square
 * around the body from LevelCollisionData, then moves vertically and then horizontally. On each
 * axis it first tries slope tiles and falls back to flat tiles only when no slope was touched.
 * Positions are in tile units; sizes and overlap tests use pixels at 60 per tile. Subclasses react
 * through the virtual OnXCollide, OnYCollide, OnSlope and After* hooks. TileCollision holds one
 * tile's grid cell and id, and these are reused from a fixed pool.
 */
using UnityEngine;

public class TileCollision
{
	public int x, y;
	public int id;
}

public class CollidableNode : MonoBehaviour
{
	/// <summary>
	/// Pixels per tile: a tile-unit position × 60 gives pixels, and each tile is a 60×60 pixel
	/// square.
	/// </summary>
	protected const float intScale = 60.0f;
	
	protected Vector3 mPosition;
	public Vector2 mSizeFloat;
	/// <summary>
	/// Body size in pixels, compared against the scaled positions.
	/// </summary>
	protected Vector2 mSize;
	protected Vector2 mVelocity = Vector2.zero;
	
	protected TileCollision xCollisionTile;
	protected TileCollision yCollisionTile;
	protected int xCollisionSide;
	protected int yCollisionSide;
	/// <summary>
	/// Cleared while the body touches tile id 80 moving upward. While it is false, downward contact
	/// with id 80 is ignored. It is set again after a vertical pass that touches no flat tile.
	/// </summary>
	protected bool mCanLand = true;
	
	public LevelCollisionData level;
	private Rectangle r1 = new Rectangle(0,0,0,0);
	private Rectangle r2 = new Rectangle(0,0,0,0);
	
	private int nearTileCount;
	
	/// <summary>
	/// Filled from index 0 by GetNearTiles. The (2n+1)² scanned cells must fit in 32, so
	/// nearTileCheckCount can be at most 2 (25 cells).
	/// </summary>
	private TileCollision[] mNearTiles = new TileCollision[32];
	protected int nearTileCheckCount = 1;
	
	private Transform thisTransform;

	
	protected virtual void OnXCollide()
	{
		
	}
	
	public void UpdatePosition()
	{
		mPosition = transform.position;
	}
	
	protected virtual void OnYCollide(int side)
	{
		
	}
	
	protected virtual void AfterYCollision()
	{
		
	}
	
	protected virtual void AfterXCollision()
	{
		
	}
	
	protected virtual void OnSlope(float angle)
	{
		
	}
	
	private void Awake()
	{
		thisTransform = transform;
		
		// Pool entries are created once here and then overwritten in place by GetNearTiles.
		for(int i = 0; i < mNearTiles.GetLength(0);i++)
		{
			mNearTiles[i] = new TileCollision();
		}
	}
	
	private void Start()
	{
		mPosition = thisTransform.position;
	}
	
	protected void CheckCollision()
	{
		// Uses the local position, while GetNearTiles reads the world position.
		mPosition = thisTransform.localPosition;
		
		//Find Near Tiles
		GetNearTiles();
		
		mPosition.y += mVelocity.y * DeltaTime.time;
		// A slope contact replaces the flat-tile check for that axis.
		if(!CheckSlopeCollision())
		{
			CheckYCollision();
		}
		AfterYCollision();
		
		mPosition.x += mVelocity.x * DeltaTime.time;
		
		if(!CheckSlopeCollision())
		{
			CheckXCollision();
		}
		
		AfterXCollision();
		
		thisTransform.localPosition = mPosition;
	}
	
	/// <summary>
	/// Resolves against the first overlapping non-slope tile, skipping id 80, while x velocity is
	/// nonzero. The body is put beside the tile and x velocity is zeroed. At zero velocity the
	/// overlap is left unresolved.
	/// </summary>
	private void CheckXCollision()
	{
		for(int i = 0; i < nearTileCount; i++)
		{
			if(CollidesWithTile(mNearTiles[i]) && !IsSlope(mNearTiles[i].id))
			{
				if(mNearTiles[i].id == 80)
					continue;
				
				xCollisionTile = mNearTiles[i];
				
				if(mVelocity.x > 0)
				{
					// Places the right edge against the tile's left side, truncated to whole
					// pixels. Example: tile x 5 and width 30 give (300 − 30)/60 = 4.5.
					mPosition.x = (int)(mNearTiles[i].x * intScale - mSize.x) / intScale;

					mVelocity.x = 0;
					xCollisionSide = 1;
					
					OnXCollide();
					
					break;
				}
				else if(mVelocity.x < 0)
				{
					mPosition.x = (int)((mNearTiles[i].x + 1) * intScale) / intScale;
					mVelocity.x = 0;
					xCollisionSide = -1;
					
					OnXCollide();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike the x pass, every overlapping flat tile is handled. Vertical velocity is zeroed for
	/// each, even when it was already zero.
	/// </summary>
	private void CheckYCollision()
	{
		bool hasCollide = false;
		for(int i = 0; i < nearTileCount; i++)
		{
			if(CollidesWithTile(mNearTiles[i]) && !IsSlope(mNearTiles[i].id))
			{
				hasCollide = true;
				yCollisionTile = mNearTiles[i];
				
				if(mVelocity.y > 0)
				{
					
					if(mNearTiles[i].id == 80)
					{
						mCanLand = false;
						continue;
					}
					
					// Moving up puts the body's top against the tile's bottom.
					mPosition.y = (int)(mNearTiles[i].y * intScale - mSize.y) / intScale;

					OnYCollide(1);
				}
				else if(mVelocity.y < 0)
				{
					if(mNearTiles[i].id == 80 && !mCanLand) continue;
					// Moving down puts the body on top of the tile.
					mPosition.y = (int)((mNearTiles[i].y + 1) * intScale) / intScale;
					OnYCollide(-1);
				}
				
				mVelocity.y = 0;
			}
		}
		
		if(!hasCollide)
		{
			mCanLand = true;
		}
	}
	
	private bool CheckSlopeCollision()
	{
		bool hasCollide = false;
		for(int i = 0; i < nearTileCount; i++)
		{
			if(CollidesWithTile(mNearTiles[i]) && IsSlope(mNearTiles[i].id))
			{
				// Ids 21, 23, 78 and 81 are floor slopes, tested against the body's bottom edge.
				// yCheck is the bottom's height above the tile's base and xCheck is the surface
				// height at the body's position. Ids 23 and 81 mirror xCheck.
				if(mNearTiles[i].id == 23 || mNearTiles[i].id == 21 || mNearTiles[i].id == 81 || mNearTiles[i].id == 78)
				{
					float yCheck = mPosition.y * intScale - mNearTiles[i].y * intScale;
					float xCheck = mPosition.x * intScale + mSize.x - mNearTiles[i].x * intScale;
					int slopeLeftDir = 1;
					
					if(mNearTiles[i].id == 23 || mNearTiles[i].id == 81)
					{
						xCheck = -(mPosition.x * intScale - mNearTiles[i].x * intScale) + intScale;
						slopeLeftDir = -1;
					}
					
					// Contact when the bottom is at or below the surface, with 1 pixel of
					// tolerance. Example: id 21, tile (4, 2), x 4.25, width 30 gives xCheck 45 and
					// yCheck 30, so y becomes (120 + 45)/60 = 2.75.
					if(yCheck <= xCheck + 1.0f)
					{
						mPosition.y = (
										mNearTiles[i].y * intScale +
										Mathf.Clamp(xCheck, 0.0f, intScale)
									   ) / intScale;
						if(xCheck > intScale)
						{
							OnYCollide(-1);
						}
						else
						{
							OnSlope(45.0f * -slopeLeftDir);
						}
						
						// Vertical velocity becomes −|vx| or 0 depending on the slope's direction.
						// It is overridden with −16.66 when moving in the direction that leaves
						// the slope's lower side.
						mVelocity.y = Mathf.Clamp(mVelocity.x * slopeLeftDir, -Mathf.Abs(mVelocity.x), 0.0f);
						
						if(mVelocity.x > 0)
						{
							if(mNearTiles[i].id == 23 || mNearTiles[i].id == 81)
							{
								mVelocity.y = -16.66f;
							}
						}
							
						if(mVelocity.x < 0)
						{
							if(mNearTiles[i].id == 21 || mNearTiles[i].id == 78)
							{
								mVelocity.y = -16.66f;
							}
						}
						
						hasCollide = true;
					}
				}
				else
				{
					// The remaining slope ids are tested against the body's top edge: yCheck is
					// the gap from the body's top to the tile's top.
					float yCheck = mNearTiles[i].y * intScale + intScale - (mPosition.y * intScale + mSize.y);
					float xCheck = mPosition.x * intScale + mSize.x - mNearTiles[i].x * intScale;
					int slopeLeftDir = 1;
					
					if(mNearTiles[i].id == 51 || mNearTiles[i].id == 56 || mNearTiles[i].id == 109 || mNearTiles[i].id == 114)
					{
						xCheck = -(mPosition.x * intScale - mNearTiles[i].x * intScale) + intScale;
						slopeLeftDir = -1;
					}
					
					if(yCheck <= xCheck + 1.0f)
					{
						// Places the body's top 1 pixel under the surface.
						mPosition.y = (
										mNearTiles[i].y * intScale + intScale -
										Mathf.Clamp(xCheck, 0.0f, intScale) - 1.0f - mSize.y
									   ) / intScale;
						
						if(xCheck > intScale)
						{
							OnYCollide(1);
							mVelocity.y = 0;
						}
						else
						{
							// Projects velocity onto the 45° line (−dir/√2, 1/√2). Example: v (2,
							// 0) with dir 1 gives dot −1.414 and a new v of (1, −1).
							float sqrt = Mathf.Sqrt(2.0f);
							float downX = -slopeLeftDir  / sqrt;
							float downY = 1.0f / sqrt;
							float dot = mVelocity.x * downX + mVelocity.y * downY;
							
							mVelocity.x = dot * downX;
							mVelocity.y = dot * downY;
						}
						
						hasCollide = true;
			
					}
				}
			}
		}
		
		return hasCollide;
	}

	public static bool IsSlope(int id)
	{
		// Ids 53, 57, 111 and 115 use the top-edge branch with slopeLeftDir 1.
		return id == 21 || id == 23 || id == 51 || id == 53 || id == 56 || id == 57 || id == 109 || id == 114 || id == 111 || id == 115 || id == 78 || id == 81;
	}
	
	private bool CollidesWithTile(TileCollision tile)
	{
		// Body and tile positions are truncated to whole pixels before the overlap test.
		r1.x = (int)(mPosition.x * intScale);
		r1.y = (int)(mPosition.y * intScale);
		
		r1.width = (int)mSize.x;
		r1.height = (int)mSize.y;
		
		r2.x = (int)(tile.x * intScale);
		r2.y = (int)(tile.y * intScale);
		
		r2.height = r2.width = 60;
		
		if(r1.Overlap(r2))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns true when the body, shifted by half its width toward the last x collision side,
	/// overlaps none of the near tiles, slopes included. It uses the tiles gathered by the last
	/// CheckCollision.
	/// </summary>
	public bool CheckRectCollision()
	{
		for(int i = 0; i < nearTileCount; i++)
		{
			r1.x = (int) (mPosition.x * intScale + xCollisionSide * mSize.x * 0.5f);
			r1.y = (int) (mPosition.y * intScale);
		
			r1.width = (int)(mSize.x);
			r1.height = (int)(mSize.y);
		
			r2.x = (int)(mNearTiles[i].x * intScale);
			r2.y = (int)(mNearTiles[i].y * intScale);
		
			r2.height = r2.width = 60;
		
			if(r1.Overlap(r2))
			{
				return false;
			}
		}
		
		return true;
	}
	
	private void GetNearTiles()
	{
		nearTileCount = 0;
		
		Vector3 position = thisTransform.position;
		// The cast truncates toward zero, so negative positions round up.
		int posX = (int) position.x;
		int posY = (int) position.y;

		byte id = 0;
		TileCollision tc;
		for(int x = posX - nearTileCheckCount; x <= posX + nearTileCheckCount; x++)
		{
			for(int y = posY - nearTileCheckCount; y <= posY + nearTileCheckCount; y++)
			{
				id = level.GetData(x,y);
				// Only ids above 0 are kept.
				if(id > 0)
				{
					tc = mNearTiles[nearTileCount];
					tc.x = x;
					tc.y = y;
					tc.id = id;
						
					nearTileCount++;
				}
			}
		}
	}
	
	public Rect GetRect()
	{
		// The result is in tile units; the size is converted back from pixels.
		return new Rect(mPosition.x, mPosition.y, mSize.x / intScale, mSize.y / intScale);
	}
}
