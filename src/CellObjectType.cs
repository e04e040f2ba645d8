/*
 * Lists two kinds of cell object: collectable and static collider.
 */
using UnityEngine;

public enum CellObjectType {
    COLLECTABLE,
    STATIC_COLLIDER,
}
