using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A decoded ghost, ready to be sampled every frame without any heap allocation.
/// The ghost's run time at any moment is <see cref="GetRunTimeAt"/>.
/// </summary>
public sealed class GhostRecording
{
    /// <summary>Seconds between two samples.</summary>
    public float SampleInterval { get; }

    /// <summary>Length of the ride before any bonus: run time at the last pose.</summary>
    public float Duration { get; }

    /// <summary>Full final time, bonuses included: what the scoreboard shows.</summary>
    public float FinalTime { get; }

    /// <summary>
    /// Timer time where the last segment ends; the replayer hides a ghost a set delay after it.
    /// </summary>
    public float EndTime { get; }
    public int SampleCount { get; }
    public IReadOnlyList<GhostSegment> Segments => _segments;
    public IReadOnlyList<GhostBonusEvent> BonusEvents => _bonusEvents;

    /// <summary>Total bonus time, in seconds: FinalTime minus Duration.</summary>
    public float TotalBonus
    {
        // The last running total is the sum of all bonuses. It is zero when there are no events.
        get { return _cumulativeBonus.Length == 0 ? 0.0f : _cumulativeBonus[_cumulativeBonus.Length - 1]; }
    }

    private readonly GhostSegment[] _segments;

    private readonly GhostBonusEvent[] _bonusEvents;
    private readonly float[] _cumulativeBonus;

    public GhostRecording(float sampleInterval, float duration, float finalTime,
                          IList<GhostSegment> segments, IList<GhostBonusEvent> bonusEvents = null)
    {
        // Written as a negation so that NaN is rejected as well.
        if (!(sampleInterval > 0.0f))
        {
            throw new ArgumentOutOfRangeException(nameof(sampleInterval));
        }

        if (segments == null || segments.Count == 0)
        {
            throw new ArgumentException("A ghost needs at least one segment.");
        }

        _segments = new GhostSegment[segments.Count];
        segments.CopyTo(_segments, 0);

        SampleInterval = sampleInterval;
        Duration = duration;
        FinalTime = finalTime;

        int total = 0;
        for (int i = 0; i < _segments.Length; i++)
        {
            if (_segments[i] == null)
            {
                throw new ArgumentException("Null ghost segment.");
            }

            total += _segments[i].Count;
        }
        SampleCount = total;
        EndTime = _segments[_segments.Length - 1].GetEndTime(sampleInterval);

        int bonusCount = bonusEvents == null ? 0 : bonusEvents.Count;
        _bonusEvents = new GhostBonusEvent[bonusCount];
        _cumulativeBonus = new float[bonusCount];
        // Summed in double so long lists of small bonuses do not drift. Each running total is
        // stored as a float, e.g. events +5 and -2 give 5 then 3.
        double bonus = 0.0;
        for (int i = 0; i < bonusCount; i++)
        {
            GhostBonusEvent e = bonusEvents[i];
            // Equal times are allowed. GetBonusAt's binary search needs them in order.
            if (i > 0 && e.Time < _bonusEvents[i - 1].Time)
            {
                throw new ArgumentException("Ghost bonus events must be sorted by time.");
            }
            _bonusEvents[i] = e;
            bonus += e.Seconds;
            _cumulativeBonus[i] = (float)bonus;
        }
    }

    /// <summary>Total bonus time, in seconds, already earned at <paramref name="time"/> (a real timer moment).</summary>
    public float GetBonusAt(float time)
    {
        // Finds the last event at or before time, so an event at exactly that time counts as
        // earned. E.g. +5 at 10 s and +3 at 20 s give 0 at 5 s, 5 at 15 s and 8 at 20 s.
        int lo = 0;
        int hi = _bonusEvents.Length - 1;
        int found = -1;
        while (lo <= hi)
        {
            int mid = (lo + hi) >> 1;
            if (_bonusEvents[mid].Time <= time)
            {
                found = mid;
                lo = mid + 1;
            }
            else
            {
                hi = mid - 1;
            }
        }

        return found >= 0 ? _cumulativeBonus[found] : 0.0f;
    }

    /// <summary>The ghost's run time (without bonus) at the given moment.</summary>
    public float GetRunTimeAt(float time)
    {
        return time - GetBonusAt(time);
    }

    /// <summary>
    /// Samples the full recording at a real (bonuses included) local timer time. <paramref name="segmentHint"/>
    /// is the segment returned by the previous call, which makes the lookup O(1) during normal playback.
    /// </summary>
    public void Sample(float time, ref int segmentHint, bool smooth, out Vector3 position, out float yaw)
    {
        int last = _segments.Length - 1;
        int index = Mathf.Clamp(segmentHint, 0, last);
        // Walks from the hint, which relies on segment start times never going down. A jump costs
        // one step per segment crossed.
        while (index < last && time >= _segments[index + 1].StartTime)
        {
            index++;
        }
        while (index > 0 && time < _segments[index].StartTime)
        {
            index--;
        }

        segmentHint = index;
        GhostSegment seg = _segments[index];
        int n = seg.Count;
        // Position in samples. With a 0.05 s interval, 1.37 s into the segment gives 27.4: i = 27,
        // t = 0.4.
        float local = (time - seg.StartTime) / SampleInterval;

        // Before the segment start, or with a single sample, the first pose is held. Past the end,
        // the last pose is held.
        if (n == 1 || local <= 0.0f)
        {
            position = seg.Positions[0];
            yaw = seg.Yaws[0];
            return;
        }

        if (local >= n - 1)
        {
            position = seg.Positions[n - 1];
            yaw = seg.Yaws[n - 1];
            return;
        }

        int i = (int)local;
        float t = local - i;
        Vector3 p1 = seg.Positions[i];
        Vector3 p2 = seg.Positions[i + 1];

        if (smooth)
        {
            // Neighbours are clamped at the segment ends. The curve still passes through p1 at t =
            // 0 and p2 at t = 1.
            Vector3 p0 = seg.Positions[Mathf.Max(i - 1, 0)];
            Vector3 p3 = seg.Positions[Mathf.Min(i + 2, n - 1)];
            position = CatmullRom(p0, p1, p2, p3, t);
        }
        else
        {
            position = Vector3.LerpUnclamped(p1, p2, t);
        }

        // LerpAngle takes the short way round, so 350 to 10 degrees passes through 0.
        yaw = Mathf.LerpAngle(seg.Yaws[i], seg.Yaws[i + 1], t);
    }

    private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * (2.0f * p1
            + (p2 - p0) * t
            + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t2
            + (3.0f * p1 - p0 - 3.0f * p2 + p3) * t3);
    }
}
