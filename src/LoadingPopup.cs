/*
 * Tracks the live popup in a static field that Awake sets and OnDestroy clears. Static callers can
 * then check, hide or destroy the popup without holding a reference.
 */
using UnityEngine;

public class LoadingPopup : MonoBehaviour {
    private static LoadingPopup shared = null;

    public static bool IsOpen() {
        return shared != null && shared.gameObject != null;
    }

    public static LoadingPopup GetInstance() {
        return shared;
    }

    private void Awake() {
        shared = this;
    }

    private void OnDestroy() {
        // Clears the field only when it still points here, so a newer popup that has already
        // replaced shared is not lost.
        if (shared == this)
            shared = null;
    }

    public static void Hide()
    {

        // Disables renderers instead of destroying the popup, so the object stays alive and IsOpen
        // still returns true.
        MeshRenderer[] meshRenderers = shared.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer meshRender in meshRenderers)
        {
            meshRender.enabled = false;
        }

        SpriteRenderer[] spriteRenders = shared.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer spriteRender in spriteRenders)
        {
            spriteRender.enabled = false;
        }
    }

    public static void ClosePopup() {
        if (IsOpen()) {
            Destroy(shared.gameObject);
        }
    }
}
