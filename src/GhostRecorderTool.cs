/*
 * Records the player's pose each frame into fixed-rate segments and timed bonus events, then packs
 * them into bytes for ghost playback. LevelLogicTool's level start calls BeginRecording, which
 * resets all state and opens the first segment. LateUpdate then feeds each frame's timer time and
 * pose to Capture, which interpolates fixed-interval samples and opens a new segment on a respawn
 * or a detected teleport. Clock collections become bonus events. StopAndGetBytes takes a final
 * sample, turns the builders into GhostSegments, encodes a GhostRecording with GhostSerializer and
 * clears the buffers.
 */
using System;
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;

/// <summary>
/// Records the player's position and yaw while the timer runs, so the run can be played back as a
/// ghost.
///
/// Poses are sampled at a fixed rate and interpolated between frames. A respawn or a detected teleport
/// starts a new segment. Collected clocks are stored as timed bonus events.
/// </summary>
public class GhostRecorderTool : MonoBehaviour, IAPSTool
{
    [Header("Sampling")]
    [Tooltip("Poses per second. 15 is plenty with interpolation, file size scales linearly.")]
    [SerializeField] [Range(5, 60)] int samplesPerSecond = 15;

    [Tooltip("Position precision in meters. 0.01 = 1 cm.")]
    [SerializeField] [Range(0.001f, 0.1f)] float positionPrecision = GhostSerializer.DefaultPositionStep;

    [Header("Teleport detection (backup for teleports that bypass RespawnPlayer)")]
    [SerializeField] float teleportMinDistance = 3f;

    [Tooltip("m/s. A move faster than this, over more than teleportMinDistance, is treated as a teleport.")]
    [SerializeField] float teleportMinSpeed = 80f;

    [Header("Safety")]
    [Tooltip("Recording stops growing after this many seconds (the ghost then holds its last pose).")]
    [SerializeField] float maxRecordSeconds = 3600f;

    LevelLogicTool _level;
    TimerTool _timer;
    Transform _player;

    /// <summary>
    /// Sum of all bonus seconds already stored as events, so BonusTime minus this is the part not
    /// recorded yet. For example, BonusTime 3 at start gives an event of 3; a 3-second clock then
    /// raises BonusTime to 6 and the next event is 6 - 3 = 3.
    /// </summary>
    float _recordedBonus;

    SegmentBuilder _current;
    /// <summary>
    /// Seconds between samples, fixed at 1 / samplesPerSecond when recording begins, so 15 gives
    /// about 0.0667 s.
    /// </summary>
    float _interval;

    // Cut detection: a respawn or a detected teleport makes the next captured
    // frame open a new segment
    bool _recording;
    bool _cutPending;
    /// <summary>
    /// Time and pose of the previous captured frame. They are the start of the interpolation and
    /// the reference for teleport detection.
    /// </summary>
    float _lastTime;
    Vector3 _lastPos;
    float _lastYaw;

    readonly System.Collections.Generic.List<SegmentBuilder> _segments =
        new System.Collections.Generic.List<SegmentBuilder>();

    readonly System.Collections.Generic.List<GhostBonusEvent> _bonusEvents =
        new System.Collections.Generic.List<GhostBonusEvent>();

    public bool IsRecording => _recording;

    void Awake()
    {
        APS.instance.RegisterTool(this);
    }

    void Start()
    {
        _timer = APS.instance.GetTool<TimerTool>();
        _level = APS.instance.GetTool<LevelLogicTool>();

        if (_level != null)
        {
            _level.OnLevelStarted += BeginRecording;
            _level.OnPlayerRespawned += MarkCut;
        }

        if (_timer != null) _timer.OnClockCollected += RecordBonus;
    }

    void OnDestroy()
    {
        if (_level != null)
        {
            _level.OnLevelStarted -= BeginRecording;
            _level.OnPlayerRespawned -= MarkCut;
        }
        if (_timer != null)
        {
            _timer.OnClockCollected -= RecordBonus;
        }
        if (APS.isActive) APS.instance.RemoveTool(this);
    }

