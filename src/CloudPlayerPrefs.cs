/*
 * Keeps game settings and progress as six typed key-value dictionaries (floats, ints, strings and
 * lists of each) in a Unity component, and moves them between memory, a local file and a cloud
 * store. There are two lazily created instances: a personal one, and a shared one that reads
 * bundled Resources data when it has no local file and never pushes to the cloud. CreateBytes
 * writes a header, a progress counter, a timestamp and the six dictionaries, compressed with
 * CLZF2. LoadFromRawBytes and LoadFromDecompressedBytes read that data back, and the personal
 * instance refuses data older than what it holds. Cloud traffic goes through Google Play saved
 * games or VelviTix: IsSaving and IsLoading block overlapping requests, a login or a first cloud
 * load is chained in before a save when needed, and results go to the static OnCloudLoad and
 * OnCloudSave events that both instances share.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;
using SimpleJson;

[ExecuteInEditMode]
public class CloudPlayerPrefs : MonoBehaviour
{
    /// <summary>
    /// Set to true just before an asynchronous cloud save starts and cleared first thing in its
    /// callback. While this or IsLoading is true, SaveToCloud and LoadFromCloud log an error and
    /// return without doing anything.
    /// </summary>
    public bool IsSaving { get; private set; }
    /// <summary>
    /// Cleared in each load callback before HandleCloudLoadResponse runs, so a save started from
    /// inside that handler is not refused as overlapping.
    /// </summary>
    public bool IsLoading { get; private set; }
    public const int DefaultIcecreams = 500;

    /// <summary>
    /// Raised for both the personal and the shared instance, and handlers tell them apart by the
    /// first argument. The bool is true when the cloud data was handled, which includes the case
    /// where the cloud held no save.
    /// </summary>
    public static event System.Action<CloudPlayerPrefs, bool> OnCloudLoad;
	/// <summary>
	/// Raised when a cloud save finishes. The bool is true only for a Google Play Success status or
	/// for a VelviTix response whose JSON status is ok.
	/// </summary>
	public static event System.Action<CloudPlayerPrefs, bool> OnCloudSave;

    /// <summary>
    /// When true, the personal instance saves and loads through Google Play saved games instead of
    /// VelviTix; the shared instance ignores it.
    /// </summary>
    public static bool useGoogleSave = false;

	#region personal

	/// <summary>
	/// OnDestroy clears this, so a destroyed personal instance is rebuilt from the prefab on the
	/// next Ptr call.
	/// </summary>
	private static CloudPlayerPrefs m_ptr;
	/// <summary>
	/// Creates the personal instance on first use, and InitPersonal loads its local file. Returns
	/// null when the prefab or its component is missing, and then tries again on the next call.
	/// </summary>
	public static CloudPlayerPrefs Ptr()
	{
		if(m_ptr == null)
		{
			m_ptr = CloudPlayerPrefs.LoadFromPrefab();
			if(m_ptr != null)
			{
				m_ptr.InitPersonal();
			}
		}
		return m_ptr;
	}

	#endregion

	#region shared

	private static CloudPlayerPrefs m_sharedPtr;
	/// <summary>
	/// Uses the same lazy creation as Ptr but builds a separate object, so personal and shared
	/// values never share dictionaries.
	/// </summary>
	public static CloudPlayerPrefs SharedPtr()
	{
		if(m_sharedPtr == null)
		{
			m_sharedPtr = CloudPlayerPrefs.LoadFromPrefab();
			if(m_sharedPtr != null)
			{
				m_sharedPtr.InitShared();
			}
		}
		return m_sharedPtr;
	}

	#endregion

	/// <summary>
	/// Decides which save file is used, whether the Resources fallback applies, whether
	/// LoadFromDecompressedBytes runs its age check and whether the cloud is used at all.
	/// </summary>
	private bool is_shared = false;

	/// <summary>
	/// Calls VelviTix.Ptr first so that object exists before any prefs instance, then clones the
	/// prefab. Each call makes a new GameObject; Ptr and SharedPtr call this only while their own
	/// field is null.
	/// </summary>
	private static CloudPlayerPrefs LoadFromPrefab()
	{
		VelviTix.Ptr();
		GameObject prefab = Resources.Load<GameObject>("VelviTix/CloudPlayerPrefs");
		if(prefab == null)
		{
			Debug.LogError("Assets/Resources/VelviTix/CloudPlayerPrefs.prefab could not be located.");
			return null;	
		}
		GameObject playerPrefs = (GameObject) GameObject.Instantiate(prefab);
		CloudPlayerPrefs component = playerPrefs.GetComponent<CloudPlayerPrefs>();
		if(component == null)
		{
			Debug.LogError("CloudPlayerPrefs Component not found in Assets/Resources/VelviTix/CloudPlayerPrefs.prefab");
		}
		
		return component;
	}

	private void InitPersonal()
	{
        name = "CloudPlayerPrefs";
        // Reads the local file before any cloud activity. With no file, the personal dictionaries
        // stay empty.
        LoadLocal();
        DontDestroyOnLoad(gameObject);

        IsSaving = false;
        IsLoading = false;
        HasLoadedFromCloud = false;
	}

	private void InitShared()
	{
		DontDestroyOnLoad(gameObject);
		// Must be set before LoadLocal, because GetSaveFilePath and the Resources fallback inside
		// LoadLocal both read it.
		is_shared = true;

        LoadLocal();

		name = "SharedCloudPlayerPrefs";

        IsSaving = false;
        IsLoading = false;
        HasLoadedFromCloud = false;
	}

	/// <summary>
	/// Releases whichever static pointer refers to this object. An object held by neither pointer
	/// is left alone.
	/// </summary>
	private void OnDestroy()
	{
		if(m_ptr == this)
		{
			m_ptr = null;
		}
		else if(m_sharedPtr == this)
		{
			m_sharedPtr = null;
		}
	}

    private string GetSaveFilePath()
    {
        // The two instances write separate files in the persistent data folder, so saving one
        // never overwrites the other.
        return (is_shared) ? Application.persistentDataPath + "/" + "SharedCloudPlayerPrefs.save" : Application.persistentDataPath + "/" + "CloudPlayerPrefs.save";
    }



	public bool IsShared()
	{
		return is_shared;
	}

    /// <summary>
    /// Resetting the progress and timestamp to zero means the next load accepts any stored data
    /// whose progress is above zero or whose timestamp is positive. Nothing is written to disk
    /// here.
    /// </summary>
    public void ClearAll()
    {
        current_timestamp = 0;
        current_progress = 0;
        floats.Clear();
        strings.Clear();
        ints.Clear();
        intList.Clear();
        floatList.Clear();
        stringList.Clear();
    }

    /// <summary>
    /// Each type keeps its own dictionary, so one key can hold a float, an int and a string at the
    /// same time; this removes the key from all six.
    /// </summary>
    public void DeleteKey(string key)
    {
        floats.Remove(key);
        strings.Remove(key);
        ints.Remove(key);
        intList.Remove(key);
        floatList.Remove(key);
        stringList.Remove(key);
    }

    public bool HasLoadedFromCloud { get; private set; }

    #region property accessors

    public float GetFloat(string key, float defaultValue)
    {
        return (floats.ContainsKey(key)) ? floats[key] : defaultValue;
    }

    public int GetInt(string key, int defaultValue)
    {
        return (ints.ContainsKey(key)) ? ints[key] : defaultValue;
    }

    /// <summary>
    /// Example: with no stored value, ChangeInt("coins", 5) reads the default 0 and stores 5, and a
    /// second call stores 10. The default applies only while the key is absent.
    /// </summary>
    public void ChangeFloat(string key, float change, float defaultValue = 0)
    {
        float current = GetFloat(key, defaultValue);
        current += change;
        SetFloat(key, current);
    }

    public void ChangeInt(string key, int change, int defaultValue = 0)
    {
        int current = GetInt(key, defaultValue);
        current += change;
        SetInt(key, current);
    }

    /// <summary>
    /// With no default given, a missing key returns the key itself rather than null or an empty
    /// string.
    /// </summary>
    public string GetString(string key)
    {
        return GetString(key, key);
    }

    public string GetString(string key, string defaultValue)
    {
        return (strings.ContainsKey(key)) ? strings[key] : defaultValue;
    }

    /// <summary>
    /// A stored list is returned as the same object, so changing it changes the stored value. For a
    /// missing key a new empty list is returned but not stored, so changes to that list are lost.
    /// </summary>
    public List<float> GetFloatList(string key)
    {
        return (floatList.ContainsKey(key)) ? floatList[key] : new List<float>();
    }

    public List<int> GetIntList(string key)
    {
        return (intList.ContainsKey(key)) ? intList[key] : new List<int>();
    }

    public List<string> GetStringList(string key)
    {
        return (stringList.ContainsKey(key)) ? stringList[key] : new List<string>();
    }

    public void SetFloat(string key, float value)
    {
        floats[key] = value;
    }

    public void SetInt(string key, int value)
    {
        ints[key] = value;
    }

    public void SetString(string key, string value)
    {
        strings[key] = value;
    }

    /// <summary>
    /// Stores the caller's list object, not a copy, so later changes made by the caller show up in
    /// the saved data.
    /// </summary>
    public void SetIntList(string key, List<int> value)
    {
        intList[key] = value;
    }

    public void SetFloatList(string key, List<float> value)
    {
        floatList[key] = value;
    }

    public void SetStringList(string key, List<string> value)
    {
        stringList[key] = value;
    }

    /// <summary>
    /// Creates the list on first use, so adding to a missing key starts a one-element list.
    /// </summary>
    public void AddIntToList(string listKey, int value)
    {
        if (intList.ContainsKey(listKey) == false)
        {
            intList[listKey] = new List<int>();
        }
        intList[listKey].Add(value);
    }

    public void AddFloatToList(string listKey, float value)
    {
        if (floatList.ContainsKey(listKey) == false)
        {
            floatList[listKey] = new List<float>();
        }
        floatList[listKey].Add(value);
    }

    public void AddStringToList(string listKey, string value)
    {
        if (stringList.ContainsKey(listKey) == false)
        {
            stringList[listKey] = new List<string>();
        }
        stringList[listKey].Add(value);
    }

    /// <summary>
    /// True when the key exists in any of the six dictionaries, whatever its type.
    /// </summary>
    public bool HasKey(string key)
    {
        if (floats.ContainsKey(key)) return true;
        else if (strings.ContainsKey(key)) return true;
        else if (ints.ContainsKey(key)) return true;
        else if (intList.ContainsKey(key)) return true;
        else if (floatList.ContainsKey(key)) return true;
        else if (stringList.ContainsKey(key)) return true;
        return false;
    }

    public bool HasFloat(string key)
    {
        return floats.ContainsKey(key);
    }

    public bool HasInt(string key)
    {
        return ints.ContainsKey(key);
    }

    public bool HasString(string key)
    {
        return strings.ContainsKey(key);
    }

    public bool HasFloatList(string key)
    {
        return floatList.ContainsKey(key);
    }

    public bool HasIntList(string key)
    {
        return intList.ContainsKey(key) ;
    }

    public bool HasStringList(string key)
    {
        return stringList.ContainsKey(key);
    }

    #endregion

    #region byte[] conversions

    /// <summary>
    /// Reads one section written by GetBytes(Dictionary&lt;string, byte[]&gt;): an entry count,
    /// then for each entry a key length, the UTF-8 key, a value length and the raw value bytes. bi
    /// ends past the whole section, so the next section can be read from it. A truncated buffer
    /// throws an index exception and a repeated key throws from Add; LoadFromDecompressedBytes
    /// catches both.
    /// </summary>
    private Dictionary<string, byte[]> GetDictionary(byte[] bytes, ref int bi)
    {
        Dictionary<string, byte[]> result = new Dictionary<string, byte[]>();

        int size = ReadInt(bytes, ref bi);
        for (int i = 0; i < size; i++)
        {
            int len = ReadInt(bytes, ref bi);
            string key = ReadString(bytes, ref bi, len);

            int valueSize = ReadInt(bytes, ref bi);
            byte[] valueBytes = new byte[valueSize];
            for (int vi = 0; vi < valueSize; vi++)
            {
                valueBytes[vi] = bytes[bi+vi];
            }
            bi += valueSize;

            result.Add(key, valueBytes);
        }

        return result;
    }

    /// <summary>
    /// Writes the section layout that GetDictionary reads. Example: an int map holding key "a" with
    /// value 5 becomes 17 bytes: count 1 (4 bytes), key length 1 (4 bytes), one byte for a, value
    /// length 4 (4 bytes), then 5 as 4 bytes.
    /// </summary>
    private byte[] GetBytes(Dictionary<string, byte[]> dict)
    {
        List<byte> result = new List<byte>();
        result.AddRange(System.BitConverter.GetBytes(dict.Count));
        foreach (var entry in dict)
        {
            byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(entry.Key);
            result.AddRange(System.BitConverter.GetBytes(keyBytes.Length));
            result.AddRange(keyBytes);

            result.AddRange(System.BitConverter.GetBytes(entry.Value.Length));
            result.AddRange(entry.Value);
        }
        return result.ToArray();
    }

    private int ReadInt(byte[] bytes, ref int bi)
    {
        // Builds the value low byte first, which matches what BitConverter.GetBytes writes on a
        // little-endian machine.
        int result = bytes[bi] | bytes[bi + 1] << 8 | bytes[bi + 2] << 16 | bytes[bi + 3] << 24;
        bi += 4;
        return result;
    }

    private float ReadFloat(byte[] bytes, ref int bi)
    {
        // Reads the 4 bytes at bi in the byte order BitConverter uses on this machine.
        float result = System.BitConverter.ToSingle(bytes, bi);
        bi += 4;
        return result;
    }

    private string ReadString(byte[] bytes, ref int bi, int len)
    {
        string result = System.Text.Encoding.UTF8.GetString(bytes, bi, len);
        bi += len;
        return result;
    }
    
    /// <summary>
    /// Each typed overload turns its values into byte arrays and passes them to the generic section
    /// writer. All six sections therefore share one layout and differ only in how each value's
    /// bytes are formed.
    /// </summary>
    private byte[] GetBytes(Dictionary<string, int> dict)
    {
        Dictionary<string, byte[]> byteDict = new Dictionary<string, byte[]>();
        foreach (var entry in dict)
        {
            // Every int value becomes exactly 4 bytes, which ReadInt reads back from offset 0
            // during loading.
            byteDict.Add(entry.Key, System.BitConverter.GetBytes(entry.Value));
        }
        return GetBytes(byteDict);
    }

    private byte[] GetBytes(Dictionary<string, float> dict)
    {
        Dictionary<string, byte[]> byteDict = new Dictionary<string, byte[]>();
        foreach (var entry in dict)
        {
            byteDict.Add(entry.Key, System.BitConverter.GetBytes(entry.Value));
        }
        return GetBytes(byteDict);
    }

    private byte[] GetBytes(Dictionary<string, string> dict)
    {
        Dictionary<string, byte[]> byteDict = new Dictionary<string, byte[]>();
        foreach (var entry in dict)
        {
            byteDict.Add(entry.Key, System.Text.Encoding.UTF8.GetBytes(entry.Value));
        }
        return GetBytes(byteDict);
    }

    private byte[] GetBytes(Dictionary<string, List<int>> dict)
    {
        Dictionary<string, byte[]> byteDict = new Dictionary<string, byte[]>();
        foreach (var entry in dict)
        {
            byteDict.Add(entry.Key, GetBytes(entry.Value));
        }
        return GetBytes(byteDict);
    }

    private byte[] GetBytes(Dictionary<string, List<float>> dict)
    {
        Dictionary<string, byte[]> byteDict = new Dictionary<string, byte[]>();
        foreach (var entry in dict)
        {
            byteDict.Add(entry.Key, GetBytes(entry.Value));
        }
        return GetBytes(byteDict);
    }

    private byte[] GetBytes(Dictionary<string, List<string>> dict)
    {
        Dictionary<string, byte[]> byteDict = new Dictionary<string, byte[]>();
        foreach (var entry in dict)
        {
            byteDict.Add(entry.Key, GetBytes(entry.Value));
        }
        return GetBytes(byteDict);
    }

    /// <summary>
    /// A list value is a 4-byte element count followed by 4 bytes per element, which
    /// GetIntListFromBytes reads back.
    /// </summary>
    private byte[] GetBytes(List<int> list)
    {
        List<byte> result = new List<byte>();
        result.AddRange(System.BitConverter.GetBytes(list.Count));
        foreach (var entry in list)
        {
            result.AddRange(System.BitConverter.GetBytes(entry));
        }
        return result.ToArray();
    }

    private byte[] GetBytes(List<float> list)
    {
        List<byte> result = new List<byte>();
        result.AddRange(System.BitConverter.GetBytes(list.Count));
        foreach (float entry in list)
        {
            result.AddRange(System.BitConverter.GetBytes(entry));
        }
        return result.ToArray();
    }

    /// <summary>
    /// Each string element carries its own byte length because UTF-8 lengths vary.
    /// GetStringListFromBytes reads that length, then that many bytes.
    /// </summary>
    private byte[] GetBytes(List<string> list)
    {
        List<byte> result = new List<byte>();
        result.AddRange(System.BitConverter.GetBytes(list.Count));
        foreach (string entry in list)
        {
            byte[] valueBytes = System.Text.Encoding.UTF8.GetBytes(entry);
            result.AddRange(System.BitConverter.GetBytes(valueBytes.Length));
            result.AddRange(valueBytes);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Reads a count, then that many 4-byte ints, from a single value buffer starting at bi.
    /// </summary>
    private List<int> GetIntListFromBytes(byte[] bytes, ref int bi)
    {
        List<int> result = new List<int>();
        int len = ReadInt(bytes, ref bi);
        for (int i = 0; i < len; i++)
        {
            int value = ReadInt(bytes, ref bi);
            result.Add(value);
        }
        return result;
    }

    private List<float> GetFloatListFromBytes(byte[] bytes, ref int bi)
    {
        List<float> result = new List<float>();
        int len = ReadInt(bytes, ref bi);
        for (int i = 0; i < len; i++)
        {
            float value = ReadFloat(bytes, ref bi);
            result.Add(value);
        }
        return result;
    }

    private List<string> GetStringListFromBytes(byte[] bytes, ref int bi)
    {
        List<string> result = new List<string>();
        int len = ReadInt(bytes, ref bi);
        for (int i = 0; i < len; i++)
        {
            int valueBytesSize = ReadInt(bytes, ref bi);
            string value = ReadString(bytes, ref bi, valueBytesSize);
            result.Add(value);
        }
        return result;
    }

    #endregion byte[] conversions

    #region save logic

	/// <summary>
	/// CreateBytes writes the save_progress int into every save header, and it is the first thing
	/// compared when a personal save is loaded. Raising it makes this data win over any save with a
	/// lower count.
	/// </summary>
	public void IncreaseSaveProgress()
	{
		ChangeInt("save_progress", 1);
	}

	public int GetSaveProgress()
	{
		return GetInt("save_progress", 0);
	}

    /// <summary>
    /// Used only in log messages.
    /// </summary>
    public string FriendlyName()
    {
        return (is_shared) ? "shared" : ((useGoogleSave) ? "personal (google play)" : "personal");
    }

	/// <summary>
	/// Writes the local file first. If CreateBytes or the write throws, the catch logs the error
	/// without rethrowing, so the cloud push is skipped.
	/// </summary>
	public void Save(bool pushToCloud = true)
	{
		try
		{
            byte[] result = CreateBytes();

            string filePath = GetSaveFilePath();
            File.WriteAllBytes(filePath, result);

            Debug.Log("Saved local: " + FriendlyName());

            if (pushToCloud)
            {
                SaveToCloud();
            }
		}
		catch(System.Exception ex)
		{
			Debug.LogError("CloudPlayerPrefs could not be saved.");
			Debug.LogException(ex);
		}
	}

    /// <summary>
    /// Fallback data for the shared instance: a TextAsset named SharedPlayerPrefs under a Resources
    /// folder, in the same compressed format as the save file. If it is missing, nothing is loaded.
    /// </summary>
    private void LoadFromResources()
    {
        TextAsset data = Resources.Load("SharedPlayerPrefs") as TextAsset;
        if (data != null)
        {
            LoadFromRawBytes(data.bytes);
        }
    }

    /// <summary>
    /// Loads the local file if one exists. Without a file, the shared instance loads the bundled
    /// Resources data and the personal instance keeps its current values. A failed read or parse is
    /// logged and swallowed.
    /// </summary>
    public void LoadLocal()
    {
        try
        {
            bool usedProvidedBytes = false;

            if (usedProvidedBytes == false && File.Exists(GetSaveFilePath()))
            {
                LoadFromRawBytes(File.ReadAllBytes(GetSaveFilePath()));
                Debug.Log("Loaded local: " + FriendlyName());
            }
            else
            {
                if (is_shared)
                {
                    LoadFromResources();
                    Debug.Log("Loaded from resources: " + FriendlyName());
                }
            }
        }
        catch(System.Exception ex)
        {
            Debug.LogError("CloudPlayerPrefs could not be loaded");
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Layout before compression: the 16-byte UTF-8 header CloudPlayerPrefs, the save_progress int,
    /// the current TimeStamp, then the sections for floats, ints, strings, float lists, int lists
    /// and string lists in that order. LoadFromDecompressedBytes reads the sections in the same
    /// order, so the two must change together.
    /// </summary>
    private byte[] CreateBytes()
    {
        List<byte> result = new List<byte>();
        int progress = GetSaveProgress();

        result.AddRange(System.Text.Encoding.UTF8.GetBytes("CloudPlayerPrefs"));
        result.AddRange(System.BitConverter.GetBytes(progress));
        result.AddRange(System.BitConverter.GetBytes(TimeStamp()));

        result.AddRange(GetBytes(floats));
        result.AddRange(GetBytes(ints));
        result.AddRange(GetBytes(strings));
        result.AddRange(GetBytes(floatList));
        result.AddRange(GetBytes(intList));
        result.AddRange(GetBytes(stringList));

        return CLZF2.Compress(result.ToArray());
    }

    /// <summary>
    /// Returns whole seconds elapsed since the DateTime built below, truncated to int. Each save
    /// header stores this value, and it breaks the tie when two saves have the same progress.
    /// </summary>
    public static int TimeStamp()
    {
        System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Local);
        double diff = (System.DateTime.UtcNow - dt).TotalSeconds;
        return (int)diff;
    }

    /// <summary>
    /// Progress and timestamp of the data last accepted by LoadFromDecompressedBytes. Only a
    /// successful load updates them; saving does not.
    /// </summary>
    private int current_progress = 0;
    private int current_timestamp = 0;

    /// <summary>
    /// These dictionaries are public and are replaced as whole objects on each successful load, so
    /// a reference kept from before a load no longer points at the live data.
    /// </summary>
    public Dictionary<string, float> floats = new Dictionary<string, float>();
    public Dictionary<string, int> ints = new Dictionary<string, int>();
    public Dictionary<string, string> strings = new Dictionary<string, string>();
    public Dictionary<string, List<int>> intList = new Dictionary<string, List<int>>();
    public Dictionary<string, List<float>> floatList = new Dictionary<string, List<float>>();
    public Dictionary<string, List<string>> stringList = new Dictionary<string, List<string>>();

    /// <summary>
    /// Decompresses first. An exception from CLZF2.Decompress is not caught here but by the try
    /// block in LoadLocal.
    /// </summary>
    private bool LoadFromRawBytes(byte[] bytes)
    {
        return LoadFromDecompressedBytes(CLZF2.Decompress(bytes));
    }

    private bool LoadFromDecompressedBytes(byte[] bytes)
    {
        try
        {
            if (ValidateBytes(bytes))
            {
                // Skips the 16 header bytes that ValidateBytes has already checked.
                int bi = Encoding.UTF8.GetBytes("CloudPlayerPrefs").Length;
                int progress = ReadInt(bytes, ref bi);
                int timestamp = ReadInt(bytes, ref bi);

                // Only the personal instance refuses older data; the shared instance accepts
                // whatever it reads. Example: holding progress 3 and timestamp 100, incoming
                // progress 2 is refused, and progress 3 with a timestamp of 100 or less is
                // refused. Progress 3 with timestamp 120, or progress 4 at any timestamp, is
                // loaded.
                if (is_shared == false)
                {
                    if (current_progress > progress)
                    {
                        Debug.Log("Tried to load older save (progress). Tried: " + progress + " Current: " + current_progress);
                        return false;
                    }
                    else if (current_progress == progress)
                    {
                        if (current_timestamp >= timestamp)
                        {
                            Debug.Log("Tried to load older save (timestamp). Tried: " + timestamp + " Current: " + current_timestamp);
                            return false;
                        }
                    }
                }

                // The body is parsed into new dictionaries, which replace the current ones, with the
                // progress, only once all of it has been read.
                Dictionary<string, float> floats = new Dictionary<string, float>();
                Dictionary<string, byte[]> floatBytes = GetDictionary(bytes, ref bi);
                foreach (var entry in floatBytes)
                {
                    int offset = 0;
                    float value = ReadFloat(entry.Value, ref offset);
                    floats.Add(entry.Key, value);
                }

                Dictionary<string, int> ints = new Dictionary<string, int>();
                Dictionary<string, byte[]> intBytes = GetDictionary(bytes, ref bi);
                foreach (var entry in intBytes)
                {
                    int offset = 0;
                    int value = ReadInt(entry.Value, ref offset);
                    ints.Add(entry.Key, value);
                }

                Dictionary<string, string> strings = new Dictionary<string, string>();
                Dictionary<string, byte[]> stringBytes = GetDictionary(bytes, ref bi);
                foreach (var entry in stringBytes)
                {
                    string value = System.Text.Encoding.UTF8.GetString(entry.Value, 0, entry.Value.Length);
                    strings.Add(entry.Key, value);
                }

                Dictionary<string, List<float>> floatList = new Dictionary<string, List<float>>();
                Dictionary<string, byte[]> floatListBytes = GetDictionary(bytes, ref bi);
                foreach (var entry in floatListBytes)
                {
                    int offset = 0;
                    List<float> value = GetFloatListFromBytes(entry.Value, ref offset);
                    floatList.Add(entry.Key, value);
                }

                Dictionary<string, List<int>> intList = new Dictionary<string, List<int>>();
                Dictionary<string, byte[]> intListBytes = GetDictionary(bytes, ref bi);
                foreach (var entry in intListBytes)
                {
                    int offset = 0;
                    List<int> value = GetIntListFromBytes(entry.Value, ref offset);
                    intList.Add(entry.Key, value);
                }

                Dictionary<string, List<string>> stringList = new Dictionary<string, List<string>>();
                Dictionary<string, byte[]> stringListBytes = GetDictionary(bytes, ref bi);
                foreach (var entry in stringListBytes)
                {
                    int offset = 0;
                    List<string> value = GetStringListFromBytes(entry.Value, ref offset);
                    stringList.Add(entry.Key, value);
                }

                this.floats = floats;
                this.ints = ints;
                this.strings = strings;
                this.floatList = floatList;
                this.intList = intList;
                this.stringList = stringList;
                current_progress = progress;
                current_timestamp = timestamp;
                return true;
            }
            else
            {
                Debug.LogError("Bytes not in correct format");
            }
        }
        catch(System.Exception ex)
        {
            Debug.LogException(ex);
        }
        return false;
    }

    #endregion

    #region cloud save logic
    /// <summary>
    /// One-shot login handler subscribed by SaveToCloud. It removes itself whatever the outcome, so
    /// a failed login does not retry the save.
    /// </summary>
    private void SaveAfterLogin(bool success)
    {
        if (success)
        {
            SaveToCloud();
        }
        VelviTix.OnLogin -= SaveAfterLogin;
    }

    /// <summary>
    /// One-shot login handler subscribed by LoadFromCloud. It removes itself after the first login
    /// result, and it loads only when that login succeeded.
    /// </summary>
    private void LoadAfterLogin(bool success)
    {
        if (success)
        {
            LoadFromCloud();
        }
        VelviTix.OnLogin -= LoadAfterLogin;    
    }

    /// <summary>
    /// Subscribed by SaveToCloud when no cloud load has happened yet. When it runs inside
    /// OnCloudLoad, HandleCloudLoadResponse has already set HasLoadedFromCloud, so the SaveToCloud
    /// call gets past that check.
    /// </summary>
    private void SaveAfterLoad(CloudPlayerPrefs prefs, bool success)
    {
        // Only the personal store's load ends the wait; the shared store's does not.
        if (prefs.is_shared)
            return;
        if (prefs.is_shared == false && success == true)
        {
            prefs.SaveToCloud();
        }
        OnCloudLoad -= SaveAfterLoad;
    }

    /// <summary>
    /// Shared data is never pushed to the cloud. For the personal instance the steps run in this
    /// order: refuse while busy; then either hand the compressed bytes to Google Play, or, for
    /// VelviTix, first make sure of a login and of a prior cloud load, so the cloud copy has been
    /// read before this instance's data replaces it.
    /// </summary>
    public void SaveToCloud()
    {
        if (is_shared)
        {
            return;
        }

        if (IsSaving || IsLoading)
        {
            Debug.LogError("Trying to save to cloud but already " + ((IsSaving) ? "saving" : "loading"));
            return;
        }
        // The Google Play path needs neither a VelviTix login nor a prior cloud load.
        if (is_shared == false && useGoogleSave == true)
        {
            IsSaving = true;
            GooglePlaySaveHelper.SaveGame("savegame.dat", CreateBytes(), (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status) =>
            {
                IsSaving = false;
                Debug.Log(FriendlyName() + " saved to cloud: " + status);
                if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
                {
                    if (OnCloudSave != null) OnCloudSave(this, true);
                }
                else
                {
                    if (OnCloudSave != null) OnCloudSave(this, false);
                }
            });
        }
        else
        {
            if (is_shared == false)
            {
                if (VelviTix.IsLoggedIn == false || GetPlayerID() <= 0)
                {
                    Debug.Log("Trying to save to cloud before logging in! Logging in...");

                    // If a login is already under way, no handler is added, so this save request
                    // is dropped rather than queued.
                    if (VelviTix.IsLoggingIn == false)
                    {
                        VelviTix.OnLogin += SaveAfterLogin;
                        VelviTix.Ptr().Login();
                    }
                    return;
                }
            }

            // HasLoadedFromCloud stays false until HandleCloudLoadResponse has run once.
            if (HasLoadedFromCloud == false)
            {
                Debug.LogError("Trying to save to cloud before successfull loading (from cloud)! Loading...");
                // SaveAfterLoad unsubscribes itself after the personal store's first load event. It
                // pushes only if that load succeeded.
                OnCloudLoad += SaveAfterLoad;
                LoadFromCloud();
                return;
            }

            Debug.Log("Saving to cloud: " + FriendlyName());
            IsSaving = true;
			// The callback reports failure for a transport error, for a JSON status other than ok,
			// or for a response that cannot be parsed. In each case IsSaving is cleared first and
			// OnCloudSave is raised with false.
			VelviTix.Ptr().SendBytesToCloud(CreateBytes(), GetPlayerID(), (www) =>
			{
				IsSaving = false;
				if(string.IsNullOrEmpty(www.error) == false)
				{
					Debug.LogError(FriendlyName() + " could not save to cloud:" + www.error);
                    if (OnCloudSave != null) OnCloudSave(this, false);
				}
				else
				{
                    try
                    {
                        JsonObject jsonResponse = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(www.text);
                        string result = jsonResponse["status"].ToString();
                        if (result == "ok")
                        {
                            Debug.Log(FriendlyName() + " saved to cloud: ok");
                            if (OnCloudSave != null) OnCloudSave(this, true);
                        }
                        else
                        {
                            Debug.LogError(FriendlyName() + " could not save to cloud:" + jsonResponse["message"].ToString());
                            if (OnCloudSave != null) OnCloudSave(this, false);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("Cloud save error");
                        Debug.LogException(ex);
                        if (OnCloudSave != null) OnCloudSave(this, false);
                    }
				}
			});
		}
	}

    /// <summary>
    /// Receives the raw downloaded bytes. It marks the cloud as loaded even when those bytes prove
    /// invalid, so a later SaveToCloud no longer waits for a load. LevelManager.UnlockStartLevels
    /// runs after either branch.
    /// </summary>
    private void HandleCloudLoadResponse(byte[] bytes)
    {
        HasLoadedFromCloud = true;
        // Fewer than 10 bytes means there is no cloud save yet. Local data is kept, gifts are
        // granted to the personal instance, and if any were given the result is saved locally and
        // pushed.
        if (bytes.Length < 10)
        {
            if (is_shared == false)
            {
                if (VelviTix.Ptr().GiveGifts())
                {
                    Debug.Log("Gifts received");
                    Save(true);
                }
            }
            if (OnCloudLoad != null) OnCloudLoad(this, true);
        }
        else
        {
            try
            {
                byte[] result = CLZF2.Decompress(bytes);
                if (ValidateBytes(result))
                {
                    bool save = false;
                    // The result is not checked. When the cloud copy is older and refused, the
                    // local values stay and are still saved locally below.
                    LoadFromDecompressedBytes(result);

                    if (is_shared == false)
                    {
                        if (VelviTix.Ptr().GiveGifts())
                        {
                            save = true;
                        }
                    }

                    // Always writes the local file, and pushes to the cloud only when gifts were
                    // given. That push is not refused as busy, because each load callback clears
                    // IsLoading before calling this method.
                    Save(save);
                    if (OnCloudLoad != null) OnCloudLoad(this, true);
                }
                else
                {
                    if (OnCloudLoad != null) OnCloudLoad(this, false);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception when trying to handle cloud load response");
                Debug.LogException(ex);
                if (OnCloudLoad != null) OnCloudLoad(this, false);
            }
        }

        LevelManager.UnlockStartLevels();
    }

    /// <summary>
    /// Starts an asynchronous download for either instance. The shared instance uses the VelviTix
    /// path with the id from GetPlayerID and skips the login check.
    /// </summary>
    public void LoadFromCloud()
    {
        if (IsSaving || IsLoading)
        {
            Debug.LogError("Trying to load from cloud but already " + ((IsSaving) ? "saving" : "loading"));
            return;
        }
        Debug.Log("Loading from cloud... " + FriendlyName());
        if (is_shared == false && useGoogleSave == true)
        {
            IsLoading = true;
            GooglePlaySaveHelper.LoadGame("savegame.dat", (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] data) =>
            {
                IsLoading = false;
                Debug.Log(FriendlyName() + ": Loaded from cloud");
                if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
                {
                    HandleCloudLoadResponse(data);
                }
                else
                {
                    Debug.LogError(status);
                    if (OnCloudLoad != null) OnCloudLoad(this, false);
                }
            });
        }
        else
        {
            if (is_shared == false)
            {
                // Without a login, the load is deferred to LoadAfterLogin. As in SaveToCloud,
                // nothing is queued when a login is already running.
                if (VelviTix.IsLoggedIn == false || GetPlayerID() <= 0)
                {
                    Debug.LogError("Trying to load from cloud before logging in!");

                    if (VelviTix.IsLoggingIn == false)
                    {
                        VelviTix.OnLogin += LoadAfterLogin;
                        VelviTix.Ptr().Login();
                    }
                    return;
                }
            }

            IsLoading = true;
            VelviTix.Ptr().LoadBytesFromCloud(GetPlayerID(), (www) =>
			{
                IsLoading = false;
				Debug.Log(FriendlyName() + " loaded from cloud");
				if(string.IsNullOrEmpty(www.error) == false)
				{
					Debug.LogError(www.error);
                    if (OnCloudLoad != null) OnCloudLoad(this, false);
				}
				else
				{
                    HandleCloudLoadResponse(www.bytes);
				}
			});
        }
    }

    /// <summary>
    /// Checks only that the data begins with the 16-byte UTF-8 header; anything shorter than the
    /// header is refused.
    /// </summary>
    private bool ValidateBytes(byte[] bytes)
    {
        string name = "CloudPlayerPrefs";
        if (bytes.Length >= name.Length)
        {
            int bi = 0;
            string savedWith = ReadString(bytes, ref bi, name.Length);
            return savedWith == name;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// The shared instance uses the negated value of the current platform enum as its id, so shared
    /// cloud data is keyed by platform. The personal instance uses the VelviTix player id, which
    /// the VelviTix paths of SaveToCloud and LoadFromCloud require to be above zero.
    /// </summary>
    private int GetPlayerID()
    {
        if(is_shared)
        {
            return -1 * (int)Application.platform;
        }
        return VelviTix.Ptr().GetPlayerId();
    }
}
