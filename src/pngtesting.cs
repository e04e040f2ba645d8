using UnityEngine;

public class pngtesting : MonoBehaviour {
    public Renderer rend;
    private string path;
    private float loadTime;
    private float loadTime2;
    
    // Use this for initialization
    void Start() {
        // Runs first, so the streaming-assets texture assigned below replaces this one on the
        // renderer.
        LoadFromResources();

        //init load
        float startTime = Time.realtimeSinceStartup;
        path = Application.streamingAssetsPath + "/atlas0.png.bytes";
        // A plain file path (editor, desktop) needs the file scheme; Android's path already has one.
        if (!path.Contains("://")) path = "file://" + path;
        WWW www = new WWW(path);
        while (!www.isDone) ;
        rend.material.mainTexture = www.textureNonReadable;
        loadTime = Time.realtimeSinceStartup - startTime;
    }

    void LoadFromResources() {
        //init load 2
        loadTime2 = Time.realtimeSinceStartup;
        TextAsset binary = Resources.Load<TextAsset>("atlas0.png");

        // LoadImage resizes this to the image's real dimensions, so 2x2 is only a placeholder.
        Texture2D tex2 = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        tex2.LoadImage(binary.bytes);
        rend.material.mainTexture = tex2;
        // loadTime2 held the start time until this subtraction.
        loadTime2 = Time.realtimeSinceStartup - loadTime2;
    }
    
    // Update is called once per frame
    void Update() {
    
    }

    void OnGUI() {
        GUI.Label(new Rect(10, 10, 500, 200), "Path: " + path + "\nLoad time: " + loadTime + "\nLoad time 2: "+loadTime2);

        if (GUI.Button(new Rect(10, 250, 250, 100), "restart")) {

            // Reloading the scene reruns Start and repeats both timings.
            Application.LoadLevel(Application.loadedLevel);
        
        }
    }
}
