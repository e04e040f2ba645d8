using UnityEngine;

/// <summary>
/// Level files name power-ups by these names (@powerup_type).
/// </summary>
public enum PowerupType {
    DOUBLEJUMP,
    SPEED,
    XRAY,
    INVINCIBILITY,
}
