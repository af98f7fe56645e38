using System;
using UnityEngine;

/// <summary>
/// A continuous run of poses sampled at a fixed interval, starting at <see cref="StartTime"/>.
/// </summary>
public sealed class GhostSegment
{
    public readonly float StartTime;
    public readonly Vector3[] Positions;
    public readonly float[] Yaws;

    public GhostSegment(float startTime, Vector3[] positions, float[] yaws)
    {
        // Every segment has at least one sample and one yaw per position, so GetEndTime is never
        // below StartTime.
        if (positions == null || yaws == null || positions.Length == 0 || positions.Length != yaws.Length)
            throw new ArgumentException("A ghost segment needs at least one sample and as many yaws as positions.");

        StartTime = startTime;
        Positions = positions;
        Yaws = yaws;
    }

    public int Count => Positions.Length;

    public float GetEndTime(float interval)
    {
        // Example: start 2 s, 4 samples at 0.5 s gives an end of 3.5 s. A single sample ends at
        // StartTime.
        return StartTime + (Count - 1) * interval;
    }
}
