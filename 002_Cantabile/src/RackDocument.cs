/*
 * Holds the model shared by songs and racks: an ordered list of routable objects joined by wires,
 * a list of named states whose values live in each bindable's sequence, binding tracks, an undo
 * manager and a modified flag, all read from and written to JSON. Callbacks on the object and
 * state lists keep the name lookup, the embedded-rack list and the change sets in step, and report
 * edits through MarkModified. While processing, changed objects and wires collect in sets that the
 * playback cycle (BeginCycle, ProcessAsync, EndCycle, CompleteCycle) turns into wiring paths to
 * start, save or release. Changing state pushes the chosen state's ids into every bindable
 * sequence, and most user edits run as undo commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Cantabile;
using Cantabile.Racks;
using Topten.GuiKit;
using Topten.JsonKit;

// A song or rack
public abstract partial class RackDocument : IPlaybackTarget, IJsonWriting, IJsonWritten, IJsonLoading, IJsonLoaded, IBindableObjectProvider
{
	/// <summary>
	/// Filled from the application build number each time the document is written, and read back
	/// from the "savedByBuild" JSON key.
	/// </summary>
	private int _savedByBuild;
	/// <summary>
	/// Static and shared by all documents. DirectoryScope points it at the folder of the file being
	/// saved or loaded and restores the previous value afterwards, so nested scopes unwind in
	/// order.
	/// </summary>
	public static string loadDirectory;
	/// <summary>
	/// True from OnJsonLoading until the end of OnJsonLoaded. While it is set, the state list
	/// callbacks skip their add, remove and move events.
	/// </summary>
	private bool _loading;
	private bool _running;
	/// <summary>
	/// Set by BeginDeferredNotify and cleared by EndDeferredNotify, so the end events only fire
	/// after a matching begin.
	/// </summary>
	private bool _deferredNotify;
	private bool _active;
	/// <summary>
	/// True between BeginProcessing and EndProcessing. QueueProcessing and every ShouldRun check in
	/// ProcessAsync depend on it.
	/// </summary>
	private bool _processing;
	/// <summary>
	/// Worked out fresh in each BeginCycle, then read by EndCycle and CompleteCycle of the same
	/// cycle.
	/// </summary>
	private ProcessingTransition _transition;
	/// <summary>
	/// Records that OnStartProcessing has run for the current processing period. BeginCycle uses it
	/// to spot the start and stop edges.
	/// </summary>
	private bool _started;
	/// <summary>
	/// Keeps the document from being queued more than once; ProcessAsync clears it when it takes
	/// the change sets.
	/// </summary>
	private bool _processingQueued;
	/// <summary>
	/// Values handed to every sequence insert in ChangeState. An empty dictionary is treated the
	/// same as null.
	/// </summary>
	private SettingsDictionary _stateValues;
	/// <summary>
	/// The state name read from the "currentState" key. OnJsonLoaded resolves it to a state after
	/// all states are loaded.
	/// </summary>
	private string _initialStateName;
	private RackState _currentState;
	/// <summary>
	/// Set by LoadState while the host performs the load; GetStateForMode returns it for delayed
	/// mode until the load callback clears it.
	/// </summary>
	private RackState _pendingState;
	/// <summary>
	/// Static, so while it is set every ChangeState call on any document is forced to reload, not
	/// only calls on this one.
	/// </summary>
	private static bool _reapplyingState;
	private UndoManager<RackDocument> _undoManager;
	private TrackCollection _tracks;
	private bool _modified;
	/// <summary>
	/// Nesting counter: while it is above zero, MarkModified does nothing. Loading and each
	/// ModifiedSuspender raise and lower it in pairs.
	/// </summary>
	private int _disableMarkModified;
	[Json("comments")]
	private string _rackComments;
	[Json("autoShowComments")]
	private bool _autoShowComments;
	private int _viewIndex;
	private string _customName;
	private string _filePath;
	public bool keepOpen;
	[Json("viewAsRoutingDiagram")]
	private bool _viewAsRoutingDiagram;
	[Json("useSharedWiringLayout")]
	private bool _useSharedWiringLayout;
	/// <summary>
	/// Nesting depth of wiring batches. Objects get BeginUpdate when it goes from 0 to 1 and
	/// EndUpdate when it returns to 0.
	/// </summary>
	private int _wiringBatchDepth;
	public static Action<RackDocument, RackViewMode, SplitPanel> viewModeChanged;
	/// <summary>
	/// A new GUID per instance. PasteObjects compares it with the copied data's id to tell whether
	/// a paste comes from this same document.
	/// </summary>
	private string _guid;
	private bool _restoring;

	protected internal abstract void OnStartProcessing();
	protected internal abstract void OnPlayStopping();

	/// <summary>
	/// Objects and wires changed since the last cycle. ProcessAsync swaps both sets for new ones
	/// before it awaits anything, so changes made during its awaits land in the new sets.
	/// </summary>
	private HashSet<RoutableObject> _changedObjects = new HashSet<RoutableObject>();
	private HashSet<RoutableObject2> _changedWires = new HashSet<RoutableObject2>();
	/// <summary>
	/// Document children held as links. They are detached once ShouldDetach holds for them or when
	/// a link loop needs breaking.
	/// </summary>
	private HashSet<DocumentChild> _links = new HashSet<DocumentChild>();
	/// <summary>
	/// Objects whose bindings get registered at the end of the next cycle that has no start or stop
	/// transition.
	/// </summary>
	private HashSet<RoutableObject> _pendingBindables = new HashSet<RoutableObject>();

	public PrioritizedEvent nameChanged = new PrioritizedEvent();
	public PrioritizedEvent routingDiagramChanged = new PrioritizedEvent();
	public PrioritizedEvent wiringLayoutChanged = new PrioritizedEvent();
	public PrioritizedEvent wiringBatchEnded = new PrioritizedEvent();
	public PrioritizedEvent loadingStarted = new PrioritizedEvent();
	public PrioritizedEvent resetRequested = new PrioritizedEvent();
	public PrioritizedEvent modifiedChanged = new PrioritizedEvent();
	public PrioritizedEvent playbackChanged = new PrioritizedEvent();
	public PrioritizedEvent wiringCleared = new PrioritizedEvent();
	public PrioritizedEvent stateChanged = new PrioritizedEvent();
	public PrioritizedEvent stateChangeStarting = new PrioritizedEvent();
	public PrioritizedEvent deactivated = new PrioritizedEvent();
	public PriorityEvent<RoutableObject> removedObjects = new PriorityEvent<RoutableObject>();
	public PrioritizedEvent2<int, RoutableObject> objectAddingAt = new PrioritizedEvent2<int, RoutableObject>();
	public PrioritizedEvent2<int, RoutableObject> objectAddedAt = new PrioritizedEvent2<int, RoutableObject>();
	public PrioritizedEvent2<int, RoutableObject> objectRemovedAt = new PrioritizedEvent2<int, RoutableObject>();
	public PrioritizedEvent2<int, int> objectMovedAt = new PrioritizedEvent2<int, int>();
	public PriorityEvent<RoutableObject2> removedWires = new PriorityEvent<RoutableObject2>();
	public IndexedWireChange<RoutableObject, int, RoutableObject2> wireAddingAt = new IndexedWireChange<RoutableObject, int, RoutableObject2>();
	public IndexedWireChange<RoutableObject, int, RoutableObject2> wireAddedAt = new IndexedWireChange<RoutableObject, int, RoutableObject2>();
	public IndexedWireChange<RoutableObject, int, int> wireMovedAt = new IndexedWireChange<RoutableObject, int, int>();
	public PrioritizedEvent2<int, RackState> stateAddedAt = new PrioritizedEvent2<int, RackState>();
	public PrioritizedEvent2<int, RackState> stateRemovedAt = new PrioritizedEvent2<int, RackState>();
	public PrioritizedEvent2<int, int> stateMovedAt = new PrioritizedEvent2<int, int>();
	public PrioritizedEvent2<int, RackState> stateInsertedAt = new PrioritizedEvent2<int, RackState>();
	public PrioritizedEvent2<int, RackState> stateLockChangedAt = new PrioritizedEvent2<int, RackState>();
	public PrioritizedEvent stateOrderChanged = new PrioritizedEvent();
	public PrioritizedEvent stateListChanged = new PrioritizedEvent();
	public PriorityEvent<RackState> stateHistory = new PriorityEvent<RackState>();
	public PrioritizedEvent2<int, bool> stateLockChanges = new PrioritizedEvent2<int, bool>();

	/// <summary>
	/// Filled in place on load; the list's callbacks are wired to the state handlers in the
	/// constructor.
	/// </summary>
	[Json("states", KeepInstance = true)]
	private ObservableList<RackState> _allStates = new ObservableList<RackState>();
	private bool _autoSaveStates = true;
	/// <summary>
	/// A value of -1 means the counter is not yet known; EnsureNextStateId works it out lazily from
	/// the highest id in use.
	/// </summary>
	private long _nextStateId = -1L;
	/// <summary>
	/// Kept in step with the object list by OnObjectAdded and OnObjectRemoved, so it holds only
	/// hosts that are in the list.
	/// </summary>
	internal List<RackHost2> embeddedRacks = new List<RackHost2>();
	[Json("objects", KeepInstance = true)]
	private ObservableList<RoutableObject> _allObjects = new ObservableList<RoutableObject>();
	/// <summary>
	/// Keyed on kind plus exact name, compared with default string equality, so the match is
	/// case-sensitive. Dictionary.Add throws on a duplicate key, which is why OnObjectAdding checks
	/// the name before an insert.
	/// </summary>
	private Dictionary<Tuple<RoutableObjectKind, string>, RoutableObject> _objectNameLookup = new Dictionary<Tuple<RoutableObjectKind, string>, RoutableObject>();
	[Json("modifiedBehaviour")]
	private ModifiedBehaviour _modifiedBehaviour = ModifiedBehaviour.SignificantChanges;
	private Dictionary<string, object> _customValues = new Dictionary<string, object>();
	[Json("showPortsInRoutingDiagram")]
	private bool _showPorts = true;
	private List<object> _customObjects = new List<object>();
	private ValueDictionary _viewState = new ValueDictionary();
	/// <summary>
	/// The next id that OnObjectAdding hands out. It is saved so ids stay unique across loads.
	/// </summary>
	[Json("nextUniqueID")]
	public int nextUniqueId = 1;

	/// <summary>
	/// The list callbacks are hooked up, and the track collection created, before the two port
	/// objects are added. Those adds therefore run through OnObjectAdding and OnObjectAdded, which
	/// give the ports ids and lookup entries and may call into the track collection.
	/// </summary>
	public RackDocument()
	{
		_allObjects.onItemAdding = (index, ro) => OnObjectAdding(index, ro);
		_allObjects.onItemAdded = (index, ro) => OnObjectAdded(index, ro);
		_allObjects.onItemRemoving = (index, ro) => OnObjectRemoving(index, ro);
		_allObjects.onItemRemoved = (int index, RoutableObject ro) =>
		{
			OnObjectRemoved(index, ro);
		};
		_allObjects.onItemMoved = (source, dest) => OnObjectMoved(source, dest);
		_guid = Guid.NewGuid().ToString();
		_undoManager = new UndoManager<RackDocument>(this);
		// Each change in the undo manager's modified status reaches MarkModified as a
		// RackUndoManager change, with significantChanges set to false.
		_undoManager.ChangedModified.AddAction(() => MarkModified(false, ModifySource.RackUndoManager), 0);
		_allStates.onItemAdded = OnStateAdded;
		_allStates.onItemRemoved = OnStateRemoved;
		_allStates.onItemMoved = OnStateMoved;
		_allStates.onOrderChanged = OnStatesReordered;
		_tracks = new TrackCollection();
		_tracks.SetCommandQueue(_undoManager);
		_tracks.SetSession(this);
		// Default input and output port objects. OnJsonLoading clears the list, so when loading
		// from a file these are replaced by whatever the file holds.
		GetObjects().Add(new RackInputPorts());
		GetObjects().Add(new OutputPorts());
		_viewAsRoutingDiagram = AppHost.GetInstance().PreferRoutingDiagram;
	}

	/// <summary>
	/// Static map from file path to the name of the state last active when that document was
	/// unloaded. OnBeforeUnload writes it, and OnJsonLoaded reads it, only for subclasses whose
	/// ShouldRememberState returns true.
	/// </summary>
	private static Dictionary<string, string> _lastStateFor = new Dictionary<string, string>();

	/// <summary>
	/// Stored under the "savedByBuild" key.
	/// </summary>
	[Json("savedByBuild")]
	public int SavedByBuild
	{
		get { return _savedByBuild; }
		set { _savedByBuild = value; }
	}

	/// <summary>
	/// The write runs inside a DirectoryScope, so the JSON writing hooks, and anything they call,
	/// see loadDirectory as the target file's folder.
	/// </summary>
	public void SaveFile(string path, bool clearModified)
	{
		using (new DirectoryScope(path))
		{
			// The JSON writer calls IJsonWriting.OnJsonWriting first, so the current state is
			// captured and every object is told it is being saved before any data is written.
			Json.WriteFileAtomic(path, this, JsonOptions.AutoSavePreviousVersion, null);
			// When clearModified is false, the modified flag and its event are left untouched.
			if (clearModified)
				ClearModified();
			AppHost.GetInstance().NotifyPathChanged(GetFilePath());
		}
	}

	/// <summary>
	/// When json is null the content is read from the path; otherwise the given text is parsed and
	/// the path only sets the directory scope and the temporary file path.
	/// </summary>
	public void LoadFile(string path, string json)
	{
		using (new DirectoryScope(path))
		{
			// The file path is swapped in only for the duration of the parse, so that
			// OnJsonLoaded's remembered-state lookup uses the new path. The caller has to call
			// SetFilePath for the path to stick.
			var oldPath = _filePath;
			_filePath = path;

			if (json==null)
				Json.ParseFileInto(path, this, JsonOptions.None);
			else
				Json.ParseInto(json, this, JsonOptions.None);

			_filePath = oldPath;
		}
	}

	protected internal virtual void OnBeforeWrite()	{}
	protected internal virtual void OnAfterWrite()	{}
	protected internal virtual void OnBeforeLoad()	{}
	protected internal virtual void OnAfterLoad()	{}

	public virtual void ClearStates()
	{
		GetStateList().Clear();
	}

	public bool IsLoading() => _loading;

	/// <summary>
	/// Runs before any data is written. Capturing the current state first means the saved state
	/// values include the live settings.
	/// </summary>
	void IJsonWriting.OnJsonWriting(IJsonWriter writer)
	{
		PromptSaveCurrentState();

		EnumerableExtensions2.ForEachItem(GetObjects(), x => x.OnSaving());
		_tracks.Initialize();

		OnBeforeWrite();
		// int.Parse throws if the build number string is not a whole number, and the exception
		// propagates out of the write.
		SavedByBuild = int.Parse(AppEnvironment.GetBuildNumber());
	}

	void IJsonWritten.OnJsonWritten(IJsonWriter writer)
	{
		OnAfterWrite();
	}

	/// <summary>
	/// The loading flag and the modified-suppression counter are raised here and lowered at the end
	/// of OnJsonLoaded, so no change made while loading marks the document modified.
	/// </summary>
	void IJsonLoading.OnJsonLoading(IJsonReader reader)
	{
		_loading = true;
		_disableMarkModified++;
		OnBeforeLoad();
		loadingStarted.Invoke();
		// Emptying the list before the reader fills it means the loaded objects replace the
		// constructor's default ports rather than add to them.
		_allObjects.Clear();
		resetRequested.Invoke();
	}

	/// <summary>
	/// The order matters. States get their owner before any lookup, objects resolve after the state
	/// list is complete, and the initial and remembered states are applied while the suppression
	/// counter is still raised, so the state change cannot set the modified flag.
	/// </summary>
	void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
	{
		// Resolve states
		EnumerableExtensions2.ForEachItem(_allStates, x => x.SetOwner(this));

		// Get remembered state
		string rememberedState = null;
		// A remembered state is used only when state memory is on, the document has a path, the
		// cache holds an entry for that path, and that entry differs from the state saved in the
		// file.
		if (ShouldRememberState() && GetFilePath()!=null && _lastStateFor.TryGetValue(GetFilePath(), out var lastState) && lastState != _initialStateName)
		{
			rememberedState = lastState;
		}

		// Without auto save, all states are locked
		if (!_autoSaveStates)
		{
			// Files written with auto-save of states turned off are read with every state locked,
			// so PromptSaveCurrentState will not overwrite them.
			EnumerableExtensions2.ForEachItem(_allStates, x => x.SetLocked(true));
		}

		OnStatesReordered();

		// Resolve all objects
		EnumerableExtensions2.ForEachItem(GetObjects(), x => x.OnAfterLoad());
		_tracks.MigrateLegacyData();
		OnAfterLoad();

		// Set the current state
		_currentState = FindState(_initialStateName);

		// Switch to remembered state?
		if (rememberedState != null)
		{
			// If the remembered name no longer matches a state, the state named in the file stays
			// current.
			var target = FindState(rememberedState);
			if (target!=null)
				ChangeState(target, StateChangeFlags.None);
		}

		_disableMarkModified--;
		// The undo history is emptied so the load steps cannot be undone, and then the flag is
		// cleared, in case anything set it.
		_undoManager.Clear();
		ClearModified();

		_loading = false;
	}

	/// <summary>
	/// Starts each object in list order. If one throws, only the objects that had already started
	/// are stopped before the exception is rethrown.
	/// </summary>
	internal void Run(PerformanceSession session, IRunObserver observer)
	{
		OnBeforeRun();
		_running = true;
		// Counts the objects started so far. With five objects, if the third throws, started is 2,
		// so the rollback stops objects 0 and 1 only.
		int started = 0;
		try
		{
			for (int i = 0; i < _allObjects.Count; i++)
			{
				if (observer != null)
					observer.OnObjectStarting(_allObjects[i]);
				_allObjects[i].StartRunning();
				started = i + 1;
				if (observer != null)
					observer.OnObjectStarted(_allObjects[i]);
			}
		}
		catch
		{
			// Roll back
			for (int i = 0; i < started; i++)
			{
				_allObjects[i].StopRunning();
			}
			// The running flag is cleared before rethrowing, so RequestAudioUpdate stays inert
			// after a failed start.
			_running = false;
			throw;
		}

		// Runs after the loop so the audio graph is rebuilt once with every object started.
		RequestAudioUpdate();
		OnAfterRun();
	}

	internal void Stop()
	{
		// OnBeforeUnload runs first, so the current state is remembered and the tracks are
		// unloaded before any object stops.
		OnBeforeUnload();
		foreach (RoutableObject ro in _allObjects)
		{
			ro.StopRunning();
		}
		_running = false;
		OnAfterUnload();
	}

	/// <summary>
	/// Unloads the document's bindings ahead of its release (the session does the same for every
	/// document in ShutdownAll).
	/// </summary>
	public void Shutdown()
	{
		_tracks.SetRunMode(RunMode.Unloaded);
	}

	protected internal virtual void OnBeforeRun()
	{}
	protected internal virtual void OnAfterRun()
	{}
	/// <summary>
	/// Records the current state name under the file path, or removes the entry when no state is
	/// current, so a later load of the same file can return to it.
	/// </summary>
	protected internal virtual void OnBeforeUnload()
	{
		if (!string.IsNullOrEmpty(GetFilePath()) && ShouldRememberState())
		{
			if (_currentState==null)
				_lastStateFor.Remove(GetFilePath());
			else
				_lastStateFor[GetFilePath()] = _currentState.GetName();
		}
		_tracks.SetRunMode(RunMode.Unloaded);
	}
	protected internal virtual void OnAfterUnload()
	{}

	public void NotifyPlaybackChanged()
	{
		playbackChanged.Invoke();
	}

	public void NotifyStateChanged()
	{
		stateChanged.Invoke();
	}

	/// <summary>
	/// Called from CompleteCycle on the cycle where processing starts. It does nothing while the
	/// engine is suspended.
	/// </summary>
	internal void BeginDeferredNotify()
	{
		if (!AppHost.GetInstance().IsEngineSuspended())
		{
			playbackChanged.Invoke();
			stateChanged.Invoke();
			// Marks that the begin events fired, so EndDeferredNotify pairs with it only once.
			_deferredNotify = true;
		}
	}

	/// <summary>
	/// Called from BeginCycle when processing stops. It fires only if a matching begin fired and
	/// the engine is not suspended.
	/// </summary>
	internal void EndDeferredNotify()
	{
		if (!AppHost.GetInstance().IsEngineSuspended() && _deferredNotify)
		{
			stateChangeStarting.Invoke();
			wiringCleared.Invoke();
			_deferredNotify = false;
		}
	}

	public bool IsRunning()
	{
		return _running;
	}

	/// <summary>
	/// The active flag is set before objects restore their UI state, so objects that check the
	/// document see it as active.
	/// </summary>
	internal void Activate()
	{
		OnBeforeActivate();
		_active = true;
		EnumerableExtensions2.ForEachItem(GetObjects(), x => x.OnRestoreUiState());
		OnAfterActivate();
	}

	internal void Deactivate()
	{
		OnBeforeDeactivate();
		// Objects prepare their state while the document is still marked active; the flag is
		// cleared afterwards.
		EnumerableExtensions2.ForEachItem(GetObjects(), x => x.OnPreparingState());
		_active = false;
		OnAfterDeactivate();
		deactivated.Invoke();
	}

	protected internal virtual void OnBeforeActivate()
	{}
	protected internal virtual void OnAfterActivate()
	{}
	protected internal virtual void OnBeforeDeactivate()
	{}
	protected internal virtual void OnAfterDeactivate()
	{}

	public bool IsActive()
	{
		return _active;
	}

	/// <summary>
	/// _processing must be true before CollectChanges, or QueueProcessing returns early and the
	/// first ProcessAsync never runs.
	/// </summary>
	internal void BeginProcessing()
	{
		RequestAudioUpdate();
		_processing = true;
		// Marks every object and wire changed, so the first ProcessAsync builds wiring paths for
		// everything that should run.
		CollectChanges();
	}

	/// <summary>
	/// Collects while _processing is still true so the document gets queued. When ProcessAsync then
	/// runs, ShouldRun is false for everything, so every existing path is stopped or saved.
	/// </summary>
	internal void EndProcessing()
	{
		CollectChanges();
		_processing = false;
	}

	public bool IsProcessing()
	{
		return _processing;
	}

	/// <summary>
	/// Selection acts like solo. Suppose toggles A and B are both enabled and only A is selected: A
	/// becomes Selected and B Unselected. With nothing selected, every enabled toggle is Normal.
	/// </summary>
	public void UpdateObjectModes()
	{
		// Only objects that are both selected and enabled count, so a selected but disabled toggle
		// does not push the others into Unselected.
		bool anySelected = GetObjects().OfType<IToggleable>().Any(x => x.IsSelected() && x.IsEnabled());

		foreach (var ro in GetObjects())
		{
			if (ro is IToggleable toggle)
			{
				if (toggle.IsEnabled())
				{
					if (anySelected)
						ro.SetActivity(toggle.IsSelected() ? ObjectActivity.Selected : ObjectActivity.Unselected);
					else
						ro.SetActivity(ObjectActivity.Normal);
				}
				else
				{
					ro.SetActivity(ObjectActivity.Inactive);
				}
			}
			else
			{
				// Objects that cannot be toggled are always given the Inactive activity.
				ro.SetActivity(ObjectActivity.Inactive);
			}
		}
	}

	/// <summary>
	/// Nothing is queued outside processing, and only one queue entry is made until ProcessAsync
	/// clears the flag.
	/// </summary>
	protected void QueueProcessing()
	{
		if (_processingQueued || !_processing)
			return;

		_processingQueued = true;
		CommandQueue.Instance.Enqueue(this);
	}

	protected void CollectChanges()
	{
		// Every object and wire in the document is marked, not only the ones that were edited.
		EnumerableExtensions2.ForEachItem(GetObjects(), x => { _changedObjects.Add(x); });
		EnumerableExtensions2.ForEachItem(EnumerateAllWires(), x => _changedWires.Add(x));
		QueueProcessing();
	}

	/// <summary>
	/// Selection or enablement may have changed, so every object's activity is recomputed before
	/// the change is queued.
	/// </summary>
	internal void MarkObjectChanged(RoutableObject ro)
	{
		UpdateObjectModes();
		RequestAudioUpdate();
		_changedObjects.Add(ro);
		QueueProcessing();
	}

	/// <summary>
	/// While processing, the action is posted to the native host to run later. Otherwise it runs at
	/// once, on the calling thread.
	/// </summary>
	public void RunWhenIdle(Action action)
	{
		if (IsProcessing())
		{
			AppHost.GetInstance().GetNativeHost().Post(action);
			return;
		}
		action();
	}

	internal void MarkWireChanged(RoutableObject2 wire)
	{
		RequestAudioUpdate();
		_changedWires.Add(wire);
		QueueProcessing();
	}

	/// <summary>
	/// Only one transition is reported per cycle. The start edge returns early, so the stop check
	/// cannot also fire in the same cycle.
	/// </summary>
	void IPlaybackTarget.BeginCycle()
	{
		_transition = ProcessingTransition.None;
		if (_processing && !_started)
		{
			_transition = ProcessingTransition.Starting;
			OnStartProcessing();
			_started = true;
			return;
		}
		// Processing has been turned off since the last start, so this cycle tears down and
		// EndCycle resets the started flag.
		if (!_processing && _started)
		{
			_transition = ProcessingTransition.Stopping;
			EndDeferredNotify();
		}
	}

	async Task IPlaybackTarget.ProcessAsync()
	{
		// The sets are taken and replaced before any await. Changes raised during the awaits go
		// into the new sets, which the deferred loop checks and the next cycle handles.
		var changedObjects = _changedObjects;
		var changedWires = _changedWires;
		_changedObjects = new HashSet<RoutableObject>();
		_changedWires = new HashSet<RoutableObject2>();
		_processingQueued = false;

		// An object should run only while processing, while hosted, and while it reports active
		// processing. A wire also needs its route's target to be hosted.
		bool ShouldRun(RoutableObject ro) => _processing && ro.GetHost() != null && ro.IsActivelyProcessing();
		bool ShouldRunWire(RoutableObject2 wire) => _processing && IsWireRouted(wire) && wire.IsActive();

		foreach (var ro in changedObjects)
		{
			// When an object's wanted running state differs from whether it has a wiring path, its
			// dependent wires are rechecked too, because their paths depend on it.
			if (ShouldRun(ro) != (ro.GetWiringPath() != null))
			{
				EnumerableExtensions2.ForEachItem(ro.GetDependentWires(), x => changedWires.Add(x));
			}
		}

		// Start objects that should run but have no path. Stop paths whose objects should no
		// longer run. The stopped modules also decide which links and saved children are kept.
		var objectsToStart = changedObjects.Where(x => ShouldRun(x) && x.GetWiringPath() == null).ToList();
		// A wire with an existing path is included only if that path is enabled; such paths are
		// saved first and then replaced by a new one below.
		var wiresToStart = changedWires.Where(x => ShouldRunWire(x) && (x.GetWiringPath() == null || x.GetWiringPath().IsEnabled())).ToList();
		var modulesToStop = changedObjects.Where(x => !ShouldRun(x) && x.GetWiringPath() != null).Select(x => x.GetWiringPath()).ToHashSet();
		// Each existing wire path is paired with a keep flag. Keep is true only if the wire is
		// still routed while processing and neither end of the path is a module being stopped.
		var childrenToSave = changedWires
			.Where(x => x.GetWiringPath() != null && (!ShouldRunWire(x) || x.GetWiringPath().IsEnabled()))
			.Select(x => (x.GetWiringPath(), _processing && IsWireRouted(x) && !modulesToStop.Contains(x.GetWiringPath().GetPrimaryView()) && !modulesToStop.Contains(x.GetWiringPath().GetSecondaryView())))
			.ToList();
		// Links attached to a stopping module, or whose wire is no longer routed, are detached
		// together with the saves below.
		var linksToDetach = _links.Where(x => ShouldDetach(x, modulesToStop)).ToList();

		// Saving and detaching run concurrently; module initialisation waits until all of them
		// finish.
		await Task.WhenAll(childrenToSave.Select(x => x.Item1.SaveAsync(x.Item2)).Concat(linksToDetach.Select(x => x.DetachAsync())));
		await Task.WhenAll(modulesToStop.Select(x => x.InitializeAsync()));

		foreach (var (child, keep) in childrenToSave)
		{
			// After saving, each child is dropped from its primary view's tracked items and
			// attached with its keep flag. The wire's path is cleared only if it still points at
			// this child.
			child.GetPrimaryView().trackedItems.Remove(child);
			child.Attach(this, keep);
			if (child.GetState().GetWiringPath() == child)
				child.GetState().SetWiringPath(null);
		}

		// The links are checked again, because the awaits above may have changed processing or
		// routing. Distinct removes duplicates and the Contains filter skips links already
		// removed.
		if (_links.Count != 0)
		{
			foreach (var link in linksToDetach.Concat(_links.Where(x => ShouldDetach(x, modulesToStop))).Distinct().Where(_links.Contains).ToArray())
			{
				RemoveLink(link);
			}
		}

		foreach (var module in modulesToStop)
		{
			// Each released module's context is cleared only if its path is still this module, and
			// is queued so its bindings are registered again at the end of the cycle.
			module.Release();
			if (module.CreateContext().GetWiringPath() == module)
				module.CreateContext().SetWiringPath(null);
			_pendingBindables.Add(module.CreateContext());
		}

		foreach (var ro in objectsToStart)
		{
			// Checked again because the awaited steps above may have changed whether the object
			// should run.
			if (ShouldRun(ro))
			{
				ro.SetWiringPath(ro.CreateWiringPath());
				ro.GetWiringPath().Reset();
				_pendingBindables.Add(ro);
			}
		}

		List<DocumentChild> deferred = null;
		foreach (var wire in wiresToStart)
		{
			if (ShouldRunWire(wire))
			{
				if (wire.GetWiringPath() == null || wire.GetWiringPath().IsEnabled())
				{
					wire.SetWiringPath(wire.CreateWiringPath());
					// A new path whose chain of tracked items leads back to its own primary view
					// is not started yet; it is set aside to be retried after the other paths
					// start.
					if (HasLinkLoop(wire.GetWiringPath()))
					{
						if (deferred == null)
							deferred = new List<DocumentChild>();
						deferred.Add(wire.GetWiringPath());
					}
					else
					{
						wire.GetWiringPath().GetPrimaryView().trackedItems.Add(wire.GetWiringPath());
						wire.GetWiringPath().Start();
					}
				}
			}
		}

		// When no path was set aside there is no loop to resolve and the cycle is done.
		if (deferred == null)
			return;

		// Repeats until stable. The inner pass drops set-aside paths whose wire or route changed
		// during this cycle and starts those that no longer loop. When a pass changes nothing, one
		// link on a remaining loop is detached and the passes are tried again.
		while (true)
		{
			bool changed;
			do
			{
				changed = false;
				for (int i = 0; i < deferred.Count; i++)
				{
					var child = deferred[i];
					// These checks use the new change sets, so only changes made after the swap at
					// the top of the method are seen here.
					if (_changedWires.Contains(child.GetState()) || _changedObjects.Contains(child.GetState().GetRoute()))
					{
						child.Close();
						child.GetState().SetWiringPath(null);
						deferred.RemoveAt(i);
						// The index steps back after RemoveAt so the next entry, which moved into
						// slot i, is not skipped.
						i--;
						changed = true;
					}
					else if (!HasLinkLoop(child))
					{
						child.GetPrimaryView().trackedItems.Add(child);
						child.Start();
						deferred.RemoveAt(i);
						i--;
						changed = true;
					}
				}
			} while (changed);

			// A loop that runs through no link cannot be broken by detaching one, so the retry
			// stops.
			if (_links.Count <= 0)
				break;

			bool detached = false;
			foreach (var child in deferred)
			{
				var linked = FindLinkedChild(child);
				if (linked == null)
					continue;

				// Only the first link found is detached before the passes are tried again, so the
				// loops are broken one link at a time.
				await linked.DetachAsync();
				if (_links.Contains(linked))
					RemoveLink(linked);
				detached = true;
				break;
			}

			if (!detached)
				break;
		}

		// Paths still looping after all links are tried are closed, and their wires lose their
		// path.
		foreach (var child in deferred)
		{
			child.Close();
			child.GetState().SetWiringPath(null);
		}
	}

	/// <summary>
	/// Null-safe: a null wire, or a wire without a route, counts as not routed.
	/// </summary>
	private static bool IsWireRouted(RoutableObject2 wire)
	{
		return wire?.GetRoute()?.GetHost() != null;
	}

	void IPlaybackTarget.EndCycle()
	{
		// On the stop edge the tracks are suspended and the started flag is reset, so the next
		// BeginProcessing starts again.
		if (_transition == ProcessingTransition.Stopping)
		{
			_tracks.SetRunMode(RunMode.Suspended);
			OnPlayStopping();
			_started = false;
		}
		if (_transition == ProcessingTransition.Starting)
		{
			_tracks.SetRunMode(RunMode.Running);
		}

		// The pending set is swapped out on every cycle, but its objects are registered only on
		// cycles with no transition; on start or stop cycles the taken set is not used.
		var pending = _pendingBindables;
		_pendingBindables = new HashSet<RoutableObject>();
		if (_transition == ProcessingTransition.None)
		{
			// Objects removed from this document since they were queued are skipped.
			foreach (var ro in pending.Where(x => x.GetHost() == this))
			{
				RegisterBindable(ro);
			}
		}
	}

	/// <summary>
	/// Runs after EndCycle, so the begin events fire only once the tracks are running.
	/// </summary>
	void IPlaybackTarget.CompleteCycle()
	{
		if (_transition == ProcessingTransition.Starting)
			BeginDeferredNotify();
	}

	internal void AddLink(DocumentChild link)
	{
		link.GetPrimaryView().trackedItems.Add(link);
		_links.Add(link);
	}

	/// <summary>
	/// A link is detached when processing is off, when its wire's route is no longer hosted, or
	/// when either of its views is a module being stopped.
	/// </summary>
	private bool ShouldDetach(DocumentChild link, HashSet<ModuleBase> stopping)
	{
		return !_processing || !IsWireRouted(link.GetState()) || stopping.Contains(link.GetPrimaryView()) || stopping.Contains(link.GetSecondaryView());
	}

	/// <summary>
	/// The link is untracked and removed from the set before it is closed.
	/// </summary>
	internal void RemoveLink(DocumentChild link)
	{
		link.GetPrimaryView().trackedItems.Remove(link);
		_links.Remove(link);
		link.Close();
	}

	/// <summary>
	/// Depth-first walk from the child's secondary view through each view's tracked items. It
	/// reports a loop when the walk reaches the child's primary view. For a child from A to B, with
	/// B tracking a child from B back to A, the result is true.
	/// </summary>
	private bool HasLinkLoop(DocumentChild child)
	{
		var visited = new HashSet<ModuleBase>();
		return Check(child);

		bool Check(DocumentChild current)
		{
			if (current.GetSecondaryView() == child.GetPrimaryView())
				return true;
			// The visited set stops the walk from circling forever in cycles that never return to
			// the child's primary view.
			if (visited.Contains(current.GetSecondaryView()))
				return false;
			visited.Add(current.GetSecondaryView());
			foreach (DocumentChild next in current.GetSecondaryView().trackedItems)
			{
				if (Check(next))
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Walks the same chain as HasLinkLoop but returns the first document child found that is a
	/// link. The walk stops without a result when it reaches the child's primary view.
	/// </summary>
	private DocumentChild FindLinkedChild(DocumentChild child)
	{
		var visited = new HashSet<ModuleBase>();
		return Find(child);

		DocumentChild Find(DocumentChild current)
		{
			if (_links.Contains(current))
				return current;
			if (current.GetSecondaryView() == child.GetPrimaryView())
				return null;
			if (visited.Contains(current.GetSecondaryView()))
				return null;
			visited.Add(current.GetSecondaryView());
			foreach (DocumentChild next in current.GetSecondaryView().trackedItems)
			{
				var found = Find(next);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	/// <summary>
	/// True while a processing period has started or a cycle is queued.
	/// </summary>
	internal bool IsChanging()
	{
		return _started || _processingQueued;
	}

	internal IReadOnlyCollection<DocumentChild> GetLinks()
	{
		return _links;
	}

	/// <summary>
	/// Bindings are registered for the discarded object's block before the removal event is raised.
	/// </summary>
	protected internal virtual void OnObjectDiscarded(RoutableObject ro)
	{
		RegisterBindable(ro);
		removedObjects.Raise(ro);
	}

	protected internal virtual void OnObjectReplaced(int index, RoutableObject ro)
	{
		objectAddingAt.Raise(index, ro);
	}

	/// <summary>
	/// Runs before the insert. It assigns a unique id, then throws if the name is taken, which
	/// leaves the list unchanged.
	/// </summary>
	protected internal virtual void OnObjectAdding(int index, RoutableObject ro)
	{
		// FindNextFreeIndex gets the current ids and the running counter by reference, so both the
		// object's id and nextUniqueId can be changed.
		IndexAllocator.FindNextFreeIndex(ref ro.UniqueId, ref nextUniqueId, _allObjects.Select(x => x.UniqueId));
		ValidateUniqueName(ro.GetObjectKind(), ro.GetName());
	}

	protected internal virtual void OnObjectAdded(int index, RoutableObject ro)
	{
		if (ro is RackHost2 host)
			embeddedRacks.Add(host);

		// Update name lookup
		_objectNameLookup.Add(new Tuple<RoutableObjectKind, string>(ro.GetObjectKind(), ro.GetName()), ro);

		// The host is set before the object is started, so StartRunning sees this document as its
		// host.
		ro.SetHost(this);

		// An object added to a document that is already running starts at once, so it matches the
		// objects started by Run.
		if (_running)
			ro.StartRunning();

		// Song indices are recomputed because an insert shifts the position of every later object.
		UpdateEmbeddedRackIndices();
		MarkObjectChanged(ro);
		objectAddedAt.Raise(index, ro);

		if (ro is IAliasable bindable)
			RegisterBindable(bindable);

		RequestAudioUpdate();

		if (_active)
			ro.OnRestoreUiState();
		// An object added during an open wiring batch gets BeginUpdate, so that EndWiringBatch's
		// EndUpdate is balanced for it.
		if (_wiringBatchDepth > 0)
			ro.BeginUpdate();
	}

	protected internal virtual void OnObjectRemoving(int index, RoutableObject ro)
	{
	}

	/// <summary>
	/// Undoes OnObjectAdded in roughly reverse order: it closes the batch update, prepares UI
	/// state, drops the name entry, stops the object and clears its host.
	/// </summary>
	protected internal virtual void OnObjectRemoved(int index, RoutableObject ro)
	{
		// Balances the BeginUpdate the object received when the batch opened or when it was added
		// during the batch.
		if (_wiringBatchDepth > 0)
			ro.EndUpdate();
		if (_active)
			ro.OnPreparingState();

		objectRemovedAt.Raise(index, ro);
		RequestAudioUpdate();

		if (ro is RackHost2 host)
			embeddedRacks.Remove(host);

		// Update name lookup
		_objectNameLookup.Remove(new Tuple<RoutableObjectKind, string>(ro.GetObjectKind(), ro.GetName()));

		// The connected wires are copied into a list first, and each is marked changed so the next
		// cycle can save or close its path.
		foreach (var wire in ro.GetConnectedWires().ToList())
		{
			_changedWires.Add(wire);
		}

		ro.StopRunning();
		ro.SetHost(null);

		UpdateEmbeddedRackIndices();
		MarkObjectChanged(ro);
	}

	/// <summary>
	/// Moves change song indices and may change routing targets, so both are refreshed before
	/// listeners hear of the move.
	/// </summary>
	protected internal virtual void OnObjectMoved(int source, int dest)
	{
		UpdateEmbeddedRackIndices();
		AppHost.GetInstance().ScheduleDeferredUpdate();
		AppHost.GetInstance().ValidateRoutingTargets();
		objectMovedAt.Raise(source, dest);
		RequestAudioUpdate();
	}

	/// <summary>
	/// Must be called after the rename with the old name, so the old key can be removed and the new
	/// one added.
	/// </summary>
	protected internal virtual void OnObjectRenamed(RoutableObject ro, string oldName)
	{
		_objectNameLookup.Remove(new Tuple<RoutableObjectKind, string>(ro.GetObjectKind(), oldName));
		_objectNameLookup.Add(new Tuple<RoutableObjectKind, string>(ro.GetObjectKind(), ro.GetName()), ro);
		AppHost.GetInstance().ValidateRoutingTargets();
	}

	protected internal virtual void OnWireDiscarded(RoutableObject2 wire)
	{
		removedWires.Raise(wire);
	}

	/// <summary>
	/// The wire is marked changed before listeners hear of it, so its path is built in the next
	/// processing cycle.
	/// </summary>
	protected internal virtual void OnWireAdding(RoutableObject ro, int index, RoutableObject2 wire)
	{
		MarkWireChanged(wire);
		wireAddingAt.Raise(ro, index, wire);
		RequestAudioUpdate();
	}

	protected internal virtual void OnWireAdded(RoutableObject ro, int index, RoutableObject2 wire)
	{
		MarkWireChanged(wire);
		wireAddedAt.Raise(ro, index, wire);
		RequestAudioUpdate();
	}

	protected internal virtual void OnWireMoved(RoutableObject ro, int from, int to)
	{
		wireMovedAt.Raise(ro, from, to);
		RequestAudioUpdate();
	}

	/// <summary>
	/// Writes every state id into a new bundle's sequence, whether or not the id was there before.
	/// </summary>
	public void AddStateBindings(object obj)
	{
		if (obj is ISourceBundle bundle)
		{
			var sequence = bundle.GetSequence();
			foreach (RackState state in _allStates)
			{
				sequence.SaveState(state.GetId());
			}
		}
	}

	/// <summary>
	/// Unlike AddStateBindings, writes only the ids the sequence does not already contain, so
	/// existing values are kept.
	/// </summary>
	public void SyncStateBindings(object obj)
	{
		if (obj is ISourceBundle bundle)
		{
			var sequence = bundle.GetSequence();
			foreach (RackState state in _allStates)
			{
				if (!sequence.Contains(state.GetId()))
					sequence.SaveState(state.GetId());
			}
		}
	}

	/// <summary>
	/// Two reserved names map to the first and last state when the list is not empty. Any other
	/// name is matched case-insensitively, and the first match wins.
	/// </summary>
	public RackState FindState(string name)
	{
		if (name==null)
			return null;

		if (name == StringDecoder.GetString2(1410044173) && _allStates.Count>0)
		{
			return _allStates[0];
		}
		if (name == StringDecoder.GetString2(1409934435) && _allStates.Count>0)
		{
			return _allStates[_allStates.Count - 1];
		}

		return _allStates.FirstOrDefault(x => string.Compare(x.GetName(), name, true) == 0);
	}

	/// <summary>
	/// Marks the document modified and raises the inserted event with the state's current index.
	/// </summary>
	internal void RefreshState(RackState state)
	{
		MarkModified(false, ModifySource.StateChanged);
		stateInsertedAt.Raise(_allStates.IndexOf(state), state);
	}

	public ObservableList<RackState> GetStateList()
	{
		return _allStates;
	}

	/// <summary>
	/// Despite the parameter's name, this matches on the banked program number, and the first state
	/// with that number wins.
	/// </summary>
	public RackState FindStateById(int programNumber)
	{
		return GetStateList().FirstOrDefault(x => x.GetBankedProgramNumber() == programNumber);
	}

	/// <summary>
	/// Lazy sequence in a fixed order: objects, wires, tracks, clips, then any extras a subclass
	/// supplies. Callers that edit sequences while enumerating see items as they are reached.
	/// </summary>
	public IEnumerable<ISourceBundle> EnumerateBindables()
	{
		foreach (var item in GetObjects().OfType<ISourceBundle>())
			yield return item;
		foreach (var item in EnumerateAllWires().OfType<ISourceBundle>())
			yield return item;
		foreach (var item in GetBindingManager().GetTracks().OfType<ISourceBundle>())
			yield return item;
		foreach (var item in GetBindingManager().GetAllClips().OfType<ISourceBundle>())
			yield return item;

		var extra = GetExtraBindables();
		if (extra != null)
		{
			foreach (var item in extra)
				yield return item;
		}
	}

	internal virtual IEnumerable<ISourceBundle> GetExtraBindables()
	{
		return null;
	}

	/// <summary>
	/// Returns null, not an empty dictionary, when no bindable has a state value.
	/// </summary>
	public SettingsDictionary CollectStateValues()
	{
		SettingsDictionary values = null;
		foreach (var bindable in EnumerateBindables())
		{
			object state = bindable.GetSequence().GetState();
			if (state != null)
			{
				if (values == null)
					values = new SettingsDictionary();
				values.Set(bindable.GetId(), state);
			}
		}
		return values;
	}

	public void ApplyStateValues(SettingsDictionary values)
	{
		_stateValues = values;
	}

	/// <summary>
	/// The getter reports the live state's name, but the setter stores only the name to resolve
	/// after load; setting it does not change the current state.
	/// </summary>
	[Json("currentState")]
	public string CurrentStateName
	{
		get
		{
			if (_currentState != null)
				return _currentState.GetName();
			return null;
		}
		set { _initialStateName = value; }
	}

	/// <summary>
	/// Stored under the deprecated "autoSaveStates" key.
	/// </summary>
	[Json("autoSaveStates", Deprecated = true)]
	public bool _AutoSaveStates
	{
		get { return _autoSaveStates; }
		set { _autoSaveStates = value; }
	}

	/// <summary>
	/// Changes the current state and raises the history and list events without pushing any values
	/// into the bindable sequences.
	/// </summary>
	internal void SetCurrentState(RackState state)
	{
		if (_currentState == state)
			return;

		var previous = _currentState;
		_currentState = state;
		stateHistory.Raise(previous);
		stateListChanged.Invoke();
	}

	internal static int GetCachedPathCount()
	{
		return _lastStateFor.Count;
	}

	internal static void ClearCachedPaths()
	{
		_lastStateFor.Clear();
	}

	/// <summary>
	/// Captures the live values into the current state. This is skipped when the states feature is
	/// off, while a restore is in progress, when there is no current state, and when that state is
	/// locked.
	/// </summary>
	internal void PromptSaveCurrentState()
	{
		if (!AppEnvironment.IsFormatEnabled(FeatureFlag.States))
			return;

		if (!IsRestoreInProgress() && _currentState != null && !_currentState.IsLocked())
		{
			_currentState.Capture();
			AppHost.GetInstance().ShowStatus(string.Format(StringDecoder.GetString2(1409934446), _currentState.GetName()), LogLevel.Info);
		}
	}

	/// <summary>
	/// A state that is not in this document's list only triggers the callback. Otherwise the engine
	/// is suspended around the host's load, and ChangeState runs in the load callback only if the
	/// load succeeded and the document is running.
	/// </summary>
	public void LoadState(RackState state, LoadMode mode, Action callback)
	{
		if (state != null && !GetStateList().Contains(state))
		{
			callback?.Invoke();
			return;
		}

		// The banked program number is formatted; if the result is not blank it is wrapped by a
		// format string and put before the state name in the load's title.
		string prefix = ProgramNumbers.Format(state.GetBankedProgramNumber());
		if (!string.IsNullOrWhiteSpace(prefix))
			prefix = string.Format(StringDecoder.GetString2(1409934470), prefix);

		AppHost.GetInstance().SuspendEngine();
		// Until the callback runs, the delayed-mode queries report this state.
		_pendingState = state;
		var target = IsSong() ? StateLoadTarget.Song : StateLoadTarget.Rack;
		AppHost.GetInstance().LoadWithMode(mode, target, prefix + state.GetName(), loaded =>
		{
			if (loaded && _running)
			{
				_pendingState = null;
				ChangeState(state, StateChangeFlags.None);
			}
			callback?.Invoke();
		});
		AppHost.GetInstance().ResumeEngine();
	}

	public string DescribeBindable(ISourceBundle bindable)
	{
		if (bindable is RoutableObject ro)
			return string.Format(StringDecoder.GetString2(1409934482), bindable.GetName4(), ro.GetName());
		return bindable.GetName4();
	}

	/// <summary>
	/// Reloads the current state, including a null state, even though it is already current.
	/// </summary>
	public void ReapplyCurrentState()
	{
		ChangeState(GetCurrentState(), StateChangeFlags.Reload);
	}

	public void SetEmbeddedRacksActive(bool active)
	{
		foreach (var host in GetObjects().OfType<RackHost2>())
		{
			host.SetRackActive(active);
		}
	}

	public virtual void RefreshAfterStateChange()
	{
		// The static flag makes nested ChangeState calls reload too, and finally clears it even if
		// the reapply throws.
		try
		{
			_reapplyingState = true;
			ReapplyCurrentState();
		}
		finally
		{
			_reapplyingState = false;
		}

		// After the reapply, every media player rack in the object list has its transport stopped.
		foreach (var player in GetObjects().OfType<MediaPlayerRack>())
		{
			player.StopTransport();
		}
	}

	/// <summary>
	/// Pushes the state's ids into every bindable sequence inside a load scope, so the change is
	/// not counted as an edit. A null state sends ids 0 and 0.
	/// </summary>
	public void ChangeState(RackState state, StateChangeFlags flags)
	{
		if (!AppEnvironment.IsFormatEnabled(FeatureFlag.States))
			return;

		if (state != null && !GetStateList().Contains(state))
			return;

		// A reload is forced by the Reload flag, by a state set to reset on load, or by the static
		// reapply flag.
		bool force = (flags & StateChangeFlags.Reload) == StateChangeFlags.Reload;
		if (state != null && state.IsResetOnLoad())
			force = true;
		if (_reapplyingState)
			force = true;

		var values = _stateValues;
		if (values != null && values.IsEmpty())
			values = null;

		// Returns early when the state is already current, nothing forces a reload, and there are
		// no values to apply. For example, ChangeState(current, None) with no values does nothing,
		// while the same call with Reload reapplies it.
		if (!force && _currentState == state && values == null)
			return;

		using (AppLogger.Scope(StringDecoder.GetString2(1409934498) + (state == null ? StringDecoder.GetString2(1409958926) : state.GetName()) + StringDecoder.GetString2(1409934519) + GetName()))
		using (BeginLoadScope())
		using (BusyIndicator.BeginBusy())
		{
			// The outgoing state's values are captured first, except on forced reloads, where they
			// would be overwritten by the values being reapplied.
			if (!force)
				PromptSaveCurrentState();

			var previous = _currentState;
			_currentState = state;

			// The engine is suspended only if processing and not already suspended, and listeners
			// are told before it is suspended.
			if (IsProcessing() && !AppHost.GetInstance().IsEngineSuspended())
			{
				stateChangeStarting.Invoke();
				AppHost.GetInstance().SuspendEngine();
			}

			foreach (var bindable in EnumerateBindables())
			{
				using (AppLogger.VerboseScope(StringDecoder.GetString2(1409934530) + DescribeBindable(bindable) + StringDecoder.GetString2(1410061592)))
				{
					// Each sequence receives the linked id and the non-linked id, together with
					// the values and the force flag.
					bindable.GetSequence().Insert(_currentState == null ? 0L : _currentState.GetId(), _currentState == null ? 0L : _currentState.GetIdNonLinked(), values, force);
				}
			}

			if (IsProcessing() && !AppHost.GetInstance().IsEngineSuspended())
				stateChanged.Invoke();

			// History and list events fire only when the state really changed; a forced reload of
			// the same state raises neither.
			if (previous != _currentState)
			{
				stateHistory.Raise(previous);
				stateListChanged.Invoke();
			}
		}
	}

	public RackState GetCurrentState()
	{
		return _currentState;
	}

	public void SetCurrentStateSilently(RackState state)
	{
		_currentState = state;
	}

	public RackState GetPendingOrCurrentState()
	{
		return GetStateForMode(LoadMode.Delayed);
	}

	/// <summary>
	/// Only delayed mode looks at a pending state; every other mode returns the current state.
	/// </summary>
	public RackState GetStateForMode(LoadMode mode)
	{
		if (mode == LoadMode.Delayed && _pendingState != null)
			return _pendingState;
		return _currentState;
	}

	/// <summary>
	/// Despite the name, returns the formatted banked program number of the pending or current
	/// state, or null when there is none.
	/// </summary>
	public string GetCurrentStateTitle()
	{
		var state = GetStateForMode(LoadMode.Delayed);
		if (state == null)
			return null;
		return ProgramNumbers.Format(state.GetBankedProgramNumber());
	}

	/// <summary>
	/// Returns the state's colour as its integer value in text.
	/// </summary>
	public string GetCurrentStateVersion()
	{
		var state = GetStateForMode(LoadMode.Delayed);
		if (state == null)
			return null;
		return ((int)state.GetColor()).ToString();
	}

	public string GetCurrentStateNameRaw()
	{
		var state = GetStateForMode(LoadMode.Delayed);
		if (state != null)
			return state.GetName();
		return null;
	}

	/// <summary>
	/// Looks ahead without loading. For example, with three states and the current one at index 2,
	/// direction +1 gives index 3, which is out of range, so the result is the empty string; it
	/// never wraps.
	/// </summary>
	public string GetAdjacentStateName(int direction)
	{
		var state = GetStateForMode(LoadMode.Delayed);
		// With no state, a positive direction names the first state, and zero or a negative
		// direction names the last.
		if (state == null)
		{
			if (GetStateList().Count == 0)
				return string.Empty;
			return GetStateList()[direction > 0 ? 0 : GetStateList().Count - 1].GetName();
		}

		int index = GetStateList().IndexOf(state) + direction;
		if (index >= 0 && index < GetStateList().Count)
			return GetStateList()[index].GetName();
		return string.Empty;
	}

	/// <summary>
	/// Loads the neighbour in the given mode and reports whether a load started. Wrapping only
	/// jumps to the far end: with three states, +2 from index 2 gives 4, which becomes 0, not 1.
	/// </summary>
	public bool LoadAdjacentState(int direction, LoadMode mode, bool wrap, Action callback)
	{
		// Uses the pending state in delayed mode, so repeated steps move on from a load that has
		// not finished yet.
		var state = GetStateForMode(mode);
		if (state == null)
		{
			if (GetStateList().Count == 0)
				return false;
			LoadState(GetStateList()[direction > 0 ? 0 : GetStateList().Count - 1], mode, callback);
			return true;
		}

		int index = GetStateList().IndexOf(state) + direction;
		if (wrap)
		{
			if (index < 0)
				index = GetStateList().Count - 1;
			if (index >= GetStateList().Count)
				index = 0;
		}

		if (index >= 0 && index < GetStateList().Count)
		{
			LoadState(GetStateList()[index], mode, callback);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Does nothing on an empty list, so the callback is never run in that case.
	/// </summary>
	public void LoadFirstState(LoadMode mode, Action callback)
	{
		if (GetStateList().Count == 0)
			return;
		LoadState(GetStateList()[0], mode, callback);
	}

	public void LoadLastState(LoadMode mode, Action callback)
	{
		if (GetStateList().Count == 0)
			return;
		LoadState(GetStateList()[GetStateList().Count - 1], mode, callback);
	}

	/// <summary>
	/// Counts states that use the id as either their linked or their non-linked id; the removal and
	/// duplication logic uses this to tell shared ids apart.
	/// </summary>
	public int CountStatesWithId(long id)
	{
		return _allStates.Count(x => x.GetId() == id || x.GetIdNonLinked() == id);
	}

	/// <summary>
	/// Skipped while loading, because OnJsonLoaded sets the owners and raises the reorder events
	/// once for the whole list.
	/// </summary>
	private void OnStateAdded(int index, RackState state)
	{
		if (IsLoading())
			return;
		state.SetOwner(this);
		stateAddedAt.Raise(index, state);
		stateListChanged.Invoke();
		MarkModified(false, ModifySource.StateAdded);
	}

	/// <summary>
	/// Sequence values are removed only when no remaining state still uses the id, so states that
	/// share an id keep their data. This cleanup runs even while loading.
	/// </summary>
	private void OnStateRemoved(int index, RackState state)
	{
		if (CountStatesWithId(state.GetId()) == 0)
			EnumerableExtensions2.ForEachItem(EnumerateBindables(), x => x.GetSequence().Remove(state.GetId()));
		// A non-linked id of 0 means the state has none, so nothing else is removed.
		if (state.GetIdNonLinked() != 0L && CountStatesWithId(state.GetIdNonLinked()) == 0)
			EnumerableExtensions2.ForEachItem(EnumerateBindables(), x => x.GetSequence().Remove(state.GetIdNonLinked()));

		if (!IsLoading())
		{
			stateRemovedAt.Raise(index, state);
			stateListChanged.Invoke();
		}

		// Removing the current state leaves no current state, and listeners get the removed state
		// as the previous one.
		if (_currentState == state)
		{
			_currentState = null;
			stateHistory.Raise(state);
			stateListChanged.Invoke();
		}

		state.SetOwner(null);
		MarkModified(false, ModifySource.StateRemoved);
	}

	private void OnStateMoved(int source, int dest)
	{
		if (!IsLoading())
		{
			stateMovedAt.Raise(source, dest);
			stateListChanged.Invoke();
		}
		MarkModified(false, ModifySource.StateMoved);
	}

	/// <summary>
	/// Raises the order event and the list event, without marking the document modified.
	/// </summary>
	private void OnStatesReordered()
	{
		stateOrderChanged.Invoke();
		stateListChanged.Invoke();
	}

	/// <summary>
	/// Computed once, from the highest linked or non-linked id in use. For example, states with ids
	/// (1, 0) and (4, 7) give a next id of 8; an empty list starts at 1.
	/// </summary>
	private void EnsureNextStateId()
	{
		if (_nextStateId < 0)
		{
			_nextStateId = _allStates.Count == 0 ? 1L : _allStates.Max(x => Math.Max(x.GetId(), x.GetIdNonLinked())) + 1L;
		}
	}

	/// <summary>
	/// Hands out increasing ids; allocated ids are not handed out again even if their state is
	/// removed later.
	/// </summary>
	internal long AllocateStateId()
	{
		EnsureNextStateId();
		return _nextStateId++;
	}

	/// <summary>
	/// Splits a state off its shared values: it gets a new non-linked id, and each sequence moves
	/// the values from the linked id to that new id.
	/// </summary>
	internal void AssignNewStateIds(RackState state)
	{
		state.SetIdNonLinked(AllocateStateId());
		EnumerableExtensions2.ForEachItem(EnumerateBindables(), x => x.GetSequence().MoveItem(state.GetId(), state.GetIdNonLinked()));
	}

	/// <summary>
	/// Swaps the linked and non-linked values back in each sequence before zeroing the non-linked
	/// id.
	/// </summary>
	internal void ClearStateIds(RackState state)
	{
		EnumerableExtensions2.ForEachItem(EnumerateBindables(), x => x.GetSequence().SwapItems(state.GetId(), state.GetIdNonLinked()));
		state.SetIdNonLinked(0L);
	}

	private void CopyStateValues(long from, long to)
	{
		EnumerableExtensions2.ForEachItem(EnumerateBindables(), x => x.GetSequence().CopyItem(from, to));
	}

	/// <summary>
	/// Clones the state and gives it the next free number after its base name, then inserts it
	/// through the undo manager at the given index. A state whose id is shared with other states
	/// keeps that link; otherwise the copy gets its own id and its own copy of the values.
	/// </summary>
	public RackState DuplicateState(RackState state, int programNumber, int index)
	{
		bool shared = CountStatesWithId(state.GetId()) > 1;
		var copy = Json.Clone(state);
		copy.SetBankedProgramNumber(programNumber);

		// Group 1 of a match is taken as the base name and group 2 as its number; the pattern is
		// matched without regard to case.
		var regex = new Regex(StringDecoder.GetString2(1409934555), RegexOptions.IgnoreCase);
		var match = regex.Match(copy.GetName());
		string baseName;
		int number;
		if (match.Length > 0)
		{
			baseName = match.Groups[1].Value;
			number = int.Parse(match.Groups[2].Value);
		}
		else
		{
			baseName = copy.GetName();
			number = 1;
		}

		// Takes the highest number among states whose group 1 equals the base name, compared
		// case-insensitively. If the copy matches with groups "Verse" and "2", and another state
		// matches with "verse" and "5", the copy is named "Verse6".
		foreach (RackState other in _allStates)
		{
			var otherMatch = regex.Match(other.GetName());
			if (otherMatch.Length > 0 && string.Compare(otherMatch.Groups[1].Value, baseName, true) == 0)
			{
				int otherNumber = int.Parse(otherMatch.Groups[2].Value);
				if (otherNumber > number)
					number = otherNumber;
			}
		}

		// The number is appended straight to the base, with nothing between. A name that does not
		// match gets number 1, so it becomes name plus "2" unless matching states have higher
		// numbers.
		copy.SetName($"{baseName}{number + 1}");

		// When other states share this id, the copy keeps the shared linked id and gets a new
		// non-linked id only if the original had one, with those values copied.
		if (shared)
		{
			if (copy.GetIdNonLinked() != 0L)
			{
				copy.SetIdNonLinked(AllocateStateId());
				CopyStateValues(state.GetIdNonLinked(), copy.GetIdNonLinked());
			}
		}
		else
		{
			copy.SetId(AllocateStateId());
			CopyStateValues(state.GetId(), copy.GetId());
		}

		// Runs as an undoable insert, which goes through the list callbacks and OnStateAdded.
		_undoManager.Execute(new IndexedItemCommand(false, index, copy));
		MarkModified(false, ModifySource.InsertState);
		return copy;
	}

	/// <summary>
	/// Captures the outgoing state first, then appends a new state through the undo manager.
	/// Passing a copy reuses the copy's linked id, so both states share the same values in every
	/// sequence.
	/// </summary>
	public RackState InsertState(string strName, int programNumber, RackState copy, bool alwaysReload, bool locked)
	{
		PromptSaveCurrentState();

		var state = new RackState(copy==null ? AllocateStateId() : copy.GetId(), strName, programNumber);
		state.SetLocked(locked);
		state.SetResetOnLoad(alwaysReload);

		_undoManager.Execute(new IndexedItemCommand(false, _allStates.Count, state));

		// With no copy, the live values are captured into the new state, which becomes current
		// without a reload, and embedded racks are set inactive. With a copy, the new state is
		// loaded instantly.
		if (copy==null)
		{
			// No copy, start from the current values
			state.Capture();
			SetCurrentState(state);
			SetEmbeddedRacksActive(false);
		}
		else
		{
			LoadState(state, LoadMode.Instant, null);
		}

		MarkModified(false, ModifySource.InsertState);
		return state;
	}

	public void DeleteState(RackState state)
	{
		// A state that is not referenced is left as it is and no undo command is recorded.
		if (!state.IsReferenced())
			return;
		_undoManager.Execute(new MoveTrackAction(state));
	}

	/// <summary>
	/// The id counter is worked out before the removal, so the removed state's ids still count
	/// towards the maximum, and a later allocation will not hand them out while an undo could bring
	/// the state back.
	/// </summary>
	public void EraseState(RackState state)
	{
		EnsureNextStateId();
		int i = _allStates.IndexOf(state);
		_undoManager.Execute(new IndexedItemCommand(true, i, state));
	}

	/// <summary>
	/// An id of 0 means there is no state, so no snapshot is made. Otherwise the value at that id
	/// is recorded for every bindable in the document.
	/// </summary>
	internal object CaptureBindingSnapshot(long stateId)
	{
		if (stateId == 0L)
			return null;

		var snapshot = new BindingSnapshot();
		snapshot.stateId = stateId;
		foreach (var bindable in EnumerateBindables())
		{
			snapshot.values.Add(bindable, bindable.GetSequence().GetValue(stateId));
		}
		return snapshot;
	}

	/// <summary>
	/// Only bindables present both in the snapshot and in the document get their value back. The
	/// state id is returned, or 0 for a null snapshot.
	/// </summary>
	internal long RestoreBindingSnapshot(object snapshotObject)
	{
		if (snapshotObject == null)
			return 0L;

		var snapshot = (BindingSnapshot)snapshotObject;
		foreach (var bindable in EnumerateBindables())
		{
			if (snapshot.values.TryGetValue(bindable, out var value))
				bindable.GetSequence().SetValue(snapshot.stateId, value);
		}
		return snapshot.stateId;
	}

	public void SwapStates(int from, int to)
	{
		_undoManager.Execute(new MoveItemEdit(from, to));
	}

	/// <summary>
	/// Returns without recording an undo step when name, program number, reset flag and colour all
	/// match.
	/// </summary>
	public void ChangeStateAppearance(RackState state, string name, int programNumber, bool alwaysReload, BasicColor color)
	{
		if (state.GetName() == name && state.GetBankedProgramNumber() == programNumber && state.IsResetOnLoad() == alwaysReload && state.GetColor() == color)
			return;
		_undoManager.Execute(new ItemPropertyAction(state, name, programNumber, alwaysReload, color));
	}

	/// <summary>
	/// Records an undo step only when the lock really changes, keyed on the state's linked id.
	/// </summary>
	public void SetStateSkipped(RackState state, bool locked)
	{
		if (state.IsLocked() == locked)
			return;
		_undoManager.Execute(new SessionCommand(this, state.GetId(), state.IsLocked(), locked));
	}

	/// <summary>
	/// Called through the undo command. Before locking, the current state is captured if it uses
	/// the id as either its linked or its non-linked id, so its latest values are kept.
	/// </summary>
	internal void SetStateLock(long id, bool locked)
	{
		// Save the current state before it becomes locked
		if (locked && GetCurrentState() != null)
		{
			if (GetCurrentState().GetId() == id || GetCurrentState().GetIdNonLinked() == id)
				PromptSaveCurrentState();
		}

		// Every state whose linked id matches is updated, so all states that share the id lock
		// together.
		for (var i = 0; i < _allStates.Count; i++)
		{
			if (_allStates[i].GetId() == id)
			{
				_allStates[i].SetLocked(locked);
				stateLockChangedAt.Raise(i, _allStates[i]);
				MarkModified(false, ModifySource.StateLocked);
			}
		}
	}

	/// <summary>
	/// Reuses the appearance command with only the program number changed, so the order is the
	/// banked program number.
	/// </summary>
	public void SetStateOrder(RackState state, int order)
	{
		_undoManager.Execute(new ItemPropertyAction(state, state.GetName(), order, state.IsResetOnLoad(), state.GetColor()));
	}

	public void SetStateColor(RackState state, BasicColor color)
	{
		_undoManager.Execute(new ColorRestoreAction(state, color));
	}

	/// <summary>
	/// Sorts a copy and applies the result as one undoable reorder. Lists with fewer than two
	/// states are left alone. List.Sort is not stable, so states that compare equal may swap
	/// places.
	/// </summary>
	public void SortStates(Comparison<RackState> comparer)
	{
		if (GetStateList().Count < 2)
			return;

		var copy = _allStates.ToList();
		copy.Sort(comparer);
		_undoManager.Execute(new SetOrderCommand(copy));
	}

	/// <summary>
	/// Collects every linked id and every non-zero non-linked id; PasteObjects uses the set when
	/// validating the ids of pasted data.
	/// </summary>
	public HashSet<long> GetStateIds()
	{
		var ret = new HashSet<long>();
		foreach (RackState state in _allStates)
		{
			ret.Add(state.GetId());
			if (state.GetIdNonLinked() != 0L)
				ret.Add(state.GetIdNonLinked());
		}
		return ret;
	}

	public UndoManager<RackDocument> GetUndoStack()
	{
		return _undoManager;
	}

	/// <summary>
	/// When addNumber is false the bare name is tried first; after any clash every candidate is
	/// numbered, and the number goes up on each try. For example, "Piano" with 2 is tried as
	/// "Piano", then formatted with 2, then with 3.
	/// </summary>
	public string MakeUniqueName(RoutableObjectKind kind, string name, int number, bool addNumber)
	{
		bool numbered = addNumber;
		while (true)
		{
			string candidate;
			if (numbered)
				candidate = string.Format(StringDecoder.GetString2(1410058243), name, number++);
			else
				candidate = name;

			if (FindObject(kind, candidate) == null)
				return candidate;

			numbered = true;
		}
	}

	/// <summary>
	/// Numbering starts after the count of hosts with the same plugin id; two existing hosts give a
	/// first try of 3.
	/// </summary>
	public string MakeUniquePluginName(string name, string pluginId)
	{
		int count = GetObjects().OfType<PluginHost>().Count(x => x.PluginId == pluginId);
		return MakeUniqueName(RoutableObjectKind.Plugin, name, count + 1, true);
	}

	/// <summary>
	/// Drops a trailing space and digits. "Synth 12" gives "Synth", and "Synth A1" stays as it is.
	/// "Synth " also gives "Synth", because the digit loop never runs. A name with no space, such
	/// as "12", is returned unchanged.
	/// </summary>
	private static string StripNumberSuffix(string name)
	{
		if (name == null)
			return null;

		int space = name.LastIndexOf(' ');
		if (space < 0)
			return name;

		for (int i = space + 1; i < name.Length; i++)
		{
			if (!char.IsDigit(name[i]))
				return name;
		}
		return name.Substring(0, space);
	}

	/// <summary>
	/// Yields wires from objects outside the set whose route matches an object inside it; these are
	/// the incoming connections a copy needs to recreate.
	/// </summary>
	internal IEnumerable<RouteInfo> EnumerateWiresOf(IEnumerable<RoutableObject> objects)
	{
		foreach (var ro in GetObjects().Where(x => !objects.Contains(x)))
		{
			foreach (var wire in ro.GetWires().Where(x => x.HasMatchingRoute(objects)))
			{
				yield return new RouteInfo(wire);
			}
		}
	}

	/// <summary>
	/// With clone false the data holds the live objects; with clone true it is a JSON deep copy.
	/// </summary>
	public ProjectData CopyObjects(IEnumerable<RoutableObject> objects, bool clone)
	{
		var data = new ProjectData();
		data.OriginalInstanceID = GetInstanceId();
		data.objects.AddRange(objects);
		data.sourceRoutes.AddRange(EnumerateWiresOf(objects));
		if (!clone)
			return data;
		return Json.Clone(data);
	}

	/// <summary>
	/// Adds default connections for an object being pasted. The input is a route from the
	/// document's input-ports object, fed by the default MIDI input in a song or the first rack
	/// MIDI input otherwise. The output is a wire added directly to the object.
	/// </summary>
	public void PasteConnections(ProjectData data, RoutableObject ro, bool connectInput, bool connectOutput)
	{
		if (connectInput)
		{
			string inputPort = null;
			bool ignoreSharedTranspose;
			// Any document that is not a song is cast to AudioMidiRack here.
			if (this is Song)
			{
				var port = AppHost.GetInstance().GetMidiInputPorts().FirstOrDefault(x => x.Default);
				if (port != null)
					inputPort = port.GetName();
				ignoreSharedTranspose = false;
			}
			else
			{
				var channel = (this as AudioMidiRack).GetMidiPorts().FirstOrDefault(x => x.IsInput);
				if (channel != null)
					inputPort = channel.GetDisplayName();
				ignoreSharedTranspose = true;
			}

			if (inputPort != null)
			{
				var route = new RouteConfig();
				route.SetSourcePort(inputPort);
				route.SetSharedTransposeIgnored(ignoreSharedTranspose);
				route.SetTarget(ro.GetObjectKind(), ro.GetName(), ro.GetMidiFolderNames(false).FirstOrDefault());

				// The input route is added to the data's source routes, so it is created along
				// with the object when PasteObjects runs its command.
				var inputs = GetObjects().OfType<RackInputPorts>().SingleOrDefault();
				if (inputs != null)
				{
					var info = new RouteInfo();
					info.Route = route;
					info.SourceKind = inputs.GetObjectKind();
					info.SourceName = inputs.GetName();
					data.sourceRoutes.Add(info);
				}
			}
		}

		if (connectOutput)
		{
			// Only the object's first audio port is connected, to the default audio output in a
			// song or to the rack's first output channel.
			string outputPort = ro.GetAudioPortNames(false).FirstOrDefault();
			if (outputPort != null)
			{
				var outputs = GetObjects().OfType<OutputPorts>().SingleOrDefault();
				string targetPort = null;
				if (this is Song)
				{
					var port = AppHost.GetInstance().GetAudioOutputPorts().FirstOrDefault(x => x.Default);
					if (port != null)
						targetPort = port.GetName();
				}
				else
				{
					var channel = (this as AudioMidiRack).GetAudioPorts().FirstOrDefault(x => !x.IsInput);
					if (channel != null)
						targetPort = channel.GetDisplayName();
				}

				if (targetPort != null && outputs != null)
				{
					var wire = new AudioRouteObject();
					wire.SetSourcePort(outputPort);
					wire.SetTarget(outputs.GetObjectKind(), outputs.GetName(), targetPort);
					ro.GetWires().Add(wire);
				}
			}
		}
	}

	/// <summary>
	/// A negative index appends. Names are made unique, positions are moved off occupied spots, and
	/// everything is inserted through one undoable command.
	/// </summary>
	public void PasteObjects(ProjectData data, int index)
	{
		if (index < 0)
			index = GetObjects().Count;

		// Data copied from another document has its ids checked against an empty set; data from
		// this same document is checked against its own state ids.
		if (data.OriginalInstanceID != GetInstanceId())
			data.ValidateIds(new HashSet<long>());
		else
			data.ValidateIds(GetStateIds());

		// Rename pasted objects that clash
		foreach (var ro in data.objects)
		{
			// A clashing name is renamed to its stripped base plus the lowest free number,
			// skipping names used in the document or elsewhere in the pasted data. For example, if
			// "Synth 2" exists, the first candidate uses base "Synth" and number 1.
			if (FindObject(ro.GetObjectKind(), ro.GetName()) != null)
			{
				string baseName = StripNumberSuffix(ro.GetName());
				int number = 1;
				// A name made only of a number suffix, or blank, falls back to a fixed default
				// base.
				if (string.IsNullOrWhiteSpace(baseName))
					baseName = StringDecoder.GetString2(1409934569);

				string newName = string.Format(StringDecoder.GetString2(1410058243), baseName, number);
				while (FindObject(ro.GetObjectKind(), newName) != null || data.FindObject(ro.GetObjectKind(), newName) != null)
				{
					number++;
					newName = string.Format(StringDecoder.GetString2(1410058243), baseName, number);
				}
				data.PropagateRename(ro, newName);
			}
		}

		// Offset objects that would sit on top of others
		var placed = GetObjects().Where(x => x.HasWiringPosition()).ToList();
		// Each pasted object is moved by 50 on both axes until its spot is free. Placed objects
		// include earlier pasted ones, so with objects at (100,100) and (150,150), a paste at
		// (100,100) ends at (200,200).
		foreach (var ro in data.objects.Where(x => x.HasWiringPosition()))
		{
			while (placed.Any(x => x.WiringPositionX == ro.WiringPositionX && x.WiringPositionY == ro.WiringPositionY))
			{
				ro.WiringPositionX += 50d;
				ro.WiringPositionY += 50d;
			}
			placed.Add(ro);
		}

		var command = new IndexedItemList(this, index, data.objects, data.sourceRoutes);
		ObservableExtensions.SubscribeObserver(_undoManager, command);
	}

	/// <summary>
	/// A negative index appends. The insert goes through the same undoable command that pasting
	/// uses.
	/// </summary>
	public void InsertObject(int index, RoutableObject ro)
	{
		if (index < 0)
			index = GetObjects().Count;
		ObservableExtensions.SubscribeObserver(_undoManager, new IndexedItemList(this, index, Enumerable.Repeat(ro, 1), null));
	}

	public void RemoveObjects(IEnumerable<int> indices, bool removeClips)
	{
		// Clips named after the removed objects' block titles, and after their named wires' block
		// titles, are removed before the undoable remove command is built.
		if (removeClips)
		{
			EnumerableExtensions2.ForEachItem(indices.Select(i => GetObjects()[i]).OfType<IBlockProvider>(), x => GetBindingManager().RemoveClipsByName(x.GetBlock().Title()));
			EnumerableExtensions2.ForEachItem(indices.SelectMany(i => GetObjects()[i].GetWires()).Where(x => !string.IsNullOrEmpty(x.GetName())).OfType<IBlockProvider>(), x =>
			{
				GetBindingManager().RemoveClipsByName(x.GetBlock().Title());
			});
		}

		var command = new ClipList(this, indices.Select(i => GetObjects()[i]), removeClips);
		ObservableExtensions.SubscribeObserver(_undoManager, command);
	}

	public void ReorderObjects(int from, int to)
	{
		_undoManager.Execute(new MoveItemCommand2(from, to));
	}

	/// <summary>
	/// The name is checked before the command is created, so a clash throws with no undo step
	/// recorded.
	/// </summary>
	public void RenameObject(RoutableObject ro, string newName)
	{
		if (ro.GetName() == newName)
			return;

		ValidateUniqueName(ro.GetObjectKind(), newName);
		ObservableExtensions.SubscribeObserver(_undoManager, new UndoableEdit(ro, newName));
	}

	/// <summary>
	/// A cleared name also removes clips named after the wire's block title, grouped with the
	/// rename as one undo step.
	/// </summary>
	public void RenameWire(RoutableObject2 wire, string newName)
	{
		if (wire.GetName() == newName)
			return;

		using (ObservableExtensions.Subscribe(_undoManager, Localizer.Localize(StringDecoder.GetString2(1409934587), null)))
		{
			if (string.IsNullOrEmpty(newName))
				GetBindingManager().RemoveClipsByName(((IBlockProvider)wire).GetBlock()?.Title());
			_undoManager.Execute(new ScopedBinding(wire, newName));
		}
	}

	public void AddWire(RoutableObject ro, RoutableObject2 wire, int index)
	{
		ObservableExtensions.SubscribeObserver(_undoManager, new InsertItemCommand3(ro, wire, index));
	}

	public void RemoveWire(RoutableObject2 wire)
	{
		GetBindingManager().RemoveClipsByName(((IBlockProvider)wire).GetBlock()?.Title());
		ObservableExtensions.SubscribeObserver(_undoManager, new RemoveFromListAction(wire));
	}

	public void MoveWire(RoutableObject ro, int from, int to)
	{
		_undoManager.Execute(new MoveTrackAction2(ro, from, to));
	}

	/// <summary>
	/// A new port on the same target object is only a port swap. Otherwise the wire is cloned with
	/// the new port, the old one removed and the copy added at the end of the target's wires, as
	/// one undo step.
	/// </summary>
	public void ReassignWire(RoutableObject2 wire, RoutableObject target, string port)
	{
		if (wire.GetRoute().GetName() == target.GetName() && wire.GetRoute().GetObjectKind() == target.GetObjectKind())
		{
			ObservableExtensions.SubscribeObserver(_undoManager, new StringSwapCommand(wire, port));
			return;
		}

		var copy = Json.Clone(wire);
		copy.SetSourcePort(port);
		using (ObservableExtensions.Subscribe(_undoManager, Localizer.Localize(StringDecoder.GetString2(1409935112), null)))
		{
			RemoveWire(wire);
			AddWire(target, copy, target.GetWires().Count);
		}
	}

	public void ChangeWireSource(RoutableObject2 wire, RoutableObject source, string port)
	{
		ObservableExtensions.SubscribeObserver(_undoManager, new RoutableRenameAction(wire, source, port));
	}

	/// <summary>
	/// Goes through PasteConnections and PasteObjects, so the new host gets default input and
	/// output connections, a unique name and a free position. A rack with no name gets the default
	/// base numbered from the host count plus one.
	/// </summary>
	public void AddEmbeddedRack(AudioMidiRack rack, ValueRange? range)
	{
		var data = new ProjectData();
		int count = GetObjects().OfType<RackHost2>().Count();
		string name;
		if (string.IsNullOrEmpty(rack.GetName()))
			name = MakeUniqueName(RoutableObjectKind.RackHost, StringDecoder.GetString2(1410065984), count + 1, true);
		else
			name = MakeUniqueName(RoutableObjectKind.RackHost, rack.GetName(), count + 1, false);

		var host = new RackHost2();
		host.EmbeddedRack = rack;
		host.SetName(name);
		if (range.HasValue)
			host.SetKeyRange(range.Value);
		data.objects.Add(host);
		host.InitializeDefaults();
		PasteConnections(data, host, true, true);
		PasteObjects(data, -1);
	}

	/// <summary>
	/// Adds a host linked to the rack file, placed like AddEmbeddedRack's; returns the rack loaded
	/// from the file (null when the load failed, its error kept on the host).
	/// </summary>
	public AudioMidiRack CreateEmbeddedRack(string rackFile, ValueRange? range)
	{
		var data = new ProjectData();
		int count = GetObjects().OfType<RackHost2>().Count();
		var host = new RackHost2();
		// The name comes from the rack file's name without extension, with the bare name tried
		// before any numbered one.
		host.SetName(MakeUniqueName(RoutableObjectKind.RackHost, Path.GetFileNameWithoutExtension(rackFile), count + 1, false));
		host.LoadRack(rackFile);
		if (range.HasValue)
			host.SetKeyRange(range.Value);
		data.objects.Add(host);
		host.InitializeDefaults();
		PasteConnections(data, host, true, true);
		PasteObjects(data, -1);
		return host.GetRack();
	}

	/// <summary>
	/// Matches a host whose rack file has the same name as the other host's file, or any nested
	/// rack that contains it.
	/// </summary>
	public bool ContainsRack(RackHost2 rack)
	{
		foreach (var host in GetObjects().OfType<RackHost2>())
		{
			if (host.GetRackFile() != null && NameMatcher.NameEquals(host.GetRackFile(), rack.GetRackFile()))
				return true;
			if (host.ContainsRack(rack))
				return true;
		}
		return false;
	}

	public bool ContainsRack(AudioMidiRack rack)
	{
		foreach (var host in GetObjects().OfType<RackHost2>())
		{
			if (host.ContainsRack(rack))
				return true;
		}
		return false;
	}

	/// <summary>
	/// The linked rack host that loads the given rack file, or null.
	/// </summary>
	public RackHost2 FindItemForPlayer(string rackFile)
	{
		return GetObjects().OfType<RackHost2>().FirstOrDefault(x => x.GetRackFile() != null && x.GetRackFile() == rackFile);
	}

	/// <summary>
	/// Searches only loaded hosts, and none at all when embedded racks are not allowed; names are
	/// compared through NameMatcher.
	/// </summary>
	public RackHost2 FindEmbeddedRack(string name)
	{
		return GetEmbeddedRacks().FirstOrDefault(x => NameMatcher.NameEquals(x.GetRackFile(), name));
	}

	/// <summary>
	/// Unlike GetEmbeddedRacks, ignores AllowsEmbeddedRacks and whether the rack is loaded.
	/// </summary>
	public IEnumerable<RackHost2> GetActiveEmbeddedRacks()
	{
		return embeddedRacks.Where(x => x.IsRackActive());
	}

	public IEnumerable<RackHost2> GetEmbeddedRacks()
	{
		if (AllowsEmbeddedRacks())
			return embeddedRacks.Where(x => x.IsRackLoaded());
		return Enumerable.Empty<RackHost2>();
	}

	public ObservableList<RoutableObject> GetObjects()
	{
		return _allObjects;
	}

	/// <summary>
	/// Throws when an object of the same kind already has the exact name; the message includes the
	/// name and kind.
	/// </summary>
	public void ValidateUniqueName(RoutableObjectKind kind, string name)
	{
		if (FindObject(kind, name) != null)
			throw new InvalidOperationException(string.Format(StringDecoder.GetString2(1409935135), name, kind.ToString()));
	}

	/// <summary>
	/// The lookup key is exact; names differing only in case count as different objects.
	/// </summary>
	public RoutableObject FindObject(RoutableObjectKind kind, string name)
	{
		if (_objectNameLookup.TryGetValue(new Tuple<RoutableObjectKind, string>(kind, name), out var ro))
			return ro;
		return null;
	}

	public RoutableObject FindObjectById(int id)
	{
		return _allObjects.FirstOrDefault(x => x.UniqueId == id);
	}

	/// <summary>
	/// Two path forms. With the prefix marker, the first character is dropped and the rest is
	/// dot-separated unique ids walked through rack hosts: "3.7" finds host id 3, then id 7 inside
	/// its rack, which must be of the given kind. Otherwise the path is newline-separated host
	/// names ending in the object name.
	/// </summary>
	public RoutableObject FindObjectByPath(RoutableObjectKind kind, string path)
	{
		if (path.StartsWith(StringDecoder.GetString2(1410057067)))
		{
			var ids = path.Substring(1).Split('.', StringSplitOptions.None);
			RackDocument rack = this;
			for (int i = 0; i < ids.Length; i++)
			{
				// Any segment that is not a whole number, including an empty one, makes the lookup
				// return null.
				if (!int.TryParse(ids[i], out int id))
					return null;

				var ro = rack.FindObjectById(id);
				if (i == ids.Length - 1)
				{
					if (ro != null && ro.GetObjectKind() == kind)
						return ro;
					return null;
				}

				// Every segment except the last must name a rack host; anything else ends the walk
				// with null.
				var host = ro as RackHost2;
				if (host == null)
					return null;
				rack = host.GetRack();
			}
			return null;
		}

		var names = path.Split('\n', StringSplitOptions.None);
		RackDocument current = this;
		// Each name before the last must be a rack host in the current document; the last name is
		// looked up with the given kind.
		for (int i = 0; i < names.Length - 1; i++)
		{
			var host = current.FindObject(RoutableObjectKind.RackHost, names[i]) as RackHost2;
			if (host == null)
				return null;
			current = host.GetRack();
		}
		return current.FindObject(kind, names[names.Length - 1]);
	}

	/// <summary>
	/// Depth first: a document's own plugin hosts come before those of each nested rack, and hosts
	/// with no loaded rack are skipped.
	/// </summary>
	public List<PluginHost> CollectPlugins()
	{
		var plugins = new List<PluginHost>();
		Collect(this);
		return plugins;

		void Collect(RackDocument rack)
		{
			plugins.AddRange(rack.GetObjects().OfType<PluginHost>());
			EnumerableExtensions2.ForEachItem(rack.GetObjects().OfType<RackHost2>().Where(x => x.GetRack() != null), x => Collect(x.GetRack()));
		}
	}

	/// <summary>
	/// Yields other objects' wires whose target kind and name match the target; the target's own
	/// wires are skipped.
	/// </summary>
	public IEnumerable<RoutableObject2> EnumerateWiresFrom(RoutableObject target)
	{
		foreach (var ro in GetObjects())
		{
			if (ro == target)
				continue;

			foreach (var wire in ro.GetWires())
			{
				if (wire.GetTargetKind() == target.GetObjectKind() && wire.GetTargetName() == target.GetName())
					yield return wire;
			}
		}
	}

	public IEnumerable<RoutableObject2> EnumerateAllWires()
	{
		foreach (var ro in GetObjects())
		{
			foreach (var wire in ro.GetWires())
			{
				yield return wire;
			}
		}
	}

	public RackInputPorts GetMainInput()
	{
		return GetObjects().OfType<RackInputPorts>().FirstOrDefault();
	}

	public OutputPorts GetMainOutput()
	{
		return GetObjects().OfType<OutputPorts>().FirstOrDefault();
	}

	public TrackCollection GetBindingManager()
	{
		return _tracks;
	}

	/// <summary>
	/// The getter throws. Values read from this key are passed to the track collection as pending
	/// legacy items, before OnJsonLoaded calls MigrateLegacyData.
	/// </summary>
	[Json("bindings", Deprecated = true)]
	public IEnumerable<MidiBinding> JsonBindings3
	{
		get { throw new InvalidOperationException(); }
		set { _tracks.SetPendingLegacyItems(value); }
	}

	/// <summary>
	/// Clips are written from the track collection; on load they are staged as pending items on it.
	/// </summary>
	[Json("bindings4")]
	public IEnumerable<BindingSlot> JsonBindings
	{
		get { return _tracks.GetAllClips(); }
		set { _tracks.SetPendingItems(value); }
	}

	[Json("bindingGroups")]
	public IEnumerable<ConfigurableNode> JsonBindingGroups
	{
		get { return _tracks.GetTrackSequence(); }
		set { _tracks.ReplaceTracks(value); }
	}

	protected internal virtual IEnumerable<IAliasable> GetBindableItems()
	{
		yield break;
	}

	/// <summary>
	/// Yields nothing when the bindings feature is off. Otherwise: host-wide items first, then
	/// subclass items, then the blocks of objects and of wires, with null blocks skipped.
	/// </summary>
	IEnumerable<IAliasable> IBindableObjectProvider.BindableObjects()
	{
		if (!AppEnvironment.IsFormatEnabled(FeatureFlag.Bindings))
			yield break;

		foreach (var item in ((IBindableObjectProvider)AppHost.GetInstance()).BindableObjects())
			yield return item;

		foreach (var item in GetBindableItems())
			yield return item;

		foreach (var item in GetObjects().OfType<IBlockProvider>().Select(x => x.GetBlock()).Where(x => x != null))
			yield return item;

		foreach (var item in GetObjects().SelectMany(x => x.GetWires()).Cast<IBlockProvider>().Select(x => x.GetBlock()).Where(x => x != null))
			yield return item;
	}

	/// <summary>
	/// A null bindable is ignored; otherwise the tracks start the clips that match it.
	/// </summary>
	public void RegisterBindable(IAliasable bindable)
	{
		if (bindable != null)
			_tracks.StartClipsMatching(bindable);
	}

	private void RegisterBindable(RoutableObject ro)
	{
		RegisterBindable((ro as IBlockProvider)?.GetBlock());
	}

	public bool IsModified()
	{
		return _modified;
	}

	/// <summary>
	/// Logs and raises the event only when the flag was actually set.
	/// </summary>
	public void ClearModified()
	{
		if (_modified)
		{
			AppLogger.Log(StringDecoder.GetString2(1409935186), new object[] { GetWindowTitle() });
			_modified = false;
			modifiedChanged.Invoke();
		}
	}

	public virtual void MarkModified(bool significantChanges, ModifySource source)
	{
		// Do nothing while loading or disabled
		if (_disableMarkModified>0 || GetModifiedBehaviour() == 0)
			return;

		// Already modified?
		if (!_modified)
		{
			// Check if the change should be silently ignored
			switch (GetModifiedBehaviour())
			{
				// These cases decide only the step from unmodified to modified; once set, the flag
				// stays set until ClearModified.
				case ModifiedBehaviour.Never:
					return;

				case ModifiedBehaviour.SignificantChanges:
					// Under the default behaviour, sources whose enum value is below 3, and
					// changes made while a binding is dispatching, are ignored.
					if ((int)source < 3 || BindingPointBase.IsDispatching())
						return;
					break;

				case ModifiedBehaviour.AnyChangeExceptViaBindings:
					if (BindingPointBase.IsDispatching())
						return;
					break;

				case ModifiedBehaviour.Always:
					break;
			}

			// Mark as modified
			AppLogger.Log(StringDecoder.GetString2(1409935223), new object[] { GetWindowTitle(), source });
			_modified = true;
			modifiedChanged.Invoke();
		}
	}

	public bool IsInLoadScope()
	{
		return _disableMarkModified>0;
	}

	public IDisposable BeginLoadScope()
	{
		return new ModifiedSuspender(this);
	}

	public ModifiedBehaviour GetModifiedBehaviour()
	{
		return _modifiedBehaviour;
	}

	/// <summary>
	/// Setting the behaviour counts as a change itself. It switches to AnyChange for one call,
	/// which no case in MarkModified returns on, so the document is marked, and then stores the new
	/// value.
	/// </summary>
	public void SetModifiedBehaviour(ModifiedBehaviour value)
	{
		if (_modifiedBehaviour == value)
			return;

		_modifiedBehaviour = ModifiedBehaviour.AnyChange;
		MarkModified(true, ModifySource.ModifiedBehaviour);

		_modifiedBehaviour = value;
	}

	public string GetComments()
	{
		return _rackComments;
	}

	public bool GetAutoShowComments()
	{
		return _autoShowComments;
	}

	public void SetComments(string comments, bool autoShowComments)
	{
		GetUndoStack().Execute(new CommentsChange(this, comments, autoShowComments));
	}

	/// <summary>
	/// Called by the comments undo action in both directions, so undo and redo both mark the
	/// document modified.
	/// </summary>
	private void ApplyComments(string comments, bool autoShowComments)
	{
		_rackComments = comments;
		_autoShowComments = autoShowComments;
		MarkModified(false, ModifySource.RackComments);
	}

	public int GetViewIndex()
	{
		return _viewIndex;
	}

	/// <summary>
	/// The track collection is told the new index along with the stored value.
	/// </summary>
	public void SetViewIndex(int index)
	{
		_viewIndex = index;
		_tracks.SetDisplayIndex(index);
	}

	/// <summary>
	/// A custom name wins over the file path; both can be null.
	/// </summary>
	public string GetDisplayFilePath()
	{
		if (_customName != null)
			return _customName;
		return _filePath;
	}

	protected virtual void OnNameChanged()
	{
		nameChanged.Invoke();
	}

	public virtual void SetCustomName(string name)
	{
		_customName = name;
		RaiseNameChanged();
	}

	/// <summary>
	/// A custom name comes first, then the localized default for an unsaved song. A rack with no
	/// path gives null, because Path.GetFileNameWithoutExtension returns null for null.
	/// </summary>
	public virtual string GetName()
	{
		if (_customName != null)
			return _customName;
		if (_filePath == null && IsSong())
			return Localizer.Localize(StringDecoder.GetString2(1410044650), null);
		return Path.GetFileNameWithoutExtension(_filePath);
	}

	public void RaiseNameChanged()
	{
		OnNameChanged();
	}

	public virtual string GetDisplayName()
	{
		return GetName();
	}

	/// <summary>
	/// Unlike GetName, an empty path is treated like a missing one, and an unsaved rack gets its
	/// own localized default.
	/// </summary>
	public string GetTitle()
	{
		if (_customName != null)
			return _customName;

		if (string.IsNullOrEmpty(_filePath))
		{
			if (!IsSong())
				return Localizer.Localize(StringDecoder.GetString2(1409935248), null);
			return Localizer.Localize(StringDecoder.GetString2(1410044650), null);
		}
		return Path.GetFileNameWithoutExtension(_filePath);
	}

	/// <summary>
	/// Uses the file name when there is a path and GetName otherwise, formatted with a word that
	/// depends on whether this is a rack.
	/// </summary>
	public virtual string GetWindowTitle()
	{
		string strFile;

		// Get file name
		if (_filePath!=null)
			strFile = Path.GetFileNameWithoutExtension(_filePath);
		else
			strFile = GetName();

		return string.Format(StringDecoder.GetString2(1409934482), IsRackDocument() ? StringDecoder.GetString2(1410072476) : StringDecoder.GetString2(1410069293), strFile);
	}

	public string GetFilePath()
	{
		return _filePath;
	}

	public void SetFilePath(string filePath)
	{
		_filePath = filePath;
	}

	/// <summary>
	/// A rack with no path takes its parent rack's name, or a fixed default when that name is null.
	/// </summary>
	public string GetDocumentName()
	{
		if (_filePath == null)
		{
			if (IsSong())
				return StringDecoder.GetString2(1410044650);
			return ((AudioMidiRack)this).GetParentRack().GetName() ?? StringDecoder.GetString2(1410065984);
		}
		return Path.GetFileNameWithoutExtension(_filePath);
	}

	/// <summary>
	/// Off by default. Subclasses that return true have their last state remembered per file path
	/// between unload and load.
	/// </summary>
	protected virtual bool ShouldRememberState()
	{
		return false;
	}

	/// <summary>
	/// Racks and songs read separate wrap settings from the host.
	/// </summary>
	public bool WrapsAtEnd()
	{
		if (this is AudioMidiRack)
			return AppHost.GetInstance().WrapAtEndOfRackStates;
		return AppHost.GetInstance().WrapAtEndOfSongStates;
	}

	/// <summary>
	/// A missing key gives the default of T; a stored value of a different type throws
	/// InvalidCastException at the cast.
	/// </summary>
	public T GetCustomValue<T>(string key)
	{
		if (!_customValues.TryGetValue(key, out var value))
			return default(T);
		return (T)value;
	}

	public void SetCustomValue(string key, object value)
	{
		_customValues[key] = value;
	}

	public bool IsRoutingDiagramView()
	{
		return _viewAsRoutingDiagram;
	}

	public void SetRoutingDiagramView(bool value)
	{
		if (_viewAsRoutingDiagram != value)
		{
			_viewAsRoutingDiagram = value;
			routingDiagramChanged.Invoke();
		}
	}

	public bool GetShowPorts()
	{
		return _showPorts;
	}

	public void SetShowPorts(bool value)
	{
		_showPorts = value;
	}

	public bool GetUseSharedWiringLayout()
	{
		return _useSharedWiringLayout;
	}

	public void SetUseSharedWiringLayout(bool value)
	{
		if (_useSharedWiringLayout != value)
		{
			_useSharedWiringLayout = value;
			MarkModified(false, ModifySource.WiringLayout);
			wiringLayoutChanged.Invoke();
		}
	}

	public int GetCustomObjectCount()
	{
		return _customObjects.Count;
	}

	public void AddCustomObject(object obj)
	{
		_customObjects.Add(obj);
	}

	public void RemoveCustomObject(object obj)
	{
		_customObjects.Remove(obj);
	}

	/// <summary>
	/// The setter throws, so the dictionary can only be filled in place.
	/// </summary>
	[Json("viewState", KeepInstance = true)]
	public ValueDictionary ViewState
	{
		get { return _viewState; }
		set { throw new InvalidOperationException(); }
	}

	/// <summary>
	/// Nested calls only bump the depth; only the outermost call sends BeginUpdate to the objects.
	/// Begin, Begin, End, End sends one BeginUpdate and one EndUpdate to each object.
	/// </summary>
	public void BeginWiringBatch()
	{
		_wiringBatchDepth++;
		if (_wiringBatchDepth == 1)
		{
			foreach (var ro in GetObjects())
			{
				ro.BeginUpdate();
			}
		}
	}

	/// <summary>
	/// Calls must pair with BeginWiringBatch. The end event fires only when the outermost batch
	/// closes.
	/// </summary>
	public void EndWiringBatch()
	{
		_wiringBatchDepth--;
		if (_wiringBatchDepth == 0)
		{
			foreach (var ro in GetObjects())
			{
				ro.EndUpdate();
			}
		}

		if (_wiringBatchDepth == 0)
		{
			wiringBatchEnded.Invoke();
		}
	}

	/// <summary>
	/// The handler is static, so one subscriber hears view-mode changes from every document, with
	/// the document passed in.
	/// </summary>
	public void RaiseViewModeChanged(RackViewMode mode, SplitPanel panel)
	{
		if (viewModeChanged != null)
		{
			viewModeChanged(this, mode, panel);
		}
	}

	/// <summary>
	/// Any value outside the four named panels throws.
	/// </summary>
	public static string GetDisplayText(SplitPanel value)
	{
		switch (value)
		{
			case SplitPanel.Active:
				return Localizer.Localize(StringDecoder.GetString2(1409935283), null);

			case SplitPanel.Primary:
				return Localizer.Localize(StringDecoder.GetString2(1409935294), null);

			case SplitPanel.Secondary:
				return Localizer.Localize(StringDecoder.GetString2(1409935317), null);

			case SplitPanel.Any:
				return Localizer.Localize(StringDecoder.GetString2(1410065437), null);

			default:
				throw new ArgumentOutOfRangeException(nameof(value));
		}
	}

	public static string GetDisplayText(RackViewMode value)
	{
		switch (value)
		{
			case RackViewMode.Table:
				return Localizer.Localize(StringDecoder.GetString2(1409946744), null);

			case RackViewMode.Wiring:
				return Localizer.Localize(StringDecoder.GetString2(1409946756), null);

			case RackViewMode.Bindings:
				return Localizer.Localize(StringDecoder.GetString2(1409935350), null);

			case RackViewMode.Any:
				return Localizer.Localize(StringDecoder.GetString2(1410065437), null);

			default:
				throw new ArgumentOutOfRangeException(nameof(value));
		}
	}

	public bool IsRackDocument() => this is AudioMidiRack;

	public bool IsSong() => this is Song;

	public string GetInstanceId() => _guid;

	public virtual bool CanUndoChanges()
	{
		return true;
	}

	public virtual bool AllowsEmbeddedRacks()
	{
		return true;
	}

	/// <summary>
	/// Selecting the target clears every other toggle's selection; passing false clears all of
	/// them, including the target.
	/// </summary>
	public void SetSoloExclusive(IToggleable target, bool selected)
	{
		EnumerableExtensions2.ForEachItem(GetObjects().OfType<IToggleable>(), x => x.SetSelected(x == target && selected));
	}

	/// <summary>
	/// Only songs number their hosts, using each host's position in the full object list, not its
	/// rank among hosts.
	/// </summary>
	private void UpdateEmbeddedRackIndices()
	{
		if (this is Song)
		{
			for (int i = 0; i < _allObjects.Count; i++)
			{
				if (_allObjects[i] is RackHost2 host)
					host.SetSongIndex(i);
			}
		}
	}

	/// <summary>
	/// Objects and wires reset first. The link set is copied before the loop because RemoveLink
	/// changes it, and a link is removed only if it can close and is still present.
	/// </summary>
	public void ResetRoutingState()
	{
		foreach (var ro in GetObjects())
		{
			ro.ResetRouting();
		}
		foreach (var wire in EnumerateAllWires())
		{
			wire.ResetRouting();
		}
		foreach (var link in _links.ToList())
		{
			link.ResetRouting();
			if (link.CanClose() && _links.Contains(link))
				RemoveLink(link);
		}
	}

	/// <summary>
	/// Does nothing when the document is not running.
	/// </summary>
	public void RequestAudioUpdate()
	{
		if (_running)
			AppHost.GetInstance().UpdateAudioGraph();
	}

	internal void SetStateLockFlag(int index, bool locked)
	{
		stateLockChanges.Raise(index, locked);
	}

	internal bool IsRestoreInProgress()
	{
		return _restoring;
	}

	internal void SetRestoring(bool restoring)
	{
		_restoring = restoring;
	}

	/// <summary>
	/// Maps each bindable to its sequence value at one state id, so RestoreBindingSnapshot can
	/// write those values back.
	/// </summary>
	private sealed class BindingSnapshot
	{
		public long stateId;
		public Dictionary<ISourceBundle, object> values = new Dictionary<ISourceBundle, object>();
	}

	/// <summary>
	/// Holds the suppression counter up from construction until Dispose. The owner is set to null
	/// on the first Dispose, so disposing twice lowers the counter only once.
	/// </summary>
	private sealed class ModifiedSuspender : IDisposable
	{
		private RackDocument _owner;

		public ModifiedSuspender(RackDocument owner)
		{
			_owner = owner;
			_owner._disableMarkModified++;
		}

		public void Dispose()
		{
			if (_owner != null)
			{
				_owner._disableMarkModified--;
				_owner = null;
			}
		}
	}

	/// <summary>
	/// Saves the shared load directory and replaces it with the path's folder; Dispose puts the
	/// saved value back, so nested scopes restore in order.
	/// </summary>
	public sealed class DirectoryScope : IDisposable
	{
		private string _previous;

		public DirectoryScope(string path)
		{
			_previous = loadDirectory;
			loadDirectory = Path.GetDirectoryName(path);
		}

		public void Dispose()
		{
			loadDirectory = _previous;
		}
	}

	/// <summary>
	/// Takes the old comments and flag when the action is built, so undo restores the values from
	/// before the change.
	/// </summary>
	private sealed class CommentsChange : UndoableAction<RackDocument>
	{
		private string _oldComments;
		private bool _oldAutoShow;
		private string _newComments;
		private bool _newAutoShow;

		public CommentsChange(RackDocument rack, string comments, bool autoShow)
		{
			_oldComments = rack.GetComments();
			_oldAutoShow = rack.GetAutoShowComments();
			_newComments = comments;
			_newAutoShow = autoShow;
		}

		public override void Redo(RackDocument rack)
		{
			rack.ApplyComments(_newComments, _newAutoShow);
		}

		public override void Undo(RackDocument rack)
		{
			rack.ApplyComments(_oldComments, _oldAutoShow);
		}
	}
}
