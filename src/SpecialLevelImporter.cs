/*
 * Builds a special level at scene start from an XML file in persistent storage, named by the
 * "special_levelname" cloud preference. If a ".compressed" archive sits next to it, Decompress
 * first unpacks the entries into sibling files and deletes the archive. LoadXML then performs
 * these steps: it reads the start pose into restoreManager, spawns collectables, static objects
 * and enemies into restoreManager's lists, fills levelCollisionData, points the ground and
 * foreground mesh loaders at their files, and enables levelCollisionData. After that, Start turns
 * on the particle object chosen by loadedParticleSystem.
 */
using UnityEngine;
using System.IO;

public class SpecialLevelImporter : MonoBehaviour
{
    /// <summary>
    /// This class only reads the value. It must be exactly "snow", "rain" or "leaves" before Start
    /// runs; any other value, including the empty default, is just logged.
    /// </summary>
    public static string loadedParticleSystem = string.Empty;

	/// <summary>
	/// Receives the start pose and the lists of spawned objects, and supplies most prefabs that
	/// spawned objects are cloned from.
	/// </summary>
	public RestoreManager restoreManager;
	/// <summary>
	/// Filled by ParseCollisionData and enabled only at the end of LoadXML, once all its data is
	/// set.
	/// </summary>
	public LevelCollisionData levelCollisionData;
	
	public GameObject foreGround;
	public GameObject ground;
	
	public GameObject leaveParticles;
	public GameObject rainParticles;
	public GameObject snowParticles;
	
	
	/// <summary>
	/// Full XML path set by LoadXML. The mesh file paths add suffixes to it.
	/// </summary>
	private string path;
	
	void Start()
	{
		// LoadXML returns early when the XML is missing; the particle choice below still runs in
		// that case.
		LoadXML();
        if (loadedParticleSystem == "snow")
        {
            snowParticles.SetActive(true);
        }
        else if (loadedParticleSystem == "rain")
        {
            rainParticles.SetActive(true);
        }
        else if (loadedParticleSystem == "leaves")
        {
            leaveParticles.SetActive(true);
        }
        else
        {
            Debug.Log("particle system not found: " + loadedParticleSystem);
        }
	}
	
