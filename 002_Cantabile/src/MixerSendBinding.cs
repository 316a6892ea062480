/*
 * Binds one media track into the rack's audio graph. A native clip plays the track's file, and a
 * MainSink wraps the clip and serves as the audio view. Attach creates one ChannelFader per usable
 * port assignment, each feeding the sink into a port channel. Gain is applied on the sink as gain
 * times track gain, and pan on the clip as value times track speed. Detach undoes Attach and
 * disposes the clip, after which _clip is null for SetPan and SetIndex.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class MixerSendBinding : MediaBinding
{
    public MixerSendBinding(MediaPlayerRack.PlaybackHost host, MediaTrack track) : base(host)
    {
        _track = track;
        _clip = new NativeWrapper(track.GetFileName());

        if (track.GetTimeSignature().HasValue)
            _clip.SetMixMatrix(track.GetTimeSignature().Value);

        if (track.GetTempo().HasValue)
            _clip.SetTempo(track.GetTempo().Value);

        // Pan starts at the owner's step gain times the track speed, and the sink scale at the
        // owner's gain times the track gain: the same products that SetPan and SetGain later build
        // from their arguments.
        _clip.SetPan(host.GetOwner().GetStepGain() * track.GetSpeed());
        _clip.SetChannelCount(GetCurrentIndex());

        _sink = new MainSink();
        _sink.SetName(StringDecoder.GetString(1409935815));
        _sink.SetTarget(_clip);
        _sink.SetScale(host.GetOwner().Gain * _track.GetGain());
    }

    MainSink _sink;
    MediaTrack _track;
    NativeWrapper _clip;
    List<ChannelFader> _faders = new List<ChannelFader>();

    public override TransportClip GetEngine()
    {
        return _clip;
    }

    public override MediaTrack GetStream()
    {
        return _track;
    }

    internal override void Attach()
    {
        foreach (var route in _track.AudioPortAssignments)
        {
            // Skip channels the clip doesn't have
            if (route.SourceChannel < 0 || route.SourceChannel >= _clip.GetIndex())
                continue;

            // Find the target port
            var port = GetOwner().GetOwner().GetAudioPorts().FirstOrDefault(x => x.GetName() == route.PortName);
            if (port == null)
                continue;

            var group = GetOwner().FindAudioPortTarget(port);
            if (group == null)
                continue;

            // Find the target channel
            var channel = port.GetChannels().FirstOrDefault(x => x.Name == route.PortChannel);
            if (channel == null)
                continue;

            int channelIndex = port.GetChannels().IndexOf(channel);

            // Create the fader feeding that channel
            var fader = new ChannelFader();
            fader.SetSlot(route.SourceChannel);
            fader.SetFadePlacement(route.FadePlacement);
            fader.SetPanPlacement(route.PanPlacement);
            fader.SetSource(_sink);
            // The fader volume is the route mix level; the track gain is applied on the sink.
            fader.SetVolume(route.MixLevel);
            fader.SetTrim(1f);

            // The fader goes into the group item at the matched channel's position in the port's
            // channel list. It is also remembered, so Detach can remove it from whatever
            // GetDestination returns.
            group.GetItems()[channelIndex].GetItems().Add(fader);
            _faders.Add(fader);
        }

        _sink.Register();
        base.Attach();
    }

    internal override void Detach()
    {
        foreach (var fader in _faders)
        {
            fader.GetDestination().GetItems().Remove(fader);
        }

        // The sink is unregistered before the clip is disposed, the reverse of Attach, which
        // registers the sink only after all faders exist.
        _sink.Unregister();
        _clip.Dispose();
        _clip = null;
        base.Detach();
    }

    public override IAudioBuffer CreateView()
    {
        return _sink;
    }

    /// <summary>
    /// The scale is rebuilt from the new gain and the track's own gain, so the track gain always
    /// stays a factor.
    /// </summary>
    public override void SetGain(float gain)
    {
        _sink.SetScale(gain * _track.GetGain());
    }

    public override void SetPan(float value)
    {
        _clip.SetPan(value * _track.GetSpeed());
    }

    public override void SetIndex(int index)
    {
        _clip.SetChannelCount(index);
    }
}
