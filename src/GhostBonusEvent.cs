/// <summary>
/// Bonus seconds added to the timer at a given time of the run.
/// </summary>
public readonly struct GhostBonusEvent
{
    /// <summary>
    /// On the timer's ElapsedTime scale. GhostRecorderTool keeps event times non-decreasing and
    /// never stores a zero Seconds.
    /// </summary>
    public readonly float Time;
    public readonly float Seconds;

    public GhostBonusEvent(float time, float seconds)
    {
        Time = time;
        Seconds = seconds;
    }
}
