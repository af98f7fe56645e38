using System;

/// <summary>
/// Ghost payload of a top entry; 'ghost' is Base64 encoded.
/// </summary>
[Serializable]
public class TopGhostEntry
{
    public int global_rank;
    public string player_name;
    public float session_time;
    public string ghost;

    /// <summary>
    /// An empty string counts as no ghost.
    /// </summary>
    public bool HasGhost => !string.IsNullOrEmpty(ghost);

    /// <summary>Decodes the Base64 payload, null when missing or invalid.</summary>
    public byte[] DecodeGhost()
    {
        if (!HasGhost)
        {
            return null;
        }
        // Invalid Base64 yields null instead of throwing, so a corrupt payload reads as a missing
        // ghost.
        try
        {
            return Convert.FromBase64String(ghost);
        }
        catch (FormatException)
        {
            return null;
        }
    }
}

[Serializable]
public class TopGhostsResponse
{
    public TopGhostEntry[] entries;
}
