using UnityEngine;

/// <summary>
/// Which group a ghost belongs to. The colors used for each group live in <see cref="GhostColors"/>,
/// so the values here only serve as lookup keys.
/// Personal is the default; reordering changes the stored ints of serialized fields.
/// </summary>
public enum GhostType
{
    Personal,
    First,
    Second,
    Third
}
