/*
 * Builds and tears down the audio routing for one output port. Build makes a fresh volume group
 * with one item-list owner per assignment group, optionally adds a metronome fader to each owner,
 * and hangs a channel fader into the session's master levels for every assigned output channel
 * that maps to a mixer input. The shared sink is pointed at that group and registered, and Release
 * undoes this in reverse. Gain changes go to the volume group, while SetGain scales the sink.
 */
using Cantabile;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class AudioOutputPort : AudioPort {
    /// <summary>
    /// Set only by Build when ConnectToMetronome is on, so Release knows whether to disconnect the
    /// metronome.
    /// </summary>
    private PluginSettings _metronome;
    private VolumeGroup _volumeGroup;
    /// <summary>
    /// Created once per port and reused across Build and Release cycles; only its target changes.
    /// </summary>
    private MainSink _sink = new MainSink();

    public AudioOutputPort() {
        ConnectToMetronome = true;
    }

    /// <summary>
    /// Marks every in-range output channel assigned to the given page as active and logs each one;
    /// a disabled port does nothing.
    /// </summary>
    internal void ActivateChannels(AudioDevice device, string page) {
        if (!Enabled) {
            return;
        }
        int channelIndex;
        int groupIndex = 0;
        foreach (AssignmentGroup group in GetChannels()) {
            foreach (ChannelSettings3 assignment in group.GetOrCreateAssignments(page)) {
                channelIndex = IndexParser.ParseIndex(assignment.AssignedChannel);
                if (channelIndex < 0 || channelIndex >= device.GetOutputChannels().Length) {
                    // An out-of-range index is skipped, so later assignments and groups are still
                    // highlighted.
                    continue;
                }
                device.GetOutputChannels()[channelIndex].SetActive(true);
                string message = $"{StringDecoder.GetString(1410007029)}{GetName()}{StringDecoder.GetString(1410006901)}{groupIndex}{StringDecoder.GetString(1410071983)}{group.Name}{StringDecoder.GetString(1410006923)}{channelIndex}{StringDecoder.GetString(1410071983)}{device.GetOutputChannels()[channelIndex].GetName()}{StringDecoder.GetString(1410061592)}";
                AppLogger.Log(message);
            }
            // Counts every group, even one whose assignments were all skipped, so logged indexes
            // match group positions.
            groupIndex++;
        }
    }

    public override void Build(PerformanceSession session) {
        _volumeGroup = new VolumeGroup();
        _volumeGroup.SetName(GetName());
        _volumeGroup.SetVolume(GetGain());
        _sink.SetTarget(_volumeGroup);
        _sink.SetName(GetName());
        int groupIndex;
        ItemListOwner owner;
        int channelIndex, inputIndex;
        AudioDevice.Channel[] nodes = session.GetCurrentAudioDevice().GetOutputChannels();
        groupIndex = 0;
        ChannelFader fader;
        foreach (AssignmentGroup group in GetChannels()) {
            // Each owner's position in the volume group equals its group's position.
            owner = new ItemListOwner();
            owner.SetName(_volumeGroup.GetName());
            _volumeGroup.GetItems().Add(owner);
            if (ConnectToMetronome) {
                _metronome = session.GetMetronome();
                owner.GetItems().Add(new ChannelFader(session.GetMetronome(), 0, 1f));
            }
            // Assignments here are keyed by the current audio driver's key rather than by a page
            // name.
            foreach (ChannelSettings3 assignment in group.GetOrCreateAssignments(session.GetAudioDriver().Key())) {
                channelIndex = IndexParser.ParseIndex(assignment.AssignedChannel);
                if (channelIndex >= 0 && channelIndex < nodes.Length) {
                    inputIndex = session.GetCurrentAudioDevice().GetOutputChannels()[channelIndex].GetMixerIndex();
                    // A negative mixer index means the channel has no master-level input, so no
                    // fader is added.
                    if (inputIndex >= 0) {
                        string message = $"{StringDecoder.GetString(1410007029)}{GetName()}{StringDecoder.GetString(1410006901)}{groupIndex}{StringDecoder.GetString(1410071983)}{group.Name}{StringDecoder.GetString(1410006998)}{inputIndex}";
                        AppLogger.Log(message);
                        // Count - 1 is the index of the owner just added; for the third group,
                        // Count is 3, giving index 2.
                        ChannelFader newFader = new ChannelFader(_volumeGroup, _volumeGroup.GetItems().Count - 1, assignment.MixLevel);
                        newFader.SetTrim(1f);
                        newFader.SetSoloed(RespondsToMasterGain);
                        newFader.SetMonitored(RespondsToSongGain);
                        fader = newFader;
                        session.GetMasterLevels().GetItems()[inputIndex].GetItems().Add(fader);
                    }
                }
            }
            groupIndex++;
        }
        // Registered only after the whole graph exists.
        _sink.Register();
    }

    protected override void OnGainChanged() {
        // Before Build or after Release the group is null, so only the base handling runs.
        if (_volumeGroup != null) {
            _volumeGroup.SetVolume(GetGain());
        }
        base.OnGainChanged();
    }

    public override void Release() {
        // Calling Release before Build, or twice, returns without doing anything.
        if (_volumeGroup == null) {
            return;
        }
        _sink.Unregister();
        if (_metronome != null) {
            _volumeGroup.Disconnect(_metronome);
        }
        // Throws if any owner still holds items after the metronome is disconnected, and the group
        // is then not disposed.
        if (_volumeGroup.GetItems().Any(owner => owner.GetItems().Count != 0)) {
            throw new InvalidOperationException(StringDecoder.GetString(1410006546));
        }
        _volumeGroup.Dispose();
        _volumeGroup = null;
        // The sink itself is kept for the next Build.
        _sink.SetTarget(null);
    }

    public VolumeGroup GetRoutingGraph() {
        return _volumeGroup;
    }

    public override IAudioBuffer GetMixer() {
        return _sink;
    }

    public override void SetGain(float masterGain, float songGain) {
        // With RespondsToMasterGain on, RespondsToSongGain off, master 0.5 and song 0.8, the scale
        // is 0.5 × 1 = 0.5.
        _sink.SetScale((RespondsToMasterGain ? masterGain : 1f) * (RespondsToSongGain ? songGain : 1f));
    }

    public override IIndexedHandle GetMainTrack() {
        return _volumeGroup;
    }
}
