/*
 * Holds a RestoreType together with a position; it carries data and has no behavior.
 */
using UnityEngine;

public class RestoreItem
{
    public RestoreType type;
    public Vector3 position;

    public RestoreItem(RestoreType type, Vector3 position)
    {
        this.position = position;
        this.type = type;
    }
}
