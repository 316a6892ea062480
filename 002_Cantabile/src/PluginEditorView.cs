/*
 * Hosts one plugin's editor inside a panel. It works in one of two modes. In editor mode the
 * plugin's native window sits inside a scroll view, and sizes are converted between logical view
 * units and the physical pixels the plugin uses. In list mode the view shows a virtual list of
 * parameter rows. The constructor builds the options menu, footer and header, then subscribes to
 * plugin parameter changes and host signals; Unbind removes those same subscriptions and clears
 * the host. Attribute-tagged methods are reached through the CommandDispatcher. Parameter change
 * events are gathered into posted callbacks that scroll the list and build the recent-parameter
 * list that CreateParameterBinding hands to the learn dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.GuiKit.Interop;
using Topten.JsonKit;

public sealed class PluginEditorView : LinearLayout, PluginInstance.IEditorObserver, IVirtualListProvider, IProvideCommandTarget
{
	/// <summary>
	/// Set once in the constructor, from nativeHandle?.HasPending(), or true when there is no
	/// handle; ApplyLayoutSize does nothing while this is false.
	/// </summary>
	private bool resizeEnabled;
	/// <summary>
	/// True only for the duration of nativeHandle.SetPosition in ApplyLayoutSize, so SetPluginSize
	/// ignores size callbacks that arrive during that call.
	/// </summary>
	private bool resizing;
	/// <summary>
	/// Set by CreatePluginView. Until then, SetPluginSize only records the requested size in
	/// pendingSize.
	/// </summary>
	private bool pluginViewCreated;
	/// <summary>
	/// The host the keyboard filter was registered on, kept so OnHostDetached revokes it from that
	/// same host.
	/// </summary>
	private ViewHost? trackedHost;
	/// <summary>
	/// Physical size asked for before the plugin view existed; CreatePluginView uses it in place of
	/// sampling the handle.
	/// </summary>
	private NativeHandle.Point2? pendingSize;
	private Button editorToggleButton;
	private View editorToggleSpacer;
	private Button nextProgramButton;
	private Button previousProgramButton;
	/// <summary>
	/// -1 means no program has been picked yet, so LoadFromProgram starts the picker at the host's
	/// selected program.
	/// </summary>
	private int lastPickedProgram = -1;
	/// <summary>
	/// Consecutive changes to the same parameter are recorded only once, so a burst on one control
	/// does not repeat the recent-changes work.
	/// </summary>
	private ValueCell? lastChangedParameter;
	/// <summary>
	/// Clock tick of the recorded change for each parameter; UpdateRecentChanges drops entries
	/// older than 5000 ticks.
	/// </summary>
	private Dictionary<ValueCell, uint> recentChanges = new Dictionary<ValueCell, uint>();
	/// <summary>
	/// Guards against posting more than one UpdateRecentChanges callback at a time.
	/// </summary>
	private bool recentChangesPending;
	/// <summary>
	/// Parameters whose rows were off screen when they changed, scrolled to together in a single
	/// posted callback.
	/// </summary>
	private HashSet<ValueCell> pendingScrollParameters = new HashSet<ValueCell>();
	/// <summary>
	/// True while that scroll callback is queued; later changes only add to the set.
	/// </summary>
	private bool scrollPending;
	private IPanelController panel;
	private PluginHost? host;
	private NativeHandle? nativeHandle;
	/// <summary>
	/// Last physical size applied to the native view, in plugin pixels. ApplyLayoutSize and
	/// OnMorphChanged both read it.
	/// </summary>
	private NativeHandle.Point2 currentSize;
	private NativeView? nativeView;
	/// <summary>
	/// Calls nativeHandle.Flush at 60 Hz once the plugin view exists; disposed in Unbind.
	/// </summary>
	private Timer? flushTimer;
	private View header;
	private View footer;
	private ScrollView scrollView;
	private VirtualList? parameterList;
	/// <summary>
	/// Final mode after the constructor's fallback. It decides between the list and the native
	/// view, and which observer slot this view occupies.
	/// </summary>
	private bool listMode;
	/// <summary>
	/// Paths returned by the plugin's GetSearchPaths, offered by ShowBankList when the plugin
	/// itself has one or no entries.
	/// </summary>
	private string[] bankFiles;
	private Button programButton;
	private Button lockButton;
	private Button bankButton;
	private TriStateCheckButton selectButton;
	private Button bypassButton;
	private GainSlider gainSlider;
	private GainSlider morphSlider;
	private Button morphAButton;
	private Button morphBButton;
	private Button randomizeButton;
	private Button constrainButton;
	private KnobControl randomizeAmountKnob;
	private Button menuButton;
	private CommandDispatcher commandDispatcher;
	private Menu optionsMenu;
	/// <summary>
	/// Tracks whether the morph position is exactly 0 or 1, so OnMorphPositionChanged reloads the
	/// list only when that changes.
	/// </summary>
	private bool morphAtExtreme;
	/// <summary>
	/// Extension proposed in the export-program dialog; replaced by the extension of the last
	/// export that succeeded.
	/// </summary>
	private string lastProgramExtension = StringDecoder.GetString(1409950122);
	/// <summary>
	/// Extension proposed in the export-bank dialog, updated the same way.
	/// </summary>
	private string lastBankExtension = StringDecoder.GetString(1409950147);
	private bool hasFocus;
	/// <summary>
	/// Newest-first keys of recently changed parameters, passed as the routing table to the binding
	/// dialog.
	/// </summary>
	private KeyedValues? recentParameterValues;

	/// <summary>
	/// The listMode argument may be changed to true here when the plugin gives no editor window.
	/// The field is assigned only after that fallback, and the later branches use the updated
	/// argument.
	/// </summary>
	public PluginEditorView(IPanelController panel, PluginHost host, bool listMode) : base(Orientation.Vertical)
	{
		this.panel = panel;
		this.host = host;
		if (!listMode)
		{
			// Records whether the panel is visible at creation in the host's UI settings;
			// list-mode views skip this.
			host.UISettings[StringDecoder.GetString(1409950167)] = this.panel.IsVisible();
		}
		// Seeds morphAtExtreme so the first OnMorphPositionChanged compares against the real
		// starting state.
		morphAtExtreme = this.host.GetMorphPosition() == 0f || this.host.GetMorphPosition() == 1f;
		if (!listMode)
		{
			// Tells the current primary observer it is inactive before this view claims the editor
			// window and the primary slot.
			host.GetPluginInstance()?.GetPrimaryObserver()?.OnActiveChanged(false);
			nativeHandle = host.GetPluginInstance().GetEditorWindow();
			// No editor window means nothing to embed, so the view falls back to the parameter
			// list.
			if (nativeHandle == null)
				listMode = true;
		}
		// With no handle the coalesced value is true, so list mode always has resize enabled.
		SetResizeEnabled(nativeHandle?.HasPending() ?? true);
		this.listMode = listMode;
		commandDispatcher = new CommandDispatcher(this);
		bankFiles = this.host.GetPluginInstance().GetSearchPaths();

		// Each item pairs a translated label with a command id that the dispatcher routes to the
		// attributed methods. One label depends on listMode, and the item hidden when the panel is
		// visible depends on panel state at construction.
		optionsMenu = new Menu(null)
		{
			InitItems =
			[
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950185), null), StringDecoder.GetString(1409949704)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409949734), null), StringDecoder.GetString(1409949757)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409949788), null), StringDecoder.GetString(1409949814)),
				new MenuSeparator(),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409949840), null), StringDecoder.GetString(1409949871)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409949902), null), StringDecoder.GetString(1409949927)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950464), null), StringDecoder.GetString(1409950491)),
				new MenuSeparator(),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950523), null), StringDecoder.GetString(1409994460)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950551), null), StringDecoder.GetString(1410057368)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950571), null), StringDecoder.GetString(1410059400)),
				new MenuSeparator(),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950590), null), StringDecoder.GetString(1409953131)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950614), null), StringDecoder.GetString(1409953160)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950634), null), StringDecoder.GetString(1409953205)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950652), null), StringDecoder.GetString(1409952776)),
				new MenuSeparator(),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950673), null), StringDecoder.GetString(1410055968)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950705), null), StringDecoder.GetString(1409950226)),
				new MenuSeparator(),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950257), null), StringDecoder.GetString(1409950295)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950322), null), StringDecoder.GetString(1409952856)),
				new MenuSeparator(),
				new MenuItem(this.listMode ? Localizer.Translate(StringDecoder.GetString(1409950364), null) : Localizer.Translate(StringDecoder.GetString(1409950337), null), StringDecoder.GetString(1409952891)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950395), null), StringDecoder.GetString(1409950405)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409950435), null), StringDecoder.GetString(1409950451)) { Hidden = this.panel.IsVisible() },
				new MenuSeparator(),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409973043), null), StringDecoder.GetString(1409952821)),
			]
		};
		// Lets CommandAuth adjust the menu before it is shown.
		CommandAuth.FilterMenu(optionsMenu);

		// The footer has to be built before the header, because CreateHeader calls
		// UpdateRandomizeState, which reads the knob and constrain button that CreateFooter
		// creates.
		footer = CreateFooter();
		header = CreateHeader();
		// Every parameter change goes through OnParameterChanged, in both modes; Unbind removes
		// the handler.
		this.host.GetPluginInstance().AddParameterChanged(OnParameterChanged);

		Width = AutoSize.FillParent;
		Height = AutoSize.FillParent;
		ThemeClass = StringDecoder.GetString(1409950991);

		if (listMode)
		{
			// A plugin close event reloads the list data, because parameter rows are bound to the
			// plugin's parameter objects.
			this.host.GetPluginInstance().AddClosed(OnPluginReloaded);
			InitSubViews =
			[
				header,
				footer,
				scrollView = new ScrollView()
				{
					MinHeight = 0,
					ContentView = parameterList = new VirtualList()
					{
						Width = AutoSize.FillParent,
						Height = AutoSize.FillParent,
						ListLayout = new VirtualListVerticalLayout() { FixedItemHeight = 25 },
						ContentInsets = new EdgeInsets(5),
						MaxMeasuredHeight = 320,
					},
				},
			];
			// This view supplies the row count and row views for the list.
			parameterList.Provider = this;
			this.host.GetPluginInstance().SetSecondaryObserver(this);
		}
		else
		{
			// Resizes started by the plugin arrive at OnNativeSizeChanged.
			nativeHandle!.PositionChanged = OnNativeSizeChanged;

			var contentHost = new CenteredContentHost();
			// 320x160 is only a starting size; SetPluginSize replaces it with the plugin's real
			// size once the view is created.
			contentHost.SetContent(nativeView = new PluginNativeView()
			{
				Width = 320,
				Height = 160,
				TakesFocus = true,
				BackgroundColor = Color.Yellow,
			});

			// UseMinSizeAsContentSize lets the scroll view scroll a plugin window larger than the
			// panel rather than shrinking it.
			InitSubViews =
			[
				header,
				footer,
				scrollView = new ScrollView()
				{
					MinWidth = 0,
					MinHeight = 0,
					Width = AutoSize.FillParent,
					Height = AutoSize.FillParent,
					UseMinSizeAsContentSize = true,
					KeepFocusVisible = false,
					ContentView = contentHost,
				},
			];

			// A visible panel can create the native view right away; otherwise OnHostAttached
			// creates it once the host has set the window size.
			if (this.panel.IsVisible())
				CreatePluginView();

			this.host.GetPluginInstance().SetPrimaryObserver(this);
		}

		// Runs again now that the list exists, so rows that are already active get their values
		// refreshed.
		UpdateState();
		// Starts with no keys and flagged as modified, so consumers treat the empty list as
		// current.
		recentParameterValues = new KeyedValues(null, Array.Empty<string>());
		recentParameterValues.IsModified = true;
	}

	public PluginHost GetSession() => host!;

	public bool IsResizeEnabled() => resizeEnabled;
	private void SetResizeEnabled(bool enabled) => resizeEnabled = enabled;

	/// <summary>
	/// Only the horizontal style is read, since SetScrollBarVisible always sets both styles to the
	/// same value.
	/// </summary>
	public bool IsScrollBarVisible() => scrollView.HorizontalScrollBarStyle != ScrollBarStyle.None;
	public void SetScrollBarVisible(bool on)
	{
		// List mode keeps the scroll view's default scroll bars; the toggle applies only to the
		// native-editor scroll view.
		if (!listMode)
		{
			scrollView.VerticalScrollBarStyle = scrollView.HorizontalScrollBarStyle = on ? ScrollBarStyle.Automatic : ScrollBarStyle.None;
		}
	}

	/// <summary>
	/// Replaces the native view's initial yellow background with the theme background whenever the
	/// theme supplies a plain color.
	/// </summary>
	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
		if (nativeView is not null)
		{
			if (ThemeBackground is Color c)
			{
				nativeView.BackgroundColor = c;
			}
		}
	}

	/// <summary>
	/// Adds the header height to the footer height, leaving the footer out while it is Gone. Each
	/// height is rounded to device pixels before the sum is converted back to points.
	/// </summary>
	private double GetChromeHeight()
	{
		var scale = DpiContent;
		return scale.ToPoints(DpiContent.ToPixels(header.Height) + (footer.Gone ? 0 : DpiContent.ToPixels(footer.Height)));
	}
	public bool IsListMode() => listMode;
	public string GetThemeClassName() => listMode ? StringDecoder.GetString(1409951004) : StringDecoder.GetString(1409951037);
	/// <summary>
	/// The plugin works in physical pixels. For example, a 400x300 logical size at a combined UI
	/// and system scale of 1.5 becomes 600x450.
	/// </summary>
	private NativeHandle.Point2 ToPhysical(Size logical)
	{
		logical *= (double)((ScaleFactor)Application.UIScale * SystemMetrics.SystemDpiScale); // Convert to physical (this is what the plugin wants)
		return new() { X = (int)Math.Round(logical.Width), Y = (int)Math.Round(logical.Height) };
	}
	/// <summary>
	/// Exact inverse of ToPhysical, without rounding; 600x450 at scale 1.5 comes back as 400x300.
	/// </summary>
	private Size ToLogical(NativeHandle.Point2 physical)
	{
		return new Size(physical.X, physical.Y) / (double)((ScaleFactor)Application.UIScale * SystemMetrics.SystemDpiScale); // Convert to logical
	}

	/// <summary>
	/// Attaches the plugin window to the native view's cropper handle, sizes it, and then starts
	/// the flush timer. It does nothing in list mode.
	/// </summary>
	private void CreatePluginView()
	{
		if (!listMode)
		{
			nativeHandle!.SetHandle(nativeView!.CropperHandle);
			nativeView.FindNativeHandle();

			if (nativeHandle is not null)
			{
				pluginViewCreated = true;

				// Size it
				var size = pendingSize ?? nativeHandle.Sample();
				// Runs after pluginViewCreated is set, so SetPluginSize applies the size instead
				// of storing it again.
				SetPluginSize(size);

				// Call into the controller for further init
				panel.Toggle();
			}

			// Flushes the handle roughly every 16.7 ms; the null check covers frames after
			// ReleaseNativeHandle has cleared the field.
			flushTimer = new Timer(1.0 / 60, (a) =>
			{
				nativeHandle?.Flush();
			});
			flushTimer.Start();
		}
	}

	protected override void OnHostAttached()
	{
		// In linked mode, the host set the window size before the view
		// gets attached to the host.  So we create the plugin view
		// after the view is attached to host.
		if (!panel.IsVisible())
			CreatePluginView();

		// track variable for key events that need to be send to the plugin
		trackedHost = ViewHost;

		// The filter is registered with priority -100, so plugin key handling is tied to this
		// window's lifetime.
		ViewHost!.RegisterKeyboardFilter(OnWindowKey, true, -100);

		base.OnHostAttached();
	}

	protected override void OnHostDetached()
	{
		// No longer track the window
		trackedHost?.RevokeKeyboardFilter(OnWindowKey);
		trackedHost = null;
		base.OnHostDetached();
	}

	/// <summary>
	/// Sends keys to the plugin only while the view is visible and enabled and focus is inside it,
	/// and only keys no other handler has cancelled.
	/// </summary>
	private void OnWindowKey(Key key)
	{
		if (!IsSuperVisibleAndEnabled)
			return;
		if (ActiveFocusPresence == Presence.Absent)
			return;

		if (!key.IsCancelled && nativeHandle is not null)
		{
			if (key.EventKind == KeyEventKind.Press)
			{
				// A press is cancelled when TryEnable accepts the key, so the app does not also
				// act on it.
				if (nativeHandle.TryEnable(key.OSKeyCode))
					key.Cancel();
			}
			else if (key.EventKind == KeyEventKind.Release)
			{
				// A release is cancelled only for keys that IsSupported reports, matching the
				// presses the plugin took.
				if (nativeHandle.IsSupported(key.OSKeyCode))
					key.Cancel();
			}
		}
	}

	/// <summary>
	/// Before the plugin view exists, the size is only stored. While ApplyLayoutSize is driving the
	/// plugin, callbacks are ignored. Otherwise the size is recorded in currentSize, the native
	/// view is set to its logical equivalent, and a layout pass is requested.
	/// </summary>
	private void SetPluginSize(NativeHandle.Point2 size)
	{
		if (!pluginViewCreated)
		{
			pendingSize = size;
		}
		else
		{
			if (pluginViewCreated && !resizing)
			{
				currentSize = size;
				var logical = ToLogical(size);
				nativeView!.Width = logical.Width;
				nativeView.Height = logical.Height;
				InvalidateLayout();
			}
		}
	}

	/// <summary>
	/// Lets the plugin constrain a proposed window size. The request is scaled down, the chrome is
	/// removed, and the result is converted to physical pixels for Transform. For example, at scale
	/// 1 with 52 units of chrome, 800x600 becomes 800x548. If the plugin allows 800x540, the answer
	/// is 800x592. If it allows the size unchanged, or the difference is under 2 units in both
	/// dimensions, the request comes back unchanged.
	/// </summary>
	public Size ProposeSize(Size activeSize)
	{
		// Ask the plugin to update its size to match the desired view size
		if (nativeHandle is null)
			return activeSize;

		// Calculate size for the plugin
		var size = activeSize / Application.UIScale;
		size.Height -= GetChromeHeight();
		NativeHandle.Point2 size_PHYSICAL = ToPhysical(size);

		// Check plugin accepts resize
		var allowedSize_PHYSICAL = nativeHandle.Transform(size_PHYSICAL);
		if (allowedSize_PHYSICAL.X == size_PHYSICAL.X && allowedSize_PHYSICAL.Y == size_PHYSICAL.Y)
			return activeSize;

		// Convert back to logical
		var allowedSize = ToLogical(allowedSize_PHYSICAL);
		allowedSize.Height += GetChromeHeight();
		allowedSize *= Application.UIScale;
		if (Math.Abs(allowedSize.Width - activeSize.Width) < 2 && Math.Abs(allowedSize.Height - activeSize.Height) < 2)
			return activeSize;     // For some reason DAWs like to send about 20 resize events when we move the window

		return allowedSize;
	}

	/// <summary>
	/// Asks the plugin to take the laid-out size minus chrome, then reads back the size it actually
	/// took. The returned size is built from currentSize, so if the plugin view does not exist yet,
	/// the previous size is returned.
	/// </summary>
	public Size ApplyLayoutSize(Size size)
	{
		// If we're not the active plugin or don't have an instance initialized, ignore...
		if (!IsResizeEnabled() || nativeHandle is null)
			return size;

		// Tell the plugin to resize if we ourself are ready to be resized (that is, we're not in the middle of resizing)
		var size_LOGICAL = size / Application.UIScale;
		size_LOGICAL.Height -= GetChromeHeight();
		NativeHandle.Point2 size_PHYSICAL = ToPhysical(size_LOGICAL);
		// Brackets SetPosition so that size notifications raised inside it are ignored by
		// SetPluginSize; the sampled size is applied just below.
		resizing = true;
		nativeHandle.SetPosition(size_PHYSICAL);
		resizing = false;

		// Check how big the plugin actually is and use that as our size
		var adjustedSize = nativeHandle.Sample();

		// Update crop and view size
		SetPluginSize(adjustedSize);

		// Result
		Size result = ToLogical(currentSize);
		result.Height += GetChromeHeight();
		result *= Application.UIScale;
		return result;
	}

	protected override View? FindViewToTakeFocus() => nativeView;

	ICommandTarget? IProvideCommandTarget.GetCommandTarget(string? id) => commandDispatcher;

	/// <summary>
	/// Refreshes the header from host and plugin state. It returns early after Unbind has cleared
	/// the host. It also runs from CreateHeader before the list exists, and again on every host
	/// icon signal.
	/// </summary>
	private void UpdateState()
	{
		if (host is null)
			return;

		// Gain
		gainSlider.Value = host.GetGain();

		// Program
		programButton.Text = string.Format(StringDecoder.GetString(1410046516), host.GetPluginInstance().GetCurrentProgram() + OneBasedValueFormatter.DisplayOffset, host.GetPluginInstance().GetLastErrorMessage());
		bypassButton.StateChecked = host.IsAudioBypassed();

		selectButton.SetState(host.GetSelectionState());

		// The bank button stays visible if there are bank files. Without bank files it is hidden
		// when the precision is None or GetEditorLeft() is 1 or less. For example, precision set,
		// GetEditorLeft() of 4 and no files gives a visible button.
		bankButton.Gone = (host.GetPluginInstance().GetProcessPrecision() == MetronomeMode.None || host.GetPluginInstance().GetEditorLeft() <= 1) && bankFiles.Length == 0;
		lockButton.Gone = host.GetPluginInstance().GetProcessPrecision() == MetronomeMode.None;
		lockButton.StateChecked = host.GetPluginInstance().IsAllBypassed();

		// Update things that need recalibrating when inplace editing is on
		if (listMode && parameterList is not null)
		{
			// Only rows that are currently realised are refreshed; off-screen rows pick up their
			// values when GetItemView binds them.
			foreach (var row in parameterList.GetActiveViews().Select(a => a.View).OfType<ParameterRow>())
			{
				row.RefreshValue();
			}
		}

		panel.SetTitle(GetSession().GetName());
	}

	/// <summary>
	/// Builds the header row. Its buttons read host state through UpdateState and act on the host
	/// directly or through popups.
	/// </summary>
	private View CreateHeader()
	{
		var row = new GeometryAwareRow()
		{
			Name = StringDecoder.GetString(1409951060),
			Id = StringDecoder.GetString(1409951087),
			ThemeClass = StringDecoder.GetString(1409972599),
			Gravity = Gravity.CenterY | Gravity.Left,
		};
		// Hides controls as the row narrows. For example, at width 250 the previous/next buttons
		// are gone while the editor toggle and gain stay; below 180 all three groups are gone.
		row.GeometryChangedCallback = () =>
		{
			editorToggleButton.Gone = row.VisibleBounds.Width < 225;
			editorToggleSpacer.Gone = editorToggleButton.Gone;
			nextProgramButton.Gone = row.VisibleBounds.Width < 290;
			previousProgramButton.Gone = nextProgramButton.Gone;
			gainSlider.Gone = row.VisibleBounds.Width < 180;
		};

		row.InitSubViews =
		[
			// Editor toggle
			editorToggleButton = new Button(string.Empty)
			{
				ThemeClass = listMode ? StringDecoder.GetString(1409951135) : StringDecoder.GetString(1409951107),
				Width = 24,
				Height = 24,
				Click = ToggleEditor,
				TakesFocus = false,
				TooltipInfo = listMode
					? new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409950364), null), Localizer.Translate(StringDecoder.GetString(1409950722), null))
					: new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409950337), null), Localizer.Translate(StringDecoder.GetString(1409951158), null)),
			},

			editorToggleSpacer = new SeparatorView(),

			// Previous program
			previousProgramButton = new Button(string.Empty)
			{
				Id = StringDecoder.GetString(1409950788),
				ThemeClass = StringDecoder.GetString(1409950817),
				Width = 24,
				Height = 24,
				Click = () => host!.OffsetProgram(-1),
				TakesFocus = false,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410050856), null), Localizer.Translate(StringDecoder.GetString(1409950845), null)),
			},

			// Next program
			nextProgramButton = new Button(string.Empty)
			{
				Id = StringDecoder.GetString(1409950876),
				ThemeClass = StringDecoder.GetString(1409950901),
				Width = 24,
				Height = 24,
				Click = () => host!.OffsetProgram(1),
				TakesFocus = false,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410050303), null), Localizer.Translate(StringDecoder.GetString(1409950925), null)),
			},

			// Program dropdown
			programButton = new Button(string.Empty)
			{
				Id = StringDecoder.GetString(1409950952),
				ThemeClass = StringDecoder.GetString(1409951489),
				Width = AutoSize.FillParent,
				Height = 24,
				MinWidth = 50,
				TrackPopup = ShowProgramList,
				TakesFocus = false,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409951515), null), Localizer.Translate(StringDecoder.GetString(1409951526), null)),
			},

			// Lock
			lockButton = new ContextMenuButton()
			{
				Id = StringDecoder.GetString(1409951552),
				Name = Localizer.Translate(StringDecoder.GetString(1409951573), null),
				ThemeClass = StringDecoder.GetString(1409951593),
				Width = 24,
				Height = 24,
				TakesFocus = false,
				Click = () => host!.GetPluginInstance().SetAllBypassed(!host.GetPluginInstance().IsAllBypassed()),
				contextMenuHandler = (kind, view, position) =>
				{
					// Right-click on the lock button offers starting and stopping processing,
					// while a plain click toggles the all-bypassed state.
					var menu = new Menu(null)
					{
						InitItems =
						[
							new MenuItem(Localizer.Translate(StringDecoder.GetString(1409952951), null), null)
							{
								Clicked = item => host!.GetPluginInstance().StartProcessing(),
							},
							new MenuItem(Localizer.Translate(StringDecoder.GetString(1409952960), null), null)
							{
								Clicked = item => host!.GetPluginInstance().StopProcessing(),
							},
						]
					};
					lockButton.TrackPopupMenu(menu, position ?? lockButton.VisibleBounds.Center, kind);
				},
			},

			// Bank dropdown
			bankButton = new Button(string.Empty)
			{
				Id = StringDecoder.GetString(1409951623),
				ThemeClass = StringDecoder.GetString(1409951646),
				Width = 24,
				Height = 24,
				TrackPopup = ShowBankList,
				TakesFocus = false,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409951668), null), Localizer.Translate(StringDecoder.GetString(1409951699), null)),
			},

			new SeparatorView(),

			// Selection
			selectButton = new TriStateCheckButton()
			{
				Id = StringDecoder.GetString(1409951743),
				Click = () =>
				{
					// With Ctrl held, only this host's selection flips; otherwise the rack sets
					// the selection for this object.
					if (Keyboard.IsKeyPressed(KeyCode.Control))
					{
						host!.SetSelected(!host.IsSelected());
						return;
					}
					host!.GetDocument().SetSoloExclusive(host, !host.IsSelected());
				},
				TakesFocus = false,
				InternalId = 5,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409992662), null), Localizer.Translate(StringDecoder.GetString(1409951250), null)),
			},

			// Bypass
			bypassButton = new IconButton(StringDecoder.GetString(1409951275))
			{
				Id = StringDecoder.GetString(1409951295),
				Click = () => host!.SetAudioBypass(!host.IsAudioBypassed()),
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409952634), null), Localizer.Translate(StringDecoder.GetString(1409951308), null)),
				TakesFocus = false,
			},

			// Gain
			gainSlider = new GainSlider()
			{
				Id = StringDecoder.GetString(1409951360),
				Title = Localizer.Translate(StringDecoder.GetString(1409951383), null),
				ValueChanged = () => host!.SetGain((float)gainSlider.Value),
				TakesFocus = false,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409951397), null), Localizer.Translate(StringDecoder.GetString(1409951415), null)),
			},

			// Menu
			menuButton = new Button(string.Empty)
			{
				Id = StringDecoder.GetString(1409972245),
				ThemeClass = StringDecoder.GetString(1409972260),
				Width = 24,
				Height = 24,
				TakesFocus = false,
				TrackPopup = ShowOptionsMenu,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409951464), null), Localizer.Translate(StringDecoder.GetString(1409951477), null)),
			},
		];
		// Hides the selection check when its state is unset.
		selectButton.SetHideWhenUnset(true);

		gainSlider.SetKind(ActivationMode2.Volume);
		// Each of these subscriptions is removed again in Unbind.
		host!.GetIcon().AddAction(UpdateState, 0);
		host.MorphChangedSignal.AddAction(OnMorphChanged, 0);
		host.MorphParameterNotifier.AddHandler(OnMorphParameterChanged, 0);
		host.MorphPositionSignal.AddAction(OnMorphPositionChanged, 0);
		host.RandomizeSignal.AddAction(UpdateRandomizeState, 0);
		// Pushes gain, program and button states into the controls created above.
		UpdateState();
		UpdateRandomizeState();
		return row;
	}

	/// <summary>
	/// Opens or focuses the editor through AppHost. From list mode this happens only when the
	/// plugin reports its editor as open, and the second argument differs between the two modes.
	/// </summary>
	[CommandAttribute("pluginEditor.toggleEditor")]
	void ToggleEditor()
	{
		if (listMode)
		{
			if (!host!.GetPluginInstance().IsEditorOpen())
				return;

			AppHost.GetInstance().OpenPluginEditor(host, false, null, true);
		}
		else
		{
			AppHost.GetInstance().OpenPluginEditor(host!, true, null, true);
		}
	}

	/// <summary>
	/// Builds the morph footer, which is hidden while the host has no morph set. The A and B
	/// buttons move the slider to 0 or 1 instead of setting the host directly, and the slider's
	/// ValueChanged pushes the position to the host.
	/// </summary>
	private View CreateFooter()
	{
		return new LinearLayout(Orientation.Horizontal)
		{
			Name = StringDecoder.GetString(1409931561),
			Id = StringDecoder.GetString(1409931599),
			ThemeClass = StringDecoder.GetString(1409931627),
			Gone = !host!.HasMorphSet(),
			Width = AutoSize.FillParent,
			Height = 28,
			Gravity = Gravity.CenterY | Gravity.Right,
			Padding = new(3, 0, 3, 0),
			Spacing = 5,
			InitSubViews = [
				// A
				morphAButton = new MorphToggleButton(0)
				{
					Id = StringDecoder.GetString(1409931643),
					Name = Localizer.Translate(StringDecoder.GetString(1409931653), null),
					ThemeClass = StringDecoder.GetString(1409931679),
					Width = 48,
					Height = 24,
					TakesFocus = false,
					StateChecked = host.GetMorphPosition() == 0,
					Click = () =>
					{
						// SetValue is given true as its second argument here, while
						// ParameterRow.RefreshValue passes false.
						morphSlider.SetValue(0, true, false);
					},
					TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409931688), null), Localizer.Translate(StringDecoder.GetString(1409931717), null)),
				},

				// Slider
				morphSlider = new GainSlider()
				{
					Id = StringDecoder.GetString(1409931268),
					Name = Localizer.Translate(StringDecoder.GetString(1409931290), null),
					Title = Localizer.Translate(StringDecoder.GetString(1409931318), null),
					FormatValue = a => string.Format(StringDecoder.GetString(1409952932), a * 100),
					Value = host.GetMorphPosition(),
					ValueChanged = () =>
					{
						host!.SetMorphPosition((float)morphSlider.Value);
					},
					Width = 150,
					PopupAbove = true,
					TakesFocus = false,
					PopupTicks =
					[
						new() { Value = 0, Major = true, Title = StringDecoder.GetString(1410011436) },
						new() { Value = 0.25, Major = true, Title = StringDecoder.GetString(1409931329) },
						new() { Value = 0.5, Major = true, Title = StringDecoder.GetString(1409931343) },
						new() { Value = 0.75, Major = true, Title = StringDecoder.GetString(1409931349) },
						new() { Value = 1, Major = true, Title = StringDecoder.GetString(1409953726) },
					],
					TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409931363), null), Localizer.Translate(StringDecoder.GetString(1409931382), null)),
				},

				// B
				morphBButton = new MorphToggleButton(1)
				{
					Id = StringDecoder.GetString(1409931447),
					Name = Localizer.Translate(StringDecoder.GetString(1409931457), null),
					ThemeClass = StringDecoder.GetString(1409931483),
					Width = 48,
					Height = 24,
					TakesFocus = false,
					StateChecked = host.GetMorphPosition() == 1,
					Click = () =>
					{
						// Same as the A button, with the other end of the slider.
						morphSlider.SetValue(1, true, false);
					},
					TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409931492), null), Localizer.Translate(StringDecoder.GetString(1409932033), null)),
				},

				new SeparatorView(),

				// Randomize
				randomizeButton = new Button(string.Empty)
				{
					Id = StringDecoder.GetString(1409932098),
					ThemeClass = StringDecoder.GetString(1409932116),
					Text = Localizer.Translate(StringDecoder.GetString(1409932141), null),
					Gravity = Gravity.Center,
					Width = AutoSize.WrapContent,
					Height = 24,
					Click = () =>
					{
						Randomize();
					},
					TakesFocus = false,
					TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409932141), null), Localizer.Translate(StringDecoder.GetString(1409932157), null)),
				},

				// Constrain randomize
				constrainButton = new Button(string.Empty)
				{
					Id = StringDecoder.GetString(1409932199),
					ThemeClass = StringDecoder.GetString(1409932217),
					Width = 24,
					Height = 24,
					Click = () =>
					{
						host!.SetRandomizeConstrained(!host.IsRandomizeConstrained());
					},
					TakesFocus = false,
					TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409932242), null), Localizer.Translate(StringDecoder.GetString(1409932268), null)),
				},

				// Randomize amount
				randomizeAmountKnob = new KnobControl()
				{
					Id = StringDecoder.GetString(1409931819),
					TextFormFunc = a => string.Format(StringDecoder.GetString(1409952932), a * 100),
					TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409931842), null), Localizer.Translate(StringDecoder.GetString(1409931860), null)),
					ValueCommittedInternal = a => host!.SetRandomizeAmount((float)a),
					TakesFocus = false
				},
			]
		};
	}

	/// <summary>
	/// Randomisation is left to the host; afterwards the footer's knob and constrain state are
	/// refreshed through RandomizeSignal.
	/// </summary>
	[CommandAttribute("pluginEditor.randomize")]
	void Randomize() => host!.Randomize();

	/// <summary>
	/// Randomize is unavailable without a morph set.
	/// </summary>
	[CommandStateAttribute("pluginEditor.randomize")]
	CommandState GetRandomizeState()
	{
		if (!host!.HasMorphSet())
			return CommandState.Disabled;
		return CommandState.Normal;
	}

	// Reload from parameters
	[CommandAttribute("pluginEditor.loadAFromParameters")]
	[CommandAttribute("pluginEditor.loadBFromParameters")]
	void LoadFromParameters(string id) => host!.SnapMorphPosition(id == StringDecoder.GetString(1409953566) ? 0 : 1);

	// Load from program
	[CommandAttribute("pluginEditor.loadAFromProgram")]
	[CommandAttribute("pluginEditor.loadBFromProgram")]
	void LoadFromProgram(string id)
	{
		// Default to the current program the first time
		if (lastPickedProgram < 0)
			lastPickedProgram = host!.SelectedProgram;

		// Allow user to choose a program
		var picker = new PickerDialog(host!.GetPluginInstance(), lastPickedProgram);
		if (!picker.DoModal())
			return;

		// Load it
		host.SetMorphPosition(id == StringDecoder.GetString(1409953671) ? 0 : 1);
		lastPickedProgram = picker.GetSelection();
		host.ApplyMorphSnapshot(host.GetMorphPosition(), lastPickedProgram);
	}

	// Reset morph values
	[CommandAttribute("pluginEditor.resetMorph")]
	void ResetMorph() => host!.ReverseMorph(host.GetMorphPosition());

	// Swap A and B
	[CommandAttribute("pluginEditor.swapMorph")]
	void SwapMorph() => host!.SwapMorphEndpoints();

	[CommandAttribute("pluginEditor.enableAllMorphParameters")]
	[CommandAttribute("pluginEditor.disableAllMorphParameters")]
	void EnableAllMorphParameters(string id)
	{
		var enable = id == StringDecoder.GetString(1409953471);
		if (!enable)
		{
			if (!MessageBox.PromptYesNo(StringDecoder.GetString(1409931938)))
				return;
		}

		foreach (var p in host!.GetPluginInstance().GetParameters())
		{
			host.SetMorphParameterEnabled(p.RowIndex(), enable);
		}
	}
	[CommandStateAttribute("pluginEditor.enableAllMorphParameters")]
	[CommandStateAttribute("pluginEditor.disableAllMorphParameters")]
	CommandState GetMorphParametersState()
	{
		if (!host!.HasMorphSet())
			return CommandState.Disabled;
		return CommandState.Normal;
	}

	[CommandAttribute("pluginEditor.disableAllInactiveMorphParameters")]
	void DisableInactiveMorphParameters(string id)
	{
		foreach (var p in host!.GetPluginInstance().GetParameters())
		{
			var mp = host.GetMorphParameter(p.RowIndex());
			if (mp is not null && mp.startValue == mp.endValue)
			{
				host.SetMorphParameterEnabled(p.RowIndex(), false);
			}
		}
	}

	/// <summary>
	/// Copies the host's randomize amount and constraint flag into the footer controls.
	/// </summary>
	private void UpdateRandomizeState()
	{
		randomizeAmountKnob.SetValue(host!.GetRandomizeAmount());
		constrainButton.StateChecked = host.IsRandomizeConstrained();
	}

	private void OnPluginReloaded()
	{
		parameterList!.ReloadData();
	}

	/// <summary>
	/// In list mode, a row that is on screen refreshes at once, while an off-screen row is queued
	/// for one batched scroll. In both modes the change is then recorded for the recent-parameters
	/// list.
	/// </summary>
	private void OnParameterChanged(ValueCell a)
	{
		if (listMode)
		{
			var itemview = parameterList!.FindActiveItem<ParameterRow>(a.ColumnIndex());
			if (itemview is not null)
			{
				itemview.RefreshValue();

				if (host!.TrackParameterChanges && !host.GetPluginInstance().IsProcessing() && !host.GetPluginInstance().IsBusy())  // <-- ensures if program changes params, we don't follow them all down
				{
					// Scrolls to the changed row only when tracking is on, the same condition used
					// for the batched path below.
					parameterList.EnsureItemVisible(a.ColumnIndex(), 0);
				}
			}
			else
			{
				if (host!.TrackParameterChanges && !host.GetPluginInstance().IsProcessing() && !host.GetPluginInstance().IsBusy())  // <-- ensures if program changes params, we don't follow them all down
				{
					// Setting many parameters at once would scroll once per parameter, so collect the
					// pending parameters and scroll to them all in one posted call.
					pendingScrollParameters.Add(a);

					// Schedule the pending scroll
					if (!scrollPending)
					{
						scrollPending = true;
						PostedCallback.Invoke(() =>
						{
							scrollPending = false;
							// All queued rows are scrolled to first, and then the rows that have
							// become active are refreshed, since they may not have existed when
							// the change happened.
							foreach (var p in pendingScrollParameters)
								parameterList!.EnsureItemVisible(p.ColumnIndex(), 0);
							foreach (var p in pendingScrollParameters)
							{
								var itemview = parameterList!.FindActiveItem<ParameterRow>(p.ColumnIndex());
								if (itemview is not null)
								{
									itemview.RefreshValue();
								}
							}
							// Cleared at the end, so changes that arrive before the next posting
							// start a new batch.
							pendingScrollParameters.Clear();
						});
					}
				}
			}
		}

		// Track recently changed parameters
		if (!ReferenceEquals(lastChangedParameter, a))
		{
			recentChanges[a] = Clock.GetTickCount();
			lastChangedParameter = a;
			if (!recentChangesPending)
			{
				recentChangesPending = true;
				PostedCallback.Invoke(UpdateRecentChanges);
			}
		}
	}

	/// <summary>
	/// The field is cleared before the old handle is torn down, so callbacks like the flush timer
	/// see null. PositionChanged is detached before Dispose so no size callback reaches this view
	/// afterwards.
	/// </summary>
	private void ReleaseNativeHandle()
	{
		if (nativeHandle is not null)
		{
			using (BusyIndicator.BeginBusy())
			{
				var handle = nativeHandle;
				nativeHandle = null;
				handle.Start();
				handle.PositionChanged = null;
				handle.Dispose();
			}
		}
	}

	/// <summary>
	/// Undoes the constructor's and CreateHeader's subscriptions for the current mode. Clearing
	/// host makes a second call, and later UpdateState calls, return early.
	/// </summary>
	public void Unbind()
	{
		if (host is null)
			return;

		host.GetPluginInstance().RemoveParameterChanged(OnParameterChanged);
		if (listMode)
		{
			host.GetPluginInstance().RemoveClosed(OnPluginReloaded);
		}
		else
		{
			ReleaseNativeHandle();
			flushTimer?.Dispose();
		}

		if (listMode)
			host.GetPluginInstance().SetSecondaryObserver(null);
		else
			host.GetPluginInstance().SetPrimaryObserver(null);

		host.GetIcon().RemoveAction(UpdateState);
		host.MorphChangedSignal.RemoveAction(OnMorphChanged);
		host.MorphParameterNotifier.RemoveHandler(OnMorphParameterChanged);
		host.MorphPositionSignal.RemoveAction(OnMorphPositionChanged);
		host.RandomizeSignal.RemoveAction(UpdateRandomizeState);
		host = null;
	}

	/// <summary>
	/// Drops entries older than 5000 ticks, then rewrites recentParameterValues with the rest,
	/// newest first. For example, at tick 6500, changes stamped 1000 and 4000 have ages 5500 and
	/// 2500, so only the second remains.
	/// </summary>
	private void UpdateRecentChanges()
	{
		recentChangesPending = false;
		var now = Clock.GetTickCount();
		if (recentChanges is not null)
		{
			recentChanges.Where((a) => now - a.Value > 5000u).Select(a => a.Key).ToList().ForEach(RemoveRecentChange);
			if (recentParameterValues is not null)
			{
				// Each key is a fixed prefix plus the parameter's row index.
				recentParameterValues.SetValues(recentChanges.OrderBy((a) => now - a.Value).Select(a => $"{StringDecoder.GetString(1410047131)}{a.Key.RowIndex()}").ToArray());
				return;
			}
			AppLogger.LogErrorMessage(StringDecoder.GetString(1409933028));
			return;
		}
		AppLogger.LogErrorMessage(StringDecoder.GetString(1409929518));
	}
	private void RemoveRecentChange(ValueCell a) => recentChanges.Remove(a);

	// Program list
	private void ShowProgramList()
	{
		if (host!.GetPluginInstance() is null)
			return;

		var dlg = new ListPopup<int>(Localizer.Translate(StringDecoder.GetString(1409932031), null));
		dlg.SetFormatter(string (a) => string.Format(StringDecoder.GetString(1410009128),
							a + OneBasedValueFormatter.DisplayOffset,
							host!.GetPluginInstance().GetChannelLayout(a),
							host.GetPluginInstance().IsBypassed(a) ? StringDecoder.GetString(1409929589) : string.Empty)
						);
		dlg.SetItemChosen((a) =>
		{
			host!.GetPluginInstance().SetCurrentProgram(a);
		});
		dlg.AddItems(Enumerable.Range(0, host.GetPluginInstance().GetEditorWidth()));

		dlg.SetTopView(new LinearLayout(Orientation.Horizontal)
			{
				Width = AutoSize.FillParent,
				Height = AutoSize.WrapContent,
				Spacing = 5,
				InitSubViews =
				[
					new TextView(string.Format(Localizer.Translate(StringDecoder.GetString(1409932563), null), PluginInstance.GetProcessPrecisionName(host.GetPluginInstance().GetProcessPrecision())))
					{
						Padding = new EdgeInsets(0, 2, 0, 0),
						Width = AutoSize.FillParent,
					},

					new Button(Localizer.Translate(StringDecoder.GetString(1409932587), null))
					{
						Id = StringDecoder.GetString(1409932603),
						ThemeClass = StringDecoder.GetString(1409961816),
						Click = () =>
						{
							// Closes the open popup before the modal dialog starts, so the list
							// does not stay open behind it.
							PopupWindow.EndTrackAll();
							new MetronomeDialog(host!).DoModal();
						}
					},
				]
			}
		);
		dlg.SelectItem(host.GetPluginInstance().GetCurrentProgram());

		dlg.Track(programButton, Gravity.Right | Gravity.Bottom);
	}

	// Bank list
	private void ShowBankList()
	{
		if (host!.GetPluginInstance() is null)
			return;
		var dlg = new ListPopup<int>(Localizer.Translate(StringDecoder.GetString(1409932629), null));
		var clearNameCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409932659), null))
		{
			Width = AutoSize.FillParent,
			Checked = !host.GetPluginInstance().IsInstrument(),
		};
		dlg.SetTopView(clearNameCheckBox);

		dlg.SelectItem(host.GetPluginInstance().GetEditorTop());
		if (host.GetPluginInstance().GetEditorLeft() > 1)
		{
			dlg.SetFormatter(a => string.Format(StringDecoder.GetString(1410046516), a + OneBasedValueFormatter.DisplayOffset, host!.GetPluginInstance().GetPropertyName(a)));

			dlg.AddItems(Enumerable.Range(0, host.GetPluginInstance().GetEditorLeft()));
			dlg.SetItemChosen(a =>
			{
				host!.GetPluginInstance().SetEditorTop(a);
				if (clearNameCheckBox.StateChecked)
				{
					var selected = host.GetPluginInstance().GetPropertyGroup();
					// Settings are applied only when the plugin reports a non-empty property group
					// after the switch.
					if (!string.IsNullOrEmpty(selected))
					{
						host.GetPluginInstance().ApplySettings(selected, false);
					}
				}
			});
		}
		else if (bankFiles.Length != 0)
		{
			dlg.SetTitle(Localizer.Translate(StringDecoder.GetString(1409932683), null));

			dlg.SetFormatter(a =>
			{
				return System.IO.Path.GetFileNameWithoutExtension(bankFiles[a]);
			});
			dlg.AddItems(Enumerable.Range(0, bankFiles.Length));
			dlg.SetItemChosen(a =>
			{
				host!.GetPluginInstance().LoadBank(bankFiles[a]);
				if (clearNameCheckBox.StateChecked)
				{
					// For files, the settings name is the bank file's name without its extension.
					host.GetPluginInstance().ApplySettings(System.IO.Path.GetFileNameWithoutExtension(bankFiles[a]), false);
				}
			});
		}

		dlg.Track(bankButton, Gravity.Bottom);
	}

	// Options menu
	private void ShowOptionsMenu()
	{
		if (nativeView is not null && nativeView.ActiveFocusPresence == Presence.Absent)
		{
			nativeView.TakeFocus(true);
		}
		else
		{
			parameterList?.TakeFocus(true);
		}
		menuButton.TrackPopupMenu(optionsMenu, Gravity.Bottom | Gravity.CenterX, PointerKind.Mouse);
	}

	public Menu GetOptionsMenu() => optionsMenu;

	[CommandAttribute("pluginEditor.nextProgram")]
	void NextProgram() => host!.OffsetProgram(1);
	[CommandAttribute("pluginEditor.previousProgram")]
	void PreviousProgram() => host!.OffsetProgram(-1);
	[CommandAttribute("pluginEditor.chooseProgram")]
	void ChooseProgram() => programButton.OnTrackPopup(PointerKind.Mouse);

	[CommandAttribute("pluginEditor.gainControl")]
	void ShowGainControl() => gainSlider.TrackPopup();
	[CommandAttribute("pluginEditor.showMenu")]
	void ShowMenu() => menuButton.OnTrackPopup(PointerKind.Mouse);
	[CommandAttribute("view.panelMenu")]
	void ShowPanelMenu() => menuButton.OnTrackPopup(PointerKind.Mouse);
	[CommandAttribute("pluginEditor.close")]
	public void Close()
	{
		# pragma warning disable MA0091
		panel.SetExpanded(false);
		# pragma warning restore MA0091
	}

	/// <summary>
	/// Renaming is offered only when the plugin reports IsEffect.
	/// </summary>
	[CommandStateAttribute("pluginEditor.renameProgram")]
	private CommandState GetRenameProgramState()
	{
		if (host!.GetPluginInstance().IsEffect())
			return CommandState.Normal;
		return CommandState.Disabled;
	}

	/// <summary>
	/// The dialog starts with the same plugin string the program button shows. An empty result with
	/// a precision set applies null settings, and any other changed text is applied with true. An
	/// unchanged result does nothing.
	/// </summary>
	[CommandAttribute("pluginEditor.renameProgram")]
	private void RenameProgram()
	{
		var dlg = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409932705), null), host!.GetPluginInstance().GetLastErrorMessage(), name => { });
		if (dlg.DoModal())
		{
			if (string.IsNullOrEmpty(dlg.GetResultText()) && host!.GetPluginInstance().GetProcessPrecision() != MetronomeMode.None)
			{
				host.GetPluginInstance().ApplySettings(null, false);
			}
			else if (dlg.GetResultText() != host!.GetPluginInstance().GetLastErrorMessage())
			{
				host.GetPluginInstance().ApplySettings(dlg.GetResultText(), true);
			}
		}
	}

	// Import/Export
	[CommandAttribute("pluginEditor.import")]
	private void Import() => ImportFromFile(host!);

	[CommandAttribute("pluginEditor.exportBank")]
	private void ExportBank() => ExportBankFile(host!);

	[CommandAttribute("pluginEditor.exportProgram")]
	private void ExportProgram() => ExportProgramFile(host!);

	// Morph Mode
	[CommandAttribute("pluginEditor.morphMode")]
	public void ToggleMorphMode()
	{
		if (host!.HasMorphSet() && !MessageBox.PromptYesNo(StringDecoder.GetString(1409932724)))
			return;
		host.SetMorphSetEnabled(!host.HasMorphSet());
	}

	/// <summary>
	/// Shows or hides the footer to match the morph set, then adjusts the panel (list mode) or the
	/// plugin size (editor mode) for it.
	/// </summary>
	private void OnMorphChanged()
	{
		// Computed before Gone is updated: Gone equal to HasMorphSet means the footer is about to
		// flip. For example, Gone true with morph now set is a change.
		bool visibilityChanged = footer.Gone == host!.HasMorphSet();
		footer.Gone = !host.HasMorphSet();

		if (listMode)
		{
			if (visibilityChanged)
				panel.SetSize(0, footer.Height * (footer.Gone ? -1 : 1));
			parameterList!.ReloadItems();
		}
		else if (currentSize.X != 0 && currentSize.Y != 0)
		{
			// Reapplies the last known plugin size, if there is one, so layout runs again with the
			// new chrome height.
			SetPluginSize(currentSize);
		}

		UpdateRandomizeState();
	}

	/// <summary>
	/// Only list rows show morph ranges; editor mode ignores this signal.
	/// </summary>
	private void OnMorphParameterChanged(ValueCell a)
	{
		if (listMode)
		{
			var item = parameterList!.FindActiveItem<ParameterRow>(a.ColumnIndex());
			if (item is not null)
			{
				item.RefreshRange();
			}
		}
	}

	/// <summary>
	/// Keeps the slider and A/B states in line with the host. Rows are reloaded only when the
	/// position moves onto or off an endpoint, since that switches their range colouring.
	/// </summary>
	private void OnMorphPositionChanged()
	{
		var value = host!.GetMorphPosition();
		var isExtreme = value == 0 || value == 1;
		morphSlider.Value = value;
		morphAButton.StateChecked = value == 0;
		morphBButton.StateChecked = value == 1;
		if (parameterList is not null && isExtreme != morphAtExtreme)
		{
			morphAtExtreme = isExtreme;
			// Recalibrate sizes
			parameterList.ReloadItems();
		}
	}

	// Morph Mode Button
	[CommandStateAttribute("pluginEditor.morphMode")]
	private CommandState GetMorphModeState()
	{
		if (!host!.HasMorphSet())
			return CommandState.Normal;
		else
		{
			return CommandState.NormalOn;
		}
	}

	/// <summary>
	/// The plugin's editor observer callbacks map directly onto panel expand, show, hide and
	/// visibility.
	/// </summary>
	void PluginInstance.IEditorObserver.OnActiveChanged(bool active) => panel.SetExpanded(active);

	void PluginInstance.IEditorObserver.OnAttached() => panel.Show();

	void PluginInstance.IEditorObserver.OnEditorClosed() => panel.Hide();

	bool PluginInstance.IEditorObserver.IsVisible() => panel.IsVisible();

	public void SetList(VirtualList list)
	{
	}

	/// <summary>
	/// Zero once Unbind has cleared the host.
	/// </summary>
	public int GetItemCount() => host?.GetPluginInstance()?.GetParameterCount() ?? 0;

	public bool IsHeaderItem(int index) => false;

	/// <summary>
	/// Reuses row views from the list and rebinds them to the parameter at this index.
	/// </summary>
	public View GetItemView(int index)
	{
		var row = parameterList!.CreateReusableView<ParameterRow>();
		var parameter = host!.GetPluginInstance().GetParameterAt(index);
		row.Bind(host, parameter);
		return row;
	}

	/// <summary>
	/// An empty size defers to the layout's fixed 25-unit row height.
	/// </summary>
	public Size GetItemSize(int index) => default(Size);

	public void HandleItemPointer(int index, PointerKind kind)
	{
	}

	string? IVirtualListProvider.GetItemAutomationText(int index) => null;

	/// <summary>
	/// Builds the bank filter from a fixed prefix and the vendor name, or falls back to the default
	/// bank extension.
	/// </summary>
	private static string GetBankFilter(PluginInstance plugin)
	{
		if (plugin.GetVendorName() != null)
			return StringDecoder.GetString(1409932400) + plugin.GetVendorName();
		return StringDecoder.GetString(1409950147);
	}

	private static string GetProgramFilter(PluginInstance plugin)
	{
		if (plugin.GetProductName() != null)
			return StringDecoder.GetString(1409932427) + plugin.GetProductName();
		return StringDecoder.GetString(1409950122);
	}

	/// <summary>
	/// Splits on ';', prefixes each entry and joins them with a separator, so "a;b" becomes
	/// prefix+"a", separator, prefix+"b".
	/// </summary>
	public static string FormatFilterList(string filters)
	{
		return string.Join(StringDecoder.GetString(1410056201), filters.Split(';').Select(a => StringDecoder.GetString(1410021846) + a));
	}

	/// <summary>
	/// Offers a combined file type first, then bank and program types. The chosen file is
	/// dispatched by its lowercase extension: the bank-state and program-state JSON extensions are
	/// parsed and applied through the host, and extensions equal to the product or vendor name are
	/// loaded by the plugin itself.
	/// </summary>
	public static void ImportFromFile(PluginHost pluginHost)
	{
		var plugin = pluginHost.GetPluginInstance();
		string bankFilter = GetBankFilter(plugin);
		string programFilter = GetProgramFilter(plugin);

		var fileTypes = new List<string>();
		if (bankFilter != null && programFilter != null)
		{
			fileTypes.Add(Localizer.Translate(StringDecoder.GetString(1409932451), null));
			fileTypes.Add(string.Format(StringDecoder.GetString(1409932478), FormatFilterList(GetBankFilter(plugin)), FormatFilterList(GetProgramFilter(plugin))));
		}
		if (bankFilter != null)
		{
			fileTypes.Add(Localizer.Translate(StringDecoder.GetString(1409932488), null));
			fileTypes.Add(FormatFilterList(bankFilter));
		}
		if (programFilter != null)
		{
			fileTypes.Add(Localizer.Translate(StringDecoder.GetString(1409932511), null));
			fileTypes.Add(FormatFilterList(programFilter));
		}

		var dlg = new FileDialog();
		dlg.LoadFileTypes = fileTypes.ToArray();
		dlg.Directory = AppHost.GetInstance().GetPluginCache().GetPresetsFolder();
		if (!DialogHelpers.PromptForFile(dlg))
			return;

		try
		{
			// Substring(1) drops the dot from the extension. A file with no extension makes
			// Substring throw, and the catch below reports that.
			var ext = System.IO.Path.GetExtension(dlg.FileName).ToLowerInvariant().Substring(1);
			if (ext == StringDecoder.GetString(1409932531))
			{
				var bankState = Json.ParseFile<PluginHost.BankState>(dlg.FileName, JsonOptions.None);
				// A file that parses to null is ignored without a message.
				if (bankState == null)
					return;
				pluginHost.LoadBankState(bankState);
			}
			else if (ext == StringDecoder.GetString(1409933063))
			{
				var programState = Json.ParseFile<PluginHost.PluginProgramState>(dlg.FileName, JsonOptions.None);
				if (programState == null)
					return;
				pluginHost.ApplyPluginProgramState(programState);
			}
			else if (plugin.GetProductName() != null && plugin.GetProductName().ToLowerInvariant() == ext)
			{
				plugin.LoadBank(dlg.FileName);
				// After a bank or preset loaded this way, RaiseActivated(true) is raised.
				plugin.RaiseActivated(true);
			}
			else if (plugin.GetVendorName().ToLowerInvariant() == ext)
			{
				plugin.LoadPreset(dlg.FileName);
				plugin.RaiseActivated(true);
			}
			else
			{
				MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409933080), null), ext));
			}
		}
		catch (Exception ex)
		{
			MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409933114), null), dlg.FileName), ex);
		}
	}

	/// <summary>
	/// Proposes a name built from the host name, the plugin's program string and the last used
	/// extension, with invalid characters stripped from both names. The program-state extension
	/// writes JSON atomically; the product-name extension goes through SetBankName. The extension
	/// is remembered only on success.
	/// </summary>
	public void ExportProgramFile(PluginHost pluginHost)
	{
		var dlg = new FileDialog();
		dlg.Directory = AppHost.GetInstance().GetPluginCache().GetPresetsFolder();

		var fileTypes = new List<string>();
		fileTypes.Add(Localizer.Translate(StringDecoder.GetString(1409933158), null));
		fileTypes.Add(StringDecoder.GetString(1409953032));
		if (pluginHost.GetPluginInstance().GetProductName() != null)
		{
			fileTypes.Add(string.Format(StringDecoder.GetString(1409933184), pluginHost.GetPluginInstance().GetProductName()));
			fileTypes.Add(string.Format(StringDecoder.GetString(1409933214), pluginHost.GetPluginInstance().GetProductName()));
		}
		dlg.LoadFileTypes = fileTypes.ToArray();
		dlg.FileName = string.Format(StringDecoder.GetString(1409933226), SafeIo.StripInvalidChars(pluginHost.GetName()), SafeIo.StripInvalidChars(pluginHost.GetPluginInstance().GetLastErrorMessage()), lastProgramExtension);
		if (!DialogHelpers.PromptForFileWithOption(dlg))
			return;

		try
		{
			var ext = System.IO.Path.GetExtension(dlg.FileName).ToLowerInvariant().Substring(1);
			if (ext == StringDecoder.GetString(1409933063))
			{
				var programState = host!.CreatePluginProgramState();
				Json.WriteFileAtomic(dlg.FileName, programState, JsonOptions.None, null);
				lastProgramExtension = ext;
			}
			else if (pluginHost.GetPluginInstance().GetProductName() != null && pluginHost.GetPluginInstance().GetProductName().ToLowerInvariant() == ext)
			{
				pluginHost.GetPluginInstance().SetBankName(dlg.FileName);
				lastProgramExtension = ext;
			}
			else
			{
				MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409933080), null), ext));
			}
		}
		catch (Exception ex)
		{
			MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409933240), null), dlg.FileName), ex);
		}
	}

	/// <summary>
	/// Does the same as ExportProgramFile for banks: the bank-state extension writes JSON, and the
	/// vendor-name extension goes through SetPresetName.
	/// </summary>
	public void ExportBankFile(PluginHost pluginHost)
	{
		var dlg = new FileDialog();
		dlg.Directory = AppHost.GetInstance().GetPluginCache().GetPresetsFolder();

		var fileTypes = new List<string>();
		fileTypes.Add(Localizer.Translate(StringDecoder.GetString(1409933276), null));
		fileTypes.Add(StringDecoder.GetString(1409952502));
		if (pluginHost.GetPluginInstance().GetVendorName() != null)
		{
			fileTypes.Add(string.Format(StringDecoder.GetString(1409933305), pluginHost.GetPluginInstance().GetVendorName()));
			fileTypes.Add(string.Format(StringDecoder.GetString(1409933214), pluginHost.GetPluginInstance().GetVendorName()));
		}
		dlg.LoadFileTypes = fileTypes.ToArray();
		dlg.FileName = string.Format(StringDecoder.GetString(1410056990), SafeIo.StripInvalidChars(pluginHost.GetName()), lastBankExtension);
		if (!DialogHelpers.PromptForFileWithOption(dlg))
			return;

		try
		{
			var ext = System.IO.Path.GetExtension(dlg.FileName).ToLowerInvariant().Substring(1);
			if (ext == StringDecoder.GetString(1409932531))
			{
				var bankState = host!.CreateBankState();
				Json.WriteFileAtomic(dlg.FileName, bankState, JsonOptions.None, null);
				lastBankExtension = ext;
			}
			else if (pluginHost.GetPluginInstance().GetVendorName().ToLowerInvariant() == ext)
			{
				pluginHost.GetPluginInstance().SetPresetName(dlg.FileName);
				lastBankExtension = ext;
			}
			else
			{
				MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409933080), null), ext));
			}
		}
		catch (Exception ex)
		{
			MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409932818), null), dlg.FileName), ex);
		}
	}

	protected override void OnPreviewKey(Key key)
	{
		base.OnPreviewKey(key);
	}

	public NativeView? GetNativeView() => nativeView;

	/// <summary>
	/// Vertical wheel movement over the native view's visible area goes to the plugin through
	/// SetScale, as a raw delta.
	/// </summary>
	protected override void OnWheel(Vector position, Vector delta)
	{
		if (delta.Y != 0 && nativeView is not null && nativeHandle is not null)
		{
			var pt = ConvertCoordsTo(nativeView, position);
			if (nativeView.VisibleBounds.Contains(pt))
			{
				nativeHandle!.SetScale((float)delta.Y);
			}
		}
	}

	/// <summary>
	/// Calls Begin or End on the handle only when focus actually enters or leaves this view, not on
	/// every presence change.
	/// </summary>
	protected override void OnFocusPresenceChanged()
	{
		bool focused = ActiveFocusPresence != Presence.Absent;
		if (focused != hasFocus)
		{
			hasFocus = focused;
			if (nativeHandle is not null)
			{
				if (hasFocus)
					nativeHandle.Begin();
				else
					nativeHandle.End();
			}
		}
		base.OnFocusPresenceChanged();
	}

	/// <summary>
	/// Opens the learn dialog for this host's document. It passes the recent-parameter keys as the
	/// routing table and a weak reference to the window. A plugin with no parameters is ignored.
	/// </summary>
	[CommandAttribute("insert.createPluginParameterBinding")]
	private void CreateParameterBinding()
	{
		if (host!.GetPluginInstance().GetParameterCount() == 0)
			return;

		var state = new SessionState();
		state.Sources = new List<RackDocument>() { host.GetDocument() };
		state.RoutingTable = recentParameterValues;
		state.ProjectContext = ((IBlockProvider)host).GetBlock();
		state.WindowRef = new WeakReference<Window>(ContainingWindow as Window);
		LearnBindingDialog.Show(state);
	}

	/// <summary>
	/// Restores the host's program state; any failure is shown to the user rather than thrown.
	/// </summary>
	[CommandAttribute("edit.undo")]
	private void Undo()
	{
		try
		{
			host!.RestoreProgramState();
		}
		catch (Exception ex)
		{
			MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409932849), null), ex);
		}
	}

	/// <summary>
	/// Copy, undo and program export always report enabled.
	/// </summary>
	[CommandStateAttribute("edit.copy")]
	[CommandStateAttribute("edit.paste")]
	[CommandStateAttribute("edit.undo")]
	[CommandStateAttribute("pluginEditor.exportProgram")]
	private CommandState GetAlwaysEnabledState() => CommandState.Normal;

	/// <summary>
	/// Puts three formats on the clipboard: the program state as JSON, an ASCII byte form of the
	/// parameter listing with a terminator appended, and the same listing as plain text.
	/// </summary>
	[CommandAttribute("edit.copy")]
	private void Copy()
	{
		try
		{
			var bundle = new DataBundle();
			bundle.Add(StringDecoder.GetString(1409932885), Json.Format(host!.CreatePluginProgramState(), JsonOptions.None));

			var sb = new StringBuilder();
			foreach (var p in host.GetPluginInstance().GetParameters())
			{
				// One line per parameter: index, text, formatted value, name and label, each after
				// its own separator string.
				sb.AppendLine(
					$"{StringDecoder.GetString(1410057067)}{p.RowIndex()}" +
					$"{StringDecoder.GetString(1409932913)}{p.GetText()}" +
					$"{StringDecoder.GetString(1409932920)}{p.GetDouble().ToString(StringDecoder.GetString(1410028571))}" +
					$"{StringDecoder.GetString(1409932913)}{p.GetNameOfRow()}" +
					$"{StringDecoder.GetString(1410068699)}{p.GetLabel()}" +
					$"{StringDecoder.GetString(1410066290)}");
			}
			bundle.Add(StringDecoder.GetString(1409932935), Encoding.ASCII.GetBytes(sb.ToString() + StringDecoder.GetString(1409932941)));
			bundle.Add(DataFormats.Text, sb.ToString());
			bundle.SetClipboard();
		}
		catch (Exception ex)
		{
			MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409932949), null), ex);
		}
	}

	/// <summary>
	/// Reads only the JSON program-state format; clipboards without it, or JSON that parses to
	/// null, are ignored.
	/// </summary>
	[CommandAttribute("edit.paste")]
	private void Paste()
	{
		try
		{
			var bundle = DataBundle.FromClipboard();
			if (!bundle.QueryFormat(StringDecoder.GetString(1409932885)))
				return;

			var state = Json.Parse<PluginHost.PluginProgramState>(bundle.GetData<string>(StringDecoder.GetString(1409932885)), JsonOptions.None);
			if (state == null)
				return;

			host!.ApplyPluginProgramState(state);
		}
		catch (Exception ex)
		{
			MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409932977), null), ex);
		}
	}

	/// <summary>
	/// Paste is enabled only while the clipboard holds the program-state format.
	/// </summary>
	[CommandStateAttribute("edit.paste")]
	private CommandState GetPasteState()
	{
		if (DataBundle.FromClipboard().QueryFormat(StringDecoder.GetString(1409932885)))
			return CommandState.Normal;
		return CommandState.Disabled;
	}

	/// <summary>
	/// Tracking only affects list mode, so the command is disabled in editor mode and shows its on
	/// state from the host flag.
	/// </summary>
	[CommandStateAttribute("view.trackParameterChanges")]
	private CommandState GetTrackParameterChangesState()
	{
		if (listMode)
		{
			if (!host!.TrackParameterChanges)
				return CommandState.Normal;
			return CommandState.NormalOn;
		}
		return CommandState.Disabled;
	}

	[CommandAttribute("view.trackParameterChanges")]
	private void ToggleTrackParameterChanges()
	{
		host!.TrackParameterChanges = !host.TrackParameterChanges;
	}

	[CommandAttribute("pluginEditor.lockProgram")]
	private void ToggleLockProgram()
	{
		host!.GetPluginInstance().SetAllBypassed(!host.GetPluginInstance().IsAllBypassed());
	}

	[CommandStateAttribute("pluginEditor.lockProgram")]
	private CommandState GetLockProgramState()
	{
		if (host!.GetPluginInstance().GetProcessPrecision() == MetronomeMode.None)
			return CommandState.Disabled;
		if (!host.GetPluginInstance().IsAllBypassed())
			return CommandState.Normal;
		return CommandState.NormalOn;
	}

	/// <summary>
	/// Looks forward from the slot after the current program for GetEditorWidth() candidates,
	/// returning 0 when none qualify. For example, with current 3 and width 8 it checks 4 to 11 and
	/// returns 5 if 5 is the first supported slot.
	/// </summary>
	private int FindNextProgramSlot()
	{
		int current = host!.GetPluginInstance().GetCurrentProgram();
		for (int i = 0; i < host.GetPluginInstance().GetEditorWidth(); i++)
		{
			if (host.GetPluginInstance().IsChannelSupported(i + 1 + current))
				return i + 1 + current;
		}
		return 0;
	}

	/// <summary>
	/// Disabled when the precision is None or the current program is 0.
	/// </summary>
	[CommandStateAttribute("pluginEditor.clearProgram")]
	private CommandState GetClearProgramState()
	{
		if (host!.GetPluginInstance().GetProcessPrecision() == MetronomeMode.None)
			return CommandState.Disabled;
		if (host.GetPluginInstance().GetCurrentProgram() == 0)
			return CommandState.Disabled;
		return CommandState.Normal;
	}

	/// <summary>
	/// Moves to the next supported slot first and then calls SelectProgram with the program that
	/// was current.
	/// </summary>
	[CommandAttribute("pluginEditor.clearProgram")]
	private void ClearProgram()
	{
		if (host!.GetPluginInstance().GetProcessPrecision() == MetronomeMode.None)
			return;

		int current = host.GetPluginInstance().GetCurrentProgram();
		host.GetPluginInstance().SetCurrentProgram(FindNextProgramSlot());
		host.GetPluginInstance().SelectProgram(current);
	}

	/// <summary>
	/// Reads the docked state and host before collapsing the panel, then reopens the editor with
	/// the opposite docking.
	/// </summary>
	[CommandAttribute("pluginEditor.docked")]
	private void ToggleDocked()
	{
		var pluginHost = host;
		bool docked = panel.IsVisible();
		panel.SetExpanded(false);
		AppHost.GetInstance().OpenPluginEditor(pluginHost!, false, !docked, true);
	}

	[CommandStateAttribute("pluginEditor.docked")]
	private CommandState GetDockedState()
	{
		if (!panel.IsVisible())
			return CommandState.Normal;
		return CommandState.NormalOn;
	}

	/// <summary>
	/// On a frame size or scale change, passes the current DPI to the handle and logs it. For
	/// synthesizers it also forces a redraw of the native window and its children after 50 ms.
	/// </summary>
	protected override void OnGeometryChanged(GeometryFlag flags)
	{
		if ((flags & (GeometryFlag.FrameSize | GeometryFlag.Scale)) != 0)
		{
			if (nativeHandle is not null)
			{
				nativeHandle.SetTimeout((double)DpiContent);
				AppLogger.Log(StringDecoder.GetString(1409933005), DpiContent);
			}
			if (host!.GetPluginInstance().IsSynthesizer())
			{
				Timer.OneShot(0.05, () =>
				{
					if (nativeView is not null)
					{
						WinApi.RedrawWindow(nativeView.NativeHandle, IntPtr.Zero, IntPtr.Zero, RedrawWindowFlags.RDW_INVALIDATE | RedrawWindowFlags.RDW_ALLCHILDREN);
					}
				});
			}
		}
		base.OnGeometryChanged(flags);
	}

	/// <summary>
	/// A resize started by the plugin is applied through SetPluginSize, then the panel controller
	/// is toggled.
	/// </summary>
	private void OnNativeSizeChanged(NativeHandle.Point2 size)
	{
		SetPluginSize(size);
		panel.Toggle();
	}

	/// <summary>
	/// One row of the parameter list: a change indicator, index, name, morph toggle, slider and
	/// value text. It is bound and rebound by GetItemView.
	/// </summary>
	private sealed class ParameterRow : LinearLayout
	{
		private bool valueChanged;
		private PluginHost host = null!;
		private PluginInstance plugin = null!;
		private ValueCell parameter = null!;
		private Button morphButton;
		private TextView indexLabel;
		private TextView nameLabel;
		private GainSlider valueSlider;
		private TextView valueLabel;

		public ParameterRow() : base(Orientation.Horizontal)
		{
			ThemeClass = StringDecoder.GetString(1409953302);
			Spacing = 5;
			Gravity = Gravity.CenterY;

			var indicator = new TriStateIndicatorView() { StateProvider = GetIndicatorState };
			// The indicator polls GetIndicatorState, so each recorded value change lights it for
			// one poll.
			indicator.SetThreshold(0.5);

			InitSubViews =
			[
				indicator,
				indexLabel = new TextView(StringDecoder.GetString(1409953322))
				{
					ThemeClass = StringDecoder.GetString(1409953334),
					MeasurementText = StringDecoder.GetString(1409953344),
					Width = AutoSize.WrapContent,
					MaxLines = 1,
				},
				nameLabel = new TextView(Localizer.Translate(StringDecoder.GetString(1409953366), null))
				{
					ThemeClass = StringDecoder.GetString(1409953387),
					MinWidth = null,
					Weight = 2,
					Width = AutoSize.FillParent,
					MaxLines = 1,
					MeasurementText = StringDecoder.GetString(1409953399),
				},
				morphButton = new Button(string.Empty)
				{
					ThemeClass = StringDecoder.GetString(1409953411),
					Width = 24,
					Height = AutoSize.FillParent,
					TakesFocus = false,
					Click = ToggleMorphEnabled,
				},
				valueSlider = new GainSlider()
				{
					MarginTop = 5,
					Width = AutoSize.FillParent,
					Weight = 2,
					MaxWidth = 180,
					TrackInPopup = false,
					HideHandleWhenDisabled = false,
					ShowValueOnChange = false,
					ValueChanged = OnSliderValueChanged,
				},
				valueLabel = new TextView(Localizer.Translate(StringDecoder.GetString(1409953435), null))
				{
					ThemeClass = StringDecoder.GetString(1409979106),
					Width = AutoSize.FillParent,
					MaxWidth = 120,
					MaxLines = 1,
					MeasurementText = StringDecoder.GetString(1409953399),
				},
			];
		}

		protected override void OnLoadTheme()
		{
			base.OnLoadTheme();
		}

		public void Bind(PluginHost host, ValueCell parameter)
		{
			this.host = host;
			plugin = host.GetPluginInstance();
			this.parameter = parameter;
			morphButton.Gone = !this.host.HasMorphSet();
			// Parameters that report IsSet false get a disabled slider.
			valueSlider.StateDisabled = !this.parameter.IsSet();
			indexLabel.Text = this.parameter.RowIndex().ToString();
			nameLabel.Text = this.parameter.GetText();
			RefreshValue();
			RefreshRange();
			// Cleared after the first refresh, so binding a reused row does not light its
			// indicator.
			valueChanged = false;
		}

		/// <summary>
		/// Reads and clears the flag in one step, so each change is reported once.
		/// </summary>
		private bool ConsumeChanged()
		{
			bool changed = valueChanged;
			valueChanged = false;
			return changed;
		}

		public void RefreshValue()
		{
			// Marks a change only when the slider differs from the parameter, before the slider is
			// updated. The value is set with false in both flags, unlike the morph buttons' call.
			valueChanged |= valueSlider.Value != parameter.GetDouble();
			valueSlider.SetValue(parameter.GetDouble(), false, false);
			valueLabel.Text = string.Format(StringDecoder.GetString(1410058243), parameter.GetNameOfRow() ?? string.Empty, parameter.GetLabel() ?? string.Empty);
		}

		/// <summary>
		/// Shows the morph start and end on the slider when the parameter has morph data. The
		/// normal colour is used at an endpoint and the alternate colour between them. The morph
		/// button stays in step with whether data exists.
		/// </summary>
		public void RefreshRange()
		{
			var morph = host.GetMorphParameter(parameter.RowIndex());
			if (morph == null)
			{
				valueSlider.ShowRangeMode = Slider.RangeMode.None;
			}
			else
			{
				valueSlider.RangeStart = morph.startValue;
				valueSlider.RangeEnd = morph.endValue;
				bool atExtreme = host.GetMorphPosition() == 0f || host.GetMorphPosition() == 1f;
				valueSlider.ShowRangeMode = atExtreme ? Slider.RangeMode.Show : Slider.RangeMode.ShowAltColor;
			}
			morphButton.StateChecked = morph != null;
		}

		/// <summary>
		/// Offers the morph parameter commands only while a morph set exists. The first item sends
		/// the id that EnableAllMorphParameters treats as enable.
		/// </summary>
		protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
		{
			if (host.HasMorphSet())
			{
				var menu = new Menu(null)
				{
					InitItems =
					[
						new MenuItem(Localizer.Translate(StringDecoder.GetString(1409953449), null), StringDecoder.GetString(1409953471)),
						new MenuItem(Localizer.Translate(StringDecoder.GetString(1409953515), null), StringDecoder.GetString(1409953528)),
						new MenuItem(Localizer.Translate(StringDecoder.GetString(1409949995), null), StringDecoder.GetString(1409950023)),
					]
				};
				TrackPopupMenu(menu, position ?? VisibleBounds.Center, kind);
			}
		}

		private IndicatorState GetIndicatorState()
		{
			if (!ConsumeChanged())
				return IndicatorState.Off;
			return IndicatorState.Active;
		}

		/// <summary>
		/// Parameters that report IsSet false only show a message. Otherwise the button flips first
		/// and its new state is sent to the host.
		/// </summary>
		private void ToggleMorphEnabled()
		{
			if (!parameter.IsSet())
			{
				MessageBox.Information(StringDecoder.GetString(1409950074));
				return;
			}
			morphButton.StateChecked = !morphButton.StateChecked;
			host.SetMorphParameterEnabled(parameter.RowIndex(), morphButton.StateChecked);
		}

		/// <summary>
		/// Writes the slider value to the parameter and then calls Reset on it.
		/// </summary>
		private void OnSliderValueChanged()
		{
			parameter.SetDouble(valueSlider.Value);
			parameter.Reset();
		}
	}

	/// <summary>
	/// Overrides the focus-presence handler with an empty body, so the base handling does not run
	/// for the embedded plugin window.
	/// </summary>
	private sealed class PluginNativeView : NativeView
	{
		protected override void OnFocusPresenceChanged()
		{
		}
	}

	/// <summary>
	/// Holds a single view and centres it at its preferred size in device pixels.
	/// </summary>
	private sealed class CenteredContentHost : LayoutContainer
	{
		public View? GetContent()
		{
			if (SubViews.Count <= 0)
				return null;
			return SubViews[0];
		}

		public void SetContent(View view)
		{
			// Removes every existing child, so GetContent always returns the view passed last.
			while (SubViews.Count != 0)
			{
				SubViews.RemoveAt(0);
			}
			SubViews.Add(view);
		}

		protected override void OnLayoutSubviews()
		{
			var content = GetContent();
			if (content is not null)
			{
				var size = content.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue);
				// Centres the content and clamps at 0. A 320-pixel view in a 500-pixel host gets x
				// = 90, while a 600-pixel view gets x = 0 and overflows to the right.
				int x = (VisibleBoundsPixels.Width - size.Width) / 2;
				int y = (VisibleBoundsPixels.Height - size.Height) / 2;
				if (x < 0)
					x = 0;
				if (y < 0)
					y = 0;
				content.FramePixels = new RectangleI(x, y, size.Width, size.Height);
			}
			base.OnLayoutSubviews();
		}

		protected override SizeI OnMeasureContent(ScaleFactor scale, MeasureKind kind, int maxWidth, int maxHeight)
		{
			// Reports the content's own measurement, or an empty size with no content.
			return GetContent()?.MeasureContent(scale, kind, maxWidth, maxHeight) ?? SizeI.Empty;
		}
	}

	/// <summary>
	/// A morph endpoint button whose context menu acts on its own endpoint. morphTarget 0 selects
	/// the ids that LoadFromParameters and LoadFromProgram map to position 0.
	/// </summary>
	private sealed class MorphToggleButton : Button
	{
		private float morphTarget;

		public MorphToggleButton(float morphTarget) : base(string.Empty)
		{
			this.morphTarget = morphTarget;
		}

		protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
		{
			// Uses the slider tick title of the opposite endpoint in two of the menu labels.
			var otherName = morphTarget == 0f ? StringDecoder.GetString(1409953726) : StringDecoder.GetString(1410011436);
			var menu = new Menu(null)
			{
				InitItems =
				[
					new MenuItem(Localizer.Translate(StringDecoder.GetString(1409952983), null), morphTarget == 0f ? StringDecoder.GetString(1409953566) : StringDecoder.GetString(1409953013)),
					new MenuItem(Localizer.Translate(StringDecoder.GetString(1409953607), null), morphTarget == 0f ? StringDecoder.GetString(1409953671) : StringDecoder.GetString(1409953635)),
					new MenuSeparator(),
					new MenuItem(string.Format(Localizer.Translate(StringDecoder.GetString(1409953707), null), otherName), StringDecoder.GetString(1409953734)),
					new MenuItem(string.Format(Localizer.Translate(StringDecoder.GetString(1409953760), null), otherName), StringDecoder.GetString(1409953787)),
				]
			};
			TrackPopupMenu(menu, position ?? VisibleBounds.Center, kind);
		}
	}

	/// <summary>
	/// A button whose right-click is handed to an assignable handler; with no handler the
	/// right-click does nothing.
	/// </summary>
	private sealed class ContextMenuButton : Button
	{
		public Action<PointerKind, View, Vector?>? contextMenuHandler;

		public ContextMenuButton() : base(string.Empty)
		{
		}

		protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
		{
			contextMenuHandler?.Invoke(kind, view, position);
		}
	}
}
