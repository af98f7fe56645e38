/*
 * Turns a backend response and the player's finished run into a LeaderboardBoard, then picks which
 * rows fit on screen. Build calls Merge to keep each player's fastest entry sorted by time. It
 * then walks that list once to set ranks and highlights, using IsPushedDown to move rivals the run
 * passes and EstimateRank to rank the run itself. Times are compared as whole milliseconds through
 * ToMs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Pure logic of the leaderboard: merge the sample of entries into one
/// board, place the player's run in it and push neighbours down
/// (rank + 1) when the run beats a previous time.
/// </summary>
public static class LeaderboardBuilder
{
    public const string GuestName = "YOU";

    /// <param name="response">Backend response, null when offline.</param>
    /// <param name="runTime">Time of the player's current run, null when none.</param>
    /// <param name="playerName">Player name for online submissions, empty for guests.</param>
    public static LeaderboardBoard Build(LeaderboardResponse response, float? runTime, string playerName)
    {
        bool isOnline = response != null;
        // A null or empty name means a guest, so no stored entry is looked up and the run row is
        // labelled GuestName.
        bool isGuest = string.IsNullOrEmpty(playerName);

        List<LeaderboardEntry> entries = Merge(response);

        LeaderboardEntry ownEntry = isGuest
            ? null
            : entries.Find(e => e.player_name == playerName);

        long? ownMs = ownEntry == null ? (long?)null : ToMs(ownEntry.session_time);
        float? previousOnlineBest = ownEntry == null ? (float?)null : ownEntry.session_time;

        var rows = new List<LeaderboardRow>(entries.Count + 1);
        // With no run, the merged sample is shown as is, with the player's own entry marked
        // PersonalBest, and index -1 for no current run.
        if (runTime == null)
        {
            foreach (LeaderboardEntry entry in entries)
            {
                RowHighlightType highlight = ReferenceEquals(entry, ownEntry)
                    ? RowHighlightType.PersonalBest
                    : RowHighlightType.Normal;
                rows.Add(new LeaderboardRow(entry.global_rank, entry.player_name, entry.session_time, highlight));
            }
            return new LeaderboardBoard(rows, -1, isOnline, previousOnlineBest);
        }

        long runMs = ToMs(runTime.Value);
        // An equal time in milliseconds does not beat the stored best, matching the strict compare
        // in ShouldUpload.
        bool beatsOwnBest = ownMs == null || runMs < ownMs.Value;
        // Offline runs get rank 0. When the run does not beat the stored best, that entry is left
        // out and the entries slower than it rank one place higher.
        int runRank = isOnline ? EstimateRank(entries, runMs, beatsOwnBest ? null : ownEntry) : 0;

        // The index counts entries at or under the run's time, so the run goes after every tie;
        // e.g. times 10, 12, 12, 15 and a run of 12 give index 3.
        int currentRunIndex = 0;
        foreach (LeaderboardEntry entry in entries)
        {
            long entryMs = ToMs(entry.session_time);
            if (entryMs <= runMs)
            {
                currentRunIndex++;
            }

            if (ReferenceEquals(entry, ownEntry))
            {
                RowHighlightType highlight = beatsOwnBest
                    ? RowHighlightType.OldPersonalBest
                    : RowHighlightType.PersonalBest;
                rows.Add(new LeaderboardRow(entry.global_rank, entry.player_name, entry.session_time, highlight));
            }
            else
            {
                // Rivals slower than the run but no slower than the old best drop one place,
                // because the new run now sits above them.
                int displayRank = IsPushedDown(entryMs, runMs, beatsOwnBest, ownMs)
                    ? entry.global_rank + 1
                    : entry.global_rank;
                rows.Add(new LeaderboardRow(displayRank, entry.player_name, entry.session_time, RowHighlightType.Normal));
            }
        }

        RowHighlightType runHighlight = isGuest
            ? RowHighlightType.Guest
            : beatsOwnBest ? RowHighlightType.NewPersonalBest : RowHighlightType.CurrentRunSlower;
        rows.Insert(currentRunIndex, new LeaderboardRow(
            runRank,
            isGuest ? GuestName : playerName,
            runTime.Value,
            runHighlight));
        return new LeaderboardBoard(rows, currentRunIndex, isOnline, previousOnlineBest);
    }

    /// <summary>
    /// Picks the rows to display: the best MaxRows times, or sparse rows around
    /// the current run when it is slower. gapIndex is the first row after a
    /// visual gap, or -1 when the rows are contiguous.
    /// </summary>
    public static List<LeaderboardRow> SelectVisible(LeaderboardBoard board, int maxRows, int rowsAroundRun, out int gapIndex)
    {
        gapIndex = -1;
        IReadOnlyList<LeaderboardRow> rows = board.Rows;
        maxRows = Math.Max(1, maxRows);

        // When everything fits, or the run already lies within the first maxRows (including -1 for
        // no run), the top rows are returned with no gap.
        if (rows.Count <= maxRows || board.CurrentRunIndex < maxRows)
        {
            return rows.Take(maxRows).ToList();
        }

        // The window holds rowsAroundRun rows on each side of the run plus the run, capped at
        // maxRows - 1 but never under 1; e.g. maxRows 12 and rowsAroundRun 2 give 5 neighbours and
        // 7 top rows.
        int neighbourRows = Math.Max(1, Math.Min(rowsAroundRun * 2 + 1, maxRows - 1));
        int topRows = maxRows - neighbourRows;
        // The window is clamped to end at the last row and never to start inside the top block;
        // e.g. 30 rows, run at 28, 5 neighbours: start 26 becomes 25.
        int start = board.CurrentRunIndex - Math.Min(rowsAroundRun, neighbourRows - 1);
        if (start + neighbourRows > rows.Count)
        {
            start = rows.Count - neighbourRows;
        }
        start = Math.Max(start, topRows);

        var visible = rows.Take(topRows).ToList();
        visible.AddRange(rows.Skip(start).Take(neighbourRows));
        if (start > topRows)
        {
            gapIndex = topRows;
        }
        return visible;
    }

    public static long ToMs(float seconds)
    {
        // Scales in double, then rounds to the nearest millisecond with halves away from zero, so
        // times inside the same millisecond compare as equal.
        return (long)Math.Round(seconds * 1000d, MidpointRounding.AwayFromZero);
    }

    /// <summary>Merges the three sample buckets, keeping the best time per player.</summary>
    private static List<LeaderboardEntry> Merge(LeaderboardResponse response)
    {
        var best = new Dictionary<string, LeaderboardEntry>();
        if (response == null)
        {
            return new List<LeaderboardEntry>();
        }

        LeaderboardEntry[][] buckets =
        {
            response.top_entries,
            response.nearby_time_entries,
            response.nearby_user_entries
        };

        foreach (LeaderboardEntry[] bucket in buckets)
        {
            if (bucket == null)
            {
                continue;
            }
            foreach (LeaderboardEntry entry in bucket)
            {
                // Unnamed entries are dropped because the name is the key. A player found in
                // several buckets keeps the fastest entry, or the first one seen on a tie.
                if (entry == null || string.IsNullOrEmpty(entry.player_name))
                {
                    continue;
                }
                if (!best.TryGetValue(entry.player_name, out LeaderboardEntry current)
                    || ToMs(entry.session_time) < ToMs(current.session_time))
                {
                    best[entry.player_name] = entry;
                }
            }
        }

        return best.Values
            .OrderBy(e => ToMs(e.session_time))
            .ThenBy(e => e.global_rank)
            .ToList();
    }

    /// <summary>
    /// Rank of the current run.
    /// Ties take the best rank, runs slower than every sampled time get worst+1.
    /// </summary>
    private static int EstimateRank(List<LeaderboardEntry> entries, long runMs, LeaderboardEntry excluded = null)
    {
        int? equalsRank = null;
        int? fasterRank = null;
        int? slowerRank = null;

        long? excludedMs = excluded == null ? (long?)null : ToMs(excluded.session_time);

        foreach (LeaderboardEntry entry in entries)
        {
            if (ReferenceEquals(entry, excluded))
            {
                continue;
            }

            long entryMs = ToMs(entry.session_time);
            int displayRank = excludedMs != null && entryMs > excludedMs.Value
                ? entry.global_rank - 1
                : entry.global_rank;

            // A tie takes the best tied rank. Otherwise the run takes the best rank among slower
            // entries, or one past the worst faster rank, or 1; e.g. rank 4 at 20 s and rank 5 at
            // 25 s give a 22 s run rank 5.
            if (entryMs == runMs)
            {
                equalsRank = Math.Min(equalsRank ?? int.MaxValue, displayRank);
            }
            else if (entryMs > runMs)
            {
                fasterRank = Math.Min(fasterRank ?? int.MaxValue, displayRank);
            }
            else
            {
                slowerRank = Math.Max(slowerRank ?? 0, displayRank);
            }
        }

        if (equalsRank != null) return equalsRank.Value;
        if (fasterRank != null) return fasterRank.Value;
        if (slowerRank != null) return slowerRank.Value + 1;
        return 1;
    }

    /// <summary>
    /// Entries between the run and the previous personal best lose a rank.
    /// </summary>
    private static bool IsPushedDown(long entryMs, long runMs, bool beatsOwnBest, long? ownMs)
    {
        // Nothing moves when the run keeps the old best. Entries at or under the run's time stay
        // above it, and with no earlier best every slower entry drops.
        if (!beatsOwnBest)
        {
            return false;
        }
        if (entryMs <= runMs)
        {
            return false;
        }
        return ownMs == null || entryMs <= ownMs.Value;
    }
}
