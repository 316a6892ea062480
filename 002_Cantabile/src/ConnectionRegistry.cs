/*
 * Tracks which plugin host is linked to which processor object, keeping one entry per host, and
 * drives those processors. OpenWith creates an entry whose processor is a NativeSession or
 * NativeCanvas, set up from per-kind settings that ApplyState replaces or resets.
 * ResolveConnection finds an entry by host name and turns a missing or stopped host into an HTTP
 * error. ApplyAction forwards a ValueSpec to the entry's processor. Dismiss and DisconnectAll
 * remove entries and dispose their processors, and Describe turns an entry into a PluginStatus
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ConnectionRegistry : IDocumentOpener
{
    /// <summary>
    /// Holds at most one entry per host as long as entries are added only through OpenWith, which
    /// dismisses any earlier entry first.
    /// </summary>
    private readonly List<ConnectionRegistry.ConnectionEntry> _entries = new List<ConnectionRegistry.ConnectionEntry>();
    /// <summary>
    /// Settings used for new session processors; ApplyState overwrites them, and a null kind resets
    /// them to the PortInfo2.Create defaults.
    /// </summary>
    private PortInfo2 _sessionSettings = PortInfo2.Create(NativeCallback.Session);
    private PortInfo2 _canvasSettings = PortInfo2.Create(NativeCallback.Canvas);

    public ConnectionRegistry()
    {
    }

    public IReadOnlyList<ConnectionEntry> GetConnections()
    {
        // Returns a copy, so callers can enumerate it while entries are added or dismissed.
        return _entries.ToList();
    }

    public ConnectionEntry FindConnection(PluginHost host)
    {
        // Compares hosts with == and returns null when no entry matches.
        return _entries.FirstOrDefault(x => x.GetDevice() == host);
    }

    public PortInfo2 GetState(NativeCallback kind)
    {
        // Every kind other than Session maps to the canvas settings.
        if (kind != NativeCallback.Session)
            return _canvasSettings;
        return _sessionSettings;
    }

    public VstPairSettings ApplyState(TriggerSpec spec)
    {
        var kind = spec.GetKind();
        // A missing kind means reset, so both settings go back to their defaults; otherwise only
        // the named kind's settings take the payload.
        if (!kind.HasValue)
        {
            _sessionSettings = PortInfo2.Create(NativeCallback.Session);
            _canvasSettings = PortInfo2.Create(NativeCallback.Canvas);
        }
        else if (kind.Value == NativeCallback.Session)
        {
            _sessionSettings = spec.GetPayload();
        }
        else
        {
            _canvasSettings = spec.GetPayload();
        }

        // The result always carries both current settings, session in Vst2 and canvas in Vst3,
        // whichever one was changed.
        var settings = new VstPairSettings();
        settings.Vst2 = _sessionSettings;
        settings.Vst3 = _canvasSettings;
        return settings;
    }

    public void OpenWith(PluginHost host, string kindName)
    {
        // Unknown kind names are rejected before any existing entry is touched.
        var parsed = ChannelNaming.ParseKind(kindName);
        if (!parsed.HasValue)
            throw new ArgumentException(StringDecoder.GetString(1409893986) + kindName + StringDecoder.GetString(1410061592), StringDecoder.GetString(1409894018));

        var kind = parsed.GetValueOrDefault();

        var existing = FindConnection(host);
        // Reopening the same kind name on a host whose processor is a canvas keeps the entry and
        // only clears the canvas; a same-name session or a different name falls through and is
        // rebuilt.
        if (existing != null && existing.GetName() == kindName)
        {
            var existingCanvas = existing.GetProcessor() as NativeCanvas;
            if (existingCanvas != null)
            {
                existingCanvas.Clear();
                return;
            }
        }

        // Removes and disposes the old processor before the new one is built, so the host keeps a
        // single entry.
        Dismiss(host);

        // The stored Flags, Inputs and Outputs go to the new processor's setters: for a canvas to
        // path, line width and line cap, and for a session to path, gap X and gap Y.
        var settings = GetState(kind);
        ISessionDocument processor;
        if (kind != NativeCallback.Session)
        {
            var canvas = new NativeCanvas();
            canvas.SetPath(settings.Flags);
            canvas.SetLineWidth(settings.Inputs);
            canvas.SetLineCap(settings.Outputs);
            processor = canvas;
        }
        else
        {
            var session = new NativeSession();
            session.SetPath(settings.Flags);
            session.SetGapX(settings.Inputs);
            session.SetGapY(settings.Outputs);
            processor = session;
        }

        var entry = new ConnectionEntry();
        entry.SetDevice(host);
        entry.SetName(kindName);
        entry.SetProcessor(processor);
        _entries.Add(entry);
    }

    public ConnectionEntry ResolveConnection(string name, IEnumerable<RoutableObject> candidates, bool requireRunning)
    {
        // Registered entries are matched by host name first; the caller's candidates are consulted
        // only to choose which error to raise.
        var entry = _entries.FirstOrDefault(x => x.GetDevice().GetName() == name);
        if (entry == null)
        {
            var candidate = candidates.FirstOrDefault(x => x.GetName() == name);
            if (candidate == null)
            {
                // The 404 message lists every registered host name, each wrapped in the same
                // decoded string, or uses a fixed message when none are registered.
                var names = _entries.Select(x => StringDecoder.GetString(1410061592) + x.GetDevice().GetName() + StringDecoder.GetString(1410061592)).ToList();
                throw new HttpException(404, StringDecoder.GetString(1409894031) + name + StringDecoder.GetString(1409894045) +
                    (names.Count == 0 ? StringDecoder.GetString(1409894090) : StringDecoder.GetString(1409894064) + string.Join(StringDecoder.GetString(1410061829), names) + StringDecoder.GetString(1410061852)));
            }

            var host = candidate as PluginHost;
            // A named object that is not a plugin host, or whose plugin path fails IsShellPath,
            // gets a plain 409; a shell-path host with no entry is reported as not running.
            if (host == null || !ChannelNaming.IsShellPath(host.GetPluginPath()))
                throw new HttpException(409, StringDecoder.GetString(1410061592) + name + StringDecoder.GetString(1409894127));

            throw CreateNotRunningException(host);
        }

        // An entry without a plugin instance is returned only when requireRunning is false.
        if (requireRunning && entry.GetDevice().GetPluginInstance() == null)
            throw CreateNotRunningException(entry.GetDevice());

        return entry;
    }

    private static HttpException CreateNotRunningException(PluginHost host)
    {
        string detail;
        // A host with a load error reports that error with its lines normalized; otherwise the
        // message carries its current run mode.
        if (!host.HasLoadError())
            detail = StringDecoder.GetString(1409906993) + host.GetCurrentRunMode() + StringDecoder.GetString(1410061852);
        else
            detail = StringDecoder.GetString(1409907008) + ParameterChecks.NormalizeLines(host.GetLoadError()) + StringDecoder.GetString(1410061852);

        return new HttpException(409, StringDecoder.GetString(1409906955) + host.GetName() + StringDecoder.GetString(1409906975) + detail);
    }

    public void ApplyAction(ConnectionEntry entry, ValueSpec spec)
    {
        // Only one branch runs per call, checked in this order: range, payloads, exclusive flag,
        // then the default layer path. The repeating branches loop GetWidth times, so a width of
        // zero or less sends nothing.
        var range = spec.Range;
        if (range.HasValue)
        {
            var value = range.GetValueOrDefault();
            for (int i = 0; i < spec.GetWidth(); i++)
            {
                // The processor is fetched on each pass; a canvas gets Measure, and any other
                // processor is cast to NativeSession for SetFloatValue.
                var canvas = entry.GetProcessor() as NativeCanvas;
                if (canvas != null)
                    canvas.Measure(value.Item1, value.Item2);
                else
                    ((NativeSession)entry.GetProcessor()).SetFloatValue(value.Item1, value.Item2);
            }
            return;
        }

        var payloads = spec.GetPayloads();
        if (payloads != null)
        {
            // Payloads need at least one output port on the plugin instance; the 409 message gets
            // an extra suffix when the processor's context is Session.
            if (entry.GetDevice().GetPluginInstance().GetOutputPorts().Count == 0)
            {
                throw new HttpException(409, StringDecoder.GetString(1410061592) + entry.GetDevice().GetName() + StringDecoder.GetString(1409907024) +
                    (entry.GetProcessor().GetContext() == NativeCallback.Session ? StringDecoder.GetString(1409907048) : string.Empty));
            }

            for (int i = 0; i < spec.GetWidth(); i++)
            {
                foreach (var bytes in payloads)
                {
                    // Short payloads are padded with zeros, so a one-byte array {0x90} becomes
                    // SetColor(0x90, 0, 0), and bytes past the third are ignored. All payloads are
                    // sent in order on each width pass.
                    entry.GetProcessor().SetColor(bytes[0], bytes.Length > 1 ? bytes[1] : (byte)0, bytes.Length > 2 ? bytes[2] : (byte)0);
                }
            }
            return;
        }

        if (spec.GetIsExclusive())
        {
            // The exclusive flag is accepted only for canvas processors, and it passes the width
            // to SetMode once instead of looping.
            var exclusiveCanvas = entry.GetProcessor() as NativeCanvas;
            if (exclusiveCanvas == null)
                throw new HttpException(409, StringDecoder.GetString(1410061592) + entry.GetDevice().GetName() + StringDecoder.GetString(1409907119));

            exclusiveCanvas.SetMode(spec.GetWidth());
            return;
        }

        // The default path also needs a canvas processor.
        var target = entry.GetProcessor() as NativeCanvas;
        if (target == null)
            throw new HttpException(409, StringDecoder.GetString(1410061592) + entry.GetDevice().GetName() + StringDecoder.GetString(1409906702));

        var minimum = spec.GetMinimum();
        // A position is set only when both minimum and maximum are present; a single bound is
        // ignored.
        if (minimum.HasValue)
        {
            var maximum = spec.GetMaximum();
            if (maximum.HasValue)
                target.SetPosition(minimum.Value, maximum.Value);
        }

        for (int i = 0; i < spec.GetWidth(); i++)
        {
            target.SetLayer(spec.GetKind());
        }
    }

    public void Dismiss(PluginHost host)
    {
        var entry = FindConnection(host);
        if (entry == null)
            return;

        // The entry is removed before disposal, so it is gone from lookups even if Dispose throws.
        _entries.Remove(entry);
        entry.GetProcessor().Dispose();
    }

    public void DisconnectAll()
    {
        // Iterates a copy because Dismiss removes from the list being walked.
        foreach (var entry in _entries.ToList())
        {
            Dismiss(entry.GetDevice());
        }
    }

    public List<PluginStatus> GetDescriptors()
    {
        return _entries.Select(Describe).ToList();
    }

    /// <summary>
    /// Canvas-only figures are null for session processors, and MIDI port counts fall back to 0
    /// when there is no plugin instance. Running needs both an instance and active processing, and
    /// Ports lists audio ports before MIDI ports.
    /// </summary>
    public static PluginStatus Describe(ConnectionEntry entry)
    {
        var host = entry.GetDevice();
        var instance = host.GetPluginInstance();
        var canvas = entry.GetProcessor() as NativeCanvas;

        return new PluginStatus()
        {
            Plugin = host.GetName(),
            Kind = ValueHelpers2.DescribeToggleMode(entry.GetProcessor().GetContext()),
            Path = entry.GetName(),
            Running = instance != null && host.IsActivelyProcessing(),
            Failed = host.GetLoadError(),
            ProcessCalls = entry.GetProcessor().GetCount(),
            ReceivedMidi = entry.GetProcessor().GetItems().Select(m => m.GetBytes().Select(b => (int)b).ToArray()).ToList(),
            ComponentsCreated = canvas?.GetBoundsWidth(),
            LiveComponents = canvas?.GetBoundsHeight(),
            InputChannels = host.GetInputChannelCount(),
            OutputChannels = host.GetOutputChannelCount(),
            MidiIn = instance?.GetInputPorts().Count ?? 0,
            MidiOut = instance?.GetOutputPorts().Count ?? 0,
            Ports = host.GetAudioPorts().Select(p =>
                {
                    var port = new PortInfo();
                    port.Name = p.GetName();
                    port.IsMidi = false;
                    port.IsInput = p.IsInput();
                    return port;
                })
                .Concat(host.GetMidiPorts().Select(p =>
                {
                    var port = new PortInfo();
                    port.Name = p.GetName();
                    port.IsMidi = true;
                    port.IsInput = p.IsInput();
                    return port;
                }))
                .ToList(),
            TimeInfo = HostTimeInfo.FromHostContext(entry.GetProcessor()),
        };
    }

    /// <summary>
    /// Links one host to its kind name and its processor; each field is set through its setter
    /// after construction.
    /// </summary>
    public sealed class ConnectionEntry
    {
        private PluginHost _device;
        private string _name;
        private ISessionDocument _processor;
        private readonly List<string> _names = new List<string>();

        public ConnectionEntry()
        {
        }

        public PluginHost GetDevice()
        {
            return _device;
        }

        public void SetDevice(PluginHost device)
        {
            _device = device;
        }

        public string GetName()
        {
            return _name;
        }

        public void SetName(string name)
        {
            _name = name;
        }

        public ISessionDocument GetProcessor()
        {
            return _processor;
        }

        public void SetProcessor(ISessionDocument processor)
        {
            _processor = processor;
        }

        public List<string> GetNames()
        {
            // Each call appends the processor's current names to the stored list and returns a
            // copy of everything gathered so far.
            _names.AddRange(GetProcessor().GetNames());
            return _names.ToList();
        }
    }
}
