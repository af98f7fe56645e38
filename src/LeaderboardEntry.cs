using System;

/// <summary>
/// One ranked player, as exposed by the leaderboard API.
/// session_time is in seconds.
/// </summary>
[Serializable]
public class LeaderboardEntry
{
    public int global_rank;
    /// <summary>
    /// Key used for merging. The builder drops entries with a null or empty name.
    /// </summary>
    public string player_name;
    public float session_time;
    public string ghost_file_path;
}

/// <summary>
/// Ranks are global; the response holds several samples of entries.
/// </summary>
[Serializable]
public class LeaderboardResponse
{
    /// <summary>
    /// Any of these arrays may be null and is then skipped.
    /// </summary>
    public LeaderboardEntry[] top_entries;        // best times of the level
    public LeaderboardEntry[] nearby_time_entries; // times around the request
    public LeaderboardEntry[] nearby_user_entries; // entries around the player
}
