using UnityEngine;

/// <summary>
/// CHARGE is the default (0), so Thunder starts waiting.
/// </summary>
public enum ThunderState {
    CHARGE,
    SHOW,
}
