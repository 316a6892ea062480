/*
 * Decides on each call whether a processing state is settled and lists the reasons it is not.
 * State carries across calls. While the clock runs and no other reason holds, the gate tracks the
 * sample where the current subdivision began and counts whole multiples of Beat since then,
 * requiring requiredCycles of them. With checkLength, it also records the length when tracking
 * starts and requires the length to grow past it.
 */
using System;
using System.Collections.Generic;

internal sealed class RecordingGate
{
    private bool _tracking;
    private int _trackedSubdivision;
    private long _startSample;
    private bool _lengthTracking;
    private long _trackedLength;

    public RecordingGate()
    {
    }

    public EngineStatus Evaluate(in ProcessingState state, int requiredCycles, bool checkLength)
    {
        if (requiredCycles < 0)
        {
            throw new ArgumentOutOfRangeException(StringDecoder.GetString(1409896580), requiredCycles, StringDecoder.GetString(1409896593));
        }

        SongPosition position = state.Position;
        // Beat must be positive because it is the divisor below. Without a clock, the quiet count
        // stays 0 and no wait reason is added.
        bool running = state.HasClock && position.Beat > 0;
        var reasons = new List<string>();

        if (state.IsPlaying)
        {
            reasons.Add(StringDecoder.GetString(1409896626));
        }
        if (!state.IsRecording)
        {
            reasons.Add(StringDecoder.GetString(1409896639));
        }
        if (running)
        {
            if (state.IsSoloed)
            {
                reasons.Add(StringDecoder.GetString(1409896655));
            }
            if (position.Tick != position.Subdivision)
            {
                reasons.Add(StringDecoder.GetString(1409896673));
            }
        }
        if (checkLength && state.IsLooping)
        {
            reasons.Add(StringDecoder.GetString(1409896688));
        }

        bool clear = reasons.Count == 0;
        bool restarted = false;
        if (!running || !clear)
        {
            _tracking = false;
        }
        else if (!_tracking || _trackedSubdivision != position.Subdivision || position.SamplePosition < _startSample)
        {
            _tracking = true;
            _trackedSubdivision = position.Subdivision;
            _startSample = position.SamplePosition;
            restarted = true;
        }

        // With start 1000, position 5096 and Beat 1024, (5096 - 1000) / 1024 gives 4 cycles. If
        // requiredCycles is 5, the wait reason is added.
        long quietCycles = _tracking ? (position.SamplePosition - _startSample) / position.Beat : 0L;
        if (running && clear && quietCycles < requiredCycles)
        {
            reasons.Add(StringDecoder.GetString(1409897217));
        }

        if (!checkLength || !clear)
        {
            _lengthTracking = false;
        }
        else if (!_lengthTracking || restarted)
        {
            _lengthTracking = true;
            _trackedLength = state.Length;
        }

        // The length must exceed the value recorded at the last restart. Once every check passes,
        // length tracking turns off so the next call records the length again.
        if (checkLength && clear && state.Length <= _trackedLength)
        {
            reasons.Add(StringDecoder.GetString(1409897228));
        }

        if (checkLength && reasons.Count == 0)
        {
            _lengthTracking = false;
        }

        return new EngineStatus
        {
            Settled = reasons.Count == 0,
            Pending = reasons,
            Cycles = requiredCycles,
            QuietCycles = quietCycles,
            EngineStarted = state.HasClock,
            SampleIndex = position.SamplePosition,
            BufferSize = position.Beat,
            PlanGenerationRequested = position.Tick,
            PlanGenerationActive = position.Subdivision,
            UiActive = checkLength,
            UiIdleCount = state.Length,
        };
    }
}
