/*
 * Song document that owns a metronome, an optional recorder, onscreen keyboard state, show notes,
 * named text documents and its own input and output gains. A MappingSelection router tracks every
 * editable item: the constructor registers the built-in ones, and the object add and remove hooks
 * keep it in step with the song's objects. Activation pushes the song's gains to the host's master
 * levels and opens a notes batch, which deactivation closes. Loading and writing hooks bracket the
 * notes' visibility and the router's name override, and unloading releases rack documents
 * reachable from this song's racks that it no longer embeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Racks;
using Topten.JsonKit;

public sealed class Song : RackDocument
{
	MappingSelection _router;
	TimeSignatureSync? _recorder;
	Metronome2 _metronome;

	[JsonAttribute("onscreenKeyboardState", KeepInstance = true)]
	OnscreenKeyboardState _onscreenKeyboardState;

	bool _isActive;

	[JsonAttribute("showNotes", KeepInstance = true)]
	INoteList _showNotes;

	public static Action? afterLoadAction;

	[JsonAttribute("documents")]
	Dictionary<string, string> _documents = new Dictionary<string, string>();
	public PrioritizedEvent DocumentChanges = new PrioritizedEvent();
	public PriorityEvent<string> DocumentKeys = new PriorityEvent<string>();

	[JsonAttribute("inputGain")]
	float _inputGain = 1.0f;

	[JsonAttribute("outputGain")]
	float _outputGain = 1.0f;

	public PrioritizedEvent InputGainChanges = new PrioritizedEvent();
	public PrioritizedEvent OutputGainChanges = new PrioritizedEvent();

	public Song()
	{
		// The router is created before the load scope because the metronome, built next, is
		// registered with it at once.
		_router = new MappingSelection(this);

		using (BeginLoadScope())
		{
			// Add the metronome
			_metronome = new Metronome2(this);
			_router.RegisterItem(_metronome);
			// The metronome is the router's default item, but no item starts active.
			_router.SetDefaultItem(_metronome);
			_router.SetActiveItem(null);

			if (AppEnvironment.IsFormatEnabled(FeatureFlag.MidiListModule))
			{
				// The recorder exists only when this feature flag is on, so it can be null;
				// GetRecorder and EnumerateAudioNodes allow for that.
				_recorder = new TimeSignatureSync(this);
				_router.RegisterItem(_recorder);
			}

			_onscreenKeyboardState = new OnscreenKeyboardState(this);

			_showNotes = new INoteList(this);
			_showNotes.SetCommandHistory(GetUndoStack());

			SetViewIndex(0);
		}
	}

	// Additional objects that should be bound
	internal override IEnumerable<ISourceBundle> GetExtraBindables()
	{
		yield return _metronome;
		yield return _onscreenKeyboardState;

		foreach (var note in _showNotes)
			yield return note;
	}

	public MappingSelection GetRouter() => _router;

	[JsonAttribute("metronome", KeepInstance = true)]
	public Metronome2 Metronome
	{
		get => _metronome;
		// Assigning a new metronome throws, so the instance created in the constructor, already
		// registered with the router, stays in place.
		set => throw new InvalidOperationException();
	}

	public TimeSignatureSync? GetRecorder() => _recorder;

	public IEnumerable<IEditableItem> EnumerateAudioNodes()
	{
		// The metronome always comes first, then the recorder if present, then editable items
		// among the song's objects in their order.
		yield return _metronome;

		if (_recorder != null)
			yield return _recorder;

		foreach (var item in GetObjects().OfType<IEditableItem>())
			yield return item;
	}

	public OnscreenKeyboardState GetKeyboardState() => _onscreenKeyboardState;

	protected internal override void OnObjectAdded(int index, RoutableObject obj)
	{
		var item = obj as IEditableItem;
		// Items are registered before the base hook runs, and in OnObjectRemoved unregistered only
		// after it, so the router knows an item for as long as the base class does.
		if (item != null)
			_router.RegisterItem(item);
		base.OnObjectAdded(index, obj);
	}

	protected internal override void OnObjectRemoved(int index, RoutableObject obj)
	{
		base.OnObjectRemoved(index, obj);
		var item = obj as IEditableItem;
		if (item != null)
			_router.UnregisterItem(item);
	}

	public override void ClearStates()
	{
		GetNotes().Clear();
		base.ClearStates();
	}

	/// <summary>
	/// Position is 1-based: a current state at index 2 of the state list gives "3"; with no current
	/// state the text is empty.
	/// </summary>
	public string GetSongPositionText() => GetCurrentState() == null ? String.Empty : (GetStateList().IndexOf(GetCurrentState()) + 1).ToString();
	public string GetSongCountText() => GetStateList().Count.ToString();

	public bool IsActive2() => _isActive;

	protected internal override void OnBeforeActivate()
	{
		_isActive = true;
		AppHost.GetInstance().SetMasterOutputGain(GetOutputGain());
		AppHost.GetInstance().SetMasterInputGain(GetInputGain());
		// Paired with EndBatch in OnBeforeDeactivate.
		_showNotes.BeginBatch();
		base.OnBeforeActivate();
	}

	internal void DisableChildren()
	{
		foreach (RackHost2 rack in embeddedRacks)
		{
			rack.SetEnabled(false);
		}
	}

	protected internal override void OnBeforeDeactivate()
	{
		_showNotes.EndBatch();
		base.OnBeforeDeactivate();
	}

	protected internal override void OnAfterDeactivate()
	{
		_isActive = false;
		base.OnAfterDeactivate();
	}

	static void CollectRackIds(RackDocument? document, List<string> rackIds)
	{
		if (document == null)
			return;

		foreach (RackHost2 rack in document.GetEmbeddedRacks())
		{
			// A rack id already in the list is skipped and not descended into again, so a rack
			// reached by more than one path is collected once.
			if (!rackIds.Contains(rack.GetId()))
			{
				rackIds.Add(rack.GetId());
				CollectRackIds(rack.GetRack(), rackIds);
			}
		}
	}

	/// <summary>
	/// A rack linked from a file that this song no longer embeds is released from the session's
	/// documents.
	/// </summary>
	void RemoveRack(string id, ValueContext context)
	{
		NameMatcher session = AppHost.GetInstance().GetSession();
		session.ReleaseItem(session.GetEntry<RackDocument>(id), context);
	}

	protected internal override void OnAfterUnload()
	{
		base.OnAfterUnload();

		var ids = new List<string>();
		CollectRackIds(this, ids);
		// The ids come from racks at every nesting depth; only those FindEmbeddedRack does not
		// find are released from the session.
		foreach (var id in ids.Where(x => FindEmbeddedRack(x) == null))
		{
			RemoveRack(id, null);
		}

		GetUndoStack().Clear();
		ClearModified();
	}

	protected internal override void OnBeforeWrite()
	{
		base.OnBeforeWrite();
		_showNotes.ShowAllItems();
	}

	protected internal override void OnBeforeLoad()
	{
		base.OnBeforeLoad();
		_router.SetNameOverrideEnabled(true);
	}

	protected internal override void OnAfterLoad()
	{
		_router.SetNameOverrideEnabled(false);
		_showNotes.HideAllItems();
		// A NaN gain on the main input or output leaves the stored gain unchanged.
		if (!float.IsNaN(GetMainInput().InputGain))
			_inputGain = GetMainInput().InputGain;
		if (!float.IsNaN(GetMainOutput().outputGain))
			_outputGain = GetMainOutput().outputGain;
		base.OnAfterLoad();
	}

	public void SetChildrenRunning(bool running)
	{
		// Rack hosts with no loaded rack are skipped.
		foreach (var rack in GetObjects().OfType<RackHost2>().Where(x => x.GetRack() != null))
		{
			if (running)
				rack.GetRack().BeginProcessing();
			else
				rack.GetRack().EndProcessing();
		}
	}

	[JsonAttribute("markdownNotes", Deprecated = true)]
	string _markdownNotes
	{
		set
		{
			// Only a setter exists, for reading older files; Dictionary.Add throws if a "default"
			// document is already present.
			_documents.Add("default", value);
		}
	}

	public string? GetDocument(string id)
	{
		if (_documents.TryGetValue(id, out var doc))
			return doc;
		else
			return null;
	}

	public void SetDocument(string id, string? doc)
	{
		bool changed = false;
		if (doc == null)
		{
			if (_documents.ContainsKey(id))
			{
				_documents.Remove(id);
				changed = true;
			}
		}
		else
		{
			if (!_documents.ContainsKey(id))
				changed = true;
			_documents[id] = doc;
		}

		// DocumentChanges fires only when an id is added or removed, not when an existing text is
		// replaced; DocumentKeys fires on every call, and the song is marked modified even when
		// nothing changed.
		if (changed)
		{
			DocumentChanges.Invoke();
		}
		DocumentKeys.Raise(id);

		MarkModified(false, ModifySource.ShowNotesDocuments);
	}

	public IEnumerable<string> GetDocumentNames()
	{
		return _documents.Keys;
	}

	public INoteList GetNotes() => _showNotes;

	public float GetInputGain() => _inputGain;
	public void SetInputGain(float value)
	{
		// An unchanged value returns early, so no event fires and the song is not marked modified.
		if (_inputGain == value)
			return;

		_inputGain = value;
		// The master level follows only while this song is the host's current song; otherwise the
		// value is just stored until OnBeforeActivate applies it.
		if (AppHost.GetInstance().GetCurrentSong() == this)
			AppHost.GetInstance().SetMasterInputGain(_inputGain);

		InputGainChanges.Invoke();

		MarkModified(false, ModifySource.SongInputGain);
	}

	public float GetOutputGain() => _outputGain;
	public void SetOutputGain(float value)
	{
		if (_outputGain == value)
			return;

		_outputGain = value;
		if (AppHost.GetInstance().GetCurrentSong() == this)
			AppHost.GetInstance().SetMasterOutputGain(_outputGain);

		OutputGainChanges?.Invoke();

		MarkModified(false, ModifySource.SongOutputGain);
	}

	public override void RefreshAfterStateChange()
	{
		AppHost.GetInstance().GetMidiEventDispatcher().Refresh();
		base.RefreshAfterStateChange();
	}

	protected internal override void OnStartProcessing()
	{
		_router.AttachAll();
		_metronome.RefreshEngineSettings();
	}

	protected internal override void OnPlayStopping()
	{
		AppHost.GetInstance().GetMidiEventDispatcher().SetOwner(null);
		_metronome.OnStateLoaded();
		_router.DetachAll();
	}
}
