/*
 * Destroys its object on wake unless the cloud integer under IntKey is above zero, and a missing
 * key counts as 0.
 */
using UnityEngine;

public class RemoteDisable : MonoBehaviour {
    public string IntKey;

    void Awake () {
        int val = CloudPlayerPrefs.SharedPtr().GetInt(IntKey,0);
        if (val <= 0) {
            Destroy(gameObject);
        }
    }

}
