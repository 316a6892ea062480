using Cantabile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Builds this port's audio graph: a main volume group fed through the sink, plus an optional
/// loopback chain. Build creates the graph and Release tears it down. The sink object is created
/// once and reused by every build.
/// </summary>
public sealed class PlaybackTrackBuilder : AudioPort
{
    private VolumeGroup mainGroup;
    private VolumeGroup loopbackGroup;
    private ForwardingWrapper loopbackWrapper;
    private LinkedSourceNode loopbackSource;
    private MainSink sink = new MainSink();

    public PlaybackTrackBuilder()
    {
    }

    /// <summary>
    /// Marks the input channels assigned under the driver key as active. Nothing is marked when the
    /// port is disabled. groupIndex counts assignment groups and is used only in the log text.
    /// </summary>
    internal void ActivateChannels(AudioDevice device, string key)
    {
        if (!Enabled)
            return;

        int groupIndex = 0;
        foreach (AssignmentGroup group in GetChannels())
        {
            foreach (ChannelSettings3 assignment in group.GetOrCreateAssignments(key))
            {
                int channelIndex = IndexParser.ParseIndex(assignment.AssignedChannel);
                // An unparsable or out-of-range channel is skipped, so later assignments and
                // groups are still highlighted.
                if (channelIndex < 0 || channelIndex >= device.GetInputChannels().Length)
                    continue;

                device.GetInputChannels()[channelIndex].SetActive(true);

                AppLogger.Log(StringDecoder.GetString(1410006872) + GetName()
                    + StringDecoder.GetString(1410006901) + groupIndex
                    + StringDecoder.GetString(1410071983) + group.Name
                    + StringDecoder.GetString(1410006923) + channelIndex
                    + StringDecoder.GetString(1410071983) + device.GetInputChannels()[channelIndex].GetName()
                    + StringDecoder.GetString(1410061592));
            }
            groupIndex++;
        }
    }

    /// <summary>
    /// Each call creates a new main group, and loopback nodes when enabled. Gain and levels are
    /// taken from the port and the session at that moment.
    /// </summary>
    public override void Build(PerformanceSession session)
    {
        var group = new VolumeGroup();
        group.SetName(GetName());
        group.SetVolume(GetGain());
        group.SetFaderLevel(session.GetMasterInputGain());
        group.SetMasterLevel(session.GetMasterInputGainFallback());
        mainGroup = group;

        // The loopback chain is a group inside a forwarding wrapper, fed by a linked source that
        // targets the wrapper. All three share one name.
        if (EnableLoopback)
        {
            var loopGroup = new VolumeGroup();
            loopGroup.SetName(GetName() + StringDecoder.GetString(1410006952));
            loopbackGroup = loopGroup;

            var wrapper = new ForwardingWrapper();
            wrapper.SetName(GetName() + StringDecoder.GetString(1410006952));
            wrapper.SetInner(loopbackGroup);
            loopbackWrapper = wrapper;

            var linkedSource = new LinkedSourceNode();
            linkedSource.SetName(GetName() + StringDecoder.GetString(1410006952));
            linkedSource.SetLinkedTarget(loopbackWrapper);
            loopbackSource = linkedSource;
        }

        sink.SetTarget(mainGroup);
        sink.SetName(GetName());

        // This array is used only for the bounds check. The mixer index below is read from the
        // device again.
        var channels = session.GetCurrentAudioDevice().GetInputChannels();
        int loopbackIndex = 0;
        int groupIndex = 0;
        foreach (AssignmentGroup assignmentGroup in GetChannels())
        {
            // One owner per assignment group, named after the main group. It is added to the main
            // group even if it ends up with no faders.
            var owner = new ItemListOwner();
            owner.SetName(mainGroup.GetName());

            foreach (ChannelSettings3 assignment in assignmentGroup.GetOrCreateAssignments(session.GetAudioDriver().Key()))
            {
                int channelIndex = IndexParser.ParseIndex(assignment.AssignedChannel);
                // A bad channel index returns early. The sink and loopback wrapper are then never
                // registered for this build.
                if (channelIndex < 0 || channelIndex >= channels.Length)
                    return;

                int mixerIndex = session.GetCurrentAudioDevice().GetInputChannels()[channelIndex].GetMixerIndex();
                // A channel without a mixer index (negative) adds no fader and does not stop the
                // build.
                if (mixerIndex >= 0)
                {
                    AppLogger.Log(StringDecoder.GetString(1410006968) + GetName()
                        + StringDecoder.GetString(1410006901) + groupIndex
                        + StringDecoder.GetString(1410071983) + assignmentGroup.Name
                        + StringDecoder.GetString(1410006998) + mixerIndex);

                    var items = owner.GetItems();
                    var fader = new ChannelFader(session.GetMasterMeter(), mixerIndex, assignment.MixLevel);
                    fader.SetTrim(1f);
                    fader.SetSoloed(RespondsToMasterGain);
                    fader.SetMonitored(RespondsToSongGain);
                    items.Add(fader);
                }
            }

            // The metronome fader, at channel 0 and unity level, is added once per assignment
            // group.
            if (ConnectToMetronome)
            {
                var items = owner.GetItems();
                var fader = new ChannelFader(session.GetMetronome(), 0, 1f);
                fader.SetTrim(1f);
                items.Add(fader);
            }

            if (EnableLoopback)
            {
                var items = owner.GetItems();
                // Each assignment group gets its own loopback channel, numbered 0, 1, 2 in group
                // order. A matching empty owner is added to the loopback group so its item count
                // matches that index.
                var fader = new ChannelFader(loopbackSource, loopbackIndex++, 1f);
                fader.SetTrim(1f);
                items.Add(fader);
                loopbackGroup.GetItems().Add(new ItemListOwner());
            }

            mainGroup.GetItems().Add(owner);
            groupIndex++;
        }

        // Registration comes last, after every group and fader is attached.
        sink.Register();
        // The wrapper exists only when loopback was built, hence the null check.
        loopbackWrapper?.Register();
    }