	private void LoadXML ()
	{
		// With no saved name this gives <persistentDataPath>/SpecialLevels/special400.xml.
		path = Application.persistentDataPath + "/SpecialLevels/" + CloudPlayerPrefs.Ptr().GetString("special_levelname", "special400") + ".xml";
		
		string directory = Path.GetDirectoryName(path);
		
		// Creates the SpecialLevels folder if it is absent. In that case the missing-file check
		// below ends the load.
		if (!Directory.Exists(directory)) {
			Directory.CreateDirectory(directory);
		}
		
		// An archive is unpacked over any existing XML and mesh files and then deleted, so this
		// branch runs only until the archive has been used up.
		if (System.IO.File.Exists(path + ".compressed")) {
			Decompress(path + ".compressed");
		}
		
		// Without the XML nothing is spawned and levelCollisionData stays disabled.
		if (!System.IO.File.Exists(path)) {
			Debug.LogError("could not find " + path);
			return;
		}
		
		// The whole file is read into memory and logged before parsing.
		StreamReader reader = new StreamReader(path);
		string contents = reader.ReadToEnd();
		reader.Close();
		
		Debug.Log("XML DATA: " + contents);
		
		XMLNode root = XMLParser.Parse(contents);
		
		// Unlike the sections below, the settings section is required: its attributes are read
		// without a null check.
		XMLNode settings = root.GetNode("special_level>0>settings>0");
		// All numbers are parsed with the invariant culture, so decimals such as start_x="12.5"
		// use a period on every device locale.
		int start_direction = int.Parse(settings.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
		restoreManager.startDirection = start_direction;
		float start_x = float.Parse(settings.GetValue("@start_x"), System.Globalization.CultureInfo.InvariantCulture);
		float start_y = float.Parse(settings.GetValue("@start_y"), System.Globalization.CultureInfo.InvariantCulture);
		float start_z = float.Parse(settings.GetValue("@start_z"), System.Globalization.CultureInfo.InvariantCulture);
		Vector3 start_position = new Vector3(start_x, start_y, start_z);
		restoreManager.restorePosition = start_position;
		
		
		
		//read the "collectables" node containg collectable-nodes
		XMLNodeList collectables = root.GetNodeList("special_level>0>collectables>0>collectable");
		
		// The collectables, static objects, enemies and collision sections are each optional and
		// skipped when absent.
		if (collectables != null) {
			ParseCollectables(collectables);
		}
		
		XMLNodeList staticObjects = root.GetNodeList("special_level>0>static_objects>0>static_object");
		
		if (staticObjects != null) {
			ParseStaticObjects(staticObjects);
		}
		XMLNodeList enemies = root.GetNodeList("special_level>0>enemies>0>enemy");
		
		if (enemies != null) {
			ParseEnemies(enemies);
		}
		
		XMLNode collision_data = root.GetNode("special_level>0>collision_data>0");
		
		if (collision_data != null) {
			ParseCollisionData(collision_data);
		}
		
		// This runs after ParseCollisionData because themeNumber comes from the collision_data
		// theme attribute. For example, theme 3 loads "Materials/Theme3/Ground/atlas0 material".
		// Without collision data, the themeNumber set earlier is used.
		var material = Resources.Load<Material>("Materials/Theme" + this.levelCollisionData.themeNumber + "/Ground/atlas0 material");
		
			
		// Both mesh layers share this material. Their files are the XML path plus ".ground" and
		// ".foreground", the names Decompress writes for entries with those extensions.
		ParseBackground(path, material);
		ParseForeground(path, material);
		

		
		
		//since the scene is loaded, activate the level-collision-data script
		levelCollisionData.enabled = true;
	}
	private void ParseForeground(string xml_path, Material mat) 
	{
		
		string meshFilePath = "file:///" + xml_path + ".foreground";
		MeshUnserializer mu = foreGround.GetComponent<MeshUnserializer>();
		mu.material = mat;
		mu.path = meshFilePath;
		// Path and material are assigned before enabling, so the component's callbacks from
		// OnEnable onward see both.
		mu.enabled = true;
    }
	
	/// <summary>
	/// Does the same as ParseForeground, but for the ground layer's ".ground" file and its
	/// component.
	/// </summary>
	private void ParseBackground(string xml_path, Material mat) 
	{
		string meshFilePath = "file:///" + xml_path + ".ground";
		MeshUnserializer mu = ground.GetComponent<MeshUnserializer>();
		mu.material = mat;
		mu.path = meshFilePath;
		mu.enabled = true;
	}
	
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Turns an entry's raw name bytes into a string for Decompress. Only the name's extension is
	/// used afterwards.
	/// </summary>
	static string GetString(byte[] bytes)
	{
		char[] chars = new char[bytes.Length];
		System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
		return new string(chars);
	}
	
	/// <summary>
	/// Unpacks an archive of consecutive entries. Each entry is one length byte N, then N name
	/// bytes, then a four-byte Int32 content length L in BitConverter's machine byte order, then L
	/// content bytes. Each entry is written next to the archive under a name built from the archive
	/// name up to its first dot plus ".xml", followed by the entry's extension unless that is
	/// ".xml". For example, from special400.xml.compressed, "level.ground" becomes
	/// special400.xml.ground. The archive is deleted when the loop ends, including after a logged
	/// error.
	/// </summary>
	public static void Decompress(string path){
		UnityEngine.Debug.Log("decompressing "+path);
		//Decompress file and extract xml to same folder as xml!
		System.IO.FileStream fsReader = new System.IO.FileStream(path, 
                                                     FileMode.Open);
        
		
		
		int offset = 0;

		
		// offset tracks the reader position: each entry adds 1 + N + 4 + L. For example, a 10-byte
		// name with 200 content bytes moves it 215.
		while(offset < fsReader.Length){
			
			int name_length = fsReader.ReadByte();
			// ReadByte returns -1 at end of stream, which ends extraction with an error log.
			if (name_length < 0) {
				UnityEngine.Debug.LogError("unexpected end of " + path);
				break;
			}
			byte[] name_raw = new byte[name_length];
			fsReader.Read(name_raw, 0, name_length);
			
			string name = GetString(name_raw);
			
			// Characters not allowed in file names or paths are stripped from the ends only.
			name = name.Trim(System.IO.Path.GetInvalidFileNameChars());
			name = name.Trim(System.IO.Path.GetInvalidPathChars());
			
			
			byte[] bytes = new byte[4];
			fsReader.Read(bytes, 0, 4);
			int length = System.BitConverter.ToInt32(bytes, 0);
			// A negative length, or one past the remaining bytes, stops extraction before anything
			// is allocated or read.
			if (length < 0 || length > fsReader.Length - fsReader.Position) {
				UnityEngine.Debug.LogError("invalid entry length " + length + " in " + path);
				break;
			}
			
			
			
			// Everything from the first dot of the archive name on is dropped, so
			// special400.xml.compressed yields special400.
			string rootName = Path.GetFileName(path).Split('.')[0];
			
			string ext = Path.GetExtension(name);
			ext = ext.Trim(System.IO.Path.GetInvalidFileNameChars());
			ext = ext.Trim(System.IO.Path.GetInvalidPathChars());
			
			string newFilePath = Path.GetDirectoryName(path) + "/" + rootName + ".xml";
			
			// The output name depends only on the archive name and the entry extension, so entries
			// with the same extension write to the same file.
			if(ext != ".xml") newFilePath = newFilePath + ext;
			
			
			
			
			UnityEngine.Debug.Log("extracting to "+newFilePath);
			
			
			
			newFilePath = newFilePath.TrimEnd(System.IO.Path.GetInvalidFileNameChars());
			newFilePath = newFilePath.Trim(System.IO.Path.GetInvalidPathChars());
			
			
			// FileMode.Create replaces any existing file of that name.
			System.IO.FileStream fs = new System.IO.FileStream(newFilePath, 
                                                     FileMode.Create);
			
			byte[] content = new byte[length];
			fsReader.Read(content, 0, length);
			fs.Write(content, 0, length);
			fs.Close();
			
			offset+=length +4 + 1 +name_length;
		}
		
		fsReader.Close();
		
		System.IO.File.Delete(path);
		
		
	}
	
	
	/// <summary>
	/// Copies the grid header attributes into levelCollisionData and creates its ground data for
	/// width × height. It then fills the ground and foreground byte arrays and the hazard
	/// rectangles from comma-separated data attributes. Every listed attribute must exist and
	/// parse, and so must the ground, foreground and hazards child nodes.
	/// </summary>
	private void ParseCollisionData (XMLNode collision_data)
	{
		//get the main values
		int width = int.Parse(collision_data.GetValue("@width"), System.Globalization.CultureInfo.InvariantCulture);
		int height = int.Parse(collision_data.GetValue("@height"), System.Globalization.CultureInfo.InvariantCulture);
		
		int star1 = int.Parse(collision_data.GetValue("@star1"), System.Globalization.CultureInfo.InvariantCulture);
		int star2 = int.Parse(collision_data.GetValue("@star2"), System.Globalization.CultureInfo.InvariantCulture);
		int star3 = int.Parse(collision_data.GetValue("@star3"), System.Globalization.CultureInfo.InvariantCulture);
		
		int levelNumber = int.Parse(collision_data.GetValue("@levelnumber"), System.Globalization.CultureInfo.InvariantCulture);
		
		int gridWidth = int.Parse(collision_data.GetValue("@gridwidth"), System.Globalization.CultureInfo.InvariantCulture);
		int gridHeight = int.Parse(collision_data.GetValue("@gridheight"), System.Globalization.CultureInfo.InvariantCulture);
		
		int gridSizeX = int.Parse(collision_data.GetValue("@gridsizex"), System.Globalization.CultureInfo.InvariantCulture);
		int gridSizeY = int.Parse(collision_data.GetValue("@gridsizey"), System.Globalization.CultureInfo.InvariantCulture);
		int total = int.Parse(collision_data.GetValue("@total"), System.Globalization.CultureInfo.InvariantCulture);
		
		int theme = int.Parse(collision_data.GetValue("@theme"), System.Globalization.CultureInfo.InvariantCulture);
		
		levelCollisionData.width = width;
		levelCollisionData.height = height;
		levelCollisionData.starValue1 = star1;
		levelCollisionData.starValue2 = star2;
		levelCollisionData.starValue3 = star3;
		levelCollisionData.levelNumber = levelNumber;
		levelCollisionData.gridWidth = gridWidth;
		levelCollisionData.gridHeight = gridHeight;
		levelCollisionData.gridSizeX = gridSizeX;
		levelCollisionData.gridSizeY = gridSizeY;
		levelCollisionData.total = total;
		levelCollisionData.themeNumber = theme;
		
		// Must come before the loops below, which write into mData and mForegroundData by index.
		levelCollisionData.CreateGroundData(width, height);
		
		
		string ground = collision_data.GetNode("ground>0").GetValue("@data");
		string foreground = collision_data.GetNode("foreground>0").GetValue("@data");
		string hazards = collision_data.GetNode("hazards>0").GetValue("@data");
		
		int index = 0;
		// Values are stored in order with empty entries dropped: "3,,0,1" fills indices 0 to 2
		// with 3, 0 and 1. Each value must fit a byte (0 to 255).
		foreach (string vl in ground.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries)) {
			levelCollisionData.mData[index] = byte.Parse(vl, System.Globalization.CultureInfo.InvariantCulture);
			index++;
		}
		
		index = 0;
		foreach (string vl in foreground.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries)) {
			levelCollisionData.mForegroundData[index] = byte.Parse(vl, System.Globalization.CultureInfo.InvariantCulture);
			index++;
		}
		
