/*
 * Hosts one loaded plugin instance inside a rack document: it loads and unloads the instance,
 * keeps its preset data, program, bus layout and pending parameter values while the instance is
 * absent, and reloads it after a crash. The host also owns the MIDI and audio port lists, the
 * gain, wet/dry, pan and fade settings, and per-program morph sets that interpolate parameter
 * values. It saves and restores all of these through bit-flagged state groups. The nested
 * ProcessorSession builds the audio and MIDI routing graph for the loaded instance and tears it
 * down again. Unloading is finished either directly or from ProcessorSession.Release, depending on
 * whether a wiring path exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cantabile;
using Cantabile.Core;
using Cantabile.Racks;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed partial class PluginHost : RoutableObject, INamedItem, IChildProvider, ISourceBundle, IObjectState<PluginHost.HostState>, IStateHolder<PluginHost.HostState>, IStateSerializer<PluginHost.HostState>, IToggleable, IIndexedList, IBlockProvider, IJsonLoading, IJsonLoaded, IGainControl, ProfilerReader.ICallsiteSource
{
	/// <summary>
	/// Each state group below is one bit of a 64-bit flag set used by the state manager. Value 8 is
	/// not used, and AllStates (16383 = 0x3FFF) is the OR of bits 0 to 13.
	/// </summary>
	const long StateRunMode = 1L;
	const long StateProgram = 2L;
	const long StateProgramData = 4L;
	const long StateGain = 16L;
	const long StateWetDry = 32L;
	const long StatePanFade = 64L;
	const long StateUserNotes = 128L;
	const long StateColor = 256L;
	const long StateEditors = 512L;
	const long StateSoloControl = 1024L;
	const long StateSolo = 2048L;
	const long StateMorphPosition = 4096L;
	const long StateSendBalance = 8192L;
	const long AllStates = 16383L;
	/// <summary>
	/// Per-parameter state keys set bit 62 and carry the parameter index in the low bits. For
	/// example, parameter 5 becomes 0x4000000000000005, and SaveParameters recovers 5 with
	/// StateParameterMask.
	/// </summary>
	const long StateParameterFlag = 0x4000000000000000L;
	const long StateParameterMask = 0x3FFFFFFFFFFFFFFFL;

	/// <summary>
	/// Static hook that maps a plugin id and stored path to a descriptor. ResolvePluginPath uses it
	/// before it falls back to the stored path.
	/// </summary>
	public static Func<string, string, PluginInfo2> PluginResolver;
	/// <summary>
	/// Static observer. When it is non-null, shell-style plugin paths count as loadable, and it is
	/// told to open or dismiss this host.
	/// </summary>
	public static IDocumentOpener HostObserver;

	[Json("shouldFlushTailSounds")]
	bool _flushTailSounds;
	/// <summary>
	/// True only while ReloadPlugin runs, so crash callbacks raised during a reload do not queue
	/// another reload.
	/// </summary>
	bool _handlingFault;
	/// <summary>
	/// Set when a reload has been posted and cleared when the posted callback runs. Crashes in
	/// between only OR their host-fault flag into _pendingHostFault.
	/// </summary>
	bool _reloadPending;
	bool _pendingHostFault;
	/// <summary>
	/// Fault window: a fault more than two seconds after the previous reload resets the retry
	/// counter.
	/// </summary>
	static readonly TimeSpan s_FaultDelay = TimeSpan.FromSeconds(2);
	int _faultTries;
	/// <summary>
	/// Last captured program snapshot, refreshed after program changes and loads.
	/// RestoreProgramState re-applies it.
	/// </summary>
	PluginProgramState _programState;
	PluginInstance _plugin;
	public string LoadError;
	PluginInfo2 _pluginInfo;
	string _pluginPath;
	string _pluginId;
	/// <summary>
	/// The next four fields hold the program, parameter values, bus layout and compressed preset
	/// data while no instance is loaded. LoadPlugin consumes them.
	/// </summary>
	int _savedSelectedProgram;
	Dictionary<int, double> _pendingParameters;
	List<AudioBusEntry> _savedBusConfiguration;
	byte[] _savedPluginData;
	[Json("audioBypass")]
	bool _audioBypass;
	[Json("panPosition")]
	float _pan;
	[Json("fadePosition")]
	float _fade;
	[Json("switchPresetOnProgramChange")]
	bool _switchPresetOnProgramChange;
	Dictionary<string, object> _uiSettings;
	[Json("userNotes")]
	string _userNotes;
	/// <summary>
	/// Holds the saved state records. KeepInstance makes JSON loading fill the instance built in
	/// the constructor rather than replace it.
	/// </summary>
	[Json("stateManager", KeepInstance = true)]
	ObjectStateCache<HostState> _stateManager;
	[Json("solo")]
	bool _solo;
	/// <summary>
	/// Null until it is set from JSON or first inferred from existing wires by GetMidiPassthrough.
	/// </summary>
	bool? _midiPassthrough;
	/// <summary>
	/// Set while the host itself writes parameter values, so TrackMorphParameter does not copy
	/// those writes back into the morph endpoints.
	/// </summary>
	bool _suppressMorphTracking;
	Random _random;
	bool _trackParameterChanges;
	SessionNode _routingSession;
	/// <summary>
	/// Nesting depth of BeginUpdate/EndUpdate. The editors are reactivated only when the outermost
	/// update ends.
	/// </summary>
	int _updateDepth;

	static PluginHost()
	{
		PluginItemBase.RegisterJsonFactory();
	}

	/// <summary>
	/// Audio buffer handed out by GetOwnerBinding. ProcessorSession points it at its main sink on
	/// Reset and detaches it on Release.
	/// </summary>
	RefCountedProxy _outputProxy = new RefCountedProxy();
	DateTime _lastFaultTime = DateTime.MinValue;
	public PriorityEvent<ValueCell> ParameterChangeNotifier = new PriorityEvent<ValueCell>();
	[Json("runMode")]
	RunMode _runMode = RunMode.Running;
	bool _autoMapAudioBusses = true;
	[Json("midiPorts")]
	List<PluginItemBase> _midiPorts = new List<PluginItemBase>();
	[Json("audioPorts")]
	List<ChannelGroup> _audioPorts = new List<ChannelGroup>();
	[Json("gain")]
	float _gain = 1f;
	[Json("wetDryBalance")]
	float _wetDryBalance = 1f;
	/// <summary>
	/// A value of -1 means unknown. The channel-count getters replace it from the instance or
	/// default it to 2.
	/// </summary>
	[Json("pluginInputChannelCount")]
	int _inputChannelCount = -1;
	[Json("pluginOutputChannelCount")]
	int _outputChannelCount = -1;
	/// <summary>
	/// Reference-counted store of preset blobs. State records hold only a key into it (bankBlob).
	/// </summary>
	BlobStore _blobs = new BlobStore();
	public PrioritizedEvent ProgramChangedSignal = new PrioritizedEvent();
	[Json("soloControl")]
	bool _soloControl = AppHost.GetInstance().DefaultSoloControlOn;
	[Json("morphSets")]
	Dictionary<int, MorphSet2> _morphSets = new Dictionary<int, MorphSet2>();
	public PrioritizedEvent MorphChangedSignal = new PrioritizedEvent();
	public PrioritizedEvent MorphPositionSignal = new PrioritizedEvent();
	public PriorityEvent<ValueCell> MorphParameterNotifier = new PriorityEvent<ValueCell>();
	public PrioritizedEvent RandomizeSignal = new PrioritizedEvent();

	public PluginHost()
	{
		UISettings = new Dictionary<string, object>();

		// The second argument is the default group subset (1|2|16|32|64 = 115: run mode, program,
		// gain, wet/dry, pan/fade). AllStates is the full set of groups.
		_stateManager = new ObjectStateCache<HostState>(this, StateRunMode | StateProgram | StateGain | StateWetDry | StatePanFade, AllStates);
	}

	string GetInstanceName()
	{
		return FormatDisplayName(Localizer.Translate(StringDecoder.GetString(1409937105), null));
	}

	string ProfilerReader.ICallsiteSource.GetName()
	{
		return GetInstanceName();
	}

	int ProfilerReader.ICallsiteSource.GetLine()
	{
		return 0;
	}

	void UpdatePluginName()
	{
		if (_plugin != null)
			_plugin.SetName(GetInstanceName());
	}

	protected override void OnColorChanged()
	{
		// Each MarkModified call passes whether the relevant group is hidden in the state manager,
		// together with a source tag identifying what changed.
		MarkModified(_stateManager.IsHidden(StateColor), ModifySource.SlotColor);
	}

	public override void OnReset()
	{
		base.OnReset();
		_plugin?.ResetProperties();
	}

	public bool GetStoredUiFlag()
	{
		object b;
		// Reads the editor-open flag that SaveEditorStates last stored. A missing key gives false.
		return UISettings.TryGetValue("IsEditorOpen", out b) && (bool)b;
	}

	public bool IsGuiEditorOpen()
	{
		// True only when the instance exists, has a primary observer and that observer reports
		// itself visible.
		return _plugin?.GetPrimaryObserver()?.IsVisible() == true;
	}

	public bool HasGuiEditor()
	{
		return _plugin?.GetPrimaryObserver() != null;
	}

	/// <summary>
	/// When the request matches the current state, an already-open editor is only re-attached.
	/// Opening goes through the application host. Closing deactivates the primary observer. Nothing
	/// happens when no instance is loaded.
	/// </summary>
	public void SetGuiEditorOpen(bool value)
	{
		if (HasGuiEditor() == value)
		{
			if (value)
				_plugin?.GetPrimaryObserver()?.OnAttached();
			return;
		}

		if (_plugin != null)
		{
			if (value)
			{
				AppHost.GetInstance()?.OpenPluginEditor(this, false, null, true);
				return;
			}

			_plugin.GetPrimaryObserver()?.OnActiveChanged(false);
		}
	}

	public bool HasParameterEditor()
	{
		return _plugin?.GetSecondaryObserver() != null;
	}

	/// <summary>
	/// Same pattern as SetGuiEditorOpen, using the secondary observer, but without the re-attach
	/// step when the state already matches.
	/// </summary>
	public void SetParameterEditorOpen(bool value)
	{
		if (HasParameterEditor() == value)
			return;

		if (_plugin != null)
		{
			if (value)
			{
				AppHost.GetInstance()?.OpenPluginEditor(this, true, null, true);
				return;
			}

			_plugin.GetSecondaryObserver()?.OnActiveChanged(false);
		}
	}

	/// <summary>
	/// Notifies the instance that its editors are closing, then records both editor-open flags in
	/// UISettings. OnRestoreUiState later reads these flags back.
	/// </summary>
	private void SaveEditorStates()
	{
		if (_plugin != null)
			_plugin.NotifyEditorClosed();

		UISettings["IsEditorOpen"] = HasGuiEditor();
		UISettings["IsParameterEditorOpen"] = HasParameterEditor();
	}

	public override void OnSaving()
	{
		base.OnSaving();
		SaveEditorStates();
	}

	public override RoutableObjectKind GetObjectKind()
	{
		return RoutableObjectKind.Plugin;
	}

	public IAudioBuffer GetOwnerBinding()
	{
		return _outputProxy;
	}

	public override bool CanRoute()
	{
		return true;
	}

	public override bool AcceptsInput()
	{
		return true;
	}

	internal override bool IsActivelyProcessing()
	{
		// Counts as actively processing only when running, loaded and free of a load error.
		return _runMode == RunMode.Running && _plugin != null && !HasLoadError();
	}

	public override LoadState GetLoadState() => HasLoadError() ? LoadState.Failed : LoadState.Loaded;

	internal override ModuleBase CreateWiringPath()
	{
		return new ProcessorSession(this);
	}

	/// <summary>
	/// A host saved as Unloaded stays unloaded on document load. In every other mode the plugin is
	/// loaded before base processing runs.
	/// </summary>
	public override void OnLoad()
	{
		if (_runMode != RunMode.Unloaded)
			LoadPlugin();

		base.OnLoad();
	}

	/// <summary>
	/// Unloads without saving state, because the host is leaving the document.
	/// </summary>
	public override void OnRemoved()
	{
		UnloadPlugin(false);

		HostObserver?.Dismiss(this);

		base.OnRemoved();
	}

	public bool HasGuiStateFlag()
	{
		// Editor windows are restored only when the editors group is flagged or hidden in the
		// state manager.
		return _stateManager.HasFlag(StateEditors) || _stateManager.IsHidden(StateEditors);
	}

	public override void OnRestoreUiState()
	{
		base.OnRestoreUiState();

		if (HasGuiStateFlag())
		{
			object editorOpen;
			SetGuiEditorOpen(UISettings.TryGetValue("IsEditorOpen", out editorOpen) && (bool)editorOpen);
			object pEditorOpen;
			SetParameterEditorOpen(UISettings.TryGetValue("IsParameterEditorOpen", out pEditorOpen) && (bool)pEditorOpen);
		}
	}

	public override void OnPreparingState()
	{
		SaveEditorStates();
		base.OnPreparingState();
	}

	public string ResolvePluginPath()
	{
		return ResolvePluginPath(_pluginId, _pluginPath, PluginResolver, HostObserver != null, File.Exists);
	}

	/// <summary>
	/// Resolution order: the resolver's path for the plugin id, if that path is loadable, then the
	/// stored path, then null. For example, if the resolver returns a descriptor whose file no
	/// longer exists, the stored path is tried next.
	/// </summary>
	internal static string ResolvePluginPath(string pluginId, string storedPluginPath, Func<string, string, PluginInfo2> resolver, bool appIsRunning, Func<string, bool> fileExists)
	{
		// Shell-style paths have no file to check, so they count as loadable only while the
		// application is running.
		bool IsLoadable(string path)
		{
			if (!ChannelNaming.IsShellPath(path))
				return fileExists(ChannelNaming.GetFilePath(path));

			return appIsRunning;
		}

		// Try resolve runtime path
		if (pluginId != null && resolver != null)
		{
			PluginInfo2 info = resolver(pluginId, storedPluginPath);
			if (info != null && IsLoadable(info.GetStoredPath()))
			{
				return info.GetStoredPath();
			}
		}

		// Fallback to stored plugin path
		if (IsLoadable(storedPluginPath))
			return storedPluginPath;

		return null;
	}

	public bool IsFlushingTailSounds()
	{
		return _flushTailSounds;
	}

	public void SetFlushTailSounds(bool value)
	{
		// The flag is forwarded to the instance immediately when one is loaded. LoadPlugin
		// forwards it again for a later load.
		_flushTailSounds = value;
		if (_plugin != null)
			_plugin.SetResizable(value);
		MarkModified(false, ModifySource.PluginTailSounds);
	}

	/// <summary>
	/// Does nothing if an instance already exists. On any exception the partial load is undone, the
	/// observer is dismissed, and the message is kept in LoadError, which later makes GetLoadState
	/// report Failed.
	/// </summary>
	public void LoadPlugin()
	{
		if (_plugin != null)
			return;

		LoadError = null;
		try
		{
			string path = ResolvePluginPath();
			if (path == null)
				throw new InvalidOperationException(string.Format(Localizer.Translate(StringDecoder.GetString(1409933584), null), GetName(), _pluginId, _pluginPath));

			if (HostObserver != null && ChannelNaming.IsShellPath(path))
				HostObserver.OpenWith(this, path);

			_plugin = new PluginInstance(path);
			_plugin.SetResizable(_flushTailSounds);
			_plugin.SetTransport(AppHost.GetInstance()?.GetTransport());
			ProfilerReader.RegisterSession(_plugin.GetHandle3(), this);
			UpdatePluginName();
			_pluginPath = path;

			// The order below matters. Saved preset data goes in first, then pending per-parameter
			// values override it, then the saved program is selected. The saved bus layout is
			// applied only when preset data was restored.
			bool hadSavedData = _savedPluginData != null;
			if (hadSavedData)
			{
				_plugin.LoadPresetData(Deflate.Decompress(_savedPluginData));
				_savedPluginData = null;
			}

			CaptureProgramState();

			if (_pendingParameters != null)
			{
				_plugin.SetBusy(true);
				// Pending values are applied in ascending parameter index inside a
				// SetBusy(true/false) bracket. Reset is called on each cell after it is written.
				foreach (var p in _pendingParameters.OrderBy(x => x.Key))
				{
					ValueCell parameter = _plugin.FindParameter(p.Key);
					if (parameter != null)
					{
						parameter.SetDouble(p.Value);
						parameter.Reset();
					}
				}
				_plugin.SetBusy(false);
				_pendingParameters = null;
			}

			_plugin.SetCurrentProgram(_savedSelectedProgram);

			if (hadSavedData)
				AudioBusConfiguration = _savedBusConfiguration;

			// Default ports are created only when the lists are empty, so ports loaded from JSON
			// are kept.
			CreateDefaultAudioPorts();
			CreateDefaultMidiPorts();

			// Every handler subscribed here is removed again in UnloadPlugin.
			_plugin.AddProcessed(OnPluginProgramChange);
			_plugin.AddParameterChanged(OnParameterChanged);
			_plugin.AddFlushed(Notify);
			_plugin.AddActivated(OnPluginActiveChanged);
			_plugin.AddBypassed(OnPluginCrashed);
			GetMidiPorts().ForEach(p => p.OnInitialize());
			GetDocument()?.RegisterBindable(_routingSession);
		}
		catch (Exception x)
		{
			AppLogger.LogError(StringDecoder.GetString(1409933684) + GetName() + StringDecoder.GetString(1410061592), x);
			UnloadPlugin(false);
			HostObserver?.Dismiss(this);
			LoadError = x.Message;
		}
	}

	/// <summary>
	/// With saveState true, the bus layout, compressed preset data and current program are copied
	/// into the saved fields first, so a later LoadPlugin restores them. Handlers are removed
	/// before the instance is disposed.
	/// </summary>
	private void UnloadPlugin(bool saveState)
	{
		if (_plugin == null)
			return;

		GetMidiPorts().ForEach(p => p.RefreshDependents());

		if (saveState)
		{
			_savedBusConfiguration = AudioBusConfiguration;
			_savedPluginData = Deflate.Compress(_plugin.GetPresetData());
			_savedSelectedProgram = _plugin.GetCurrentProgram();
		}

		_plugin.RemoveFlushed(Notify);
		_plugin.RemoveProcessed(OnPluginProgramChange);
		_plugin.RemoveParameterChanged(OnParameterChanged);
		_plugin.RemoveActivated(OnPluginActiveChanged);
		_plugin.RemoveBypassed(OnPluginCrashed);
		ProfilerReader.UnregisterSession(_plugin.GetHandle3());
		_plugin.Dispose();
		_plugin = null;
		GetDocument()?.RegisterBindable(_routingSession);
	}

	/// <summary>
	/// Crash callbacks are coalesced. The host-fault flag accumulates, and only the first crash
	/// while nothing is pending posts a reload with the current instance.
	/// </summary>
	private void OnPluginCrashed(bool isHostFault)
	{
		_pendingHostFault |= isHostFault;
		if (_handlingFault || _reloadPending)
			return;

		_reloadPending = true;
		PluginInstance plugin = _plugin;
		PostedCallback.Invoke(() => OnPluginReloadRequested(plugin));
	}

	/// <summary>
	/// The posted reload is ignored if the instance has since been replaced, the host has left the
	/// document, or it is unloaded. While callbacks are suspended, the request is deferred and the
	/// host-fault flag is kept.
	/// </summary>
	internal void OnPluginReloadRequested(PluginInstance plugin)
	{
		_reloadPending = false;
		bool isHostFault = _pendingHostFault;
		_pendingHostFault = false;

		if (plugin == null || !ReferenceEquals(_plugin, plugin) || GetDocument() == null || _runMode == RunMode.Unloaded)
			return;

		if (CallbackDeferral.IsSuspended())
		{
			_pendingHostFault |= isHostFault;
			CallbackDeferral.Defer(this, plugin);
			return;
		}

		// Retry limit. For example, a fault reloads with tries set to 1, a second fault one second
		// later reloads with tries set to 2, and a third fault within two seconds of that reload's
		// end is logged and left alone.
		if (DateTime.UtcNow - _lastFaultTime > s_FaultDelay)
			_faultTries = 0;

		if (_faultTries >= 2)
		{
			AppLogger.LogWarning("Plugin {0} faulted too many times, leaving unloaded", new object[] { GetName(), _faultTries });
			return;
		}

		_faultTries++;
		ReloadPlugin(isHostFault);
	}

	/// <summary>
	/// Unloads and reloads the instance in the same run mode. Editors that were open are reopened,
	/// and listeners get a structure change only if the channel or port counts differ afterwards.
	/// </summary>
	private void ReloadPlugin(bool isHostFault)
	{
		if (_plugin == null)
			return;

		using (BusyIndicator.BeginBusy())
		{
			_handlingFault = true;
			try
			{
				AppLogger.Log("Reloading plugin {0}", new object[] { GetName() });
				_plugin.NotifyEditorClosed();
				bool guiEditorOpen = HasGuiEditor();
				bool parameterEditorOpen = HasParameterEditor();
				var oldLayout = (GetInputChannelCount(), GetOutputChannelCount(), _plugin.GetInputPorts().Count, _plugin.GetOutputPorts().Count);
				RunMode mode = _runMode;

				// Unloading may be finished by ProcessorSession.Release. WaitForFlush makes sure
				// it has run before the result is checked.
				ApplyRunMode(RunMode.Unloaded);
				CommandQueue.Instance.WaitForFlush();

				if (_plugin != null)
					AppLogger.LogWarning(StringDecoder.GetString(1409933369), new object[] { GetName() });

				// After a host fault, the saved bus layout is dropped so the reload does not
				// re-apply it.
				if (isHostFault && _savedBusConfiguration != null)
				{
					AppLogger.Log(StringDecoder.GetString(1409933444), new object[] { GetName() });
					_savedBusConfiguration = null;
				}

				// LoadPlugin clears _savedPluginData once it has applied it. If the reload then
				// fails, the copy is put back so a later attempt still has the data.
				byte[] savedData = _savedPluginData;
				ApplyRunMode(mode);
				if (_plugin == null && _savedPluginData == null)
					_savedPluginData = savedData;

				if (_plugin != null)
				{
					if (guiEditorOpen)
						SetGuiEditorOpen(true);
					if (parameterEditorOpen)
						SetParameterEditorOpen(true);

					var newLayout = (GetInputChannelCount(), GetOutputChannelCount(), _plugin.GetInputPorts().Count, _plugin.GetOutputPorts().Count);
					if (newLayout != oldLayout)
						NotifyStructureChanged();
				}

				Notify();
			}
			finally
			{
				// Runs even on failure. The fault time recorded here is what
				// OnPluginReloadRequested measures the two-second window against.
				_handlingFault = false;
				_pendingHostFault = false;
				_lastFaultTime = DateTime.UtcNow;
			}
		}
	}

	/// <summary>
	/// Errors are swallowed, and no snapshot is taken while the instance is loading state, so a
	/// half-loaded program is never captured.
	/// </summary>
	public void CaptureProgramState()
	{
		try
		{
			if (_plugin == null || _plugin.IsLoadingState())
				return;

			_programState = CreatePluginProgramState();
		}
		catch
		{
		}
	}

	public void RestoreProgramState()
	{
		if (_programState != null)
			ApplyPluginProgramState(_programState);
	}

	/// <summary>
	/// The snapshot is captured through a posted callback, so it is taken after the program change
	/// has completed.
	/// </summary>
	public void OnPluginProgramChange()
	{
		MarkModified(_stateManager.IsHidden(StateProgram), ModifySource.PluginProgramChange);
		MorphChangedSignal.Invoke();
		RandomizeSignal.Invoke();
		PostedCallback.Invoke(CaptureProgramState);
	}

	public void OnParameterChanged(ValueCell param)
	{
		// The parameter's state key (flag bit plus index) decides whether the change counts as
		// hidden. The change is then broadcast and fed into morph tracking.
		MarkModified(_stateManager.IsHidden(StateParameterFlag | (uint)param.RowIndex()), ModifySource.PluginParameterChange);
		ParameterChangeNotifier.Raise(param);
		TrackMorphParameter(param.RowIndex(), param.GetDouble());
	}

	public void OnPluginActiveChanged(bool active)
	{
		MarkModified(_stateManager.IsHidden(StateProgramData), active ? ModifySource.PluginActivated : ModifySource.PluginDeactivated);
	}

	internal void SetRunModeDirect(RunMode value)
	{
		_runMode = value;
	}

	public override RunMode GetRunMode()
	{
		return _runMode;
	}

	public RunMode GetCurrentRunMode()
	{
		return _runMode;
	}

	/// <summary>
	/// Repeating the current mode is a no-op, except after a load error, where it retries the load.
	/// </summary>
	public void SetRunMode(RunMode value)
	{
		if (_runMode == value && !HasLoadError())
			return;

		using (BusyIndicator.BeginBusy())
		{
			ApplyRunMode(value);
			Notify();
			MarkModified(_stateManager.IsHidden(StateRunMode), ModifySource.PluginProcessingMode);
		}
	}

	/// <summary>
	/// Clears the error, loads if the new mode needs an instance, then refreshes state. The
	/// instance is unloaded here directly only when no wiring path exists. Otherwise
	/// ProcessorSession.Release unloads it once the path is torn down.
	/// </summary>
	private void ApplyRunMode(RunMode value)
	{
		LoadError = null;
		if (value != RunMode.Unloaded && _plugin == null)
			LoadPlugin();

		_runMode = value;
		RefreshState();

		if (GetWiringPath() == null && _runMode == RunMode.Unloaded && _plugin != null)
			UnloadPlugin(true);
	}

	/// <summary>
	/// Changes the mode without loading, unloading, notifying or marking modified, then waits for
	/// queued commands.
	/// </summary>
	public void SetRunModeSilently(RunMode value)
	{
		_runMode = value;
		CommandQueue.Instance.WaitForFlush();
	}

	public bool HasLoadError()
	{
		return LoadError != null;
	}

	public string GetLoadError()
	{
		return LoadError;
	}

	public PluginInstance GetPluginInstance()
	{
		return _plugin;
	}

	/// <summary>
	/// Looked up lazily from the plugin cache by id and path. If the cache has no entry, it is
	/// built from the live instance, and the result is cached until cleared.
	/// </summary>
	public PluginInfo2 GetPluginDescriptor()
	{
		if (_pluginInfo == null)
		{
			_pluginInfo = AppHost.GetInstance().GetPluginCache().FindPlugin(PluginId, _pluginPath);
			if (_pluginInfo == null && _plugin != null)
				_pluginInfo = PluginScanner.CreatePluginInfo(_plugin);
		}
		return _pluginInfo;
	}

	public string GetPluginPath()
	{
		return _pluginPath;
	}

	public void SetPluginPath(string path)
	{
		_pluginPath = path;
	}

	/// <summary>
	/// Serialized relative to the data root and expanded again on load.
	/// </summary>
	[Json("pluginPath")]
	private string StoredPluginPath
	{
		get
		{
			return DataDirectory.ToRootRelativePath(_pluginPath);
		}
		set
		{
			_pluginPath = DataDirectory.ExpandRootToken(value);
		}
	}

	/// <summary>
	/// While an instance is loaded, the id comes from the instance's GetSubCategories. Otherwise it
	/// is the stored id.
	/// </summary>
	[Json("pluginId")]
	public string PluginId
	{
		get
		{
			if (_plugin != null)
				return _plugin.GetSubCategories();
			else
				return _pluginId;
		}
		set
		{
			_pluginId = value;
		}
	}

	/// <summary>
	/// Reads and writes go to the instance when one is loaded, and to the saved field otherwise.
	/// LoadPlugin applies the saved field later.
	/// </summary>
	[Json("selectedProgram")]
	public int SelectedProgram
	{
		get
		{
			if (_plugin == null)
				return _savedSelectedProgram;

			return _plugin.GetCurrentProgram();
		}

		set
		{
			if (_plugin == null)
			{
				_savedSelectedProgram = value;
			}
			else
			{
				_plugin.SetCurrentProgram(value);
			}
			MarkModified(_stateManager.IsHidden(StateProgram), ModifySource.PluginSelectedProgram);
		}
	}

	[Json("autoMapAudioBusses")]
	public bool AutoMapAudioBusses
	{
		get
		{
			return _autoMapAudioBusses;
		}

		set
		{
			_autoMapAudioBusses = value;
		}
	}

	[Json("audioBusConfiguration")]
	public List<AudioBusEntry> AudioBusConfiguration
	{
		get
		{
			if (_plugin != null)
			{
				_savedBusConfiguration = null;

				// Reading from a live instance drops the cached layout and builds one entry per
				// bus from the instance.
				return Enumerable.Range(0, _plugin.GetChannelCount()).Select(x => new AudioBusEntry(_plugin.GetAudioBusInfo(x))).ToList();
			}

			return _savedBusConfiguration;
		}

		set
		{
			// Entries are matched by position within inputs and within outputs separately. For
			// example, with buses [in, out, in], desired inputs [A, B] and outputs [C]: bus 0 gets
			// A, bus 1 gets C and bus 2 gets B.
			if (_plugin != null && value != null)
			{
				// Clear cached config
				_savedBusConfiguration = null;

				// Work out the desired audio input & output bus counts
				var desiredInputs = value.Where(x => x.isInput).ToList();
				var desiredOutputs = value.Where(x => !x.isInput).ToList();

				var currentBuses = _plugin.GetAudioBuses().ToList();
				// If the input or output counts differ from the instance's buses, nothing is
				// applied.
				if (currentBuses.Count(x => x.IsInput) != desiredInputs.Count ||
					currentBuses.Count(x => !x.IsInput) != desiredOutputs.Count)
				{
					AppLogger.Log("AudioBusConfiguration setter: audio bus counts differ from plugin, so bailing out", new object[] { GetName() });
					return;
				}

				int desiredInputBusIndex = 0;
				int desiredOutputBusIndex = 0;
				for (int i = 0; i < currentBuses.Count; i++)
				{
					var current = currentBuses[i];
					if (current.IsInput && desiredInputBusIndex < desiredInputs.Count)
					{
						_plugin.SetBusEnabled(i, desiredInputs[desiredInputBusIndex].isActive);
						_plugin.SetBusArrangement(i, desiredInputs[desiredInputBusIndex].arrangement);
						desiredInputBusIndex++;
					}

					if (!current.IsInput && desiredOutputBusIndex < desiredOutputs.Count)
					{
						_plugin.SetBusEnabled(i, desiredOutputs[desiredOutputBusIndex].isActive);
						_plugin.SetBusArrangement(i, desiredOutputs[desiredOutputBusIndex].arrangement);
						desiredOutputBusIndex++;
					}
				}
				return;
			}

			// Without an instance, or with a null value, the layout is only cached for LoadPlugin.
			_savedBusConfiguration = value;
		}
	}

	[Json("pluginData")]
	public byte[] PluginData
	{
		get
		{
			if (_plugin != null)
			{
				// Data is stored Deflate-compressed. A live instance always takes precedence over
				// the cached copy, which is discarded when read.
				_savedPluginData = null;
				return Deflate.Compress(_plugin.GetPresetData());
			}

			return _savedPluginData;
		}

		set
		{
			if (_plugin != null)
			{
				_savedPluginData = null;
				_plugin.LoadPresetData(Deflate.Decompress(value));
				// After new preset data is loaded, a morph set sitting at 0 or 1 re-captures that
				// endpoint, and the program snapshot is refreshed.
				SnapMorphPosition(GetMorphPosition());
				CaptureProgramState();
				return;
			}

			_savedPluginData = value;
		}
	}

	public List<PluginItemBase> GetMidiPorts()
	{
		return _midiPorts;
	}

	/// <summary>
	/// Old ports are detached before the new list is attached, so no port is left pointing at this
	/// host.
	/// </summary>
	public void SetMidiPorts(List<PluginItemBase> ports)
	{
		if (_midiPorts != null)
			_midiPorts.ForEach(p => p.SetParent(null));

		_midiPorts = ports;

		if (_midiPorts != null)
			_midiPorts.ForEach(p => p.SetParent(this));

		MarkModified(false, ModifySource.PluginMidiPorts);
		NotifyStructureChanged();
	}

	public List<ChannelGroup> GetAudioPorts()
	{
		return _audioPorts;
	}

	public void SetAudioPorts(List<ChannelGroup> ports)
	{
		// Lists are compared by their JSON text, so a list equal in content creates no undo entry.
		if (Json.Format(GetAudioPorts()) == Json.Format(ports))
			return;

		// The change is pushed onto the document's undo stack as a PortListChange, which applies
		// the ports through ApplyAudioPorts.
		ObservableExtensions.SubscribeObserver(GetDocument().GetUndoStack(), new PortListChange(this, ports));
	}

	/// <summary>
	/// Swaps the port list inside PerformChange, re-owning ports the same way SetMidiPorts
	/// re-parents them, and signals a structure change.
	/// </summary>
	private void ApplyAudioPorts(List<ChannelGroup> ports)
	{
		PerformChange(() =>
		{
			if (_audioPorts != null)
				_audioPorts.ForEach(p => p.SetOwner(null));

			_audioPorts = ports;

			if (_audioPorts != null)
				_audioPorts.ForEach(p => p.SetOwner(this));

			MarkModified(false, ModifySource.PluginAudioPorts);
			NotifyStructureChanged();
		});
	}

	public float GetGain()
	{
		return _gain;
	}

	/// <summary>
	/// Changing gain refreshes the wet volume and the dry fader gains on the live session.
	/// </summary>
	public void SetGain(float value)
	{
		if (_gain == value)
			return;

		_gain = value;
		(GetWiringPath() as ProcessorSession)?.RefreshFadeGain();
		Notify();
		MarkModified(_stateManager.IsHidden(StateGain), ModifySource.PluginGain);
	}

	/// <summary>
	/// Bypass forces the wet share to 0. The output route's volume (gain × wet) then becomes 0, and
	/// dry faders (gain × (1 − wet)) pass the full gain.
	/// </summary>
	private float GetEffectiveWetDryBalance()
	{
		return _audioBypass ? 0f : _wetDryBalance;
	}

	public bool IsAudioBypassed()
	{
		return _audioBypass;
	}

	public void SetAudioBypass(bool value)
	{
		if (_audioBypass == value)
			return;

		_audioBypass = value;
		(GetWiringPath() as ProcessorSession)?.RefreshFadeGain();
		Notify();
		MarkModified(_stateManager.IsHidden(StateRunMode), ModifySource.PluginAudioBypass);
	}

	/// <summary>
	/// The min-gain accessors carry the wet/dry balance. For example, gain 0.8 with balance 0.25
	/// gives wet 0.2 and dry 0.6 in ProcessorSession.
	/// </summary>
	public float GetMinGain()
	{
		return _wetDryBalance;
	}

	public void SetMinGain(float value)
	{
		if (_wetDryBalance == value)
			return;

		_wetDryBalance = value;
		(GetWiringPath() as ProcessorSession)?.RefreshFadeGain();
		Notify();
		MarkModified(_stateManager.IsHidden(StateWetDry), ModifySource.PluginWetDry);
	}

	public float GetMaxGain()
	{
		return _pan;
	}

	/// <summary>
	/// The max-gain setter stores the pan position and pushes it to the session's output port
	/// routes. The default-gain setter below does the same for fade.
	/// </summary>
	public void SetMaxGain(float value)
	{
		_pan = value;
		(GetWiringPath() as ProcessorSession)?.SetPanOnRoutes(value);
		Notify();
		MarkModified(_stateManager.IsHidden(StatePanFade), ModifySource.PluginPan);
	}

	public float GetDefaultGain2()
	{
		return _fade;
	}

	public void SetDefaultGain(float value)
	{
		_fade = value;
		(GetWiringPath() as ProcessorSession)?.SetFadeOnRoutes(value);
		Notify();
		MarkModified(_stateManager.IsHidden(StatePanFade), ModifySource.PluginFade);
	}

	/// <summary>
	/// The count is refreshed from the loaded instance each call and cached, so it survives
	/// unloading. A negative value, including the -1 set by ImportFile, becomes 2.
	/// </summary>
	public int GetInputChannelCount()
	{
		if (_plugin != null)
			_inputChannelCount = _plugin.GetLatency();

		if (_inputChannelCount < 0)
			_inputChannelCount = 2;

		return _inputChannelCount;
	}

	public int GetOutputChannelCount()
	{
		if (_plugin != null)
			_outputChannelCount = _plugin.GetTailSize();

		if (_outputChannelCount < 0)
			_outputChannelCount = 2;

		return _outputChannelCount;
	}

	public bool IsSwitchPresetOnProgramChange()
	{
		return _switchPresetOnProgramChange;
	}

	/// <summary>
	/// The session's input bindings are refreshed so they add or remove their program-change hook.
	/// </summary>
	public void SetSwitchPresetOnProgramChange(bool value)
	{
		if (_switchPresetOnProgramChange != value)
		{
			_switchPresetOnProgramChange = value;
			(GetWiringPath() as ProcessorSession)?.RefreshMorphBindings();
			MarkModified(_stateManager.IsHidden(StateProgram), ModifySource.PluginSwitchPresetOnProgramChange);
		}
	}

	/// <summary>
	/// Without a session, the level is the default IndicatorState.
	/// </summary>
	public IndicatorState GetMaxInputLevel()
	{
		return (GetWiringPath() as ProcessorSession)?.GetMaxInputLevel2() ?? default(IndicatorState);
	}

	public IndicatorState GetMaxOutputLevel()
	{
		return (GetWiringPath() as ProcessorSession)?.GetMaxOutputLevel2() ?? default(IndicatorState);
	}

	/// <summary>
	/// With passthrough on, names carrying the passthrough suffix are hidden from the base
	/// visibility check.
	/// </summary>
	public override bool IsNameVisible(string name)
	{
		if (GetMidiPassthrough() && name.EndsWith(StringDecoder.GetString(1409937344)))
			return false;

		return base.IsNameVisible(name);
	}

	/// <summary>
	/// Output port names come first. With passthrough on, each MIDI input port is also offered as
	/// an output under its name plus the passthrough suffix.
	/// </summary>
	public override IEnumerable<string> GetMidiPortNames(bool includePending)
	{
		if (GetMidiPorts() == null)
			return Enumerable.Empty<string>();

		if (GetMidiPassthrough())
		{
			return Enumerable.Concat(
					GetMidiPorts().Where(x => !x.IsInput()).Select(x => x.GetName()),
					GetMidiPorts().Where(x => x.IsInput()).Select(x => x.GetName() + StringDecoder.GetString(1409937344))
				);
		}

		return GetMidiPorts().Where(x => !x.IsInput()).Select(x => x.GetName());
	}

	public override IEnumerable<string> GetMidiFolderNames(bool includePending)
	{
		if (GetMidiPorts() == null)
			return Enumerable.Empty<string>();

		return GetMidiPorts().Where(x => x.IsInput()).Select(x => x.GetName());
	}

	public override IEnumerable<string> GetAudioPortNames(bool includePending)
	{
		if (GetAudioPorts() == null)
			return Enumerable.Empty<string>();

		return GetAudioPorts().Where(x => !x.IsInput()).Select(x => x.GetName());
	}

	public override IEnumerable<string> GetAudioFolderNames(bool includePending)
	{
		if (GetAudioPorts() == null)
			return Enumerable.Empty<string>();

		return GetAudioPorts().Where(x => x.IsInput()).Select(x => x.GetName());
	}

	public ChannelGroup FindAudioPortByName(string name)
	{
		if (GetAudioPorts() == null)
			return null;

		return GetAudioPorts().FirstOrDefault(x => !x.IsInput() && x.GetName() == name);
	}

	public ChannelGroup FindAudioFolderByName(string name)
	{
		if (GetAudioPorts() == null)
			return null;

		return GetAudioPorts().FirstOrDefault(x => x.IsInput() && x.GetName() == name);
	}

	/// <summary>
	/// Output ports are matched by plain name. Input ports match only when passthrough is on and
	/// the name carries the suffix.
	/// </summary>
	public PluginItemBase FindMidiPortByName(string name)
	{
		if (GetMidiPorts() == null)
			return null;

		var outputPort = (EmptyDataProvider)GetMidiPorts().FirstOrDefault(x => !x.IsInput() && x.GetName() == name);
		if (outputPort != null)
			return outputPort;

		if (GetMidiPassthrough())
		{
			var inputPort = (MidiOutputPage)GetMidiPorts().FirstOrDefault(x => x.IsInput() && x.GetName() + StringDecoder.GetString(1409937344) == name);
			if (inputPort != null)
				return inputPort;
		}

		return null;
	}

	public MidiOutputPage FindMidiFolderByName(string name)
	{
		if (GetMidiPorts() == null)
			return null;

		return (MidiOutputPage)GetMidiPorts().FirstOrDefault(x => x.IsInput() && x.GetName() == name);
	}

	public override string FindMidiPortName(string name)
	{
		if (GetMidiPorts() == null)
			return null;

		if (GetMidiPorts().Any(x => !x.IsInput() && x.GetName() == name))
			return name;

		// One specific incoming name is replaced by another before the passthrough lookup. The
		// return value is the name as finally matched.
		if (name == StringDecoder.GetString(1409934155))
			name = StringDecoder.GetString(1409934172);

		if (GetMidiPassthrough() && GetMidiPorts().Any(x => x.IsInput() && x.GetName() + StringDecoder.GetString(1409937344) == name))
			return name;

		return null;
	}

	public override string ResolveMidiFolderName(string name)
	{
		if (GetMidiPorts() != null && GetMidiPorts().Any(x => x.IsInput() && x.GetName() == name))
			return name;

		return null;
	}

	public override string FindAudioPortName(string name)
	{
		if (GetAudioPorts() != null && GetAudioPorts().Any(x => !x.IsInput() && x.GetName() == name))
			return name;

		return null;
	}

	public override string ResolveAudioPortName(string name)
	{
		if (GetAudioPorts() != null && GetAudioPorts().Any(x => x.IsInput() && x.GetName() == name))
			return name;

		return null;
	}

	/// <summary>
	/// Wraps to the opposite end rather than using modular arithmetic. With a program count of 128,
	/// program 127 plus 1 gives 0, and program 2 minus 5 gives 127.
	/// </summary>
	public void OffsetProgram(int delta)
	{
		if (_plugin == null)
			return;

		int program = _plugin.GetCurrentProgram() + delta;
		if (program < 0)
			program = _plugin.GetEditorWidth() - 1;
		else if (program >= _plugin.GetEditorWidth())
			program = 0;

		_plugin.SetCurrentProgram(program);
	}

	/// <summary>
	/// Runs only when no audio ports exist yet and an instance is loaded.
	/// </summary>
	private void CreateDefaultAudioPorts()
	{
		if (_audioPorts.Count > 0)
			return;

		if (_plugin == null)
			return;

		_audioPorts = ChannelLayoutBuilder.CreatePortsFromConfig(this, true).ToList();
		_audioPorts.ForEach(p => p.SetOwner(this));
	}

	/// <summary>
	/// Plugin inputs become MidiOutputPage ports and outputs become EmptyDataProvider ports.
	/// PluginPortName keeps the instance's port name, which the session bindings use to find the
	/// port index even after the port is renamed.
	/// </summary>
	private void CreateDefaultMidiPorts()
	{
		if (_midiPorts.Count > 0)
			return;

		if (_plugin == null)
			return;

		if (_midiPorts != null)
			_midiPorts.ForEach(p => p.SetParent(null));

		_midiPorts = new List<PluginItemBase>();

		for (int i = 0; i < _plugin.GetInputPorts().Count; i++)
		{
			var input = _plugin.GetInputPorts()[i];
			var port = new MidiOutputPage();
			port.SetName(input.GetName());
			port.PluginPortName = input.GetName();
			_midiPorts.Add(port);
		}

		for (int i = 0; i < _plugin.GetOutputPorts().Count; i++)
		{
			var output = _plugin.GetOutputPorts()[i];
			var port = new EmptyDataProvider();
			port.SetName(output.GetName7());
			port.PluginPortName = output.GetName7();
			_midiPorts.Add(port);
		}

		_midiPorts.ForEach(p => p.SetParent(this));
	}

	[Json("uiSettings", KeepInstance = true)]
	public Dictionary<string, object> UISettings
	{
		get
		{
			return _uiSettings;
		}

		set
		{
			_uiSettings = value;
		}
	}

	public string GetUserNotes()
	{
		return _userNotes;
	}

	public void SetUserNotes(string userNotes)
	{
		_userNotes = userNotes;
		MarkModified(false, ModifySource.PluginUserNotes);
		Notify();
	}

	void IJsonLoading.OnJsonLoading(IJsonReader reader)
	{
		// Always disable auto-mapping when loaded from disk
		AutoMapAudioBusses = false;
	}

	/// <summary>
	/// After JSON loading, ports are re-parented to this host. Blob references are rebuilt from
	/// every saved state, and blobs no state refers to are purged.
	/// </summary>
	void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
	{
		if (_midiPorts != null)
		{
			_midiPorts.ForEach(p => p.SetParent(this));
		}

		if (_audioPorts != null)
		{
			_audioPorts.ForEach(p => p.SetOwner(this));
		}

		foreach (var s in _stateManager.GetStateValues())
		{
			_blobs.AddReference(s.bankBlob);
		}
		_blobs.PurgeUnreferenced();
	}

	IEnumerable<object> IChildProvider.GetChildren()
	{
		return _midiPorts;
	}

	/// <summary>
	/// Reports unsaved state only when the send-balance group is flagged in the state manager.
	/// </summary>
	protected override bool HasUnsavedState()
	{
		return _stateManager.HasFlag(StateSendBalance);
	}

	// Obsolete - only retained for backwards compat deserialization
	[Json("states", Deprecated = true)]
	private Dictionary<long, HostState> UpdatedSavedStates
	{
		set
		{
			_stateManager.SetStates(value);
		}
	}

	[Json("stateBehaviour", Deprecated = true)]
	private int UpdatedStateBehaviour
	{
		set
		{
			_stateManager.SetBehaviour(value);
		}
	}

	[Json("stateBahaviourParameters", Deprecated = true)]
	public long[] StateBehaviourParameters
	{
		set
		{
			_stateManager.SetIndexedBehaviour(value);
		}
	}

	/// <summary>
	/// Serialized as a snapshot of the blob store and restored into it on load.
	/// </summary>
	[Json("blobs")]
	public Dictionary<string, byte[]> Blobs
	{
		get
		{
			return _blobs.Snapshot();
		}

		set
		{
			_blobs.Restore(value);
		}
	}

	/// <summary>
	/// The state manager retains and releases records through these calls, which keep the blob
	/// reference counts in step.
	/// </summary>
	void IStateHolder<HostState>.RetainState(HostState state)
	{
		_blobs.AddReference(state.bankBlob);
	}

	void IStateHolder<HostState>.ReleaseState(HostState state)
	{
		_blobs.ReleaseReference(state.bankBlob);
	}

	string IObjectState<HostState>.ObjectKindName
	{
		get
		{
			return StringDecoder.GetString(1410070278);
		}
	}

	/// <summary>
	/// Captures every field of the host. Preset data and parameters are included only for the
	/// groups present in the flag set.
	/// </summary>
	HostState IObjectState<HostState>.SaveState(StateFlags group)
	{
		// Update UI settings
		SaveEditorStates();

		// Create the state
		var state = new HostState();
		state.runMode = GetCurrentRunMode();
		state.audioBypass = IsAudioBypassed();
		state.solo = IsSelected();
		state.soloControl = IsEnabled();
		state.selectedProgram = SelectedProgram;
		state.gainLevel = GetGain();
		state.sendBalance = GetSendBalance();
		state.wetDryBalance = GetMinGain();
		state.panPosition = GetMaxGain();
		state.fadePosition = GetDefaultGain2();
		// The compressed preset data goes into the blob store, and the state keeps only its key.
		state.bankBlob = group.Contains(StateProgramData) ? _blobs.Store(PluginData) : null;
		state.parameters = SaveParameters(group);
		state.userNotes = GetUserNotes();
		state.slotColor = Color;
		state.guiEditorOpen = HasGuiEditor();
		state.parameterEditorOpen = HasParameterEditor();
		state.morphPosition = GetMorphPosition();
		return state;
	}

	private Dictionary<int, double> SaveParameters(StateFlags group)
	{
		if (_plugin == null)
			return null;

		var values = new Dictionary<int, double>();
		// Only the per-parameter keys in the group are used, with their index recovered by the
		// mask. Indices the instance does not know are skipped.
		foreach (int index in group.GetBits().Where(x => (x & StateParameterFlag) != 0L).Select(x => (int)(x & StateParameterMask)))
		{
			ValueCell parameter = _plugin.FindParameter(index);
			if (parameter != null)
				values.Add(parameter.RowIndex(), parameter.GetDouble());
		}
		return values;
	}

	/// <summary>
	/// Each group in the mask is restored through the normal setters. Run mode comes first so an
	/// instance exists before data, program and parameters are applied, and editors come last.
	/// </summary>
	void IObjectState<HostState>.LoadState(HostState state, StateFlags stateMask)
	{
		Clock.Mark();

		// Restore run state
		if (stateMask.Contains(StateRunMode))
		{
			SetRunMode(state.runMode);
			SetAudioBypass(state.audioBypass);
		}

		// Restore solo state
		if (stateMask.Contains(StateSolo))
			_solo = state.solo;

		// Restore solo control
		if (stateMask.Contains(StateSoloControl))
			_soloControl = state.soloControl;

		// Restore plugin data
		if (stateMask.Contains(StateProgramData))
		{
			byte[] data = _blobs.GetBytes(state.bankBlob);
			if (data != null)
			{
				// Preset data is reloaded only if its bytes differ from the current data. A
				// failure is logged and the remaining groups still restore.
				byte[] current = PluginData;
				if (!StructuralComparisons.StructuralEqualityComparer.Equals(data, current))
				{
					try
					{
						PluginData = data;
					}
					catch (Exception x)
					{
						AppLogger.LogError(StringDecoder.GetString(1409934200) + GetName() + StringDecoder.GetString(1409934246) + GetDocument().GetWindowTitle() + StringDecoder.GetString(1410061592), x);
					}
				}
			}
		}

		// Restore program
		if (stateMask.Contains(StateProgram))
			SelectedProgram = state.selectedProgram;

		// Restore gain
		if (stateMask.Contains(StateGain))
			SetGain(state.gainLevel);

		// Restore morph position
		if (stateMask.Contains(StateMorphPosition))
			SetMorphPosition(state.morphPosition);

		// Restore sends
		if (stateMask.Contains(StateSendBalance))
			SetSendBalance(state.sendBalance);

		// Restore mix balance
		if (stateMask.Contains(StateWetDry))
			SetMinGain(state.wetDryBalance);

		// Restore pan and fade
		if (stateMask.Contains(StatePanFade))
		{
			SetMaxGain(state.panPosition);
			SetDefaultGain(state.fadePosition);
		}

		// Restore user notes
		if (stateMask.Contains(StateUserNotes))
			SetUserNotes(state.userNotes);

		// Restore color
		if (stateMask.Contains(StateColor))
			Color = state.slotColor;

		// Restore parameters
		if (state.parameters != null)
		{
			// Without an instance, the masked parameter values replace any earlier pending set,
			// and LoadPlugin applies them on load.
			if (_plugin == null)
			{
				_pendingParameters = new Dictionary<int, double>();
				foreach (var p in state.parameters)
				{
					if (stateMask.Contains(StateParameterFlag | (uint)p.Key))
						_pendingParameters[p.Key] = p.Value;
				}
			}
			else
			{
				_plugin.SetBusy(true);
				foreach (var p in state.parameters.OrderBy(x => x.Key))
				{
					if (stateMask.Contains(StateParameterFlag | (uint)p.Key))
					{
						ValueCell parameter = _plugin.FindParameter(p.Key);
						if (parameter != null)
						{
							parameter.SetDouble(p.Value);
							parameter.Reset();
						}
					}
				}
				_plugin.SetBusy(false);
			}
		}

		// Restore editors
		if (stateMask.Contains(StateEditors))
		{
			SetParameterEditorOpen(state.parameterEditorOpen);
			SetGuiEditorOpen(state.guiEditorOpen);
		}

		Clock.Mark();
	}

	/// <summary>
	/// Copies into dest only the groups present in the flag set. Parameters are merged key by key,
	/// so dest keeps entries outside the group.
	/// </summary>
	void IObjectState<HostState>.MergeStates(HostState dest, HostState src, StateFlags group)
	{
		// Merge run state
		if (group.Contains(StateRunMode))
		{
			dest.runMode = src.runMode;
			dest.audioBypass = src.audioBypass;
		}

		// Merge solo
		if (group.Contains(StateSolo))
			dest.solo = src.solo;

		// Merge solo control
		if (group.Contains(StateSoloControl))
			dest.soloControl = src.soloControl;

		// Merge plugin data
		if (group.Contains(StateProgramData))
		{
			// The reference to dest's old blob is released first. The src blob is taken, and its
			// reference added, only if the store still has bytes for it; otherwise dest is left
			// without data.
			_blobs.ReleaseReference(dest.bankBlob);

			if (_blobs.GetBytes(src.bankBlob) != null)
			{
				dest.bankBlob = src.bankBlob;
				_blobs.AddReference(dest.bankBlob);
			}
			else
			{
				dest.bankBlob = null;
			}
		}

		// Merge selected program
		if (group.Contains(StateProgram))
			dest.selectedProgram = src.selectedProgram;

		// Merge morph position
		if (group.Contains(StateMorphPosition))
			dest.morphPosition = src.morphPosition;

		// Merge gain setting
		if (group.Contains(StateGain))
			dest.gainLevel = src.gainLevel;

		// Merge sends
		if (group.Contains(StateSendBalance))
			dest.sendBalance = src.sendBalance;

		// Merge mix balance
		if (group.Contains(StateWetDry))
			dest.wetDryBalance = src.wetDryBalance;

		// Merge pan and fade
		if (group.Contains(StatePanFade))
		{
			dest.panPosition = src.panPosition;
			dest.fadePosition = src.fadePosition;
		}

		// Merge user notes
		if (group.Contains(StateUserNotes))
			dest.userNotes = src.userNotes;

		// Merge color
		if (group.Contains(StateColor))
			dest.slotColor = src.slotColor;

		// Merge editors
		if (group.Contains(StateEditors))
		{
			dest.guiEditorOpen = src.guiEditorOpen;
			dest.parameterEditorOpen = src.parameterEditorOpen;
		}

		// Merge parameters
		if (src.parameters != null)
		{
			if (dest.parameters == null)
				dest.parameters = new Dictionary<int, double>();

			foreach (var p in src.parameters)
			{
				if (group.Contains(StateParameterFlag | (uint)p.Key))
				{
					dest.parameters[p.Key] = p.Value;
				}
			}
		}
	}

	void IObjectState<HostState>.SetModified(bool flag)
	{
		GetDocument().MarkModified(flag, ModifySource.PluginStateManager);
	}

	// Called when copying states
	HostState IStateSerializer<HostState>.ExportState(HostState report)
	{
		// Blob keys are local to this host's store, so a copied state carries its bytes inline.
		// ImportState stores them again and drops the inline copy.
		var x = Json.Clone(report);
		x.bankBlob = null;

		// Update the redundant bankdata block
		x.bankData = _blobs.GetBytes(report.bankBlob);

		return x;
	}

	// Called when pasting states
	HostState IStateSerializer<HostState>.ImportState(HostState report)
	{
		var x = Json.Clone(report);
		x.bankBlob = _blobs.Store(report.bankData);
		x.bankData = null; // Get rid of the redundant bankdata block
		return x;
	}

	ISequence ISourceBundle.GetSequence()
	{
		return _stateManager;
	}

	public string GetId()
	{
		return string.Format(StringDecoder.GetString(1409934257), UniqueId);
	}

	/// <summary>
	/// Lists the selectable state groups with translated labels, then one entry per parameter of
	/// the loaded instance keyed by the parameter flag plus its index.
	/// </summary>
	IEnumerable<IdNamePair> ISourceBundle.GetEntries()
	{
		yield return new IdNamePair(StateRunMode, Localizer.Translate(StringDecoder.GetString(1409937371), null));
		yield return new IdNamePair(StateSolo, Localizer.Translate(StringDecoder.GetString(1409992662), null));
		yield return new IdNamePair(StateSoloControl, Localizer.Translate(StringDecoder.GetString(1409992692), null));
		yield return new IdNamePair(StateProgram, Localizer.Translate(StringDecoder.GetString(1409937393), null));
		yield return new IdNamePair(StateProgramData, Localizer.Translate(StringDecoder.GetString(1409936906), null));
		yield return new IdNamePair(StateGain, Localizer.Translate(StringDecoder.GetString(1410066205), null));
		yield return new IdNamePair(StateSendBalance, Localizer.Translate(StringDecoder.GetString(1409935550), null));
		yield return new IdNamePair(StateWetDry, Localizer.Translate(StringDecoder.GetString(1409928032), null));
		yield return new IdNamePair(StatePanFade, Localizer.Translate(StringDecoder.GetString(1409936127), null));
		yield return new IdNamePair(StateMorphPosition, Localizer.Translate(StringDecoder.GetString(1409931363), null));
		yield return new IdNamePair(StateUserNotes, Localizer.Translate(StringDecoder.GetString(1410057224), null));
		yield return new IdNamePair(StateColor, Localizer.Translate(StringDecoder.GetString(1410071096), null));
		yield return new IdNamePair(StateEditors, Localizer.Translate(StringDecoder.GetString(1409936920), null));

		if (GetPluginInstance() != null)
		{
			foreach (var parameter in GetPluginInstance().GetParameters())
			{
				yield return new IdNamePair(StateParameterFlag | (uint)parameter.RowIndex(), string.Format(StringDecoder.GetString(1410071865), parameter.RowIndex(), parameter.GetText()));
			}
		}
	}

	string ISourceBundle.GetName4()
	{
		return Localizer.Translate(StringDecoder.GetString(1410070278), null);
	}

	RackDocument ISourceBundle.GetStream()
	{
		return GetDocument();
	}

	int IIndexedList.GetCurrentIndex()
	{
		if (_plugin == null)
			return 0;

		return _plugin.GetEditorWidth();
	}

	int IIndexedList.GetItemCount()
	{
		if (_plugin == null)
			return 0;

		return _plugin.GetCurrentProgram();
	}

	void IIndexedList.SetCurrentIndex(int index)
	{
		if (_plugin == null)
			return;

		_plugin.SetCurrentProgram(index);
	}

	string IGainControl.GetName()
	{
		return GetName();
	}

	string IGainControl.GetUnit()
	{
		return GetUserNotes();
	}

	string IGainControl.GetLabel()
	{
		if (_plugin != null)
			return _plugin.GetLastErrorMessage();

		return string.Empty;
	}

	int IGainControl.GetCurrentIndex()
	{
		if (_plugin == null)
			return 0;

		return _plugin.GetEditorWidth();
	}

	int IGainControl.GetItemCount()
	{
		return SelectedProgram;
	}

	void IGainControl.SetCurrentIndex(int index)
	{
		SelectedProgram = index;
	}

	float IGainControl.Gain
	{
		get
		{
			return GetGain();
		}
		set
		{
			SetGain(value);
		}
	}

	float IGainControl.GetStepGain()
	{
		return 1f;
	}

	void IGainControl.SetStepGain(float value)
	{
	}

	string IIndexedList.GetItemLabel(int index)
	{
		if (_plugin == null)
			return null;

		return _plugin.GetChannelLayout(index);
	}

	/// <summary>
	/// Yields the MIDI filter of each port that is a rooted command source.
	/// </summary>
	public IEnumerable<MidiFilter> EnumerateNodes()
	{
		foreach (var source in _midiPorts.OfType<IRootedCommandSource>())
		{
			yield return source.GetMidiFilter();
		}
	}

	public void SignalProgramChanged()
	{
		ProgramChangedSignal.Invoke();
	}

	/// <summary>
	/// Retargets this host to the plugin described by a file, chosen by file extension. The host is
	/// unloaded, its path and id are replaced, per-plugin state is cleared, the new plugin is
	/// loaded and renamed, and the undo stack is cleared.
	/// </summary>
	public void ImportFile(string path)
	{
		using (BusyIndicator.BeginBusy())
		{
			string extension = Path.GetExtension(ChannelNaming.GetFilePath(path)).ToLower();
			RackDocument document = GetDocument();
			string newName = null;
			Action afterLoad = null;

			// First group of extensions: the file's bytes carry a numeric plugin id, which is
			// formatted and matched case-insensitively against the cached plugins. The bytes
			// become the saved preset data for the load.
			if (extension == StringDecoder.GetString(1409939360) || extension == StringDecoder.GetString(1409939373) || extension == StringDecoder.GetString(1409939386))
			{
				byte[] data = File.ReadAllBytes(path);
				uint pluginNumber = ChannelNaming.ReadPluginId(data);
				PluginInfo2 info = AppHost.GetInstance().GetPluginCache().GetPlugins().FirstOrDefault(x => string.Compare(x.Id, string.Format(StringDecoder.GetString(1409939308), pluginNumber), true) == 0);
				if (info == null)
					throw new InvalidOperationException(string.Format(Localizer.Translate(StringDecoder.GetString(1409939406), null), pluginNumber));

				newName = document.MakeUniquePluginName(info.Name, info.Id);
				// Each branch unloads and waits for queued commands before changing the path, so
				// the old instance is gone before the new path is set.
				SetRunMode(RunMode.Unloaded);
				CommandQueue.Instance.WaitForFlush();
				_pluginPath = info.GetStoredPath();
				_pluginId = info.Id;
				_savedPluginData = Deflate.Compress(data);
			}
			else if (extension == StringDecoder.GetString(1409953068) || extension == StringDecoder.GetString(1409953063) || extension == StringDecoder.GetString(1410033839))
			{
				PluginInfo2 info = AppHost.GetInstance().GetPluginCache().GetPlugins().FirstOrDefault(x => x.GetStoredPath() == path);
				string name = info != null ? info.Name : Path.GetFileNameWithoutExtension(path);
				newName = document.MakeUniquePluginName(name, info == null ? string.Empty : info.Id);
				SetRunMode(RunMode.Unloaded);
				CommandQueue.Instance.WaitForFlush();
				_pluginPath = path;
				_pluginId = null;
				_savedPluginData = null;
			}
			else if (extension == StringDecoder.GetString(1409938973))
			{
				var programState = Json.ParseFile<PluginProgramState>(path);
				PluginInfo2 info = AppHost.GetInstance().GetPluginCache().GetPlugins().FirstOrDefault(x => string.Compare(x.Id, programState.PluginId, true) == 0);
				if (info == null)
					throw new InvalidOperationException(string.Format(Localizer.Translate(StringDecoder.GetString(1409938997), null), programState.PluginId));

				newName = document.MakeUniquePluginName(info.Name, info.Id);
				SetRunMode(RunMode.Unloaded);
				CommandQueue.Instance.WaitForFlush();
				_pluginPath = info.GetStoredPath();
				_pluginId = info.Id;
				_savedPluginData = null;
				afterLoad = () => ApplyPluginProgramState(programState);
			}
			else if (extension == StringDecoder.GetString(1409939073))
			{
				var bankState = Json.ParseFile<BankState>(path);
				PluginInfo2 info = AppHost.GetInstance().GetPluginCache().GetPlugins().FirstOrDefault(x => string.Compare(x.Id, bankState.PluginId, true) == 0);
				if (info == null)
					throw new InvalidOperationException(string.Format(Localizer.Translate(StringDecoder.GetString(1409938997), null), bankState.PluginId));

				newName = document.MakeUniquePluginName(info.Name, info.Id);
				SetRunMode(RunMode.Unloaded);
				CommandQueue.Instance.WaitForFlush();
				_pluginPath = info.GetStoredPath();
				_pluginId = info.Id;
				_savedPluginData = null;
				afterLoad = () => LoadBankState(bankState);
			}
			else
			{
				throw new Exception(Localizer.Translate(StringDecoder.GetString(1409934272), null));
			}

			// Cached channel counts, program, pending parameters, bus layout and MIDI ports are
			// reset so the new plugin's defaults take over.
			_inputChannelCount = -1;
			_outputChannelCount = -1;
			_savedSelectedProgram = 0;
			_pendingParameters = null;
			_savedBusConfiguration = null;
			SetMidiPorts(new List<PluginItemBase>());

			// Saved states keep their other groups, but lose their preset blob (reference
			// released), inline data and parameter values, because these belonged to the old
			// plugin.
			foreach (var state in _stateManager.GetStateValues())
			{
				_blobs.ReleaseReference(state.bankBlob);
				state.bankBlob = null;
				state.bankData = null;
				state.parameters = null;
			}

			_morphSets.Clear();
			_stateManager.ClearBehaviours();
			_pluginInfo = null;
			SetRunMode(RunMode.Running);
			CommandQueue.Instance.WaitForFlush();

			// Program or bank files are applied only after the new instance has loaded, because
			// both methods require a matching plugin id.
			if (afterLoad != null)
				afterLoad();

			document.RenameObject(this, newName);
			document.GetUndoStack().Clear();
		}
	}

	/// <summary>
	/// Replacement is an undoable PluginReloadChange pushed onto the document's undo stack.
	/// </summary>
	public void ReplacePlugin(string pluginId)
	{
		var change = new PluginReloadChange(this, pluginId);
		ObservableExtensions.SubscribeObserver(GetDocument().GetUndoStack(), change);
	}

	public bool IsSelected()
	{
		return _solo;
	}

	/// <summary>
	/// The solo and solo-control setters both ask the document to recompute object modes before
	/// marking the change.
	/// </summary>
	public void SetSelected(bool value)
	{
		_solo = value;
		GetDocument().UpdateObjectModes();
		MarkModified(_stateManager.IsHidden(StateSolo), ModifySource.PluginSolo);
	}

	public bool IsEnabled()
	{
		return _soloControl;
	}

	public void SetSoloControlOn(bool value)
	{
		_soloControl = value;
		GetDocument().UpdateObjectModes();
		MarkModified(_stateManager.IsHidden(StateSoloControl), ModifySource.PluginSoloControl);
	}

	[Json("midiPassthrough")]
	private bool json_midiPassthrough
	{
		get
		{
			return GetMidiPassthrough();
		}
		set
		{
			_midiPassthrough = value;
		}
	}

	/// <summary>
	/// When no value was loaded or set, passthrough is inferred once from whether any wire's source
	/// port carries the passthrough suffix, and the answer is cached.
	/// </summary>
	public bool GetMidiPassthrough()
	{
		if (!_midiPassthrough.HasValue)
			_midiPassthrough = GetWires().Any(x => x.GetSourcePort().EndsWith(StringDecoder.GetString(1409937344)));

		return _midiPassthrough.Value;
	}

	/// <summary>
	/// Setting the current value is a no-op. Otherwise the change runs inside PerformChange and
	/// raises a structure change.
	/// </summary>
	public void SetMidiPassthrough(bool value)
	{
		if (_midiPassthrough == value)
			return;

		PerformChange(() =>
		{
			_midiPassthrough = value;
			MarkModified(false, ModifySource.PluginMidiPassthrough);
			NotifyStructureChanged();
		});
	}

	public bool HasMorphSet()
	{
		return _morphSets.ContainsKey(SelectedProgram);
	}

	/// <summary>
	/// Enabling creates a set for the current program at position 1 with randomize amount 0.1. Each
	/// parameter for which IsSet is true starts with both endpoints at its current value. Disabling
	/// removes the set.
	/// </summary>
	public void SetMorphSetEnabled(bool enabled)
	{
		if (HasMorphSet() == enabled)
			return;

		if (!enabled)
		{
			_morphSets.Remove(SelectedProgram);
		}
		else if (!_morphSets.ContainsKey(SelectedProgram))
		{
			var morphSet = new MorphSet2();
			morphSet.programNumber = SelectedProgram;
			morphSet.morphPosition = 1f;
			morphSet.randomizeAmount = 0.1f;
			morphSet.constrainRandomization = false;
			morphSet.parameters = _plugin.GetParameters()
				.Where(x => x.IsSet())
				.Select(x => new MorphParameter() { parameterNumber = x.RowIndex(), startValue = x.GetDouble(), endValue = x.GetDouble() })
				.ToDictionary(x => x.parameterNumber, x => x);
			_morphSets.Add(SelectedProgram, morphSet);
		}

		MorphChangedSignal.Invoke();
		MorphPositionSignal.Invoke();
		MarkModified(false, ModifySource.PluginMorphMode);
	}

	/// <summary>
	/// Returns -1 when the current program has no morph set.
	/// </summary>
	public float GetMorphPosition()
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return -1f;

		return morphSet.morphPosition;
	}

	/// <summary>
	/// Inside 0..1, each parameter with differing endpoints is set to start + (end − start) ×
	/// position. For example, start 0.2, end 0.6 and position 0.25 give 0.3. Positions outside that
	/// range are stored but not applied.
	/// </summary>
	public void SetMorphPosition(float position)
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		morphSet.morphPosition = position;
		if (morphSet.morphPosition >= 0 && morphSet.morphPosition <= 1f)
		{
			_suppressMorphTracking = true;
			_plugin.SetBusy(true);
			foreach (var parameter in morphSet.parameters.Values.Where(x => x.startValue != x.endValue))
			{
				ValueCell cell = _plugin.FindParameter(parameter.parameterNumber);
				if (cell != null)
				{
					cell.SetDouble(parameter.startValue + (parameter.endValue - parameter.startValue) * morphSet.morphPosition);
					cell.Reset();
				}
			}
			_plugin.SetBusy(false);
			_suppressMorphTracking = false;
		}

		MorphPositionSignal.Invoke();
		MarkModified(_stateManager.IsHidden(StateMorphPosition), ModifySource.PluginMorphPosition);
	}

	/// <summary>
	/// Only positions exactly 0 or 1 are handled. Each morph parameter's current value is written
	/// into that endpoint through TrackMorphParameter.
	/// </summary>
	public void SnapMorphPosition(float position)
	{
		if (position != 0f && position != 1f)
			return;

		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		morphSet.morphPosition = position;
		_plugin.SetBusy(true);
		foreach (var parameter in morphSet.parameters.Values)
		{
			ValueCell cell = _plugin.FindParameter(parameter.parameterNumber);
			if (cell != null)
				TrackMorphParameter(cell.RowIndex(), cell.GetDouble());
		}
		_plugin.SetBusy(false);
		MorphPositionSignal.Invoke();
	}

	/// <summary>
	/// Skipped while the host itself is writing values or the instance is processing. At position 0
	/// the value becomes the start, at 1 the end, and at any other position both endpoints, which
	/// collapses that parameter's range.
	/// </summary>
	private void TrackMorphParameter(int parameterNumber, double value)
	{
		if (_suppressMorphTracking || _plugin.IsProcessing())
			return;

		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		MorphParameter parameter;
		if (!morphSet.parameters.TryGetValue(parameterNumber, out parameter))
			return;

		ValueCell cell = _plugin.FindParameter(parameterNumber);
		if (cell == null)
			return;

		if (morphSet.morphPosition == 0f)
		{
			parameter.startValue = value;
			MorphParameterNotifier.Raise(cell);
		}
		else if (morphSet.morphPosition == 1f)
		{
			parameter.endValue = value;
			MorphParameterNotifier.Raise(cell);
		}
		else
		{
			parameter.startValue = value;
			parameter.endValue = value;
			MorphParameterNotifier.Raise(cell);
		}

		MarkModified(false, ModifySource.PluginMorphParameter);
	}

	public MorphParameter GetMorphParameter(int parameterNumber)
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return null;

		MorphParameter parameter;
		if (!morphSet.parameters.TryGetValue(parameterNumber, out parameter))
			return null;

		return parameter;
	}

	/// <summary>
	/// Only parameters that exist and for which IsSet is true can be toggled. A newly added
	/// parameter starts with both endpoints at its current value.
	/// </summary>
	public void SetMorphParameterEnabled(int parameterNumber, bool enabled)
	{
		ValueCell cell = _plugin.FindParameter(parameterNumber);
		if (cell == null || !cell.IsSet())
			return;

		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		if (!enabled)
		{
			morphSet.parameters.Remove(cell.RowIndex());
		}
		else if (!morphSet.parameters.ContainsKey(cell.RowIndex()))
		{
			var parameter = new MorphParameter();
			parameter.parameterNumber = cell.RowIndex();
			parameter.startValue = cell.GetDouble();
			parameter.endValue = cell.GetDouble();
			morphSet.parameters.Add(cell.RowIndex(), parameter);
		}

		MorphParameterNotifier.Raise(cell);
	}

	public float GetRandomizeAmount()
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return 0f;

		return morphSet.randomizeAmount;
	}

	public void SetRandomizeAmount(float value)
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		morphSet.randomizeAmount = value;
		RandomizeSignal.Invoke();
	}

	public bool IsRandomizeConstrained()
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return false;

		return morphSet.constrainRandomization;
	}

	public void SetRandomizeConstrained(bool value)
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		morphSet.constrainRandomization = value;
		RandomizeSignal.Invoke();
	}

	/// <summary>
	/// Each value is moved to a random point in current ± amount. Unconstrained, the range is
	/// clamped to 0..1. Constrained, only parameters with differing endpoints change, and the range
	/// is clamped between those endpoints.
	/// </summary>
	public void Randomize()
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		if (morphSet.randomizeAmount == 0f)
			return;

		if (_random == null)
			_random = new Random();

		_plugin.SetBusy(true);
		// Morph tracking is suppressed only in constrained mode. Unconstrained, any change
		// notifications that reach TrackMorphParameter update the endpoints.
		_suppressMorphTracking = morphSet.constrainRandomization;
		foreach (var parameter in morphSet.parameters.Values)
		{
			if (!morphSet.constrainRandomization || parameter.startValue != parameter.endValue)
			{
				ValueCell cell = _plugin.FindParameter(parameter.parameterNumber);
				if (cell != null)
				{
					double current = cell.GetDouble();
					// Example: current 0.5, amount 0.1 and constrained endpoints 0.45 and 0.9 give
					// a range of 0.45 to 0.6.
					double min = current - morphSet.randomizeAmount;
					double max = current + morphSet.randomizeAmount;
					if (morphSet.constrainRandomization)
					{
						if (parameter.startValue <= parameter.endValue)
						{
							if (min < parameter.startValue)
								min = parameter.startValue;
							if (max > parameter.endValue)
								max = parameter.endValue;
						}
						else
						{
							if (min < parameter.endValue)
								min = parameter.endValue;
							if (max > parameter.startValue)
								max = parameter.startValue;
						}
					}
					else
					{
						if (min < 0)
							min = 0;
						if (max > 1)
							max = 1;
					}

					cell.SetDouble(min + _random.NextDouble() * (max - min));
					cell.Reset();
				}
			}
		}
		_plugin.SetBusy(false);
		_suppressMorphTracking = false;
	}

	/// <summary>
	/// Fills one endpoint of each morph parameter from the given program's snapshot: start for
	/// position 0, end otherwise. It then applies the position and notifies every parameter.
	/// </summary>
	public void ApplyMorphSnapshot(float position, int program)
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		var values = _plugin.GetProgramSnapshot(program);
		for (int i = 0; i < values.Length; i++)
		{
			MorphParameter parameter;
			if (morphSet.parameters.TryGetValue(values[i].Index, out parameter))
			{
				if (position == 0f)
					parameter.startValue = values[i].Value;
				else
					parameter.endValue = values[i].Value;
			}
		}

		SetMorphPosition(position);

		if (MorphParameterNotifier != null)
		{
			foreach (var cell in _plugin.GetParameters())
				MorphParameterNotifier.Raise(cell);
		}
	}

	/// <summary>
	/// Collapses each morph parameter onto one endpoint: position 0 copies end into start, and any
	/// other position copies start into end. The cell is set to that value, then the position is
	/// applied.
	/// </summary>
	public void ReverseMorph(float position)
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		_plugin.SetBusy(true);
		_suppressMorphTracking = true;
		foreach (var cell in _plugin.GetParameters())
		{
			MorphParameter parameter;
			if (morphSet.parameters.TryGetValue(cell.RowIndex(), out parameter))
			{
				if (position == 0f)
					parameter.startValue = parameter.endValue;
				else
					parameter.endValue = parameter.startValue;

				cell.SetDouble(parameter.startValue);
				cell.Reset();
			}
		}
		_suppressMorphTracking = false;

		SetMorphPosition(position);

		if (MorphParameterNotifier != null)
		{
			foreach (var cell in _plugin.GetParameters())
				MorphParameterNotifier.Raise(cell);
		}
		_plugin.SetBusy(false);
	}

	/// <summary>
	/// Swaps the endpoints of each parameter whose endpoints differ, then re-applies the current
	/// position so the live values follow.
	/// </summary>
	public void SwapMorphEndpoints()
	{
		MorphSet2 morphSet;
		if (!_morphSets.TryGetValue(SelectedProgram, out morphSet))
			return;

		foreach (var cell in _plugin.GetParameters())
		{
			MorphParameter parameter;
			if (morphSet.parameters.TryGetValue(cell.RowIndex(), out parameter) && parameter.startValue != parameter.endValue)
			{
				double temp = parameter.startValue;
				parameter.startValue = parameter.endValue;
				parameter.endValue = temp;
				MorphParameterNotifier.Raise(cell);
			}
		}

		SetMorphPosition(GetMorphPosition());
	}

	/// <summary>
	/// Bundles the plugin id, the uncompressed preset data and a clone of every morph set.
	/// </summary>
	public BankState CreateBankState()
	{
		var state = new BankState();
		state.PluginId = _plugin.GetSubCategories();
		state.BankData = _plugin.GetPresetData();
		state.morphSets = _morphSets == null ? null : Json.Clone(_morphSets);
		return state;
	}

	/// <summary>
	/// The plugin ids must match, ignoring case. Morph sets are replaced by a clone before the data
	/// loads, with tracking suppressed, so loading does not rewrite the new endpoints.
	/// </summary>
	public void LoadBankState(BankState state)
	{
		if (state.PluginId.ToUpperInvariant() != _plugin.GetSubCategories().ToUpperInvariant())
			throw new InvalidOperationException(StringDecoder.GetString(1409934307));

		_morphSets = state.morphSets == null ? null : Json.Clone(state.morphSets);

		_suppressMorphTracking = true;
		_plugin.LoadPresetData(state.BankData);
		_suppressMorphTracking = false;

		MorphChangedSignal.Invoke();
		MorphPositionSignal.Invoke();
		if (MorphParameterNotifier != null)
		{
			foreach (var cell in _plugin.GetParameters())
				MorphParameterNotifier.Raise(cell);
		}
		RandomizeSignal.Invoke();
		CaptureProgramState();
	}

	/// <summary>
	/// Snapshots the current program's data. A cloned morph set is stored with program number -1
	/// because ApplyPluginProgramState assigns it to whichever program is current.
	/// </summary>
	public PluginProgramState CreatePluginProgramState()
	{
		MorphSet2 morphSet = null;
		if (_morphSets.TryGetValue(SelectedProgram, out morphSet))
		{
			morphSet = Json.Clone(morphSet);
			morphSet.programNumber = -1;
		}

		var state = new PluginProgramState();
		state.PluginId = _plugin.GetSubCategories();
		state.ProgramData = _plugin.GetBankData();
		state.MorphSet = morphSet;
		return state;
	}

	/// <summary>
	/// A state without a morph set removes the current program's set. The program data then loads
	/// with morph tracking suppressed, and every listener is refreshed.
	/// </summary>
	public void ApplyPluginProgramState(PluginProgramState state)
	{
		if (state.PluginId.ToUpperInvariant() != _plugin.GetSubCategories().ToUpper())
			throw new InvalidOperationException(StringDecoder.GetString(1409933855));

		if (state.MorphSet != null)
		{
			var morphSet = Json.Clone(state.MorphSet);
			morphSet.programNumber = _plugin.GetCurrentProgram();
			_morphSets[morphSet.programNumber] = morphSet;
		}
		else
		{
			_morphSets.Remove(_plugin.GetCurrentProgram());
		}

		_suppressMorphTracking = true;
		_plugin.LoadBankData(state.ProgramData);
		_suppressMorphTracking = false;

		MorphChangedSignal.Invoke();
		MorphPositionSignal.Invoke();
		if (MorphParameterNotifier != null)
		{
			foreach (var cell in _plugin.GetParameters())
				MorphParameterNotifier.Raise(cell);
		}
		RandomizeSignal.Invoke();
	}

	[Json("trackParameterChanges")]
	public bool TrackParameterChanges
	{
		get
		{
			return _trackParameterChanges;
		}
		set
		{
			_trackParameterChanges = value;
		}
	}

	/// <summary>
	/// Notifies each MIDI port and refreshes the instance name before base disposal.
	/// </summary>
	protected override void OnDisposing()
	{
		foreach (var port in _midiPorts)
		{
			port.NotifyChanged();
		}
		UpdatePluginName();
		base.OnDisposing();
	}

	/// <summary>
	/// The routing session node is created on first request and reused, and it is registered with
	/// the document on each load and unload.
	/// </summary>
	IAliasable IBlockProvider.GetBlock()
	{
		if (_routingSession == null)
			_routingSession = new SessionNode(this);

		return _routingSession;
	}

	/// <summary>
	/// Suspended whenever not running, or when the document reports it is not processing.
	/// </summary>
	public override bool IsSuspended()
	{
		return GetCurrentRunMode() != RunMode.Running || GetDocument()?.IsProcessing() == false;
	}

	public override IAudioDevice FindPort(bool isInput, bool midi, string name)
	{
		if (midi)
			return GetMidiPorts().FirstOrDefault(x => x.GetName() == name && x.IsInput() == isInput);

		return GetAudioPorts().FirstOrDefault(x => x.GetName() == name && x.IsInput() == isInput);
	}

	/// <summary>
	/// BeginUpdate and EndUpdate must be paired. Each call moves the depth counter that decides
	/// when editors are reactivated.
	/// </summary>
	public override void BeginUpdate()
	{
		_updateDepth++;
		base.BeginUpdate();
	}

	public override void EndUpdate()
	{
		_updateDepth--;
		if (_updateDepth == 0)
		{
			_plugin?.GetSecondaryObserver()?.OnActiveChanged(true);
			_plugin?.GetPrimaryObserver()?.OnActiveChanged(true);
		}
		base.EndUpdate();
	}

	/// <summary>
	/// Refreshes the cached compressed preset data from the live instance.
	/// </summary>
	public override void SyncPluginData()
	{
		if (_plugin != null)
			_savedPluginData = Deflate.Compress(_plugin.GetPresetData());
	}

	private sealed partial class ProcessorSession : ModuleBase
	{
		/// <summary>
		/// Routing session for one loaded instance. Reset builds the graph, Release tears it down,
		/// and the remaining methods adjust gain, pan, fade and MIDI hooks on the live graph.
		/// </summary>
		private PluginHost owner;
		private PluginInstance instance;
		private VolumeGroup inputRoute;
		private VolumeGroup outputRoute;
		/// <summary>
		/// Maps each audio port to its routing group. fadeRoutes collects the dry faders whose gain
		/// follows the wet/dry balance.
		/// </summary>
		private Dictionary<ChannelGroup, VolumeGroup> folderRoutes;
		private List<ChannelFader> fadeRoutes;
		private Dictionary<MidiOutputPage, InputPortBinding> inputBindings;
		private Dictionary<EmptyDataProvider, OutputPortBinding> outputBindings;
		private MainSink mainRoute = new MainSink();

		public ProcessorSession(PluginHost owner)
		{
			this.owner = owner;
		}

		public override RoutableObject CreateContext()
		{
			return owner;
		}

		/// <summary>
		/// Builds the graph: one input item per plugin input channel, one output item per output
		/// channel at volume gain × wet, and one route per audio port. The instance is wired to the
		/// input route, and its outputs feed the output route.
		/// </summary>
		public override void Reset()
		{
			instance = owner.GetPluginInstance();
			instance.HoldDispose();
			owner.UpdatePluginName();
			instance.HasEditor();

			inputRoute = new VolumeGroup();
			for (int i = 0; i < owner.GetInputChannelCount(); i++)
			{
				inputRoute.GetItems().Add(new ItemListOwner());
			}

			outputRoute = new VolumeGroup();
			for (int i = 0; i < owner.GetOutputChannelCount(); i++)
			{
				outputRoute.GetItems().Add(new ItemListOwner());
			}
			outputRoute.SetVolume(owner._gain * owner.GetEffectiveWetDryBalance());
			outputRoute.SetPan(owner._pan);
			outputRoute.SetBalance(owner._fade);

			folderRoutes = new Dictionary<ChannelGroup, VolumeGroup>();
			foreach (var group in owner.GetAudioPorts())
			{
				var route = new VolumeGroup();
				route.SetName(group.GetName());
				folderRoutes.Add(group, route);
				route.SetPan(owner._pan);
				route.SetBalance(owner._fade);
				foreach (var channel in group.GetChannels())
				{
					route.GetItems().Add(new ItemListOwner());
				}
			}

			foreach (var group in owner.GetAudioPorts())
			{
				var route = folderRoutes[group];
				if (group.IsInput())
				{
					int channelIndex = 0;
					foreach (var channel in group.GetChannels())
					{
						foreach (var assignment in channel.GetAssignments())
						{
							// An input port assignment names a plugin input channel by index.
							// Indices outside the input route are ignored.
							int pluginChannel = IndexParser.ParseIndex(assignment.AssignedChannel);
							if (pluginChannel >= 0 && pluginChannel < inputRoute.GetItems().Count)
							{
								var fader = new ChannelFader();
								fader.SetVolume(assignment.MixLevel);
								fader.SetTrim(1f);
								fader.SetSource(route);
								fader.SetSlot(channelIndex);
								inputRoute.GetItems()[pluginChannel].GetItems().Add(fader);
							}
						}
						channelIndex++;
					}
					continue;
				}

				int outputChannel = 0;
				foreach (var channel in group.GetChannels())
				{
					foreach (var assignment in channel.GetAssignments())
					{
						// Output assignments take the form "source\channel". Values without a
						// backslash are skipped. One source prefix takes wet audio from the output
						// route, another takes dry audio from the input route, and any other
						// prefix names an audio port and one of its channels.
						string[] nameParts = assignment.AssignedChannel.Split(new char[] { '\\' }, 2);
						if (nameParts.Length != 2)
							continue;

						if (nameParts[0] == StringDecoder.GetString(1409936980))
						{
							int index = IndexParser.ParseIndex(nameParts[1]);
							if (index >= 0 && index < outputRoute.GetItems().Count)
							{
								var fader = new ChannelFader();
								fader.SetVolume(assignment.MixLevel);
								fader.SetTrim(1f);
								fader.SetSource(outputRoute);
								fader.SetSlot(index);
								fader.SetFadePlacement(assignment.FadePlacement);
								fader.SetPanPlacement(assignment.PanPlacement);
								route.GetItems()[outputChannel].GetItems().Add(fader);
							}
						}
						else if (nameParts[0] == StringDecoder.GetString(1409937001))
						{
							int index = IndexParser.ParseIndex(nameParts[1]);
							if (index >= 0 && index < inputRoute.GetItems().Count)
							{
								var fader = new ChannelFader();
								fader.SetVolume(assignment.MixLevel);
								fader.SetTrim(1f);
								// Dry faders get gain × (1 − wet) and are kept in fadeRoutes so
								// RefreshFadeGain can update them.
								fader.SetGain(owner._gain * (1f - owner.GetEffectiveWetDryBalance()));
								fader.SetSource(inputRoute);
								fader.SetSlot(index);
								fader.SetFadePlacement(assignment.FadePlacement);
								fader.SetPanPlacement(assignment.PanPlacement);
								route.GetItems()[outputChannel].GetItems().Add(fader);

								if (fadeRoutes == null)
									fadeRoutes = new List<ChannelFader>();
								fadeRoutes.Add(fader);
							}
						}
						else
						{
							var target = owner.GetAudioPorts().FirstOrDefault(x => x.GetName() == nameParts[0]);
							if (target != null)
							{
								var targetChannel = target.GetChannels().FirstOrDefault(x => x.Name == nameParts[1]);
								if (targetChannel != null)
								{
									int slot = target.GetChannels().IndexOf(targetChannel);
									var fader = new ChannelFader();
									fader.SetVolume(assignment.MixLevel);
									fader.SetTrim(1f);
									fader.SetSource(folderRoutes[target]);
									fader.SetSlot(slot);
									route.GetItems()[outputChannel].GetItems().Add(fader);
								}
							}
						}
					}
					outputChannel++;
				}
			}

			inputBindings = owner.GetMidiPorts().OfType<MidiOutputPage>().ToDictionary(x => x, CreateInputBinding);
			outputBindings = owner.GetMidiPorts().OfType<EmptyDataProvider>().ToDictionary(x => x, CreateOutputBinding);

			mainRoute.SetTarget(outputRoute);
			instance.SetHost(inputRoute);

			// Plugin output channels beyond either the count the instance reports or the host's
			// output channel count are not wired.
			for (int i = 0; i < Math.Min(instance.GetTailSize(), owner.GetOutputChannelCount()); i++)
			{
				var fader = new ChannelFader(instance, i, 1f);
				fader.SetTrim(1f);
				outputRoute.GetItems()[i].GetItems().Add(fader);
			}

			outputRoute.SetName(StringDecoder.GetString(1409937023));
			inputRoute.SetName(StringDecoder.GetString(1409937036));
			mainRoute.SetName(StringDecoder.GetString(1409937058));
			owner._outputProxy.SetInner(mainRoute);
			instance.Register();
			mainRoute.Register();
		}

		public override Task InitializeAsync()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Unwinds Reset. When the host's run mode is Unloaded, the instance is unloaded here with
		/// its state saved, which completes the unload that ApplyRunMode left to the session.
		/// </summary>
		public override void Release()
		{
			instance.Unregister();
			mainRoute.Unregister();
			owner._outputProxy.SetInner(null);

			if (instance != null)
			{
				instance.SetHost(null);
				outputRoute.Disconnect(instance);
			}

			EnumerableExtensions2.ForEachItem(inputBindings.Values, x => x.Unbind());
			EnumerableExtensions2.ForEachItem(outputBindings.Values, x => x.Detach());

			if (inputRoute != null)
			{
				inputRoute.ClearAll();
				inputRoute.Dispose();
				inputRoute = null;
			}

			if (folderRoutes != null)
			{
				foreach (var route in folderRoutes.Values)
					route.ClearAll();
				foreach (var route in folderRoutes.Values)
					route.Dispose();
				folderRoutes.Clear();
				folderRoutes = null;
			}

			if (fadeRoutes != null)
			{
				fadeRoutes.Clear();
				fadeRoutes = null;
			}

			mainRoute.SetTarget(null);
			instance.Dispose();

			if (owner._runMode == RunMode.Unloaded)
				owner.UnloadPlugin(true);
		}

		/// <summary>
		/// Recomputes the wet volume and every dry fader gain from the current gain and effective
		/// balance.
		/// </summary>
		public void RefreshFadeGain()
		{
			if (outputRoute != null)
				outputRoute.SetVolume(owner._gain * owner.GetEffectiveWetDryBalance());

			if (fadeRoutes != null)
				fadeRoutes.ForEach(RefreshFadeGainOnRoute);
		}

		/// <summary>
		/// Pan and fade are applied only to output port routes. Input routes keep the values set at
		/// Reset.
		/// </summary>
		public void SetPanOnRoutes(float pan)
		{
			EnumerableExtensions2.ForEachItem(folderRoutes.Where(x => !x.Key.IsInput()), x => x.Value.SetPan(pan));
		}

		public void SetFadeOnRoutes(float fade)
		{
			EnumerableExtensions2.ForEachItem(folderRoutes.Where(x => !x.Key.IsInput()), x => x.Value.SetBalance(fade));
		}

		public void RefreshMorphBindings()
		{
			EnumerableExtensions2.ForEachItem(inputBindings.Values, x => x.RefreshMidiHook());
		}

		/// <summary>
		/// Returns the highest level across all input bindings, or the default level when there are
		/// none.
		/// </summary>
		public IndicatorState GetMaxInputLevel2()
		{
			IndicatorState max = default(IndicatorState);
			foreach (var binding in inputBindings.Values)
			{
				IndicatorState level = binding.GetMaxInputLevel22();
				if (level > max)
					max = level;
			}
			return max;
		}

		public IndicatorState GetMaxOutputLevel2()
		{
			IndicatorState max = default(IndicatorState);
			foreach (var binding in outputBindings.Values)
			{
				IndicatorState level = binding.GetMaxLevel();
				if (level > max)
					max = level;
			}
			return max;
		}

		/// <summary>
		/// Maps a node kind and name to the routing object: the output level or input level for
		/// MIDI ports, and the port's route group for audio. Unknown names give null.
		/// </summary>
		public override object ResolveValue(NodeKind kind, string name)
		{
			if (kind == NodeKind.Midi)
			{
				PluginItemBase port = owner.FindMidiPortByName(name);
				var outputPort = port as EmptyDataProvider;
				if (outputPort != null)
					return outputBindings[outputPort].OutputLevel;

				var inputPort = port as MidiOutputPage;
				if (inputPort != null)
					return inputBindings[inputPort].InputLevel;

				return null;
			}

			if (kind == NodeKind.MidiOutput)
			{
				var outputPort = owner.FindMidiPortByName(name) as EmptyDataProvider;
				if (outputPort != null)
					return outputBindings[outputPort].OutputLevel;

				return null;
			}

			if (kind == NodeKind.MidiInput)
			{
				var inputPort = owner.FindMidiFolderByName(name);
				if (inputPort == null)
					return null;

				return inputBindings[inputPort].InputLevel;
			}

			if (kind == NodeKind.AudioOutput)
			{
				var group = owner.FindAudioPortByName(name);
				if (group == null)
					return null;

				return folderRoutes[group];
			}

			if (kind == NodeKind.AudioInput)
			{
				var group = owner.FindAudioFolderByName(name);
				if (group == null)
					return null;

				return folderRoutes[group];
			}

			return null;
		}

		private InputPortBinding CreateInputBinding(MidiOutputPage port)
		{
			return new InputPortBinding(this, port);
		}

		private OutputPortBinding CreateOutputBinding(EmptyDataProvider port)
		{
			return new OutputPortBinding(this, port);
		}

		private void RefreshFadeGainOnRoute(ChannelFader fader)
		{
			fader.SetGain(owner._gain * (1f - owner.GetEffectiveWetDryBalance()));
		}

		/// <summary>
		/// Connects a plugin MIDI output port to the host port. The instance port is found by
		/// PluginPortName, and without a match no slot is created.
		/// </summary>
		internal sealed class OutputPortBinding
		{
			private ProcessorSession sessionOwner;
			private int portIndex;
			private ChildSlotHost outputSlot;
			public ObservableItemHost OutputLevel;
			public MessageForwarder outputFader;

			public OutputPortBinding(ProcessorSession session, EmptyDataProvider port)
			{
				sessionOwner = session;
				OutputLevel = port.changeFlag;
				outputFader = port.callbackHub;
				outputFader.SetSource(OutputLevel);
				portIndex = session.instance.FindPortIndex(false, port.PluginPortName);
				if (portIndex >= 0)
				{
					var slot = new ChildSlotHost();
					slot.SetParent(sessionOwner.instance.GetOutputPorts()[portIndex]);
					outputSlot = slot;
					OutputLevel.SetParentItem(outputSlot);
				}
				OutputLevel.SetName(port.GetName());
				outputFader.SetName(port.GetName());
				outputFader.Register();
			}

			public void Detach()
			{
				outputFader.Unregister();
				outputFader.SetSource(null);
				if (outputSlot != null)
				{
					outputSlot.SetParent(null);
					outputSlot = null;
				}
				OutputLevel.SetParentItem(null);
			}

			/// <summary>
			/// Without a connected slot, the level is the default.
			/// </summary>
			public IndicatorState GetMaxLevel()
			{
				return outputSlot?.GetTarget() ?? default(IndicatorState);
			}
		}

		/// <summary>
		/// Connects a host MIDI input port's filter chain to the matching plugin input port, and
		/// optionally adds a program-change hook.
		/// </summary>
		internal sealed class InputPortBinding
		{
			private ProcessorSession sessionOwner;
			private MidiOutputPage inputPort;
			private MidiFilter inputRouteNode;
			public MidiOutputNode InputLevel;
			private MessageForwarder inputFader;
			private ObservableItemHost inputGainRoute;
			private MidiHook midiHook;
			private PluginParameters levelRangeMax;
			private PluginParameters levelRangeMin;
			private ControlCommandMap inputMeter;
			private int inputPortIndex = -1;

			public InputPortBinding(ProcessorSession session, MidiOutputPage port)
			{
				sessionOwner = session;
				inputPort = port;
				inputRouteNode = port.midiFilter;
				inputFader = port.routing;
				InputLevel = new MidiOutputNode();
				inputGainRoute = new ObservableItemHost(false);
				inputRouteNode.SetOutput(InputLevel);
				inputGainRoute.SetParentItem(inputRouteNode);
				inputFader.SetName(StringDecoder.GetString(1409936944) + inputPort.GetName());

				inputPortIndex = session.instance.FindPortIndex(true, port.PluginPortName);
				if (inputPortIndex >= 0)
					sessionOwner.instance.GetInputPorts()[inputPortIndex].SetConnection(inputGainRoute);

				inputFader.SetName(inputPort.GetName());
				inputRouteNode.SetName(inputPort.GetName());
				inputGainRoute.SetName(inputPort.GetName());
				InputLevel.SetName(inputPort.GetName());
				InputLevel.GetOrCreateChild();
				RefreshMidiHook();

				// Two parameter objects share the input node. One covers loop positions 0 to
				// int.MaxValue and is given to the instance. The other covers int.MinValue to -1
				// and is the meter's target.
				var rangeMax = new PluginParameters();
				rangeMax.SetHost(inputRouteNode);
				rangeMax.SetLoopStart(0L);
				rangeMax.SetLoopEnd(2147483647L);
				levelRangeMax = rangeMax;
				sessionOwner.instance.SetTimeInfo(levelRangeMax);

				var rangeMin = new PluginParameters();
				rangeMin.SetHost(inputRouteNode);
				rangeMin.SetLoopStart(-2147483648L);
				rangeMin.SetLoopEnd(-1L);
				levelRangeMin = rangeMin;

				inputMeter = port.GetPluginFilter();
				inputMeter.SetTarget(levelRangeMin);
				inputMeter.Register();
			}

			/// <summary>
			/// Disconnects everything the constructor and RefreshMidiHook connected, including
			/// disposing the hook.
			/// </summary>
			public void Unbind()
			{
				levelRangeMax.SetHost(null);
				levelRangeMin.SetHost(null);
				inputMeter.Unregister();
				if (inputPortIndex >= 0)
					sessionOwner.instance.GetInputPorts()[inputPortIndex].SetConnection(null);
				if (midiHook != null)
				{
					inputGainRoute.GetItems().Remove(midiHook);
					midiHook.Dispose();
					midiHook = null;
				}
				inputGainRoute.SetParentItem(null);
			}

			public IndicatorState GetMaxInputLevel22()
			{
				return InputLevel.GetPort();
			}

			/// <summary>
			/// With switch-preset enabled, one hook suppresses banked program-change events and
			/// forwards them to OnProgramChangeHook. Disabling removes and disposes the hook.
			/// </summary>
			public void RefreshMidiHook()
			{
				if (sessionOwner.owner.IsSwitchPresetOnProgramChange())
				{
					if (midiHook == null)
					{
						var hook = new MidiHook();
						hook.SetEventKind(MidiCompositeEventKind.BankedProgramChange);
						hook.SetNoteFilter(-1);
						hook.SetRoutingMode(MidiHookRoutingMode.Suppress);
						hook.SetCallback(OnProgramChangeHook);
						midiHook = hook;
						inputGainRoute.GetItems().Add(midiHook);
					}
				}
				else if (midiHook != null)
				{
					inputGainRoute.GetItems().Remove(midiHook);
					midiHook.Dispose();
					midiHook = null;
				}
			}

			private void OnProgramChangeHook(NoteEvent e)
			{
				PluginInstance plugin = sessionOwner?.instance;
				if (plugin == null)
					return;

				// Program numbers outside 0 to GetEditorWidth − 1 are ignored.
				if (e.ProgramNumber >= 0 && e.ProgramNumber < plugin.GetEditorWidth())
					plugin.SetCurrentProgram(e.ProgramNumber);
			}
		}
	}

	/// <summary>
	/// Undo entry for an audio port list change, which holds the other list as JSON text.
	/// </summary>
	private sealed class PortListChange : UndoableAction<RackDocument>
	{
		private PluginHost _host;
		private string _ports;

		public PortListChange(PluginHost host, List<ChannelGroup> ports)
		{
			_host = host;
			_ports = Json.Format(ports);
			SetName(Localizer.Translate(StringDecoder.GetString(1409937079), null));
		}

		public override void Redo(RackDocument document)
		{
			Swap(document);
		}

		public override void Undo(RackDocument document)
		{
			Swap(document);
		}

		/// <summary>
		/// Applies the stored list and keeps the current one in its place, so the same swap serves
		/// both undo and redo.
		/// </summary>
		private void Swap(RackDocument document)
		{
			string current = Json.Format(_host.GetAudioPorts());
			_host.ApplyAudioPorts(Json.Parse<List<ChannelGroup>>(_ports));
			_ports = current;
		}
	}

	/// <summary>
	/// Portable single-program snapshot: plugin id, program data and an optional morph set.
	/// </summary>
	public sealed class PluginProgramState
	{
		[Json("pluginID")]
		public string PluginId { get; set; }

		[Json("programData")]
		public byte[] ProgramData { get; set; }

		[Json("morphSet")]
		public MorphSet2 MorphSet { get; set; }
	}

	/// <summary>
	/// Undo entry for switching the plugin id. Redo records the old preset data after unloading,
	/// then empties both port lists so the new plugin's default ports are created on load. Undo
	/// puts back the old id, data and port lists.
	/// </summary>
	private sealed class PluginReloadChange : UndoableAction<RackDocument>
	{
		private PluginHost _host;
		private string _newPluginId;
		private string _oldPluginId;
		private List<ChannelGroup> _oldAudioPorts;
		private List<PluginItemBase> _oldMidiPorts;
		private byte[] _oldPluginData;

		public PluginReloadChange(PluginHost host, string pluginId)
		{
			_host = host;
			_newPluginId = pluginId;
			_oldPluginId = _host.PluginId;
			_oldAudioPorts = _host._audioPorts;
			_oldMidiPorts = _host._midiPorts;
			SetName(Localizer.Translate(StringDecoder.GetString(1409992477), null));
		}

		public override void Redo(RackDocument document)
		{
			RunMode mode = _host.GetCurrentRunMode();
			_host.SetRunMode(RunMode.Unloaded);
			CommandQueue.Instance.WaitForFlush();
			_host.PluginId = _newPluginId;
			_oldPluginData = _host.PluginData;
			_host._pluginInfo = null;
			_host.ApplyAudioPorts(new List<ChannelGroup>());
			_host.SetMidiPorts(new List<PluginItemBase>());
			_host.SetRunMode(mode);
		}

		public override void Undo(RackDocument document)
		{
			RunMode mode = _host.GetCurrentRunMode();
			_host.SetRunMode(RunMode.Unloaded);
			CommandQueue.Instance.WaitForFlush();
			_host.PluginId = _oldPluginId;
			_host.PluginData = _oldPluginData;
			_host._pluginInfo = null;
			_host.ApplyAudioPorts(_oldAudioPorts);
			_host.SetMidiPorts(_oldMidiPorts);
			_host.SetRunMode(mode);
		}
	}

	/// <summary>
	/// One morphed parameter: the plugin parameter index and its values at positions 0 and 1.
	/// </summary>
	public sealed class MorphParameter
	{
		[Json("parameterNumber")]
		public int parameterNumber;
		[Json("startValue")]
		public double startValue;
		[Json("endValue")]
		public double endValue;
	}

	/// <summary>
	/// Serializable description of one audio bus, used to save and re-apply the bus layout.
	/// </summary>
	public sealed class AudioBusEntry
	{
		[Json("name")]
		public string busName;
		[Json("input")]
		public bool isInput;
		[Json("active")]
		public bool isActive;
		public ChannelArrangement arrangement;

		public AudioBusEntry()
		{
		}

		public AudioBusEntry(PluginInstance.AudioBusInfo info)
		{
			busName = info.Name;
			isInput = info.IsInput;
			isActive = info.IsActive;
			arrangement = info.Arrangement;
		}

		/// <summary>
		/// The arrangement bits are stored as a binary string, so 3 becomes "11". Text that fails
		/// to parse gives the default arrangement.
		/// </summary>
		[Json("arrangement")]
		public string arrangementString
		{
			get
			{
				return Convert.ToString((long)(ulong)arrangement, 2);
			}
			set
			{
				try
				{
					arrangement = (ChannelArrangement)Convert.ToUInt64(value, 2);
				}
				catch
				{
					arrangement = default(ChannelArrangement);
				}
			}
		}
	}

	/// <summary>
	/// Morph settings for one program. The parameter dictionary is keyed by parameter index.
	/// </summary>
	public sealed class MorphSet2
	{
		[Json("programNumber")]
		public int programNumber;
		[Json("morphPosition")]
		public float morphPosition;
		[Json("randomizeAmount")]
		public float randomizeAmount;
		[Json("constrainRandomization")]
		public bool constrainRandomization;
		[Json("parameters")]
		public Dictionary<int, MorphParameter> parameters;
	}

	/// <summary>
	/// Portable bank snapshot: plugin id, uncompressed preset data and all morph sets.
	/// </summary>
	public sealed class BankState
	{
		[Json("morphSets")]
		public Dictionary<int, MorphSet2> morphSets;

		[Json("pluginID")]
		public string PluginId { get; set; }

		[Json("bankData")]
		public byte[] BankData { get; set; }
	}

	/// <summary>
	/// One saved state record of the host. Parameters are keyed by parameter index.
	/// </summary>
	public sealed class HostState : BehaviourSettings
	{
		[Json("runMode")]
		public RunMode runMode;
		[Json("solo")]
		public bool solo;
		[Json("soloControl")]
		public bool soloControl;
		[Json("audioBypass")]
		public bool audioBypass;
		[Json("selectedProgram")]
		public int selectedProgram;
		[Json("gainLevel")]
		public float gainLevel;
		[Json("sendBalance")]
		public float sendBalance;
		[Json("wetDryBalance")]
		public float wetDryBalance;
		[Json("panPosition")]
		public float panPosition;
		[Json("fadePosition")]
		public float fadePosition;
		/// <summary>
		/// bankBlob is a key into the host's blob store. bankData holds the bytes inline only while
		/// a state is exported or imported.
		/// </summary>
		[Json("bankBlob")]
		public string bankBlob;
		[Json("bankData")]
		public byte[] bankData;
		[Json("parameters")]
		public Dictionary<int, double> parameters;
		[Json("userNotes")]
		public string userNotes;
		[Json("slotColor")]
		public BasicColor slotColor;
		[Json("parameterEditorOpen")]
		public bool parameterEditorOpen;
		[Json("guiEditorOpen")]
		public bool guiEditorOpen;
		[Json("morphPosition")]
		public float morphPosition;
	}
}
