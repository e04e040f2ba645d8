/*
 * Stores per-level boolean settings in a ScriptableObject asset that is loaded once from Resources
 * and cached, with keys and values held as parallel lists sharing indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSettings : ScriptableObject
{
	private static LevelSettings ptr = null;
	public static LevelSettings Ptr()
	{
		if(ptr == null)
		{
			ptr = Resources.Load("LevelSettings", typeof(LevelSettings)) as LevelSettings;
		}
		
		return ptr;
	}
	
	public List<string> dictionaryKeys = new List<string>();
	
	public List<string> keys = new List<string>();
	public List<bool> values = new List<bool>();
	
	public bool GetValue(int level, string key)
	{
		// The level is appended with no separator, so key "speed" and level 12 give the entry
		// "speed12".
		string search = key+level;
		int i = keys.IndexOf(search);
		if(i >= 0 && i < values.Count)
			return values[i];
		return false;
	}
	
	public void SetValue(int level, string key, bool val)
	{
		string search = key+level;
		int i = keys.IndexOf(search);
		if(i == -1)
		{
			i = keys.Count;
			keys.Add(search);
			values.Add(val);
		}
		else
		{
			values[i] = val;
		}
	}
	
	public void Clean()
	{
		// Walks backwards so RemoveAt never shifts entries not yet visited; an empty
		// dictionaryKeys list removes every entry.
		for(int i = keys.Count-1; i >= 0; --i)
		{
			bool match = false;
			foreach(string key in dictionaryKeys)
			{
				if(keys[i].StartsWith(key))
				{
					match = true;
					break;
				}
			}
			
			if(!match)
			{
				keys.RemoveAt(i);
				values.RemoveAt(i);
			}
		}
	}
}
