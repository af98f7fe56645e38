using UnityEngine;

/// <summary>
/// None is 0, so an unset zone reads as None.
/// </summary>
public enum WallZone
{
    None,
    Climb,
    WallRun
}