		// Hazards are flat groups of four numbers: x, y, width and height. "1,2,3,4,5,6,7,8" adds
		// Rect(1,2,3,4) and Rect(5,6,7,8), so the count must be a multiple of four.
		string[] hazard_array = hazards.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
		for (index = 0; index < hazard_array.Length; index += 4) {
			float h_x = float.Parse(hazard_array[index], System.Globalization.CultureInfo.InvariantCulture);
			float h_y = float.Parse(hazard_array[index + 1], System.Globalization.CultureInfo.InvariantCulture);
			float h_width = float.Parse(hazard_array[index + 2], System.Globalization.CultureInfo.InvariantCulture);
			float h_height = float.Parse(hazard_array[index + 3], System.Globalization.CultureInfo.InvariantCulture);
			levelCollisionData.AddHazard(new Rect(h_x, h_y, h_width, h_height));
		}
		
	}
	
	/// <summary>
	/// Spawns each collectable at its x, y, z according to the type in its params child, and
	/// records it in restoreManager.collectables. Unknown types or values spawn nothing and are not
	/// recorded.
	/// </summary>
	private void ParseCollectables (XMLNodeList collectables)
	{
		
		foreach (XMLNode n in collectables) {
		
			
			float pos_x = float.Parse(n.GetValue("@x"), System.Globalization.CultureInfo.InvariantCulture);
			float pos_y = float.Parse(n.GetValue("@y"), System.Globalization.CultureInfo.InvariantCulture);
			float pos_z = float.Parse(n.GetValue("@z"), System.Globalization.CultureInfo.InvariantCulture);
			Vector3 pos = new Vector3(pos_x, pos_y, pos_z);
			GameObject gobject = null;
			
			
			XMLNode param = n.GetNode("params>0");
			
			string type = param.GetValue("@type");
			
			if (type == "icecream") {
				
				int ice_value = int.Parse(param.GetValue("@value"), System.Globalization.CultureInfo.InvariantCulture);
				
				// Only values 1 to 3 have a prefab.
				if (ice_value == 1) {
					gobject = Instantiate(restoreManager.icecream1Prefab, pos, Quaternion.identity) as GameObject;
				}
				else if (ice_value == 2) {
					gobject = Instantiate(restoreManager.icecream2Prefab, pos, Quaternion.identity) as GameObject;
				}
				else if (ice_value == 3) {
					gobject = Instantiate(restoreManager.icecream3Prefab, pos, Quaternion.identity) as GameObject;
				}
				
			}
			else if (type == "powerup") {
				string powerup_type = param.GetValue("@powerup_type");
				
				// Powerup and souvenier types are matched against enum member names as text, such
				// as "SPEED".
				if (powerup_type == PowerupType.DOUBLEJUMP.ToString()) 
				{
					gobject = Instantiate(restoreManager.doublejumpPrefab, pos, Quaternion.identity) as GameObject;
				}
				else if (powerup_type == PowerupType.SPEED.ToString()) 
				{
					gobject = Instantiate(restoreManager.speedPrefab, pos, Quaternion.identity) as GameObject;
				}
	
			}
			else if (type == "key") {
				gobject = Instantiate(restoreManager.keyPrefab, pos, Quaternion.identity) as GameObject;
			}
			else if (type == "souvenier") {
				string souvenier_type = param.GetValue("@souvenier_type");
				
				// S140 to S149 map in order to souvenierPrefabs[0] to [9]. Each entry is a prefab
				// name loaded from Resources under Prefabs/Souveniers/.
				if (souvenier_type == SouvenierType.S140.ToString()) 
				{					
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[0]), pos, Quaternion.identity) as GameObject;
				}
				else if (souvenier_type == SouvenierType.S141.ToString()) 
				{
					
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[1]), pos, Quaternion.identity) as GameObject;
				}
				else if (souvenier_type == SouvenierType.S142.ToString()) 
				{
					
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[2]), pos, Quaternion.identity) as GameObject;
				}
				else if (souvenier_type == SouvenierType.S143.ToString()) 
				{
					
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[3]), pos, Quaternion.identity) as GameObject;
				}
				else if (souvenier_type == SouvenierType.S144.ToString()) 
				{
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[4]), pos, Quaternion.identity) as GameObject;
				}
				else if (souvenier_type == SouvenierType.S145.ToString()) 
				{
					
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[5]), pos, Quaternion.identity) as GameObject;
				}
				else if (souvenier_type == SouvenierType.S146.ToString()) 
				{
					
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[6]), pos, Quaternion.identity) as GameObject;
				}
				else if (souvenier_type == SouvenierType.S147.ToString()) 
				{
					
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[7]), pos, Quaternion.identity) as GameObject;
				}
				else if (souvenier_type == SouvenierType.S148.ToString()) 
				{
					
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[8]), pos, Quaternion.identity) as GameObject;
				}
				else if (souvenier_type == SouvenierType.S149.ToString()) 
				{
					
					gobject = Instantiate(Resources.Load<GameObject>("Prefabs/Souveniers/" + restoreManager.souvenierPrefabs[9]), pos, Quaternion.identity) as GameObject;
				}
			}
			
			if (gobject != null) {
				restoreManager.collectables.Add(gobject);
			}
		}
	}
	
	/// <summary>
	/// Spawns goals, checkpoints, gates and signs and records them in restoreManager.staticObjects;
	/// other types are skipped.
	/// </summary>
	private void ParseStaticObjects (XMLNodeList staticObjects)
	{
		
		foreach (XMLNode n in staticObjects) {
			
			
			float pos_x = float.Parse(n.GetValue("@x"), System.Globalization.CultureInfo.InvariantCulture);
			float pos_y = float.Parse(n.GetValue("@y"), System.Globalization.CultureInfo.InvariantCulture);
			float pos_z = float.Parse(n.GetValue("@z"), System.Globalization.CultureInfo.InvariantCulture);
			Vector3 pos = new Vector3(pos_x, pos_y, pos_z);
			GameObject gobject = null;
			
			
			XMLNode param = n.GetNode("params>0");
			
			string type = param.GetValue("@type");
			
			if (type == "goal") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				// Direction -1 picks the left-facing prefab, and any other value, including 0,
				// picks the right one. Signs below follow the same rule.
				if (direction == -1) {
					gobject = Instantiate(restoreManager.goalLeftPrefab, pos, Quaternion.identity) as GameObject;
				} else {
					gobject = Instantiate(restoreManager.goalRightPrefab, pos, Quaternion.identity) as GameObject;
				}
			} 
			else if (type == "checkpoint") 
			{
				gobject = Instantiate(restoreManager.checkpointPrefab, pos, Quaternion.identity) as GameObject;
			} 
			else if (type == "gate") 
			{
				gobject = Instantiate(restoreManager.gatePrefab, pos, Quaternion.identity) as GameObject;
			} 
			else if (type == "sign") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				if (direction == -1) {
					gobject = Instantiate(restoreManager.leftSignPrefab, pos, Quaternion.identity) as GameObject;
				} else {
					gobject = Instantiate(restoreManager.rightSignPrefab, pos, Quaternion.identity) as GameObject;
				}
			}
			
			if (gobject != null) {
				restoreManager.staticObjects.Add(gobject);
			}
		}
	}
	
	/// <summary>
	/// Spawns each enemy from a prefab under Resources/Prefabs/Enemies and records its BaseEnemy
	/// component in restoreManager.enemies. Unknown types are skipped.
	/// </summary>
	private void ParseEnemies (XMLNodeList enemies)
	{
	
		foreach (XMLNode n in enemies) {
			
			float pos_x = float.Parse(n.GetValue("@x"), System.Globalization.CultureInfo.InvariantCulture);
			float pos_y = float.Parse(n.GetValue("@y"), System.Globalization.CultureInfo.InvariantCulture);
			float pos_z = float.Parse(n.GetValue("@z"), System.Globalization.CultureInfo.InvariantCulture);
			Vector3 pos = new Vector3(pos_x, pos_y, pos_z);
			GameObject gobject = null;
			
			
			XMLNode param = n.GetNode("params>0");
			
			string type = param.GetValue("@type");
			
			if (type == "walrus") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				
				// Direction and level are written onto the loaded prefab itself before
				// Instantiate, so the clone copies them. The prefab keeps these values, and each
				// later spawn of the same type overwrites them first.
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/Walrus");
				prefab.GetComponent<Walrus>().mDirection = direction;
				prefab.GetComponent<Walrus>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			} 
			else if (type == "snake") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/Snake");
				prefab.GetComponent<Snake>().mDirection = direction;
				prefab.GetComponent<Snake>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			} 
			else if (type == "scorpion") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/Scorpion");
				prefab.GetComponent<Scorpion>().mDirection = direction;
				prefab.GetComponent<Scorpion>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			} 
			else if (type == "saw") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				string axis = param.GetValue("@axis");
				// The axis defaults to LEFT; only an exact TOP, RIGHT or BOTTOM name changes it.
				SawAxis sawAxis = SawAxis.LEFT;
				
				if (axis == SawAxis.TOP.ToString()) {
					sawAxis = SawAxis.TOP;
				} else if (axis == SawAxis.RIGHT.ToString()) {
					sawAxis = SawAxis.RIGHT;
				} else if (axis == SawAxis.BOTTOM.ToString()) {
					sawAxis = SawAxis.BOTTOM;
				}
				
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/Saw");
				prefab.GetComponent<Saw>().mDirection = direction;
				prefab.GetComponent<Saw>().axis = sawAxis;
				prefab.GetComponent<Saw>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			}
			else if (type == "moloch") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/Moloch");
				prefab.GetComponent<Moloch>().mDirection = direction;
				prefab.GetComponent<Moloch>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			} 
			else if (type == "gorilla") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/Gorilla");
				prefab.GetComponent<Gorilla>().mDirection = direction;
				prefab.GetComponent<Gorilla>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			}
			else if (type == "crab") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/Crab");
				prefab.GetComponent<Crab>().mDirection = direction;
				prefab.GetComponent<Crab>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			}
			else if (type == "cannon") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/Cannon");
				prefab.GetComponent<Cannon>().mDirection = direction;
				prefab.GetComponent<Cannon>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			}
			else if (type == "bubbleshooter") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/BubbleShooter");
				prefab.GetComponent<BubbleShooter>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			}
			else if (type == "box_crab") 
			{
				int direction = int.Parse(param.GetValue("@direction"), System.Globalization.CultureInfo.InvariantCulture);
				GameObject prefab = Resources.Load<GameObject>("Prefabs/Enemies/BoxCrab");
				prefab.GetComponent<BoxCrab>().mDirection = direction;
				prefab.GetComponent<BoxCrab>().level = levelCollisionData;
				
				gobject = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				
			}
			
			if (gobject != null) {
				restoreManager.enemies.Add(gobject.GetComponent<BaseEnemy>());
			}
		}
	}
}
