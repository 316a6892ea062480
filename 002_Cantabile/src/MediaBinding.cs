/*
 * Links a media track to its playback engine and keeps the engine in step with the track. Create
 * picks an audio or MIDI subclass from the track's media type, and that subclass supplies the
 * engine and the track. Attach names the engine, registers its handle with the profiler,
 * subscribes to track changes and to the global transpose, then pushes each current value once;
 * Detach reverses this and clears the host. The marker methods seek the engine's owner to
 * positions taken from the track's markers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Cantabile.Core;

public abstract class MediaBinding
{
    private MediaPlayerRack.PlaybackHost _host;
    private nint _sessionHandle;

    public abstract TransportClip GetEngine();

    public abstract MediaTrack GetStream();

    internal MediaBinding(MediaPlayerRack.PlaybackHost host)
    {
        _host = host;
    }

    internal static MediaBinding Create(MediaPlayerRack.PlaybackHost host, MediaTrack track)
    {
        // A null track, or any media type other than audio and MIDI, yields null rather than a
        // binding.
        if (track == null)
            return null;

        if (track.GetMediaType() == MediaKind.Audio)
            return new MixerSendBinding(host, track);

        if (track.GetMediaType() == MediaKind.Midi)
            return new PlaybackChannel(host, track);

        return null;
    }

    internal MediaPlayerRack.PlaybackHost GetOwner()
    {
        return _host;
    }

    internal virtual void Attach()
    {
        GetEngine().SetName(_host.GetOwner().GetTitle());
        _sessionHandle = GetEngine().GetHandle3();
        ProfilerReader.RegisterSession(_sessionHandle, _host.GetOwner());

        GetStream().AddRangeChangedHandler(OnRangeChanged);
        GetStream().AddLoopCountChangedHandler(OnLoopCountChanged);
        GetStream().AddViewChangedHandler(OnLoopRangesChanged);

        // Runs each handler once so the engine starts with the track's current range, loop count
        // and loop segments instead of waiting for the first change.
        OnRangeChanged();
        OnLoopCountChanged();
        OnLoopRangesChanged();

        if (!GetStream().GetIgnoreGlobalTranspose())
            ChangeNotifier.Instance.AddChangedHandler(OnGlobalTransposeChanged);
        // Called even when the track ignores the global transpose, so the track's own transpose is
        // still applied.
        OnGlobalTransposeChanged();
    }

    internal virtual Task AttachAsync()
    {
        return Task.CompletedTask;
    }

    internal virtual void Detach()
    {
        GetStream().RemoveRangeChangedHandler(OnRangeChanged);
        GetStream().RemoveLoopCountChangedHandler(OnLoopCountChanged);
        GetStream().RemoveViewChangedHandler(OnLoopRangesChanged);

        if (!GetStream().GetIgnoreGlobalTranspose())
            ChangeNotifier.Instance.RemoveChangedHandler(OnGlobalTransposeChanged);

        if (_sessionHandle != IntPtr.Zero)
        {
            ProfilerReader.UnregisterSession(_sessionHandle);
            _sessionHandle = IntPtr.Zero;
        }

        // After this, GetOwner returns null.
        _host = null;
    }

    private void OnGlobalTransposeChanged()
    {
        SetIndex(GetCurrentIndex());
    }

    private void OnRangeChanged()
    {
        if (GetEngine() != null)
            GetEngine().SetLoop(GetStream().GetStartPosition(), GetStream().GetEndPosition());
    }

    private void OnLoopCountChanged()
    {
        if (GetEngine() != null)
            GetEngine().SetSpeed(GetStream().GetLoopCount());
    }

    private void OnLoopRangesChanged()
    {
        if (GetEngine() == null)
            return;

        // Segments are rebuilt from scratch in ascending start order and only then committed.
        GetEngine().ClearSegments();
        foreach (var loop in GetStream().GetLoopRanges().OrderBy(x => x.GetStartPosition()))
        {
            GetEngine().AddSegment(loop.GetStartPosition(), loop.GetEndPosition(), loop.GetLoopCount());
        }
        GetEngine().CommitSegments();
    }

    public virtual IAudioBuffer CreateView()
    {
        return null;
    }

    public virtual Func<IndicatorState> GetFactory()
    {
        return null;
    }

    public virtual void SetGain(float gain)
    {
    }

    public virtual void SetPan(float pan)
    {
    }

    public virtual void SetIndex(int index)
    {
    }

    public virtual void SetResendControllers(bool value)
    {
    }

    public int GetCurrentIndex()
    {
        if (GetStream().GetIgnoreGlobalTranspose())
            return GetStream().GetTranspose();

        // Example: a global value of 2 and a track transpose of -1 give 1; with the global value
        // ignored, the result is -1.
        return ChangeNotifier.Instance.GetCurrentValue() + GetStream().GetTranspose();
    }

    public void SelectNextItem()
    {
        long position = GetEngine().GetPosition();
        var marker = GetStream().GetMarkers()
            .Where(x => x.GetPosition() > position)
            .OrderBy(x => x.GetPosition())
            .FirstOrDefault();
        if (marker != null)
            SelectItem(marker);
    }

    public void SelectPreviousItem()
    {
        long position = GetEngine().GetPosition();

        // While playing, the search point moves back half a second, clamped at zero, so a press
        // just after passing a marker goes to the one before it: at 10.3 s, past a marker at 10 s,
        // the search starts at 9.8 s.
        if (GetEngine().GetTransportState() == TransportState.Playing)
        {
            long time = GetEngine().PositionToMicroseconds(position);
            time -= 500000L;
            if (time < 0L)
                time = 0L;
            position = GetEngine().MicrosecondsToPosition(time);
        }

        // Only markers strictly before the search point count; with none, playback seeks to the
        // start.
        var marker = GetStream().GetMarkers()
            .Where(x => x.GetPosition() < position)
            .OrderByDescending(x => x.GetPosition())
            .FirstOrDefault();
        if (marker != null)
        {
            SelectItem(marker);
            return;
        }

        GetEngine().GetOwner().SeekTo(0L);
    }

    public void SelectByIndex(int number)
    {
        var marker = GetStream().GetMarkers().FirstOrDefault(x => x.GetNumber() == number);
        if (marker != null)
            SelectItem(marker);

        // Number 0 with no matching marker seeks to the start; any other missing number does
        // nothing.
        if (marker == null && number == 0)
            GetEngine().GetOwner().SeekTo(0L);
    }

    public void SelectItem(NamedMarker marker)
    {
        GetEngine().GetOwner().SeekTo(marker.GetPosition());
    }
}
