/*
 * Walks a set list's songs and the racks they host, checking that routes, plugins, media files,
 * linked rack files and binding slots still resolve, and writes each problem to a ReportWriter.
 * ValidateDocument pushes a document and hands each object to ValidateContainer, which checks the
 * object's routes and then dispatches by kind. A rack host loads its rack and visits it in turn.
 * The document stack, _currentObject and _currentState are shared context that each step saves and
 * restores, so error lines carry the active state and usage logs carry the chain of documents.
 * FlushRackHosts runs after the walk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cantabile.Racks;

// Checks songs and racks for missing files, plugins, ports and binding targets
internal sealed partial class RoutingValidator
{
    private ReportWriter _report;
    /// <summary>
    /// The top of the stack is the document being validated. The stack grows by one for each hosted
    /// rack the walk enters.
    /// </summary>
    private Stack<RackDocument> _documentStack = new Stack<RackDocument>();
    private object _currentObject;
    private RackState _currentState;
    private bool _hasErrors;
    private List<RackDocument> _documents = new List<RackDocument>();
    private List<AudioMidiRack> _racks = new List<AudioMidiRack>();
    private List<RackHost2> _rackHosts = new List<RackHost2>();
    /// <summary>
    /// Each song or rack object is validated at most once. This also stops a rack that reaches
    /// itself through hosts from recursing without end.
    /// </summary>
    private HashSet<RackDocument> _visited = new HashSet<RackDocument>();
    /// <summary>
    /// A path is added once per failed check, so a file that fails in several places appears
    /// several times.
    /// </summary>
    private List<string> _missingFiles = new List<string>();
    /// <summary>
    /// These four maps gather usage with one entry per distinct plugin, plugin path, media file or
    /// rack file. Each entry holds the document path of every place that uses it.
    /// </summary>
    private Dictionary<PluginInfo2, PluginLog> _pluginLogs = new Dictionary<PluginInfo2, PluginLog>();
    private Dictionary<string, NameLog> _namedPluginLogs = new Dictionary<string, NameLog>();
    private Dictionary<string, MediaLog> _mediaLogs = new Dictionary<string, MediaLog>();
    private Dictionary<string, RackLog> _rackLogs = new Dictionary<string, RackLog>();

    public RoutingValidator()
    {
        _report = new ReportWriter();
    }

    public ReportWriter GetLogger()
    {
        return _report;
    }

    private RackDocument GetCurrentDocument()
    {
        // Stack.Peek throws InvalidOperationException on an empty stack, so callers must be inside
        // ValidateDocument.
        return _documentStack.Peek();
    }

    public bool HasErrors()
    {
        return _hasErrors;
    }

    public void LogError(string format, object[] args)
    {
        // Any error marks the whole run as failed. Inside ForEachState, the state's name is
        // written before the message so the problem can be tied to that saved state.
        _hasErrors = true;
        _report.MarkFailed();
        if (_currentState != null)
        {
            _report.AddLine(StringDecoder.GetString(1409877266), new object[] { _currentState.GetName() });
        }
        _report.AddLine(format, args);
        _report.AddLine(StringDecoder.GetString(1410044549));
    }

    public bool CheckFileExists(string path)
    {
        if (File.Exists(path))
            return true;

        _missingFiles.Add(path);
        LogError(Localizer.Translate(StringDecoder.GetString(1409877286), null), new object[] { path });
        return false;
    }

    public void Visit(Song song)
    {
        if (_visited.Contains(song))
            return;

        _visited.Add(song);
        ValidateDocument(song);
    }

    public void Visit(AudioMidiRack rack)
    {
        if (_visited.Contains(rack))
            return;

        _visited.Add(rack);
        ValidateDocument(rack);
    }

    public void ValidateContainer(RoutableObject obj)
    {
        // Saving and restoring in finally lets containers nest and keeps report sections balanced
        // even when a check throws.
        var savedObject = _currentObject;
        _currentObject = obj;
        _report.BeginSection(obj.GetDisplayName(), StringDecoder.GetString(1409876621));
        try
        {
            // Routes are checked for every object. Only media players, plugins and rack hosts get
            // a further check by kind; other kinds get the route checks alone.
            foreach (RoutableObject2 route in obj.GetRoutes())
            {
                ValidateRoutable(route);
            }

            switch (obj.GetObjectKind())
            {
                case RoutableObjectKind.MediaPlayer:
                    ValidateMediaPlayer(obj as MediaPlayerRack);
                    break;

                case RoutableObjectKind.Plugin:
                    ValidatePlugin(obj as PluginHost);
                    break;

                case RoutableObjectKind.RackHost:
                    ValidateRackHost(obj as RackHost2);
                    break;
            }
        }
        finally
        {
            _currentObject = savedObject;
            _report.EndSection(false);
        }
    }

    // Invoke a callback for each saved state of the current document
    private void ForEachState(Action<RackState> callback)
    {
        // Nothing is checked per state when the rack states feature is off.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.RackStates))
            return;

        if (GetCurrentDocument() == null)
            return;

        var savedState = _currentState;
        try
        {
            foreach (RackState state in GetCurrentDocument().GetStateList())
            {
                // Setting _currentState before each callback makes any LogError inside it name
                // this state. The saved value is put back afterwards so calls can nest.
                _currentState = state;
                callback(state);
            }
        }
        finally
        {
            _currentState = savedState;
        }
    }

    public void ValidateRoutable(RoutableObject2 route)
    {
        // A disabled route's live settings are skipped. Its saved states are still passed on
        // below, where flag 1 decides whether a disabled route is checked.
        if (route.IsEnabled())
        {
            // Check the source port
            if (route is AudioRouteObject)
            {
                // Audio routes look up the source port among audio ports, and every other route
                // looks it up among MIDI ports.
                if (route.GetRoute().FindAudioPortName(route.GetSourcePort()) == null)
                    LogError(StringDecoder.GetString(1409876839), new object[] { route.GetSourcePort() });
            }
            else if (route.GetRoute().FindMidiPortName(route.GetSourcePort()) == null)
            {
                LogError(StringDecoder.GetString(1409876162), new object[] { route.GetSourcePort() });
            }

            // A route without a target name, or with kind None, has nothing further to resolve.
            if (string.IsNullOrEmpty(route.GetTargetName()) || route.GetTargetKind() == RoutableObjectKind.None)
                return;

            // Check the target object
            var target = route.GetRoute().GetDocument().FindObject(route.GetTargetKind(), route.GetTargetName());
            // The target is found by kind and name in the document that owns the route. When it is
            // missing, the port check is skipped because there is nothing to resolve the port
            // against.
            if (target == null)
            {
                LogError(StringDecoder.GetString(1409876215), new object[] { route.GetTargetKind().ToString(), route.GetTargetName() });
                return;
            }

            // Check the target port
            if (route is AudioRouteObject)
            {
                if (target.ResolveAudioPortName(route.GetTargetPort()) == null)
                    LogError(StringDecoder.GetString(1409877365), new object[] { route.GetTargetPort(), target.GetDisplayName() });
            }
            else if (target.ResolveMidiFolderName(route.GetTargetPort()) == null)
            {
                LogError(StringDecoder.GetString(1409876779), new object[] { route.GetTargetPort(), target.GetDisplayName() });
            }
        }

        // Check the saved states
        var states = ((ISourceBundle)route).GetSequence();
        // RouteConfig routes have their saved states checked against MIDI ports, and all others
        // against audio ports.
        if (route is RouteConfig)
        {
            ForEachState(state => ValidateChannelTarget(route, states, state));
            return;
        }
        ForEachState(state => ValidateControllerTarget(route, states, state));
    }

    private void ValidateChannelTarget(RoutableObject2 route, ISequence states, RackState state)
    {
        // A null entry means the route keeps nothing for this state, so there is nothing to check.
        var saved = (RouteConfig.SavedState)states.GetValue(state.GetId());
        if (saved == null)
            return;

        // The state is skipped when the saved entry is disabled, or when the route is disabled and
        // the sequence lacks flag 1.
        if ((!route.IsEnabled() && !states.HasFlag(1)) || !saved.enabled)
            return;

        // Flag 2 gates the source port check and flag 4 gates the target check. A missing target
        // returns before its port is resolved.
        if (states.HasFlag(2) && route.GetRoute().FindMidiPortName(saved.sourcePort) == null)
        {
            LogError(StringDecoder.GetString(1409876162), new object[] { saved.sourcePort });
        }

        if (states.HasFlag(4))
        {
            var target = route.GetRoute().GetDocument().FindObject(saved.targetKind, saved.targetName);
            if (target == null)
            {
                LogError(StringDecoder.GetString(1409876215), new object[] { saved.targetKind.ToString(), saved.targetName });
                return;
            }

            if (target.ResolveMidiFolderName(saved.targetPort) == null)
            {
                LogError(StringDecoder.GetString(1409876779), new object[] { saved.targetPort, target.GetDisplayName() });
            }
        }
    }

    private void ValidateControllerTarget(RoutableObject2 route, ISequence states, RackState state)
    {
        // Follows the same steps as ValidateChannelTarget, but the saved ports are resolved as
        // audio ports.
        var saved = (AudioRouteObject.RouteState)states.GetValue(state.GetId());
        if (saved == null)
            return;

        if ((!route.IsEnabled() && !states.HasFlag(1)) || !saved.enabled)
            return;

        if (states.HasFlag(2) && route.GetRoute().FindAudioPortName(saved.sourcePort) == null)
        {
            LogError(StringDecoder.GetString(1409876839), new object[] { saved.sourcePort });
        }

        if (states.HasFlag(4))
        {
            var target = route.GetRoute().GetDocument().FindObject(saved.targetKind, saved.targetName);
            if (target == null)
            {
                LogError(StringDecoder.GetString(1409876215), new object[] { saved.targetKind.ToString(), saved.targetName });
                return;
            }

            if (target.ResolveAudioPortName(saved.TargetPort) == null)
            {
                LogError(StringDecoder.GetString(1409876891), new object[] { saved.TargetPort, target.GetDisplayName() });
            }
        }
    }

    // Validate one document's objects and bindings, with the document on the stack so messages
    // name the chain of documents that led to it
    private void ValidateDocument(RackDocument document)
    {
        // Every document reached is recorded here; FlushRackHosts clears the list.
        _documents.Add(document);
        _documentStack.Push(document);
        try
        {
            foreach (RoutableObject obj in document.GetObjects())
            {
                ValidateContainer(obj);
            }

            // Binding slots are numbered from zero here. ValidateLane shows index + 1 in the
            // section title, so the first slot reads as 1.
            int index = 0;
            foreach (BindingSlot slot in document.GetBindingManager().GetAllClips())
            {
                ValidateLane(slot, index++);
            }
        }
        finally
        {
            // Popping in finally keeps the stack matched to the recursion even when a check
            // throws, so GetDocumentPath stays right for later documents.
            _documentStack.Pop();
        }
    }

    /// <summary>
    /// A linked rack that is not loaded is loaded for the check and let go again by
    /// FlushRackHosts. The states of the containing document are checked against the rack's
    /// states before the rack itself is visited.
    /// </summary>
    public void ValidateRackHost(RackHost2 host)
    {
        // Every host is recorded, embedded or not, so that FlushRackHosts reaches it.
        _rackHosts.Add(host);
        var file = host.GetRackFile();
        if (!host.HasEmbeddedRack() && file != null)
        {
            // A rack that is already loaded counts as present without touching the disk, so no
            // missing-file error is logged for it. Otherwise CheckFileExists logs the path when
            // the file is absent.
            bool exists = host.GetRack() != null || CheckFileExists(file);
            // The log is created at the first use of a file, and its missing flag comes from that
            // first check. Later uses only add the current document path.
            if (!_rackLogs.TryGetValue(file, out var rackLog))
            {
                rackLog = new RackLog(file);
                rackLog.SetMissing(!exists);
                _rackLogs.Add(file, rackLog);
            }
            rackLog.AddMessage(GetDocumentPath());
            if (exists && host.GetRack() == null)
            {
                // Loading the rack here lets Visit below walk the linked rack's contents.
                host.LoadRack(file);
            }
        }

        var rack = host.GetRack();
        if (rack == null)
            return;

        // The states checked are those of the containing document, not of the rack. For each one,
        // the rack state it selects must exist in the rack. The rack is then visited and pushed as
        // its own document.
        var context = new HostValidationContext()
        {
            resolver = ((ISourceBundle)host).GetSequence(),
            item = rack,
            validator = this,
        };
        ForEachState(context.ValidateFwTarget);

        Visit(rack);
    }

    // Describe the chain of documents currently being validated
    private string GetDocumentPath()
    {
        var names = new List<string>();
        // Enumerating a Stack yields the most recently pushed document first, so the innermost
        // document leads: a rack R hosted in song S gives R, then S. Unsaved documents show their
        // display name instead of a file path.
        foreach (RackDocument document in _documentStack)
        {
            if (document.GetFilePath() == null)
                names.Add(document.GetDisplayName());
            else
                names.Add(document.GetFilePath());
        }
        return string.Join(StringDecoder.GetString(1410018125), names);
    }

    private void LogPluginUsage(PluginHost plugin)
    {
        // Plugins are grouped by the PluginInfo2 the resolver returns. When there is no id, no
        // resolver or no match, grouping falls back to the plugin path.
        if (plugin.PluginId != null && PluginHost.PluginResolver != null)
        {
            var info = PluginHost.PluginResolver(plugin.PluginId, plugin.GetPluginPath());
            if (info != null)
            {
                if (!_pluginLogs.TryGetValue(info, out var pluginLog))
                {
                    pluginLog = new PluginLog(info);
                    _pluginLogs.Add(info, pluginLog);
                }
                pluginLog.AddMessage(GetDocumentPath());
                return;
            }
        }

        if (!_namedPluginLogs.TryGetValue(plugin.GetPluginPath(), out var nameLog))
        {
            nameLog = new NameLog(plugin.GetPluginPath());
            _namedPluginLogs.Add(plugin.GetPluginPath(), nameLog);
        }
        nameLog.AddMessage(GetDocumentPath());
    }

    public void ValidatePlugin(PluginHost plugin)
    {
        LogPluginUsage(plugin);
        // The plugin file is checked on disk only when no instance is loaded.
        if (plugin.GetPluginInstance() == null)
        {
            CheckFileExists(plugin.GetPluginPath());
        }
    }

    public void ValidateMediaPlayer(MediaPlayerRack player)
    {
        foreach (MediaTrack track in player.GetFiles())
        {
            // Every use of a media file is checked, so a missing file used twice is logged twice.
            // Its log's new flag is set only at the first use.
            bool exists = CheckFileExists(track.GetFileName());
            if (!_mediaLogs.TryGetValue(track.GetFileName(), out var mediaLog))
            {
                mediaLog = new MediaLog(track.GetFileName());
                mediaLog.SetNew(!exists);
                _mediaLogs.Add(track.GetFileName(), mediaLog);
            }
            mediaLog.AddMessage(GetDocumentPath());
        }
    }

    public void ValidateLane(BindingSlot slot, int index)
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.Bindings))
            return;

        var savedObject = _currentObject;
        _currentObject = slot;
        _report.BeginSection(string.Format(StringDecoder.GetString(1409877425), index + 1), StringDecoder.GetString(1409876621));
        try
        {
            if (slot.IsEnabled())
            {
                // The third argument is true when checking the source end of the slot and false
                // for the target end.
                if (!slot.CanBind(slot.GetSourceBindableId(), slot.GetSourceBindingPointId(), true))
                {
                    LogError(StringDecoder.GetString(1409877446), new object[] { slot.GetSourceBindableId(), slot.GetSourceBindingPointId() });
                }
                if (!slot.CanBind(slot.GetTargetBindableId(), slot.GetTargetBindingPointId(), false))
                {
                    LogError(StringDecoder.GetString(1409876491), new object[] { slot.GetTargetBindableId(), slot.GetTargetBindingPointId() });
                }
            }

            if (AppEnvironment.IsFormatEnabled(FeatureFlag.RackStates))
            {
                var states = ((ISourceBundle)slot).GetSequence();
                // A slot's saved states are checked only when its sequence has flag 8.
                if (states.HasFlag(8))
                {
                    ForEachState(state => ValidateTrackTarget(slot, states, state));
                }
            }
        }
        finally
        {
            _report.EndSection(false);
            _currentObject = savedObject;
        }
    }

    private void ValidateTrackTarget(BindingSlot slot, ISequence states, RackState state)
    {
        // A slot with no saved entry for the state is skipped. Otherwise the same enable rule as
        // for routes decides whether the saved target is checked.
        var saved = (BindingSlot.SlotState)states.GetValue(state.GetId());
        if (saved == null)
            return;

        if ((!slot.IsEnabled() && !states.HasFlag(1)) || !saved.Enabled)
            return;

        if (!slot.CanBind(saved.TargetBindableID, saved.TargetBindingPointID, false))
        {
            LogError(StringDecoder.GetString(1409876491), new object[] { saved.TargetBindableID, saved.TargetBindingPointID });
        }
    }

    /// <summary>
    /// Checks every song of a set list: each song file is loaded on its own, without running it,
    /// and visited; a missing file is logged.
    /// </summary>
    public void Validate(Playlist setList)
    {
        // Entries other than SongPerformance are ignored. An entry with no song path is skipped
        // without a message, and a missing song file is logged and then skipped.
        foreach (var performance in setList.GetSongs().OfType<SongPerformance>())
        {
            var path = performance.GetSongFilePath();
            if (path == null || !CheckFileExists(path))
                continue;

            // Each song gets its own Song instance, loaded from its file and then visited.
            var song = new Song();
            song.LoadFile(path, null);
            Visit(song);
        }
        // Hosts loaded during the walk are flushed only after all songs have been visited.
        FlushRackHosts();
    }

    public void FlushRackHosts()
    {
        foreach (RackHost2 host in _rackHosts)
        {
            host.Flush();
        }
        _documents.Clear();
    }

    /// <summary>
    /// These log classes only collect data: a key or plugin, plus the list of document paths that
    /// use it. The media and rack logs also keep a flag from the first existence check.
    /// </summary>
    private sealed class PluginLog
    {
        private PluginInfo2 _plugin;
        private List<string> _messages = new List<string>();

        public PluginLog(PluginInfo2 plugin)
        {
            _plugin = plugin;
        }

        public void AddMessage(string message)
        {
            _messages.Add(message);
        }

        public PluginInfo2 GetPlugin()
        {
            return _plugin;
        }

        public List<string> GetMessages()
        {
            return _messages;
        }
    }

    private sealed class MediaLog
    {
        private bool _isNew;
        private string _key;
        private List<string> _messages = new List<string>();

        public MediaLog(string key)
        {
            _key = key;
        }

        public void AddMessage(string message)
        {
            _messages.Add(message);
        }

        public bool IsNew()
        {
            return _isNew;
        }

        public void SetNew(bool value)
        {
            _isNew = value;
        }

        public string GetKey()
        {
            return _key;
        }

        public List<string> GetMessages()
        {
            return _messages;
        }
    }

    private sealed class RackLog
    {
        private bool _missing;
        private string _key;
        private List<string> _messages = new List<string>();

        public RackLog(string key)
        {
            _key = key;
        }

        public void AddMessage(string message)
        {
            _messages.Add(message);
        }

        public bool IsMissing()
        {
            return _missing;
        }

        public void SetMissing(bool value)
        {
            _missing = value;
        }

        public string GetKey()
        {
            return _key;
        }

        public List<string> GetMessages()
        {
            return _messages;
        }
    }

    private sealed class NameLog
    {
        private string _key;
        private List<string> _messages = new List<string>();

        public NameLog(string key)
        {
            _key = key;
        }

        public void AddMessage(string message)
        {
            _messages.Add(message);
        }

        public string GetKey()
        {
            return _key;
        }

        public List<string> GetMessages()
        {
            return _messages;
        }
    }

    private sealed class HostValidationContext
    {
        public ISequence resolver;
        public AudioMidiRack item;
        public RoutingValidator validator;

        internal void ValidateFwTarget(RackState state)
        {
            // The host's sequence holds a RackRef per state. With no entry or an empty state name
            // nothing is checked; otherwise the named state must exist in the hosted rack.
            var rackRef = (RackHost2.RackRef)resolver.GetValue(state.GetId());
            if (rackRef == null)
                return;

            if (!string.IsNullOrEmpty(rackRef.StateName) && item.FindState(rackRef.StateName) == null)
            {
                validator.LogError(StringDecoder.GetString(1409876950), new object[] { rackRef.StateName, item.GetDisplayName() });
            }
        }
    }

    private sealed class NameFilter<T> where T : RackDocument, new()
    {
        public string expectedName;

        internal bool Matches(RackDocument document)
        {
            // A document matches when NameMatcher finds its file path equal to expectedName.
            return NameMatcher.NameEquals(document.GetFilePath(), expectedName);
        }
    }
}
