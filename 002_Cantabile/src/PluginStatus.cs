using System.Collections.Generic;
using Topten.JsonKit;

/// <summary>
/// A data structure used to track the status of out-of-process plugins
/// </summary>
sealed class PluginStatus
{
    /// <summary>
    /// The name of the plugin
    /// </summary>
    [Json("plugin")]
    public string Plugin;

    /// <summary>
    /// The kind of plugin (VST2, VST3, etc...)
    /// </summary>
    [Json("kind")]
    public string Kind;

    /// <summary>
    /// The path to the plugin
    /// </summary>
    [Json("path")]
    public string Path;

    /// <summary>
    /// Is it running?
    /// </summary>
    [Json("running")]
    public bool Running;

    /// <summary>
    /// The exception if it failed to run
    /// </summary>
    [Json("failed")]
    public string Failed;

    /// <summary>
    /// The total number of calls to ProcessAudio
    /// </summary>
    [Json("processCalls")]
    public int ProcessCalls;

    /// <summary>
    /// A list of all midi messages received
    /// </summary>
    [Json("receivedMidi")]
    public List<int[]> ReceivedMidi;

    /// <summary>
    /// The number of plugin components created
    /// </summary>
    [Json("componentsCreated")]
    public int? ComponentsCreated;

    /// <summary>
    /// The number of plugin components currently running
    /// </summary>
    [Json("liveComponents")]
    public int? LiveComponents;

    /// <summary>
    /// Number of audio input channels
    /// </summary>
    [Json("inputChannels")]
    public int InputChannels;

    /// <summary>
    /// Number of audio output channels
    /// </summary>
    [Json("outputChannels")]
    public int OutputChannels;

    /// <summary>
    /// Number of midi input ports
    /// </summary>
    [Json("midiIn")]
    public int MidiIn;

    /// <summary>
    /// Number of midi output ports
    /// </summary>
    [Json("midiOut")]
    public int MidiOut;

    /// <summary>
    /// Automation control ports supported
    /// </summary>
    [Json("ports")]
    public List<PortInfo> Ports;

    /// <summary>
    /// Time info provided to plugins
    /// </summary>
    [Json("timeInfo")]
    public HostTimeInfo TimeInfo;
}
