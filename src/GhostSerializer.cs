using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Binary format for ghosts. Meant as the exact payload of the API's ghost endpoint:
/// upload the bytes as-is, download and hand them to <see cref="TryDecode"/>.
///
/// Layout, all little endian:
///     header
///         4   magic "GHST"
///         1   version (2)
///         1   flags (written as 0, ignored on read)
///         4   float   sample interval        (seconds)
///         4   float   position step          (metres)
///         4   float   duration               (seconds of ride, bonuses excluded)
///         4   float   final time             (seconds as displayed, bonuses included)
///     varuint     bonus event count
///         per event
///             4   float   time       (real seconds, bonus pickups live on the global clock)
///             4   float   seconds    (added; negative for possible malus)
///     varuint     segment count
///         per segment
///             4   float   start time
///             varuint     sample count
///             per sample
///                 varint  delta of round(x / step)
///                 varint  delta of round(y / step)
///                 varint  delta of round(z / step)
///                 varint  delta of encoded yaw
///
/// Positions are quantized at step = 1 cm by default (<see cref="DefaultPositionStep"/>,
/// sub-cm detail is not recorded) and deltas are zig-zag varints: at the default sample
/// rate and position step a sample costs about 5 bytes.
///
/// Yaw is encoded in 16 bits over [0, 360), in angular units (1 unit = 360/65536 degrees,
/// about 0.0055 degrees); deltas are taken mod 65536, which handles both turns and wrap-around.
///
/// Bonus events are sorted by time and reference the global clock exactly like
/// <see cref="TimerTool.ElapsedTime"/>.
/// </summary>
public static class GhostSerializer
{
    public const byte FormatVersion = 2;
    /// <summary>Default position step: one centimetre.</summary>
    public const float DefaultPositionStep = 0.01f;

    private static readonly byte[] MagicBytes = { (byte)'G', (byte)'H', (byte)'S', (byte)'T' };
    private const int HeaderSize = 24;
    /// <summary>Hard cap on the bonus events, wherever they come from.</summary>
    private const int MaxBonusEvents = 10000;
    /// <summary>
    /// Two floats per event: time and seconds.
    /// </summary>
    private const int BonusEventSize = 8;

    private const float MinInterval = 1.0f / 240.0f;
    private const float MaxInterval = 1.0f;
    private const float MinStep = 0.0001f;
    private const float MaxStep = 1.0f;
    private const float MaxDuration = 24.0f * 3600.0f;
    private const float MaxCoordinate = 1000000.0f;
    private const int MaxSegments = 20000;
    private const long MaxTotalSamples = 2000000L;
    /// <summary>Smallest possible sample: four one-byte varints.</summary>
    private const int MinBytesPerSample = 4;

    /// <summary>
    /// E.g. 90 degrees is 16384 units.
    /// </summary>
    private const double YawToUnits = 65536.0 / 360.0;
    private const float UnitsToYaw = 360.0f / 65536.0f;

    // --------------------------------------------------------------- encode

