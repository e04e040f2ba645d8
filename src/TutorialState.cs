using UnityEngine;

/// <summary>
/// RUNNING is READY, so a demo that lands in RUNNING starts its loop again.
/// </summary>
public enum TutorialState {
    READY,
    JUMPING,
    FALLING,
    SLIDING,
    DOUBLEJUMP,
    RUNNING = READY,
}