    /// <summary>
    /// The sink survives Release and is only detached from its target, so the next Build can reuse
    /// it.
    /// </summary>
    public override void Release()
    {
        // Unregistering comes before the graph references are cleared, the reverse of Build.
        sink.Unregister();
        loopbackWrapper?.Unregister();
        sink.SetTarget(null);
        mainGroup = null;
        loopbackWrapper = null;
        loopbackGroup = null;
        loopbackSource = null;
    }

    /// <summary>
    /// Before Build or after Release there is no group, and the call does nothing. Build sets these
    /// levels from the session itself.
    /// </summary>
    public void SetTrackGains(float faderLevel, float masterLevel)
    {
        if (mainGroup != null)
        {
            mainGroup.SetFaderLevel(faderLevel);
            mainGroup.SetMasterLevel(masterLevel);
        }
    }

    /// <summary>
    /// The live group gets the new gain first. With no graph, the next Build picks the gain up
    /// through GetGain.
    /// </summary>
    protected override void OnGainChanged()
    {
        if (mainGroup != null)
        {
            mainGroup.SetVolume(GetGain());
        }
        base.OnGainChanged();
    }

    /// <summary>
    /// Returns null whenever loopback is off, even if a group from an earlier build is still held.
    /// </summary>
    public VolumeGroup GetLoopbackTrack()
    {
        if (!EnableLoopback)
            return null;
        return loopbackGroup;
    }

    public IIndexedHandle GetTrack()
    {
        return mainGroup;
    }

    /// <summary>
    /// Returns the sink even before Build, but it has a target only between Build and Release.
    /// </summary>
    public override IAudioBuffer GetMixer()
    {
        return sink;
    }

    public override void SetGain(float masterGain, float songGain)
    {
        // Each gain is replaced with 1 when the port doesn't respond to it. For example, master
        // 0.5 and song 0.8 with only master response gives 0.5.
        sink.SetScale((RespondsToMasterGain ? masterGain : 1f) * (RespondsToSongGain ? songGain : 1f));
    }

    /// <summary>
    /// Same group as GetTrack. It is null outside Build to Release.
    /// </summary>
    public override IIndexedHandle GetMainTrack()
    {
        return mainGroup;
    }
}
