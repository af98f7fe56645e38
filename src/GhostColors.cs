/*
 * Maps each ghost group to a color-and-label style and builds the text for its name plate.
 * Leaderboard ghosts can carry a player name after their rank label; the personal ghost never
 * does.
 */
using System;
using UnityEngine;

[Serializable]
public class GhostColors
{
    public GhostStyle personal = new GhostStyle(new Color(0.35f, 0.8f, 1f, 0.45f), "You");
    public GhostStyle first = new GhostStyle(new Color(1f, 0.82f, 0.2f, 0.55f), "1st");
    public GhostStyle second = new GhostStyle(new Color(0.78f, 0.8f, 0.85f, 0.55f), "2nd");
    public GhostStyle third = new GhostStyle(new Color(0.8f, 0.5f, 0.25f, 0.55f), "3rd");

    [Tooltip("Leaderboard ghosts show their player name after the rank label, e.g. \"1st  Name\".")]
    public bool showPlayerNames = true;

    /// <summary>
    /// Any type other than First, Second or Third falls back to the personal style.
    /// </summary>
    public GhostStyle Get(GhostType type) => type switch
    {
        GhostType.First => first,
        GhostType.Second => second,
        GhostType.Third => third,
        _ => personal
    };

    /// <summary>Label text for a ghost of the given group, optionally with the drawn player's name.</summary>
    public string GetLabel(GhostType type, string playerName)
    {
        var rank = Get(type).label;
        if (type == GhostType.Personal || !showPlayerNames || string.IsNullOrWhiteSpace(playerName))
            return rank;

        // If the rank label is empty, the name is shown alone, with no leading separator.
        return string.IsNullOrEmpty(rank) ? playerName : rank + "  " + playerName;
    }
}
