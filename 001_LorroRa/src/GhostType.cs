using UnityEngine;

/// <summary>
/// Personal is the default; reordering changes the stored ints of serialized fields.
/// </summary>
public enum GhostType
{
    Personal,
    First,
    Second,
    Third
}
