/*
 * Gives lazy access to one instance of T, built on first request from a prefab under
 * Resources/Singletons named after the type and kept across scene loads.
 */
using UnityEngine;

/// <summary>
/// Use for:
/// - Managers
/// </summary>
public class Singleton<T> : MonoBehaviour where T : class
{
    private static T m_ptr;
    
    public static T Ptr()
    {
        if (m_ptr == null)
        {
            // On a failed load null is returned and m_ptr stays null, so the next Ptr call tries
            // the load again.
            m_ptr = LoadFromPrefab();
        }

        return m_ptr;
    }

    private static T LoadFromPrefab()
    {
        string typeName = typeof(T).Name;
        string path = "Singletons/" + typeName;
        string prefabPath = "Assets/Resources/" + path + ".prefab";

        GameObject go = Resources.Load<GameObject>(path);
        if (go == null)
        {
            Debug.LogError(prefabPath + " could not be located.");
            return null;
        }

        GameObject gameObject = Instantiate<GameObject>(go);
        T ptr = gameObject.GetComponent<T>();
        if (ptr == null)
        {
            Debug.LogError(typeName + " Component not found in " + prefabPath);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
        }

        return ptr;
    }
}
