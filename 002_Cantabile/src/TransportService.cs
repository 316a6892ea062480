/*
 * Exposes the host transport over HTTP. The Name-attributed methods report status, convert between
 * musical and real time, and drive playback and loop mode. While entered, the service subscribes
 * to four transport events and pushes an event only when the polled value differs from its cached
 * copy. GetStatus overwrites the same caches, so later events report changes relative to what that
 * request returned. OnEnter and OnClose attach and detach the same four handlers and must be
 * paired.
 */
using System;
using System.IO;
using Cantabile.Core;

internal sealed class TransportService : HttpRouter
{
    public override void OnEnter()
    {
        var host = AppHost.GetInstance();
        host.GetTransport().stateChanged.AddAction(HandlePollTransportStateChanged, 0);
        host.GetTransport().loopChanged.AddAction(HandlePollRunningChanged, 0);
        host.GetTransport().tempoChanged.AddAction(HandlePollTempoChanged, 0);
        host.GetTransport().beatChanged.AddAction(HandlePollPositionChanged, 0);
    }

    public override void OnClose()
    {
        var host = AppHost.GetInstance();
        host.GetTransport().stateChanged.RemoveAction(HandlePollTransportStateChanged);
        host.GetTransport().loopChanged.RemoveAction(HandlePollRunningChanged);
        host.GetTransport().tempoChanged.RemoveAction(HandlePollTempoChanged);
        host.GetTransport().beatChanged.RemoveAction(HandlePollPositionChanged);
    }

    TransportState _state;
    void HandlePollTransportStateChanged()
    {
        // Repeated notifications with an unchanged state send nothing; the state name is sent in
        // lower case.
        if (TransportState != _state)
        {
            _state = TransportState;
            SendEvent("TransportState", new { State = _state.ToString().ToLowerInvariant() });
        }
    }

    /// <summary>
    /// Fetched on each access, so calls reach whatever transport the host currently returns.
    /// </summary>
    TransportController HostTransport => AppHost.GetInstance().GetTransport();

    /// <summary>
    /// Starts as (-1,-1), so any first position other than that sends an event.
    /// </summary>
    TileSize _time = new TileSize(-1, -1);
    void HandlePollPositionChanged()
    {
        var position = HostTransport.GetSongPosition();
        if (position.BarsBeatsTicks != _time)
        {
            _time = position.BarsBeatsTicks;
            // Level is sent as Bar and Stride as Beat.
            SendEvent("Position", new { Bar = _time.Level, Beat = _time.Stride });
        }
    }

    double _tempo;
    void HandlePollTempoChanged()
    {
        var position = HostTransport.GetSongPosition();
        // Exact floating-point comparison, so any change in the tempo value sends an event.
        if (position.Tempo != _tempo)
        {
            _tempo = position.Tempo;
            SendEvent("Tempo", new { Tempo = _tempo });
        }
    }

    TransportState TransportState => HostTransport.GetTransportState();

    LoopMode _loopMode;
    /// <summary>
    /// -1 stands for no loop range.
    /// </summary>
    int _loopStart = -1;
    int _loopEnd = -1;
    void HandlePollRunningChanged()
    {
        // These defaults describe no loop whenever the current item is not a TransportClip or its
        // loop range is invalid.
        LoopMode lm = LoopMode.None;
        int start = -1;
        int end = -1;
        var clip = HostTransport.GetCurrentItem() as TransportClip;
        if (clip != null)
        {
            lm = clip.GetLoopMode();
            var beatInfo = HostTransport.GetBeatPosition();
            if (beatInfo.LoopRange.IsValid())
            {
                start = beatInfo.LoopRange.Start.Bar;
                end = beatInfo.LoopRange.EndBar;
            }
        }

        if ((_loopMode != lm) || (_loopStart != start) || (_loopEnd != end))
        {
            // A change in any one of mode, start or end sends all three.
            _loopMode = lm;
            _loopStart = start;
            _loopEnd = end;
            SendEvent("Loop", new     // To maintain consistency of GetStatus send whole update
            {
                State = LoopModeToString(_loopMode),
                Start = _loopStart,
                End = _loopEnd,
            });
        }
    }

    [PlaylistLabel]
    [Name("/")]
    internal object GetStatus()
    {
        // With no transport, a fixed stopped status is returned with zeros and -1 loop bounds, and
        // the caches are left alone.
        var host = HostTransport;
        if (host==null)
        {
            return new
            {
                TransportState = "stopped",
                Bar = 0,
                Beat = 0,
                Tempo = 0,
                Loop = LoopModeToString(LoopMode.None),
                LoopStart = -1,
                LoopEnd = -1,
            };
        }

        var position = host.GetSongPosition();
        var beatInfo = host.GetBeatPosition();

