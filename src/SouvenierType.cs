using UnityEngine;

/// <summary>
/// S140 is 0, so 140 plus the value is the souvenir's achievement id; level files name them by
/// these names (@souvenier_type).
/// </summary>
public enum SouvenierType {
    S140,
    S141,
    S142,
    S143,
    S144,
    S145,
    S146,
    S147,
    S148,
    S149,
}
