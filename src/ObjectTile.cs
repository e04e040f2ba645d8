using UnityEngine;

/// <summary>
/// Tile ids of the level file's OBJECT layer (one byte each), numbered on from START = 16 so the
/// ice creams are 20 to 22; the spikes are drawn with the sprite of the same id.
/// </summary>
public enum ObjectTile {
    START = 16,
    START2,
    GOAL,
    GOAL2,
    ICECREAM,
    ICECREAM2,
    ICECREAM3,
    SIGN_LEFT,
    SIGN_RIGHT,
    CHECKPOINT,
    KEY,
    POWUP_DOUBLEJUMP,
    POWUP_SPEED,
    ENEMY_WALRUS,
    ENEMY_WALRUS_MIRROR,
    SPIKE_UP,
    SPIKE_DOWN,
    SPIKE_LEFT,
    SPIKE_RIGHT,
    SMALL_SPIKE_UP,
    SMALL_SPIKE_DOWN,
    SMALL_SPIKE_LEFT,
    SMALL_SPIKE_RIGHT,
}
