/*
 * Hosts one of three lazily created views of a rack document (a route table, a wiring diagram and
 * a bindings editor) inside a frame, and turns menu and key commands into edits on that document.
 * SetViewMode swaps the content view. Around the swap it stores the outgoing view's state into the
 * attached view context and loads the incoming view's state, then fires updateTracker. SetDocument
 * keeps the document event subscriptions, the document's custom-object registration and each
 * created rack-aware view in step. The nested command handler reaches the document only through
 * this host. Most insert commands first call GetActiveView so that a routing view is showing
 * before objects are added.
 */
using Cantabile;
using Cantabile.Racks;
using System;
using System.IO;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class RackViewHost : FrameLayout, IProvideCommandTarget, IStreamProvider
{
	/// <summary>
	/// Invoked by OnDocumentChanged, which runs on document name or modified-flag changes and after
	/// every view mode switch.
	/// </summary>
	public PrioritizedEvent updateTracker = new PrioritizedEvent();
	JsonObjectMap _viewContext;
	RackDocument _document;
	RackViewModeBar _modeBar;
	/// <summary>
	/// Remembered routing mode, either Table or Wiring, seeded from the application preference;
	/// GetActiveView falls back to it and the toggle command flips it.
	/// </summary>
	RackViewMode _DefaultViewMode = AppHost.GetInstance().PreferRoutingDiagram ? RackViewMode.Wiring : RackViewMode.Table;
	/// <summary>
	/// Count acts as a "no mode yet" sentinel, so the first SetViewMode call never takes its early
	/// return.
	/// </summary>
	RackViewMode _currentViewMode = RackViewMode.Count;
	/// <summary>
	/// Indexed by (int)mode; a slot is filled the first time its mode is shown and then kept, so
	/// switching back reuses the same view.
	/// </summary>
	View[] _views = new View[3];

	public RackViewHost(RackDocument document, RackViewMode mode)
	{
		// Created before SetViewMode because SetViewMode ticks the matching mode on this bar.
		_modeBar = new RackViewModeBar(this);

		// Views built here get a null document because _document is still unset, and the
		// routing-diagram preference is not written to a document yet; SetDocument below passes
		// the document to the rack-aware views.
		SetViewMode(mode);
		_CommandDispatcher = new RackHost2(this);
		SetDocument(document);
	}

	public RackDocument GetCurrentRack()
	{
		return _document;
	}

	public void SetViewMode(RackViewMode mode)
	{
		// Already got?
		if (_currentViewMode == mode)
			return;

		// Create the view if required
		if (_views[(int)mode] == null)
		{
			_views[(int)mode] = mode switch
			{
				RackViewMode.Table => new RouteListProvider(_document),
				RackViewMode.Wiring => new DiagramView(_document),
				RackViewMode.Bindings => new BindingsView(_document),
				_ => null,
			};
		}

		// Detach from the view context
		if (_viewContext != null)
			DetachViewContext(_viewContext);

		// Set new mode
		_currentViewMode = mode;
		// The content swap sits between the detach and the re-attach, so the outgoing view's state
		// is written under its own mode's key and the incoming view's state is read under the new
		// mode's key.
		ContentView = _views[(int)mode];

		// Move focus
		ContentView.TakeFocus(false);

		// Re-attach the view context
		if (_viewContext != null)
			AttachViewContext(_viewContext);

		_modeBar.SetCheckedMode(mode);
		// Fires updateTracker so listeners refresh after every mode change, not only on document
		// edits.
		OnDocumentChanged();

		// Remember which rack view the user preferred
		if (mode == Cantabile.Racks.RackViewMode.Wiring || mode == Cantabile.Racks.RackViewMode.Table)
		{
			// Only routing modes are remembered, so the default can never be Bindings and
			// GetActiveView's fallback always shows a routing view.
			_DefaultViewMode = mode;
			if (_document != null)
				_document.SetRoutingDiagramView(mode == Cantabile.Racks.RackViewMode.Wiring);
		}
	}

	public RackViewMode GetViewMode()
	{
		return _currentViewMode;
	}

	// Attach to 'owning' view context
	public void AttachViewContext(JsonObjectMap context)
	{
		_viewContext = context;

		// Dispatches on the current mode, so it must run after ContentView has been set; the
		// Wiring view has no entry in the context.
		switch (_currentViewMode)
		{
			case RackViewMode.Table:
				_viewContext.UpdateTypedValue<RouteListProvider>(StringDecoder.GetString(1409939327), (RouteListProvider)ContentView);
				break;

			case RackViewMode.Bindings:
				_viewContext.UpdateTypedValue<BindingsView>(StringDecoder.GetString(1409939340), (BindingsView)ContentView);
				break;
		}
	}

	public void DetachViewContext(JsonObjectMap context)
	{
		// Also replaces the stored context with the one passed in before writing the current
		// view's state into it.
		this._viewContext = context;
		switch (_currentViewMode)
		{
			case RackViewMode.Table:
				_viewContext.SetTypedValue<RouteListProvider>(StringDecoder.GetString(1409939327), (RouteListProvider)ContentView);
				break;

			case RackViewMode.Bindings:
				_viewContext.SetTypedValue<BindingsView>(StringDecoder.GetString(1409939340), (BindingsView)ContentView);
				break;
		}
	}

	// Get the active view
	// (eg: The current view, or if not a rack view, the default view)
	public View GetActiveView()
	{
		// A Bindings mode, or the initial sentinel, is replaced by the remembered routing mode,
		// which changes what the user sees as a side effect.
		if (_currentViewMode != RackViewMode.Table && _currentViewMode != RackViewMode.Wiring)
			SetViewMode(_DefaultViewMode);		// Hacky but ensures non-empty

		return _views[(int)_currentViewMode];
	}

	public BindingsView GetBindingsView()
	{
		if (_currentViewMode != Cantabile.Racks.RackViewMode.Bindings)
			SetViewMode(Cantabile.Racks.RackViewMode.Bindings);
		// SetViewMode guarantees this slot is filled before the cast.
		return ((BindingsView)_views[(int)Cantabile.Racks.RackViewMode.Bindings]);
	}

	public View GetTrackerView()
	{
		return _modeBar;
	}

	protected override void OnRetireView()
	{
		// The null-conditional skips modes that were never shown.
		foreach (View view in _views)
			view?.RetireView();

		// Drops the event subscriptions and the custom-object registration, and resets each
		// rack-aware view's document to null.
		SetDocument(null);
	}

	public ICommandTarget GetCommandTarget(string command)
	{
		// The same dispatcher is returned for every command name.
		return _CommandDispatcher;
	}

	private void SetDocument(RackDocument document)
	{
		// Unsubscribe from old doc
		if (_document != null)
		{
			// Handlers are removed from the old document first, so it stops raising updates on
			// this host once it has been replaced.
			_document.nameChanged.RemoveAction(OnDocumentChanged);
			_document.modifiedChanged.RemoveAction(OnDocumentChanged);

			_document.RemoveCustomObject(this);
		}

		// Remember the document
		_document = document;
		// OfType skips empty slots and views that do not implement IRackAware.
		foreach (var rt in _views.OfType<IRackAware>())
			rt.SetDocument(document);

		// Subscribe to new doc
		if (_document != null)
		{
			_document.nameChanged.AddAction(OnDocumentChanged, 0);
			_document.modifiedChanged.AddAction(OnDocumentChanged, 0);

			_document.AddCustomObject(this);
		}
	}

	private void OnDocumentChanged()
	{
		updateTracker.Invoke();
	}

	public object InsertPluginFromFile(string filename, ValueRange? bandpass)
	{
		try
		{
			// The extension is taken from the path mapped by ChannelNaming.GetFilePath and
			// lowercased before the comparisons below.
			string ext = Path.GetExtension(ChannelNaming.GetFilePath(filename)).ToLower();

			// Plugin binary
			if (ext == StringDecoder.GetString(1409953068) || ext == StringDecoder.GetString(1409953063) || ext == StringDecoder.GetString(1410033839))
			{
				// The display name comes from the cache entry whose stored path equals the file
				// name; otherwise it is the file name without its extension.
				var info = AppHost.GetInstance().GetPluginCache().GetPlugins().FirstOrDefault(p => p.GetStoredPath() == filename);
				string name = info != null ? info.Name : Path.GetFileNameWithoutExtension(filename);

				var plugin = new PluginHost();
				plugin.SetPluginPath(filename);
				plugin.SetRunMode(RunMode.Running);
				plugin.SetName(_document.MakeUniquePluginName(name, plugin.PluginId));
				plugin.SetSelected(true);
				// The plugin is loaded before the error check, so a load failure becomes an
				// exception that the catch below reports.
				plugin.LoadPlugin();
				if (bandpass.HasValue)
					plugin.SetKeyRange(bandpass.Value);

				if (plugin.HasLoadError())
					throw new InvalidOperationException(plugin.GetLoadError());

				var data = new ProjectData();
				data.objects.Add(plugin);
				// The plugin is wrapped in ProjectData so that PasteConnections can wire it,
				// passing a flag that is true when the descriptor lists the Synth category.
				_document.PasteConnections(data, plugin, plugin.GetPluginDescriptor().GetCategories().Contains(PluginCategory.Synth), true);
				_document.PasteObjects(data, -1);
				return plugin;
			}

			// Raw plugin data, matched by checksum
			if (ext == StringDecoder.GetString(1409939360) || ext == StringDecoder.GetString(1409939373) || ext == StringDecoder.GetString(1409939386))
			{
				byte[] bytes = File.ReadAllBytes(filename);
				// The checksum is formatted into an id string and matched against cached plugin
				// ids ignoring case.
				uint pluginHash = ChannelNaming.ComputeChecksum(bytes);
				var info = AppHost.GetInstance().GetPluginCache().GetPlugins().FirstOrDefault(p => string.Compare(p.Id, string.Format(StringDecoder.GetString(1409939308), pluginHash), true) == 0);
				if (info == null)
					throw new InvalidOperationException(string.Format(Localizer.Translate(StringDecoder.GetString(1409939406), null), pluginHash));

				var plugin = new PluginHost();
				plugin.SetPluginPath(info.GetStoredPath());
				// The raw bytes are kept compressed as the plugin's data; no LoadPlugin call is
				// made on this path.
				plugin.PluginData = Deflate.Compress(bytes);
				plugin.SetRunMode(RunMode.Running);
				plugin.SetName(_document.MakeUniquePluginName(info.Name, plugin.PluginId));
				if (bandpass.HasValue)
					plugin.SetKeyRange(bandpass.Value);

				_document.InsertObject(-1, plugin);
				return plugin;
			}

			// Program state
			if (ext == StringDecoder.GetString(1409938973))
			{
				var state = Json.ParseFile<PluginHost.PluginProgramState>(filename, JsonOptions.None);
				var info = AppHost.GetInstance().GetPluginCache().GetPlugins().FirstOrDefault(p => string.Compare(p.Id, state.PluginId, true) == 0);
				if (info == null)
					throw new InvalidOperationException(string.Format(Localizer.Translate(StringDecoder.GetString(1409938997), null), state.PluginId));

				var plugin = new PluginHost();
				plugin.SetPluginPath(info.GetStoredPath());
				plugin.SetRunMode(RunMode.Running);
				plugin.SetName(_document.MakeUniquePluginName(info.Name, plugin.PluginId));
				if (bandpass.HasValue)
					plugin.SetKeyRange(bandpass.Value);

				// The plugin is inserted into the document before its program state is applied and
				// before state bindings are added.
				_document.InsertObject(-1, plugin);
				plugin.ApplyPluginProgramState(state);
				_document.AddStateBindings(plugin);
				return plugin;
			}

			// Bank state
			if (ext == StringDecoder.GetString(1409939073))
			{
				var bank = Json.ParseFile<PluginHost.BankState>(filename, JsonOptions.None);
				// The id is uppercased before the case-insensitive lookup, and that uppercased
				// value is what LoadBankState later receives.
				bank.PluginId = bank.PluginId.ToUpperInvariant();
				var info = AppHost.GetInstance().GetPluginCache().GetPlugins().FirstOrDefault(p => string.Compare(p.Id, bank.PluginId, true) == 0);
				if (info == null)
					throw new InvalidOperationException(string.Format(Localizer.Translate(StringDecoder.GetString(1409938997), null), bank.PluginId));

				var plugin = new PluginHost();
				plugin.SetPluginPath(info.GetStoredPath());
				plugin.SetRunMode(RunMode.Running);
				plugin.SetName(_document.MakeUniquePluginName(info.Name, plugin.PluginId));
				if (bandpass.HasValue)
					plugin.SetKeyRange(bandpass.Value);

				_document.InsertObject(-1, plugin);
				plugin.LoadBankState(bank);
				_document.AddStateBindings(plugin);
				return plugin;
			}
		}
		catch (Exception x)
		{
			// A failure in any branch is shown together with the file name, after which the method
			// returns null.
			MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409939092), null), filename), x);
		}

		// An unrecognised extension also ends here, returning null without showing any message.
		return null;
	}

	// Preview key strokes
	protected override void OnPreviewKey(Key key)
	{
		if (key.IsPress && key.KeyCode == KeyCode.Tab && key.Modifiers.HasFlag(KeyModifier.Control))
		{
			// Cycle view with ctrl-tab and  ctrl-shift-tab
			int dir = key.Modifiers.HasFlag(KeyModifier.Shift) ? -1 : 1;
			// Adding 3 keeps the dividend non-negative, because C# % keeps the sign of the
			// dividend; from index 0 with Shift, (0+3-1)%3 = 2, and from index 2 without Shift,
			// (2+3+1)%3 = 0.
			SetViewMode((RackViewMode)((((int)_currentViewMode) + 3 + dir) % 3));
		}

		// The key is always passed on to the base class, including after a Ctrl+Tab has been
		// handled.
		base.OnPreviewKey(key);
	}

	#region Undo/Redo

	[CommandState("edit.undo")]
	private CommandState _CommandStateEditUndo()
	{
		// Disabled when there is no document or nothing to undo; the redo handler below follows
		// the same rule.
		if (_document == null)
			return CommandState.Disabled;
		if (!_document.GetUndoStack().CanUndo())
			return CommandState.Disabled;

		return CommandState.Default;
	}

	[CommandState("edit.redo")]
	private CommandState _CommandStateEditRedo()
	{
		if (_document == null)
			return CommandState.Disabled;
		if (!_document.GetUndoStack().CanRedo())
			return CommandState.Disabled;

		return CommandState.Default;
	}

	[Command("edit.undo")]
	private void _CommandEditUndo()
	{
		_document.GetUndoStack().Undo();
	}

	[Command("edit.redo")]
	private void _CommandEditRedo()
	{
		_document.GetUndoStack().Redo();
	}

	[CommandText("edit.undo")]
	private string _CommandTextEditUndo()
	{
		// Returns null whenever undo is unavailable; otherwise the undo description is formatted
		// into a localized template.
		if (_document != null && _document.GetUndoStack().CanUndo())
			return string.Format(Localizer.Translate(StringDecoder.GetString(1409939131), null), _document.GetUndoStack().GetUndoDescription());
		return null;
	}

	[CommandText("edit.redo")]
	private string _CommandTextEditRedo()
	{
		if (_document != null && _document.GetUndoStack().CanRedo())
			return string.Format(Localizer.Translate(StringDecoder.GetString(1409939147), null), _document.GetUndoStack().GetRedoDescription());
		return null;
	}

	#endregion

	#region Add Rack/Plugin Menu Implementation

	[Command("insert.plugin")]
	private void _CommandInsertPlugin(string command, object data)
	{
		// Called only for its side effect of making sure a routing view is showing.
		GetActiveView();
		var dlg = new PluginSelectorDialog(AppHost.GetInstance().GetPluginCache());
		if (!dlg.DoModal())
			return;

		// Menu data that is not a ValueRange gives a null bandpass, so no key range is set on the
		// plugin.
		PluginHost inst = InsertPluginFromFile(dlg.GetSelectedFilePath(), data as ValueRange?) as PluginHost;
		if (inst != null && AppHost.GetInstance().AutoOpenPlugins)
			AppHost.GetInstance().OpenPluginEditor(inst, false, null, true);
	}
	#endregion

	#region Embedded Rack Insert Menu

	public void InsertRack(string rackName, ValueRange? bandpass)
	{
		if (_document == null)
			return;

		GetActiveView();
		// A rack name that already exists shows an error, and nothing is created.
		if (_document.FindEmbeddedRack(rackName) != null)
		{
			MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409939163), null));
			return;
		}

		// Comments are shown only when a rack was created, it asks for auto-show, and its comment
		// text is not empty.
		var result = _document.CreateEmbeddedRack(rackName, bandpass);

		// Display rack comments
		if (result != null && result.GetAutoShowComments() && !string.IsNullOrEmpty(result.GetComments()))
			MessageBox.Information(result.GetComments());
	}
	#endregion

	#region Add Rack/Plugin Commands

	#region Embedded Rack Menu Handlers

	[CommandState("insert.existingRack"), CommandState("insert.newRack")]
	private CommandState _CommandStateInsertRack()
	{
		if (_document == null)
			return CommandState.Disabled;
		// Rack insertion is enabled only for song documents.
		if (_document.IsSong())
			return CommandState.Enabled;

		return CommandState.Disabled;
	}

	[Command("insert.embeddedRack")]
	private void _CommandInsertEmbeddedRack(string command, object data)
	{
		GetActiveView();
		var rack = new AudioMidiRack();
		_document.AddEmbeddedRack(rack, data as ValueRange?);
	}

	[Command("insert.embeddedRackFromFile")]
	private void _CommandInsertEmbeddedRackFromFile(string command, object data)
	{
		// The file is chosen before GetActiveView runs, so cancelling the dialog leaves the
		// current view unchanged.
		string filename = BrowseRackFile();
		if (filename == null)
			return;

		GetActiveView();

		try
		{
			// Create blank rack
			var rack = new AudioMidiRack();

			// Load the file
			rack.LoadFile(filename, null);
			// but use the file name part of the name
			rack.SetCustomName(Path.GetFileNameWithoutExtension(filename));

			// Add it
			_document.AddEmbeddedRack(rack, data as ValueRange?);

			// Display rack comments
			if (rack.GetAutoShowComments() && !string.IsNullOrEmpty(rack.GetComments()))
				MessageBox.Information(rack.GetComments());
		}
		catch (Exception x)
		{
			// Any load or add failure is reported with the file name, and the document is left
			// with whatever AddEmbeddedRack already did.
			MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409935619), null), filename), x);
		}
	}

	[Command("insert.newRack")]
	private void _CommandInsertNewRackWithBandpass(string command, object data)
	{
		GetActiveView();
		NewRackDialog dlg = new NewRackDialog();
		if (!dlg.DoModal())
			return;

		try
		{
			// Create blank rack
			var doc = new AudioMidiRack();

			// Load the template if one was chosen
			if (dlg.GetSelectedItem() != null)
				doc.LoadFile(dlg.GetSelectedItem(), null);

			// Save and add it
			doc.SaveFile(dlg.GetFullPath(), true);
			// The rack is saved to the chosen path before insertion, so InsertRack's
			// duplicate-name check still applies after the file exists.
			InsertRack(dlg.GetFullPath(), data as ValueRange?);
		}
		catch (Exception x)
		{
			MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409935649), null), dlg.GetFullPath()), x);
		}
	}

	public static string BrowseRackFile()
	{
		var dlg = new FileDialog();
		dlg.LoadFileTypes =
			new string[] {
				Localizer.Translate(StringDecoder.GetString(1409946996), null),
				StringDecoder.GetString(1410052440)
			};
		// The dialog opens in the application's racks folder, and the method returns null if the
		// user cancels.
		dlg.Directory = AppHost.GetInstance().GetRacksFolder();
		if (!DialogHelpers.PromptForFile(dlg))
			return null;

		return dlg.FileName;
	}

	[Command("insert.existingRack")]
	private void _CommandInsertExistingRackWithBandpass(string command, object data)
	{
		GetActiveView();
		FolderChooserDialog dlg = new FolderChooserDialog();
		if (!dlg.DoModal())
			return;
		InsertRack(dlg.GetSelectedFolder(), data as ValueRange?);
	}

	[Command("insert.mediaPlayer")]
	private void _CommandInsertMediaPlayer(string command, object data)
	{
		GetActiveView();

		MediaPlayerRack mp = new MediaPlayerRack();
		// The name is made unique among media players through MakeUniqueName.
		mp.SetName(_document.MakeUniqueName(RoutableObjectKind.MediaPlayer, StringDecoder.GetString(1410059942), 1, true));
		mp.AddDefaultPorts();

		ValueRange? bandpass = data as ValueRange?;
		if (bandpass.HasValue)
			mp.SetKeyRange(bandpass.Value);

		var port_name = mp.GetAudioPortNames(false).FirstOrDefault();
		if (port_name != null)
		{
			// SingleOrDefault yields null when the document has no OutputPorts object and throws
			// when it has more than one.
			var audio_out = _document.GetObjects().OfType<OutputPorts>().SingleOrDefault();
			var port_desc = AppHost.GetInstance().GetAudioOutputPorts().FirstOrDefault(x => x.Default);

			if (port_desc != null && audio_out != null)
			{
				var wire = new AudioRouteObject();
				wire.SetSourcePort(port_name);
				wire.SetTarget(audio_out.GetObjectKind(), audio_out.GetName(), port_desc.GetName());
				// The route to the default audio output is attached to the media player before
				// insertion; if there is no audio port, no output object or no default port, no
				// route is added.
				mp.GetRoutes().Add(wire);
			}
		}

		_document.InsertObject(-1, mp);
	}

	[Command("insert.Binding")]
	private void _CommandInsertBinding()
	{
		GetBindingsView().AddBinding();
	}

	[Command("insert.LearnBinding")]
	private void _CommandInsertLearnBinding()
	{
		GetBindingsView().RefreshFromServer();
	}
	#endregion

	#region Control Widget key binding command handlers

	static LoadMode GetLoadModeFromCommand(string command)
	{
		// A command whose name ends with the decoded suffix loads instantly; any other name loads
		// delayed, so each pair of command attributes shares one handler.
		if (command.EndsWith(StringDecoder.GetString(1410069488)))
			return LoadMode.Instant;
		else
			return LoadMode.Delayed;
	}

	[Command("control.nextState"), Command("control.nextStateInstant")]
	void _CommandControlNextState(string command)
	{
		if (_document == null)
			return;
		// Steps one state forward, wrapping past the end only when the document's WrapsAtEnd
		// setting allows it.
		_document.LoadAdjacentState(1, GetLoadModeFromCommand(command), _document.WrapsAtEnd(), null);
	}

	[Command("control.previousState"), Command("control.previousStateInstant")]
	void _CommandControlPreviousState(string command)
	{
		if (_document == null)
			return;
		_document.LoadAdjacentState(-1, GetLoadModeFromCommand(command), _document.WrapsAtEnd(), null);
	}

	[Command("control.firstState"), Command("control.firstStateInstant")]
	void _CommandControlFirstState(string command)
	{
		if (_document != null)
			_document.LoadFirstState(GetLoadModeFromCommand(command), null);
	}

	[Command("control.lastState"), Command("control.lastStateInstant")]
	void _CommandControlLastState(string command)
	{
		if (_document != null)
			_document.LoadLastState(GetLoadModeFromCommand(command), null);
	}

	#endregion

	RackDocument IStreamProvider.GetStream()
	{
		return _document;
	}

	#region Trim Rack Handler

	[Command("edit.trimRackOfUnusedPluginPorts")]
	public void TrimUnusedPluginPorts()
	{
		// Get list of plugins and their configs
		var inst_data = RouteCollector.CollectFilteredRoutes(_document, x => true);

		// When nothing is collected, an informational message is shown and the selection dialog is
		// not opened.
		if (inst_data.Count == 0)
		{
			MessageBox.Show(Localizer.Translate(StringDecoder.GetString(1409935691), null), MessageBox.Button.Ok, MessageBox.Icon.Information);
			return;
		}

		var dlg = new ItemSelectionDialog(_document, inst_data);
		dlg.DoModal();
	}

	#endregion

	#region View Mode Commands

	// Toggle between wiring and flat diagrams
	[Command("view.routingViewWiring")]
	private void _CommandViewRoutingViewWiring()
	{
		SetViewMode(RackViewMode.Wiring);
	}

	[Command("view.routingViewTable")]
	private void _CommandViewRoutingViewTable()
	{
		SetViewMode(RackViewMode.Table);
	}

	[Command("view.Bindings")]
	private void _CommandViewBindings()
	{
		// GetBindingsView switches to the bindings mode first, so focus lands on a visible view.
		GetBindingsView().TakeFocus(true);
	}

	// The routing view: the preferred routing mode when the bindings show.
	[Command("view.Main")]
	private void _CommandViewMain()
	{
		// When the bindings view is showing, this switches back to the remembered routing mode
		// before focusing.
		GetActiveView().TakeFocus(true);
	}

	[CommandState("view.routingViewTable")]
	private CommandState _CommandStateViewRoutingViewTable()
	{
		return GetViewMode() == RackViewMode.Table ? CommandState.Ticked : CommandState.Enabled;
	}

	[CommandState("view.routingViewWiring")]
	private CommandState _CommandStateViewRoutingViewWiring()
	{
		return GetViewMode() == RackViewMode.Wiring ? CommandState.Ticked : CommandState.Enabled;
	}

	[CommandState("view.Bindings")]
	private CommandState _CommandStateViewBindings()
	{
		return GetViewMode() == RackViewMode.Bindings ? CommandState.Ticked : CommandState.Enabled;
	}

	[Command("view.toggleRoutingView")]
	private void _CommandViewToggleRoutingView()
	{
		// The choice is based on the remembered routing mode, not the current mode; from Bindings
		// with Wiring remembered, this selects Table.
		SetViewMode(_DefaultViewMode != RackViewMode.Table ? RackViewMode.Table : RackViewMode.Wiring);
	}
	#endregion

	#endregion

	public void AddRackItem(RoutableObject2 item)
	{
		// GetActiveView ensures a Table or Wiring view is showing before the cast.
		var view = ((IRackItemHost)GetActiveView());
		view.AddConnectionView(item);
	}

	public void AddPluginInstance(RoutableObject obj)
	{
		var view = ((IRackItemHost)GetActiveView());
		view.AddObjectView(obj);
	}

	#region ICommandTarget for receiving doc commands from owning window

	private CommandDispatcher _CommandDispatcher;
	/// <summary>
	/// Adapter that lets the shared file-command logic read and replace this host's document and
	/// find its enclosing SplitRackView.
	/// </summary>
	private sealed class RackHost2 : FileCommandHandler
	{
		RackViewHost _this;

		public RackHost2(RackViewHost view) : base(view)
		{
			this._this = view;
		}

		protected override RackDocument GetDocument()
		{
			return _this._document;
		}

		protected override void SetDocument(RackDocument value)
		{
			// Routed through the host so that the event subscriptions and the views follow the new
			// document.
			_this.SetDocument(value);
		}

		protected override SplitRackView GetWorkspace()
		{
			// Resolves to the nearest enclosing SplitRackView in the view hierarchy.
			return _this.SuperviewOfType<SplitRackView>();
		}
	}

	#endregion
}
