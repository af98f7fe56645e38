/// <summary>
/// The six reasons a grapple release can carry, such as Manual or AnchorLost.
/// </summary>
public enum GrappleReleaseReason
{
    Manual,
    ReachedAnchor,
    Rethrown,
    AnchorLost,
    Cancelled,
    Teleported
}