        // Every cache is refreshed here, so the next event handler compares against the values in
        // this response.
        _time = new TileSize(position.BarsBeatsTicks.Level, position.BarsBeatsTicks.Stride);
        _tempo = position.Tempo;
        _state = TransportState;
        // Loop mode only comes from a TransportClip; any other item, or none, gives None.
        _loopMode = (host.GetCurrentItem() as TransportClip)?.GetLoopMode() ?? LoopMode.None;

        if (beatInfo.LoopRange.IsValid())
        {
            _loopStart = beatInfo.LoopRange.Start.Bar;
            _loopEnd = beatInfo.LoopRange.EndBar;
        }
        else
        {
            _loopStart = -1;
            _loopEnd = -1;
        }

        return new
        {
            TransportState = _state.ToString().ToLowerInvariant(),
            Bar = _time.Level,
            Beat = _time.Stride,
            Tempo = _tempo,
            Loop = LoopModeToString(_loopMode),
            LoopStart = _loopStart,
            LoopEnd = _loopEnd,
        };
    }

    [SwitchToCommandDescriptor]
    [Name("/play")]
    void Play()
    {
        HostTransport.Play();
    }

    [SwitchToCommandDescriptor]
    [Name("/pause")]
    void Pause()
    {
        HostTransport.Pause();
    }

    [SwitchToCommandDescriptor]
    [Name("/stop")]
    void Stop()
    {
        HostTransport.Next();
    }

    [PlaylistLabel]
    [Name("/convertTime")]
    object ConvertTime(string musical = null, string realtime = null)
    {
        var item = HostTransport.GetCurrentItem();
        if (item == null)
            throw new InvalidOperationException("No main transport is running");

        if (musical != null)
        {
            if (!CellPosition.TryParse(musical, out var tmp))
                throw new InvalidDataException("Failed to convert bars/beats/ticks string");

            var samples = item.MusicalTimeToPosition(tmp);
            // Goes from bars/beats/ticks to samples to microseconds; dividing by 1e6 gives the
            // seconds the duration text expects.
            var real = item.PositionToMicroseconds(samples);

            return new
            {
                Musical = tmp.ToDisplayString(),
                Realtime = DurationText.ToDurationString(real / 1e6),
            };
        }
        else if (realtime!=null)
        {

            if (!DurationText.TryParseDuration(realtime, out var tmp))
                throw new InvalidDataException("Failed to convert realtime string");


            // Seconds are scaled to microseconds and truncated to a whole number, so 1.5 becomes
            // 1500000.
            var samples = item.MicrosecondsToPosition((long)(tmp * 1e6));
            var bbt = item.PositionToMusicalTime(samples);


            return new
            {
                Musical = bbt.ToDisplayString(),
                Realtime = DurationText.ToDurationString(tmp),
            };
        }
        else
        {
            throw new InvalidOperationException("Expected either a 'musical' or 'realtime' parameter"); 
        }

    }

    [SwitchToCommandDescriptor]
    [Name("/setLoopMode")]
    void SetLoopMode(string loopMode)
    {
        // Does nothing when the current item is not a TransportClip.
        var clip = HostTransport.GetCurrentItem() as TransportClip;
        if (clip != null)
        {
            clip.SetLoopMode(StringToLoopMode(loopMode));
        }
    }

    /// <summary>
    /// Maps each LoopMode to the text used in status and events; an undefined value throws.
    /// </summary>
    static string LoopModeToString(LoopMode loopMode)
    {
        switch (loopMode)
        {
            case LoopMode.None:
                return StringDecoder.GetString(1410040357);
            case LoopMode.Auto:
                return StringDecoder.GetString(1409970028);
            case LoopMode.Loop:
                return StringDecoder.GetString(1409970041);
            case LoopMode.LoopOnce:
                return StringDecoder.GetString(1409970054);
            case LoopMode.Break:
                return StringDecoder.GetString(1409969067);
            default:
                throw new ArgumentOutOfRangeException(nameof(loopMode));
        }
    }

    /// <summary>
    /// Parses a loop mode name case-insensitively by comparing the lowercased text with fixed
    /// strings; null is replaced by a default string first.
    /// </summary>
    static LoopMode StringToLoopMode(string loopMode)
    {
        if (loopMode == null)
            loopMode = StringDecoder.GetString(1409958926);

        var lower = loopMode.ToLowerInvariant();
        if (lower == StringDecoder.GetString(1410040357))
            return LoopMode.None;
        if (lower == StringDecoder.GetString(1409970028))
            return LoopMode.Auto;
        if (lower == StringDecoder.GetString(1409970041))
            return LoopMode.Loop;
        if (lower == StringDecoder.GetString(1409970071))
            return LoopMode.LoopOnce;
        if (lower == StringDecoder.GetString(1409969067))
            return LoopMode.Break;

        // Unmatched text ends the request with HTTP 400, and the rejected input is appended to the
        // message.
        throw new HttpException(400, StringDecoder.GetString(1409970080) + loopMode);
    }
}
