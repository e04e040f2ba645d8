/*
 * Downloads an asset bundle, or reuses the cached copy for versionNumber, then loads its assets
 * and switches to the Portal1 scene.
 */
using UnityEngine;
using System.Collections;

public class LoadLevelFromWWW : MonoBehaviour
{
    public string bundleURL = "http://bundles.example/bundle/Portal-1.unity3d";
    int versionNumber = 1;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// Static, so only one download runs at a time across all instances; it is cleared again on
    /// error or after the scene load.
    /// </summary>
    static bool loading = false;

    public void Load()
    {
        if (!loading)
        {
            loading = true;
            StartCoroutine("LoadFromWWW");
        }
    }

    IEnumerator LoadFromWWW()
    {
        WWW www = WWW.LoadFromCacheOrDownload(bundleURL, versionNumber);

        yield return www;

        if (www.error != null)
        {
            loading = false;
            yield break;
        }

        AssetBundle bundle = www.assetBundle;
        bundle.LoadAllAssets();

        Application.LoadLevel("Portal1");
        loading = false;
        bundle.Unload(false);
    }


}
