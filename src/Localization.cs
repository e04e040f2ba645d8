/*
 * Provides localized strings from text files under Resources/Localization, holding English and the
 * system language in two dictionaries. Awake loads English, then the system language if it is
 * supported. GetLocalizedString looks in the localized data first, falls back to English, and then
 * returns a marker string.
 */
using System.Collections.Generic;

public class Localization : Singleton<Localization>
{
    private const string path = "Localization/";
    private Dictionary<string, string> englishData = new Dictionary<string, string>();
    private Dictionary<string, string> localizedData = new Dictionary<string, string>();

    void Awake()
    {
        if (englishData.Count == 0)
        {
            LoadLocalization(ref englishData, path + "english");
        }
        
		string lang = UnityEngine.Application.systemLanguage.ToString().ToLower();

        UnityEngine.Debug.Log("Lang name: " + lang);
        if (lang == "english")
        {
            // Both fields then share one dictionary, so the English fallback in GetLocalizedString
            // is never reached.
            localizedData = englishData;
        }
        else if (localizedData.Count == 0)
        {
            string[] supportedLanguages = new string[]{
                "Finnish","French","German","Italian","Portuguese","Spanish",
            };
            foreach (string supportedLanguage in supportedLanguages)
            {
                if(string.Equals(lang, supportedLanguage, System.StringComparison.OrdinalIgnoreCase))
                {
                    // Loads the lowercase name, such as Localization/french; an unsupported
                    // language leaves localizedData empty, so every lookup falls back to English.
                    LoadLocalization(ref localizedData, path + lang);
                    break;
                }
            }
        }
	}

	void Update ()
    {
	
	}

    public static string GetLocalizedString(string key)
    {
        Localization localization = Singleton<Localization>.Ptr();
        // Keys are lowercased when loaded, so lookups ignore case.
        key = key.ToLower();
        if (localization.localizedData.ContainsKey(key))
        {
            return localization.localizedData[key];
        }
        else if (localization.englishData.ContainsKey(key))
        {
            UnityEngine.Debug.Log("Missing localization for " + key + ", using english");
            return localization.englishData[key];
        }
        else
        {
            UnityEngine.Debug.Log("MISSING LOCALIZATION for " + key);
            return "XXXX";
        }
    }

    private void LoadLocalization(ref Dictionary<string, string> data, string path)
    {
        UnityEngine.Debug.Log("loading localization " + path);
        UnityEngine.TextAsset textFile = UnityEngine.Resources.Load(path) as UnityEngine.TextAsset;
        char[] lineSplitter = { '\n','\r' };
        char[] paramSplitter = { ' ', '\t' };
        // Splitting on both \n and \r turns each CRLF into an extra empty line, which the two-part
        // check below skips.
        string[] lines = textFile.text.Split(lineSplitter);
        for (int i = 0; i < lines.GetLength(0); ++i)
        {
            string[] lineValues = lines[i].Split(new char[] { '=' });
            // A line needs exactly one '=': "a=b=c" splits into three parts and is dropped, as is
            // a line without '='. Keys are lowercased and trimmed while values are only trimmed,
            // and a repeated key keeps its last value.
            if (lineValues.GetLength(0) == 2)
            {
                string key = lineValues[0];
                string val = lineValues[1];

                key = key.ToLower();

                key = key.TrimStart(paramSplitter);
                key = key.TrimEnd(paramSplitter);
                val = val.TrimStart(paramSplitter);
                val = val.TrimEnd(paramSplitter);

                data[key] = val;

            }
        }
    }

}
