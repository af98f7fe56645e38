/*
 * Holds a built leaderboard: an ordered list of immutable rows, the index of the player's current
 * run in it, whether the data came from the backend, and the player's earlier online best.
 * CurrentRun reads Rows through CurrentRunIndex, so that index must either point into Rows or be
 * negative.
 */
using System.Collections.Generic;

/// <summary>One displayed leaderboard row.</summary>
public readonly struct LeaderboardRow
{
    public readonly int Rank;
    public readonly string PlayerName;
    public readonly float Time;
    public readonly RowHighlightType Highlight;

    /// <summary>
    /// Rows marked PersonalBest, OldPersonalBest or Normal hold a stored time, not the run just
    /// finished.
    /// </summary>
    public bool IsCurrentRun => Highlight == RowHighlightType.NewPersonalBest
        || Highlight == RowHighlightType.CurrentRunSlower
        || Highlight == RowHighlightType.Guest;

    public LeaderboardRow(int rank, string playerName, float time, RowHighlightType highlight)
    {
        Rank = rank;
        PlayerName = playerName;
        Time = time;
        Highlight = highlight;
    }
}

/// <summary>Built leaderboard, with the position of the current run when there is one.</summary>
public sealed class LeaderboardBoard
{
    public IReadOnlyList<LeaderboardRow> Rows { get; }

    /// <summary>Index of the current run in Rows, -1 when none.</summary>
    public int CurrentRunIndex { get; }

    public bool IsOnline { get; }

    public float? PreviousOnlineBest { get; }

    public bool HasCurrentRun => CurrentRunIndex >= 0;

    /// <summary>
    /// Null whenever HasCurrentRun is false, so callers can read the run row without checking the
    /// index themselves.
    /// </summary>
    public LeaderboardRow? CurrentRun
    {
        get
        {
            if (!HasCurrentRun)
            {
                return null;
            }
            return Rows[CurrentRunIndex];
        }
    }

    public LeaderboardBoard(IReadOnlyList<LeaderboardRow> rows, int currentRunIndex, bool isOnline, float? previousOnlineBest)
    {
        Rows = rows;
        CurrentRunIndex = currentRunIndex;
        IsOnline = isOnline;
        PreviousOnlineBest = previousOnlineBest;
    }
}