    /// <summary>
    /// Serializes a ghost. <paramref name="positionStep"/> is the quantization grid in metres
    /// (default 1 cm).
    /// </summary>
    public static byte[] Encode(GhostRecording recording, float positionStep = DefaultPositionStep)
    {
        if (recording == null)
        {
            throw new ArgumentNullException(nameof(recording));
        }

        if (!(positionStep >= MinStep && positionStep <= MaxStep))
        {
            throw new ArgumentOutOfRangeException(nameof(positionStep));
        }

        // Capacity guess: sample counts are exact, the rest is a safe upper bound.
        int capacity = HeaderSize + recording.SampleCount * 5 + recording.Segments.Count * 8;

        using (MemoryStream ms = new MemoryStream(capacity))
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            w.Write(MagicBytes);
            w.Write(FormatVersion);
            // Flags: none.
            w.Write((byte)0);
            w.Write(recording.SampleInterval);
            w.Write(positionStep);
            w.Write(recording.Duration);
            w.Write(recording.FinalTime);

            WriteVarUInt(w, (uint)recording.BonusEvents.Count);
            foreach (GhostBonusEvent e in recording.BonusEvents)
            {
                w.Write(e.Time);
                w.Write(e.Seconds);
            }

            WriteVarUInt(w, (uint)recording.Segments.Count);

            // Inverse computed once. With a 0.01 step, 1.234 m becomes 123.
            double inv = 1.0 / positionStep;
            foreach (GhostSegment seg in recording.Segments)
            {
                w.Write(seg.StartTime);
                WriteVarUInt(w, (uint)seg.Count);

                // Predictors restart in every segment, so each segment decodes on its own. Its
                // first sample is stored as an absolute value.
                Predictor px = new Predictor();
                Predictor py = new Predictor();
                Predictor pz = new Predictor();
                YawPredictor pyaw = new YawPredictor();

                for (int i = 0; i < seg.Count; i++)
                {
                    Vector3 p = seg.Positions[i];
                    WriteVarInt(w, px.Encode(QuantizePosition(p.x, inv)));
                    WriteVarInt(w, py.Encode(QuantizePosition(p.y, inv)));
                    WriteVarInt(w, pz.Encode(QuantizePosition(p.z, inv)));
                    WriteVarInt(w, pyaw.Encode(QuantizeYaw(seg.Yaws[i])));
                }
            }

            w.Flush();
            return ms.ToArray();
        }
    }

    // --------------------------------------------------------------- decode

    /// <summary>Reads back a ghost written by <see cref="Encode"/>. Returns false, with a warning, on anything else.</summary>
    public static bool TryDecode(byte[] data, out GhostRecording recording)
    {
        recording = null;
        if (data == null || data.Length < HeaderSize)
        {
            return Fail("file too small");
        }

        try
        {
            using (MemoryStream ms = new MemoryStream(data, false))
            using (BinaryReader r = new BinaryReader(ms))
            {
                for (int i = 0; i < MagicBytes.Length; i++)
                {
                    if (r.ReadByte() != MagicBytes[i])
                    {
                        return Fail("not a ghost file");
                    }
                }

                byte version = r.ReadByte();
                if (version != FormatVersion)
                {
                    return Fail($"unsupported version {version}");
                }

                // Flags, unused.
                r.ReadByte();

                float interval = r.ReadSingle();
                float step = r.ReadSingle();
                float duration = r.ReadSingle();
                float finalTime = r.ReadSingle();

                // Negated comparisons so that NaN also fails.
                if (!(interval >= MinInterval && interval <= MaxInterval))
                {
                    return Fail("bad sample interval");
                }
                if (!(step >= MinStep && step <= MaxStep))
                {
                    return Fail("bad position step");
                }
                if (!(duration >= 0.0f && duration <= MaxDuration))
                {
                    return Fail("bad duration");
                }
                // The final time may be negative because of bonuses, so only its size is bounded.
                if (!(Mathf.Abs(finalTime) <= MaxDuration))
                {
                    return Fail("bad final time");
                }

                ulong rawBonus = ReadVarUInt(r);
                if (rawBonus > MaxBonusEvents)
                {
                    return Fail("bad bonus event count");
                }
                // rawBonus is at most 10000 here, so the product cannot overflow. Checked before
                // the array is allocated.
                if ((long)(rawBonus * BonusEventSize) > ms.Length - ms.Position)
                {
                    return Fail("truncated file");
                }
                GhostBonusEvent[] bonusEvents = new GhostBonusEvent[rawBonus];
                // Starting at 0 means event times must be non-negative and in order, the same rule
                // GhostRecording enforces.
                float lastTime = 0.0f;
                for (int i = 0; i < (int)rawBonus; i++)
                {
                    float t = r.ReadSingle();
                    float seconds = r.ReadSingle();
                    if (!(t >= lastTime && t <= MaxDuration))
                    {
                        return Fail("bad bonus event time");
                    }
                    if (!(Mathf.Abs(seconds) <= MaxDuration))
                    {
                        return Fail("bad bonus event value");
                    }
                    lastTime = t;
                    bonusEvents[i] = new GhostBonusEvent(t, seconds);
                }

                ulong segmentCount = ReadVarUInt(r);
                if (segmentCount == 0 || segmentCount > MaxSegments)
                {
                    return Fail("bad segment count");
                }

                GhostSegment[] segments = new GhostSegment[segmentCount];
                long totalSamples = 0;
                // Starts must not go down. GhostRecording.Sample's hint walk relies on this.
                float previousStart = float.NegativeInfinity;

                for (int s = 0; s < (int)segmentCount; s++)
                {
                    float start = r.ReadSingle();
                    if (float.IsNaN(start) || float.IsInfinity(start) || start < previousStart || start > MaxDuration)
                    {
                        return Fail("bad segment start time");
                    }
                    previousStart = start;

                    ulong count = ReadVarUInt(r);
                    // The cap counts all segments together. The subtraction stays non-negative
                    // because totalSamples never passes the cap.
                    if (count == 0 || count > (ulong)(MaxTotalSamples - totalSamples))
                    {
                        return Fail("bad sample count");
                    }
                    // At 4 bytes per sample at least, a large count in a short file fails here
                    // instead of allocating.
                    if ((long)(count * MinBytesPerSample) > ms.Length - ms.Position)
                    {
                        return Fail("truncated file");
                    }
                    totalSamples += (long)count;

                    Vector3[] positions = new Vector3[count];
                    float[] yaws = new float[count];

                    Predictor px = new Predictor();
                    Predictor py = new Predictor();
                    Predictor pz = new Predictor();
                    YawPredictor pyaw = new YawPredictor();

                    for (int i = 0; i < (int)count; i++)
                    {
                        // Rebuilt in double, then scaled: grid value 123 at a 0.01 step gives 1.23
                        // m.
                        float x = (float)(px.Decode(ReadVarInt(r)) * (double)step);
                        float y = (float)(py.Decode(ReadVarInt(r)) * (double)step);
                        float z = (float)(pz.Decode(ReadVarInt(r)) * (double)step);

                        if (Mathf.Abs(x) > MaxCoordinate || Mathf.Abs(y) > MaxCoordinate || Mathf.Abs(z) > MaxCoordinate)
                        {
                            return Fail("position out of range");
                        }

                        positions[i] = new Vector3(x, y, z);
                        // Units back to degrees: 16384 gives 90.
                        yaws[i] = pyaw.Decode(ReadVarInt(r)) * UnitsToYaw;
                    }

                    segments[s] = new GhostSegment(start, positions, yaws);
                }

                // The constructor can still throw ArgumentException, which the catch below turns
                // into false.
                recording = new GhostRecording(interval, duration, finalTime, segments, bonusEvents);
                return true;
            }
        }
        catch (Exception e) when (e is EndOfStreamException || e is FormatException
                                  || e is OverflowException || e is ArgumentException)
        {
            recording = null;
            return Fail(e.Message);
        }
    }

    private static bool Fail(string reason)
    {
        Debug.LogWarning("GhostSerializer: invalid ghost data (" + reason + ").");
        return false;
    }

    // -------------------------------------------------------------- helpers

    private static long QuantizePosition(float v, double inv)
    {
        return (long)Math.Round(v * inv);
    }

    private static int QuantizeYaw(float yawDegrees)
    {
        // Repeat brings the yaw into [0, 360). A value just under 360 can round to 65536, which
        // the mask turns into 0.
        return (int)Math.Round(Mathf.Repeat(yawDegrees, 360.0f) * YawToUnits) & 0xFFFF;
    }

    private static void WriteVarUInt(BinaryWriter w, ulong v)
    {
        while (v >= 0x80)
        {
            // Low 7 bits first. A set high bit means more bytes follow, e.g. 300 is written as
            // 0xAC 0x02.
            w.Write((byte)(v | 0x80));
            v >>= 7;
        }
        w.Write((byte)v);
    }

    /// <summary>Zig-zag: small negative and positive values both give short varints.</summary>
    private static void WriteVarInt(BinaryWriter w, long v)
    {
        // Zig-zag maps 0, -1, 1, -2 to 0, 1, 2, 3.
        WriteVarUInt(w, (ulong)((v << 1) ^ (v >> 63)));
    }

    private static ulong ReadVarUInt(BinaryReader r)
    {
        ulong value = 0;
        // At most 10 bytes. A longer run throws FormatException, which TryDecode catches.
        for (int shift = 0; shift < 64; shift += 7)
        {
            byte b = r.ReadByte();
            value |= (ulong)(b & 0x7F) << shift;
            if ((b & 0x80) == 0)
            {
                return value;
            }
        }
        throw new FormatException("varint too long");
    }

    private static long ReadVarInt(BinaryReader r)
    {
        ulong u = ReadVarUInt(r);
        // Undoes the zig-zag: 3 gives -2, 2 gives 1.
        return (long)(u >> 1) ^ -(long)(u & 1);
    }

    /// <summary>Two previous samples; perfect on straight lines.</summary>
    private struct Predictor
    {
        private long _a;
        private long _b;
        private int _count;

        private long Predict()
        {
            switch (_count)
            {
                case 0: return 0;
                case 1: return _b;
                // Linear extrapolation: after 100 and 110 it predicts 120, so steady motion leaves
                // a residual of 0.
                default: return 2 * _b - _a;
            }
        }

        private void Push(long v)
        {
            _a = _b;
            _b = v;
            if (_count < 2)
            {
                _count++;
            }
        }

        public long Encode(long v)
        {
            long d = v - Predict();
            Push(v);
            return d;
        }

        public long Decode(long residual)
        {
            long v = Predict() + residual;
            Push(v);
            return v;
        }
    }

    private struct YawPredictor
    {
        private int _a;
        private int _b;
        private int _count;

        private int Predict()
        {
            switch (_count)
            {
                case 0: return 0;
                case 1: return _b;
                // Masked so the prediction stays in the 16-bit yaw range.
                default: return (2 * _b - _a) & 0xFFFF;
            }
        }

        private void Push(int v)
        {
            _a = _b;
            _b = v;
            if (_count < 2)
            {
                _count++;
            }
        }

        /// <summary>Wrapped modulo 65536 so the folded value is what the decoder rebuilds.</summary>
        public long Encode(int v)
        {
            // Folds the residual into [-32768, 32767]. Predicted 65530 and actual 10 give 16, not
            // -65520.
            short d = unchecked((short)((v - Predict()) & 0xFFFF));
            Push(v);
            return d;
        }

        public int Decode(long residual)
        {
            // The same mask wraps the sum back, so 65530 + 16 gives 10.
            int v = (int)((Predict() + residual) & 0xFFFF);
            Push(v);
            return v;
        }
    }
}
