/*
 * Tracks level objects and replays pickups when the player returns to a checkpoint. The Create
 * methods spawn collectables, signs, gates and checkpoints from prefabs and register them, along
 * with enemies and goals, in public lists that other code reads through the getters. AddObject
 * queues a live object for destruction and records its type and position in parallel fixed arrays.
 * RestoreToLastCheckpoint destroys the queued objects, respawns every recorded item through the
 * same Create methods, reactivates restorable enemies and puts back icecream count and player
 * powerups. CheckEnemies resolves contact between the player and enemies or barrels.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each SOUVENIER_n value maps to index n-1 of souvenierPrefabs when restored.
/// </summary>
public enum RestoreType {
    ICECREAM1,
    ICECREAM2,
    ICECREAM3,
    KEY,
    POWERUP_DOUBLEJUMP,
    POWERUP_SPEED,
    BANANA,
    SOUVENIER_1,
    SOUVENIER_2,
    SOUVENIER_3,
    SOUVENIER_4,
    SOUVENIER_5,
    SOUVENIER_6,
    SOUVENIER_7,
    SOUVENIER_8,
    SOUVENIER_9,
    SOUVENIER_10,
    SOUVENIER_11,
    SOUVENIER_12,
    SOUVENIER_13
};

public class RestoreManager : MonoBehaviour {
    
    public bool swapTextures = false;
    public static int sessionDestroyedEnemies = 0;
#region Prefabs
    public List<MeshRenderer> materials = new List<MeshRenderer>();
    public List<string> textureNames = new List<string>();
    public List<string> souvenierPrefabs = new List<string>();
    public GameObject icecream1Prefab = null;
    public GameObject icecream2Prefab = null;
    public GameObject icecream3Prefab = null;
    public GameObject keyPrefab = null;
    public GameObject doublejumpPrefab = null;
    public GameObject speedPrefab = null;
    public GameObject gatePrefab = null;
    public GameObject leftSignPrefab = null;
    public GameObject rightSignPrefab = null;
    public GameObject checkpointPrefab = null;
    public GameObject bananaPrefab = null;
    public GameObject goalRightPrefab = null;
    public GameObject goalLeftPrefab = null;
#endregion

    public int startDirection = 1;
    public Vector3 restorePosition;

    public int checkpointDirection = 1;
    
    private int playerSpeedAdd = 0;
    private bool playerDoubleJump = false;
#region private variables
    /// <summary>
    /// Assigned in Awake, so scripts can reach it from their own Start or later.
    /// </summary>
    public static RestoreManager Ptr;

    /// <summary>
    /// Parallel bookkeeping: savedObjects/savedCount hold what to respawn, destroyList/destroyCount
    /// hold what to remove. Both have room for 100 entries, so fewer than 100 may be added between
    /// resets. Clear resets only savedCount, while ClearCollectables and RestoreToLastCheckpoint
    /// reset destroyCount.
    /// </summary>
    RestoreItem[] savedObjects = new RestoreItem[100];
    int savedCount = 0;
    GameObject[] destroyList = new GameObject[100];
    int destroyCount = 0;
#endregion
    public List<GameObject> collectables = new List<GameObject>();
    [SerializeField]
    public List<GameObject> staticObjects = new List<GameObject>();
    [SerializeField]
    public List<BaseEnemy> enemies = new List<BaseEnemy> ();
    public List<Barrel> barrels = new List<Barrel>();

    static public int destroyedEnemies = 0;

    void Awake() {
        Ptr = this;
    }

    void Start () {
        InitSavedObjects();

        SwapTextures();
    }

    void SwapTextures() {
    }

    /// <summary>
    /// Fills every slot with an item up front so AddObject can assign type and position in place
    /// instead of allocating.
    /// </summary>
    void InitSavedObjects() {
        for(int i = 0; i < savedObjects.GetLength(0); ++i) {
            savedObjects[i] = new RestoreItem(RestoreType.ICECREAM1, Vector3.zero);
        }
        savedCount = 0;
    }

    void Update () {
    }

    public void SetSpeedAdd(int speedAdd)
    {
        playerSpeedAdd = speedAdd;
    }

    public void SetDoubleJump(bool doublejump)
    {
        playerDoubleJump = doublejump;
    }

    public int GetPlayerSpeedAdd()
    {
        return playerSpeedAdd;
    }

    public bool GetPlayerDoubleJump()
    {
        return playerDoubleJump;
    }

    void CleanGameObjectsList() {

    }
    
    public List<GameObject> GetCollectables () {
        return collectables;
    }

    public List<GameObject> GetStaticColliders() {
	    return staticObjects;
    }

    /// <summary>
    /// Values other than 1, 2 or 3 spawn nothing.
    /// </summary>
    public void CreateIcecream (Vector3 position, int value) {
        if(value == 1) {
            collectables.Add((GameObject)Instantiate(icecream1Prefab, position, Quaternion.identity));
        }
        if(value == 2) {
                collectables.Add((GameObject)Instantiate(icecream2Prefab, position, Quaternion.identity));
        }
        if(value == 3) {
            collectables.Add((GameObject)Instantiate(icecream3Prefab, position, Quaternion.identity));
        }
    }

    public void CreateBanana(Vector3 position, LevelCollisionData leveldata) {
        GameObject obj = (GameObject)Instantiate(bananaPrefab, position, Quaternion.identity);
        obj.GetComponent<BossBananaCollectable>().level = leveldata;
        collectables.Add(obj);
    }

    public void CreateSouvenier(Vector3 position, int number) {
        // Loads by name from Resources under Prefabs/Souveniers, so number must be a valid index
        // into souvenierPrefabs and the named prefab must exist there.
        GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + souvenierPrefabs[number]), position, Quaternion.identity);
        collectables.Add(go);
    }

    public void CreateKey (Vector3 position) {
        collectables.Add((GameObject)Instantiate(keyPrefab, position, Quaternion.identity));
    }

    /// <summary>
    /// Any tile other than the two powerup tiles spawns nothing.
    /// </summary>
    public void CreatePowerup (Vector3 position, ObjectTile tileID) {
        if(tileID == ObjectTile.POWUP_DOUBLEJUMP) {
            collectables.Add((GameObject)Instantiate(doublejumpPrefab, position, Quaternion.identity));
        }
        else if(tileID == ObjectTile.POWUP_SPEED) {
            collectables.Add((GameObject)Instantiate(speedPrefab, position, Quaternion.identity));
        }
    }

    public void CreateSign (Vector3 position, ObjectTile tileID) {
        // Every tile except SIGN_LEFT produces the right-facing sign.
        if(tileID == ObjectTile.SIGN_LEFT) {
            staticObjects.Add((GameObject)Instantiate(leftSignPrefab, position, Quaternion.identity));
        }
        else {
            staticObjects.Add((GameObject)Instantiate(rightSignPrefab, position, Quaternion.identity));
        }
    }

    public void CreateGate(Vector3 position) {
        staticObjects.Add((GameObject)Instantiate(gatePrefab, position, Quaternion.identity));
    }

    public void CreateCheckpoint(Vector3 position) {
        staticObjects.Add((GameObject)Instantiate(checkpointPrefab, position, Quaternion.identity));
    }

    public void CreateGoal(GameObject goal) {
        staticObjects.Add(goal);
    }

    public void CreateEnemy(GameObject enemy)
    {
        enemies.Add(enemy.GetComponent<BaseEnemy>());
    }

    public void SetRestorePosition(Vector3 position)
    {
        restorePosition = position;
    }
    
    public Vector3 GetRestorePosition() {
        return restorePosition;
    }
    
    public void Clear() {
        savedCount = 0;
    }
    
    /// <summary>
    /// The object and its record advance their own counters together, so entry k of destroyList and
    /// savedObjects normally describe the same item until Clear drops only the records.
    /// </summary>
    public void AddObject(GameObject obj, RestoreType type, Vector3 position)
    {
        destroyList[destroyCount] = obj;
        destroyCount++;
        savedObjects[savedCount].type = type;
        savedObjects[savedCount].position = position;
        savedCount++;
    }

    public void ClearLists()
    {
        collectables.Clear();
		staticObjects.Clear();
        enemies.Clear();
    }

    /// <summary>
    /// Destroys the queued pickups and drops the saved records.
    /// </summary>
    public void ClearCollectables()
    {
        for(int i = 0; i < destroyCount; ++i)
        {
            collectables.Remove(destroyList[i]);
            Destroy(destroyList[i]);
        }
        destroyCount = 0;
        savedCount = 0;
    }

    public void RestoreToLastCheckpoint() {

        for(int i = 0; i < destroyCount; ++i)
        {
            collectables.Remove(destroyList[i]);
            Destroy(destroyList[i]);
        }

        destroyCount = 0;

        // Only enemies that are inactive and report GetShouldRestore come back; active ones keep
        // their current state.
        foreach(BaseEnemy enemy in enemies) {
            if(!enemy.gameObject.activeInHierarchy && enemy.GetShouldRestore()) {
                enemy.gameObject.SetActive(true);
            }
        }

        // Rolls the icecream count back to its checkpoint value and refreshes the label before any
        // pickups are respawned.
        Icecream.SessionIcecreams = Icecream.SessionIcecreamsAtLastCheckpoint;
        Icecream.UpdateUILabel();

        // Respawned objects go back into collectables or staticObjects through the Create methods
        // but are not re-recorded, so they need a new AddObject call to be restorable again.
        for(int i = 0; i < savedCount; ++i) {
            switch(savedObjects[i].type) {
                case RestoreType.ICECREAM1:
                    CreateIcecream(savedObjects[i].position, 1);
                break;
                case RestoreType.ICECREAM2:
                    CreateIcecream(savedObjects[i].position, 2);
                break;
                case RestoreType.ICECREAM3:
                    CreateIcecream(savedObjects[i].position, 3);
                break;
                case RestoreType.KEY:
                    CreateKey(savedObjects[i].position);
                break;
                case RestoreType.POWERUP_DOUBLEJUMP:
                    CreatePowerup(savedObjects[i].position, ObjectTile.POWUP_DOUBLEJUMP);
                break;
                case RestoreType.POWERUP_SPEED:
                    CreatePowerup(savedObjects[i].position, ObjectTile.POWUP_SPEED);
                break;
                case RestoreType.BANANA:
                    // The banana gets the level data currently held by VisibilityManager.
                    CreateBanana(savedObjects[i].position, VisibilityManager.Ptr.level);
                break;
                case RestoreType.SOUVENIER_1:
                    CreateSouvenier(savedObjects[i].position, 0);
                break;
                case RestoreType.SOUVENIER_2:
                    CreateSouvenier(savedObjects[i].position, 1);
                break;
                case RestoreType.SOUVENIER_3:
                    CreateSouvenier(savedObjects[i].position, 2);
                break;
                case RestoreType.SOUVENIER_4:
                    CreateSouvenier(savedObjects[i].position, 3);
                break;
                case RestoreType.SOUVENIER_5:
                    CreateSouvenier(savedObjects[i].position, 4);
                break;
                case RestoreType.SOUVENIER_6:
                    CreateSouvenier(savedObjects[i].position, 5);
                break;
                case RestoreType.SOUVENIER_7:
                    CreateSouvenier(savedObjects[i].position, 6);
                break;
                case RestoreType.SOUVENIER_8:
                    CreateSouvenier(savedObjects[i].position, 7);
                break;
                case RestoreType.SOUVENIER_9:
                    CreateSouvenier(savedObjects[i].position, 8);
                break;
                case RestoreType.SOUVENIER_10:
                    CreateSouvenier(savedObjects[i].position, 9);
                break;
                case RestoreType.SOUVENIER_11:
                    CreateSouvenier(savedObjects[i].position, 10);
                break;
                case RestoreType.SOUVENIER_12:
                    CreateSouvenier(savedObjects[i].position, 11);
                break;
                case RestoreType.SOUVENIER_13:
                    CreateSouvenier(savedObjects[i].position, 12);
                break;
            }   
        }

        // Records are dropped once replayed, so a second restore with no new AddObject calls
        // respawns nothing.
        Clear();
        if (Boss.shared != null) {
            Boss.shared.OnRestart();
        }
        VisibilityManager.Ptr.LoadObjects();
        BaseEnemy.UnscheduleEnemies();
        // Player powerups come from the values stored by SetDoubleJump and SetSpeedAdd, and HUD
        // indicators are switched on only for powerups that are active.
        Player.DoubleJump = playerDoubleJump;
        Player.SpeedAdd = playerSpeedAdd;
        if(Player.DoubleJump)
            HUDManager.shared.ActivatePowerupIndicator(PowerupType.DOUBLEJUMP);
        if(Player.SpeedAdd > 0) {
            Player.shared.trail.SetActive(true);
            HUDManager.shared.ActivatePowerupIndicator(PowerupType.SPEED);
        }
    }

    /// <summary>
    /// Enemies are scanned from the end and only the first overlapping, active, living enemy is
    /// resolved before the loop breaks. The player wins if yCheck is set and the enemy canKill, or
    /// if the enemy does not kill the player; otherwise the player dies. Example: yCheck false,
    /// killsPlayer false, canOnlyBeKilledFromAbove true, so the achievement counts, the enemy
    /// survives, there is no auto-jump and the player lives.
    /// </summary>
    public void CheckEnemies(bool yCheck) {
        Rect playerRect = Player.shared.GetRect();
        for(int i = enemies.Count - 1; i >= 0; --i) {
            if(enemies[i].gameObject.activeInHierarchy && !enemies[i].IsDead() && playerRect.Overlaps(enemies[i].GetRect())) {
                if((yCheck && enemies[i].canKill) || !enemies[i].killsPlayer) {
                    if (enemies[i].countTowardsAchievement) {
                        AchievementManager.Ptr().GetAchievement("DESTROY_10_ENEMIES").IncreaseValue(1);
                    }
                    if (enemies[i].shakeOnDeath) {
                        CameraFollow.shared.StartShake(0.3f, new Vector3(2, 2, 0), 8);
                    }
                    // A winning contact from the side kills the enemy only when it is not
                    // restricted to kills from above.
                    if (yCheck || !enemies [i].canOnlyBeKilledFromAbove) {
                        enemies[i].Kill();
                    }
                    if(yCheck && enemies[i].canKill) {
                        Player.shared.AutoJump();
                    }
                    break;
                } else {
                    Player.shared.Die(false);
                    break;
                }
            }
        }

        // Unlike enemies, every overlapping barrel is handled, with no break. A barrel whose
        // position is below the player's is smashed with a bounce. Any other overlap kills the
        // player.
        for(int i = barrels.Count - 1; i >= 0; --i) {
            if(barrels[i].gameObject.activeInHierarchy && playerRect.Overlaps(barrels[i].GetRect())) {
                if(barrels[i].transform.position.y < Player.shared.transform.position.y) {
                    CameraFollow.shared.StartShake(0.3f, new Vector3(2, 2, 0), 8);
                    barrels[i].Destroy();
                    Player.shared.AutoJump();
                }
                else {
                    Player.shared.Die(false);
                }
            }
        }
    }
	
}
