/*
 * Represents one MIDI channel strip that a rack opens and closes, answering the audio device,
 * aliased channel and search interfaces from its own fields. Its MidiFilter sits at the centre:
 * the search lookup wraps it, and each session from Open links it into a chain of input node,
 * optional loopback source, filter and item host, then registers the host. Close releases that
 * session and clears it, so it expects a session opened earlier.
 */
using System;
using System.Collections.Generic;
using Topten.JsonKit;

public sealed class ChannelStrip : PatchEndpoint, IAliasedChannel, IAudioDevice, ISearchable, INamedItem
{
    ushort channelMask;
    FallbackLookup lookup;
    ChannelSession session;
    bool enabled = true;

    /// <summary>
    /// KeepInstance makes loading fill this existing filter instead of replacing it, so the lookup
    /// built in the constructor and any open session keep seeing the loaded settings.
    /// </summary>
    [Json("midiFilter", KeepInstance = true)]
    MidiFilter midiFilter = new MidiFilter();

    public ChannelStrip()
    {
        lookup = new FallbackLookup(midiFilter);
    }

    bool IAudioDevice.Enabled
    {
        get => enabled;
        set => enabled = value;
    }

    bool IAudioDevice.Default
    {
        // Default has no meaning for a channel strip; reading or writing it throws.
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    bool IAudioDevice.ConnectToMetronome
    {
        // A MIDI channel carries no metronome sound.
        get => false;
        set { }
    }

    string IAudioDevice.GetName()
    {
        return Name;
    }

    void IAudioDevice.SetName(string value)
    {
        Name = value;
    }

    ushort IAliasedChannel.ChannelMask
    {
        get => channelMask;
        set => channelMask = value;
    }

    List<string> IAliasedChannel.GetAliasList(object owner)
    {
        // Aliases are exposed only as the single string through IAudioDevice.Aliases; the
        // per-owner list form throws.
        throw new NotSupportedException();
    }

    void IAliasedChannel.SetAliasList(object owner, List<string> aliases)
    {
        throw new NotSupportedException();
    }

    string IAudioDevice.Aliases
    {
        get => Aliases;
        set => Aliases = value;
    }

    bool IAliasedChannel.IsInput()
    {
        return IsInput;
    }

    MidiFilter IAliasedChannel.GetMidiFilter()
    {
        return midiFilter;
    }

    // Get the open session, if any
    internal ChannelSession GetState()
    {
        return session;
    }

    IEnumerable<string> ISearchable.GetNames()
    {
        // The search interface maps onto the lookup: names are its status lines, the count is its
        // priority, and BeginQuery returns a subscription token that EndQuery hands back to
        // unsubscribe.
        return lookup.GetStatusLines();
    }

    int ISearchable.GetCount()
    {
        return lookup.GetPriority();
    }

    object ISearchable.BeginQuery(int key, Action<MidiMessage> callback)
    {
        return lookup.Subscribe(key, callback);
    }

    void ISearchable.EndQuery(object token)
    {
        lookup.Unsubscribe(token);
    }

    // Open a session bound to the rack's ports
    internal void Open(AudioMidiRack.PortBinder binder)
    {
        session = new ChannelSession(this, binder);
    }

    // Close the current session
    internal void Close()
    {
        // Release unregisters the item host and any loopback port; clearing the field then makes
        // GetState return null until the next Open.
        session.Release();
        session = null;
    }

    internal sealed class ChannelSession
    {
        ChannelStrip owner;
        AudioMidiRack.PortBinder binder;
        MidiOutputNode loopbackNode;
        LoopbackPort loopbackPort;
        LinkedSourceNode linkedSource;
        MidiOutputNode inputNode;
        MidiFilter midiFilter;
        ObservableItemHost itemHost;

        public ChannelSession(ChannelStrip owner, AudioMidiRack.PortBinder binder)
        {
            this.owner = owner;
            this.binder = binder;

            inputNode = new MidiOutputNode();
            inputNode.SetName(this.owner.GetDisplayName());
            inputNode.GetOrCreateChild();

            // Only an input strip with loopback enabled builds the loopback chain; otherwise its
            // three fields stay null and GetLoopbackChain returns null.
            if (owner.IsInput && owner.EnableLoopback)
            {
                loopbackNode = new MidiOutputNode();
                loopbackNode.SetName(this.owner.GetDisplayName() + StringDecoder.GetString(1409934419));
                loopbackNode.GetOrCreateChild();

                loopbackPort = new LoopbackPort();
                loopbackPort.SetHandle(loopbackNode);

                linkedSource = new LinkedSourceNode();
                linkedSource.SetLinkedSource(loopbackPort);

                inputNode.GetChildren().Add(linkedSource);
            }

            // The session shares the owner's filter object rather than a copy, so filter changes
            // apply to the live chain.
            midiFilter = this.owner.midiFilter;
            inputNode.GetChildren().Add(midiFilter);
            midiFilter.SetName(this.owner.GetDisplayName());

            itemHost = new ObservableItemHost(false);
            itemHost.SetParentItem(midiFilter);
            itemHost.SetName(this.owner.GetDisplayName());

            // Registration comes last, after every node is wired; Release undoes it in the same
            // order, host first.
            itemHost.Register();
            loopbackPort?.Register();
        }

        public void Release()
        {
            itemHost.Unregister();
            loopbackPort?.Unregister();
        }

        public IHandleSource GetProcessor()
        {
            return itemHost;
        }

        public ObservableItemHost GetProcessorNode()
        {
            return itemHost;
        }

        public MidiOutputNode GetInputChain()
        {
            return inputNode;
        }

        public MidiOutputNode GetLoopbackChain()
        {
            return loopbackNode;
        }

        public IndicatorState GetOutputSource()
        {
            return inputNode.GetPort();
        }
    }
}
