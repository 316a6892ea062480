/*
 * Exposes a named channel list as an audio endpoint and, while attached, builds the audio graph
 * that carries it. Attach creates a nested ChannelRouter, which turns the current Channels into
 * volume-group items and registers its main group, main sink and optional loopback wrapper. Detach
 * unregisters them and drops the router. The volume is kept on the endpoint, so it survives a
 * detach and is applied again on the next Connect.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class ChannelRouting2 : PatchEndpoint, INodeTree, IAudioDevice
{
    private ChannelRouter _router;
    private List<NamedItem3> _channels = new List<NamedItem3>();
    private float _volume = 1f;

    public ChannelRouting2()
    {
    }

    /// <summary>
    /// Stores the value first so that a router built later starts at it; with no router attached,
    /// only the stored value changes.
    /// </summary>
    public void SetVolume(float volume)
    {
        _volume = volume;
        _router?.SetVolume(volume);
    }

    [Json("channels")]
    public List<NamedItem3> Channels
    {
        get { return _channels; }
        set { _channels = value; }
    }

    internal ChannelRouter GetRouter()
    {
        return _router;
    }

    /// <summary>
    /// Channels is read only inside Connect, so channel edits made after attaching reach the graph
    /// only after a Detach and a new Attach.
    /// </summary>
    internal void Attach(AudioMidiRack.PortBinder binder)
    {
        _router = new ChannelRouter(this, binder);
        _router.Connect();
    }

    internal void Detach()
    {
        _router.Disconnect();
        _router = null;
    }

    /// <summary>
    /// The device always reports enabled, not default and not on the metronome; these setters
    /// discard what they are given.
    /// </summary>
    bool IAudioDevice.Enabled
    {
        get { return true; }
        set { }
    }

    bool IAudioDevice.Default
    {
        get { return false; }
        set { }
    }

    bool IAudioDevice.ConnectToMetronome
    {
        get { return false; }
        set { }
    }

    string IAudioDevice.GetName()
    {
        return Name;
    }

    void IAudioDevice.SetName(string name)
    {
        Name = name;
    }

    string IAudioDevice.Aliases
    {
        get { return Aliases; }
        set { Aliases = value; }
    }

    bool INodeTree.IsInput()
    {
        return IsInput;
    }

    IEnumerable<INamedNode> INodeTree.GetNodes()
    {
        return Channels;
    }

    void INodeTree.SetNodes(IEnumerable<INamedNode> nodes)
    {
        // Cast throws InvalidCastException if any node is not a NamedItem3.
        Channels = nodes.Cast<NamedItem3>().ToList();
    }

    INamedNode INodeTree.GetRootNode()
    {
        return new NamedItem3();
    }

    internal sealed class ChannelRouter
    {
        private VolumeGroup _loopbackGroup;
        private ForwardingWrapper _loopbackWrapper;
        private LinkedSourceNode _loopbackSource;
        private VolumeGroup _mainGroup;
        private MainSink _mainSink;
        private ChannelRouting2 _owner;
        private AudioMidiRack.PortBinder _binder;

        public ChannelRouter(ChannelRouting2 owner, AudioMidiRack.PortBinder binder)
        {
            _owner = owner;
            _binder = binder;
            _mainGroup = new VolumeGroup();

            var sink = new MainSink();
            sink.SetTarget(_mainGroup);
            _mainSink = sink;

            // Loopback objects exist only for an input endpoint with loopback on; otherwise the
            // three loopback fields stay null, which Connect and Disconnect test for.
            if (_owner.IsInput && _owner.EnableLoopback)
            {
                _loopbackGroup = new VolumeGroup();

                var wrapper = new ForwardingWrapper();
                wrapper.SetInner(_loopbackGroup);
                _loopbackWrapper = wrapper;

                var source = new LinkedSourceNode();
                source.SetLinkedTarget(_loopbackWrapper);
                _loopbackSource = source;
            }
        }

        public void Connect()
        {
            int index = 0;
            // Each channel gets one item list in the main group. With loopback, it also gets an
            // empty list in the loopback group and an active unity-trim fader reading the loopback
            // source at the channel's position; two channels give faders with indexes 0 and 1.
            foreach (var channel in _owner.Channels)
            {
                var list = new ItemListOwner();
                _mainGroup.GetItems().Add(list);

                if (_loopbackSource != null)
                {
                    _loopbackGroup.GetItems().Add(new ItemListOwner());

                    ObservableList<ChannelFader> faders = list.GetItems();
                    var fader = new ChannelFader(_loopbackSource, index++, 1f);
                    fader.SetTrim(1f);
                    fader.SetActive(true);
                    faders.Add(fader);
                }
            }

            _mainGroup.SetName(_owner.GetDisplayName());
            _mainSink.SetName(_owner.GetDisplayName());

            if (_owner.IsInput && _owner.EnableLoopback)
            {
                _loopbackWrapper.SetName(_owner.GetDisplayName() + StringDecoder.GetString(1409934419));
                _loopbackGroup.SetName(_owner.GetDisplayName() + StringDecoder.GetString(1409934419));
            }

            // Applies the volume stored on the endpoint before registering.
            _mainGroup.SetVolume(_owner._volume);

            _mainGroup.Register();
            _mainSink.Register();
            _loopbackWrapper?.Register();
        }

        public void Disconnect()
        {
            _mainGroup.Unregister();
            _mainSink.Unregister();
            _loopbackWrapper?.Unregister();
        }

        public void SetVolume(float volume)
        {
            _mainGroup.SetVolume(volume);
        }

        public VolumeGroup GetMainBus()
        {
            return _mainGroup;
        }

        public VolumeGroup GetLoopbackBus()
        {
            // EnableLoopback is read at call time while the group was decided at construction, so
            // this returns null when loopback is now off and also when the router was built
            // without a loopback group.
            if (!_owner.EnableLoopback)
                return null;

            return _loopbackGroup;
        }

        public IAudioBuffer GetMainSink()
        {
            return _mainSink;
        }
    }
}
