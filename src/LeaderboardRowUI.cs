/*
 * Fills one row prefab from a LeaderboardRow with the rank, the name plus an optional highlight
 * tag, and the time. All three texts are tinted with the same highlight color.
 */
using TMPro;
using UnityEngine;
using LorroRa.SceneManagement;

/// <summary>
/// One leaderboard row. The prefab holds three text fields: rank, name and time.
/// </summary>
public class LeaderboardRowUI : MonoBehaviour
{
    [SerializeField] private TMP_Text rankText;
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text timeText;

    [Header("Theme")]
    [SerializeField] private LeaderboardTheme theme;

    public void Setup(LeaderboardRow row)
    {
        // Ranks of 0 or less, as given to offline runs, are shown as a dash.
        rankText.text = row.Rank > 0 ? row.Rank.ToString() : "-";
        timeText.text = TimeFormat.Format(row.Time);

        string tag = GetTag(row.Highlight);
        // The player name is wrapped in noparse so rich-text tags typed in a name show as plain
        // text. The tag goes outside it, at 75% size and in bold.
        nameText.text = string.IsNullOrEmpty(tag)
            ? $"<noparse>{row.PlayerName}</noparse>"
            : $"<noparse>{row.PlayerName}</noparse> <size=75%><b>{tag}</b></size>";

        Color color = GetColor(row.Highlight);
        rankText.color = color;
        nameText.color = color;
        timeText.color = color;
    }

    private static string GetTag(RowHighlightType highlight)
    {
        return highlight switch
        {
            RowHighlightType.NewPersonalBest => "[NEW PB!]",
            RowHighlightType.OldPersonalBest => "[OLD PB]",
            RowHighlightType.PersonalBest => "[PB]",
            RowHighlightType.CurrentRunSlower => "[CURRENT]",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Row color by highlight: new personal best, previous personal best,
    /// current run, or normal. White when no theme is set.
    /// </summary>
    private Color GetColor(RowHighlightType highlight)
    {
        if (theme == null)
        {
            return Color.white;
        }
        // Both stored-best highlights share oldPbColor, and guest runs share currentRunColor.
        // Normal and any other value use normalColor.
        return highlight switch
        {
            RowHighlightType.NewPersonalBest => theme.newPbColor,
            RowHighlightType.OldPersonalBest or RowHighlightType.PersonalBest => theme.oldPbColor,
            RowHighlightType.CurrentRunSlower or RowHighlightType.Guest => theme.currentRunColor,
            _ => theme.normalColor
        };
    }
}