    void LateUpdate()
    {
        if (!_recording) return;
        // A destroyed player ends the recording for good; only BeginRecording turns it back on.
        if (_player == null) { _recording = false; return; }

        Capture(_timer.ElapsedTime, _player.position, _player.eulerAngles.y);
    }

    /// <summary>
    /// Stops the recording and returns the encoded binary ghost of the whole run, or null when
    /// nothing was recorded or something went wrong.
    /// </summary>
    public byte[] StopAndGetBytes()
    {
        try
        {
            // Finish the last sample up to the current time, then stop recording
            if (_recording && _player != null && _timer != null)
            {
                float finalTime = _timer.ElapsedTime;
                Vector3 pos = _player.position;
                float yaw = _player.eulerAngles.y;

                Capture(finalTime, pos, yaw);

                // After the grid samples up to finalTime, the exact final pose is appended as one
                // extra sample when the last grid sample is more than 1 ms earlier.
                if (finalTime <= maxRecordSeconds && _current != null
                    && _current.StartTime + (_current.Count - 1) * _interval < finalTime - 0.001f)
                {
                    AddSample(pos, yaw);
                }
            }

            _recording = false;

            if (_segments.Count == 0) return null;

            // Stores any bonus gained since the last event, such as a clock collected after the
            // last RecordBonus.
            if (_timer != null)
                AddBonusEvent(_timer.ElapsedTime, _timer.BonusTime - _recordedBonus);

            var segments = new System.Collections.Generic.List<GhostSegment>(_segments.Count);
            foreach (var builder in _segments)
            {
                // Restarting a segment in place clears it before re-adding a sample, so empty
                // builders are skipped here because GhostSegment throws on zero samples.
                if (builder.Count > 0)
                    segments.Add(new GhostSegment(builder.StartTime, builder.Positions.ToArray(), builder.Yaws.ToArray()));
            }

            float elapsed = _timer != null ? _timer.ElapsedTime : 0f;
            // Without a timer, the current time falls back to elapsed time minus the recorded
            // bonus.
            float current = _timer != null ? _timer.CurrentTime : elapsed - _recordedBonus;

            var recording = new GhostRecording(_interval, elapsed, current, segments, _bonusEvents);
            byte[] result = GhostSerializer.Encode(recording, positionPrecision);

            if (APS.instance.DebugMode)
            {
                Debug.Log($"{nameof(GhostRecorderTool)}: {recording.SampleCount} samples, {recording.Segments.Count} segment(s), " +
                          $"{recording.BonusEvents.Count} bonus event(s), raw {recording.Duration:0.000}s, " +
                          $"final {recording.FinalTime:0.000}s -> {result.Length} bytes.");
            }

            _segments.Clear();
            _bonusEvents.Clear();

            _current = null;

            return result;
        }
        catch (Exception ex)
        {
            // Any exception stops the recording and yields null instead of a partial ghost; the
            // buffers are kept until the next BeginRecording.
            Debug.LogError(
                $"{nameof(GhostRecorderTool)}: could not build the ghost: {ex}");
            _recording = false;
            return null;
        }
    }

    void BeginRecording()
    {
        _player = _level != null ? _level.Player : null;
        if (_player == null || _timer == null)
        {
            Debug.LogWarning(
                $"{nameof(GhostRecorderTool)}: no player referenced in LevelLogicTool (or no TimerTool), nothing is recorded.",
                this);
            return;
        }

        _segments.Clear();
        _bonusEvents.Clear();
        _current = null;
        _interval = 1f / samplesPerSecond;
        _cutPending = false;
        _recording = true;
        _recordedBonus = 0f;

        // The bonus already held at level start becomes the first event, so playback starts from
        // the same bonus.
        AddBonusEvent(_timer.ElapsedTime, _timer.BonusTime);
        StartSegment(_timer.ElapsedTime, _player.position, _player.eulerAngles.y);
    }

    void RecordBonus()
    {
        if (!_recording || _timer == null) return;

        AddBonusEvent(_timer.ElapsedTime, _timer.BonusTime - _recordedBonus);
    }

    void AddBonusEvent(float time, float seconds)
    {
        // Zero, NaN or infinite amounts are dropped and do not change _recordedBonus.
        if (seconds == 0f || float.IsNaN(seconds) || float.IsInfinity(seconds)) return;

        // Events stay in time order
        if (_bonusEvents.Count > 0)
            time = Mathf.Max(time, _bonusEvents[_bonusEvents.Count - 1].Time);

        // Negative times are clamped to 0.
        _bonusEvents.Add(new GhostBonusEvent(Mathf.Max(time, 0f), seconds));
        _recordedBonus += seconds;
    }

    void MarkCut()
    {
        // Only sets a flag: the next Capture consumes it and starts a new segment at that frame's
        // pose.
        _cutPending = true;
    }

    void Capture(float t, Vector3 pos, float yaw)
    {
        // Past maxRecordSeconds no sample is added, so the ghost holds its last pose.
        if (t > maxRecordSeconds) return;
        if (float.IsNaN(pos.x) || float.IsNaN(pos.y) || float.IsNaN(pos.z) || float.IsNaN(yaw)) return;

        bool cut = _cutPending;
        _cutPending = false;

        if (!cut)
        {
            float distance = Vector3.Distance(pos, _lastPos);
            float dt = t - _lastTime;
            // A jump counts as a teleport when it exceeds teleportMinDistance and is either
            // instant or too fast. For example, 5 m in 0.05 s is 100 m/s, above the default 80, so
            // a new segment starts.
            cut = distance > teleportMinDistance && (dt <= 0f || distance / dt > teleportMinSpeed);
        }

        if (cut)
        {
            StartSegment(t, pos, yaw);
            return;
        }

        // Frames with no time advance add nothing and leave the last pose unchanged.
        if (t <= _lastTime) return;

        // Emit every fixed-rate sample reached since the last frame, interpolated
        float sampleTime;
        while ((sampleTime = _current.StartTime + _current.Count * _interval) <= t)
        {
            // k places the sample between the previous frame and this one. With interval 0.0667, a
            // segment starting at 0, a last frame at 0.05 and this one at 0.1, k = (0.0667 - 0.05)
            // / 0.05 ≈ 0.33.
            float k = (sampleTime - _lastTime) / (t - _lastTime);
            // LerpAngle takes the short way around 360 degrees, so 350 to 10 passes through 0.
            AddSample(Vector3.LerpUnclamped(_lastPos, pos, k), Mathf.LerpAngle(_lastYaw, yaw, k));
        }

        _lastTime = t;
        _lastPos = pos;
        _lastYaw = yaw;
    }

    void StartSegment(float t, Vector3 pos, float yaw)
    {
        // A cut at or before the current segment's start reuses that segment, so two segments
        // never share a start time.
        if (_current != null && t <= _current.StartTime)
        {
            // No time passed since the segment started: restart it in place
            _current.Positions.Clear();
            _current.Yaws.Clear();
        }
        else
        {
            _current = new SegmentBuilder { StartTime = t };
            _segments.Add(_current);
        }

        AddSample(pos, yaw);
        // Every segment begins with one sample at its start time, so later grid samples fall at
        // StartTime + Count * interval.
        _lastTime = Mathf.Max(t, _current.StartTime);
        _lastPos = pos;
        _lastYaw = yaw;
    }

    void AddSample(Vector3 pos, float yaw)
    {
        _current.Positions.Add(pos);
        _current.Yaws.Add(yaw);
    }

    /// <summary>
    /// Growable buffer for one segment. AddSample appends to both lists together, so Positions and
    /// Yaws always have the same length and Count reads either one.
    /// </summary>
    sealed class SegmentBuilder
    {
        public float StartTime;
        public int Count => Positions.Count;

        public readonly System.Collections.Generic.List<Vector3> Positions =
            new System.Collections.Generic.List<Vector3>(256);

        public readonly System.Collections.Generic.List<float> Yaws =
            new System.Collections.Generic.List<float>(256);
    }
}
