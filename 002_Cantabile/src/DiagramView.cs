/*
 * Shows one rack document as a wiring diagram, stacked top to bottom as a link panel, a zoomable
 * scroll view holding the RackView, and a header row with an editor for the single selected object
 * or route. A RackWiringController maps RackView item views back to model objects, and selection,
 * context menus, command routing and wire edits all go through it. SetDocument rebuilds that
 * controller on each switch. The RackView calls back through ISurfaceController to connect ports,
 * move wire ends and open the add menu. Commands go first to the edit dispatcher, then to a
 * handler chosen by the kind of the single selected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Racks;
using Topten.GuiKit;

public sealed partial class DiagramView
    : LinearLayout
    , IRackItemHost
    , IRackAware
    , IBooleanState
    , IProvideCommandTarget
    , IProvideCommandContext
    , ISurfaceController
{
    CommandDispatcher _cmd;
    ScrollView _scrollView;
    ColumnHeaderLayout _columnHeader;
    RackView _rackView;
    RackDocument _diagram;
    RackWiringController _wiringController;
    TextView _placeholderText;
    /// <summary>
    /// Holds one header editor per view type, so switching between selections of the same kind
    /// reuses one instance through GetCachedView.
    /// </summary>
    Dictionary<Type, View> _viewCache;

    public DiagramView(RackDocument diagram) : base(Orientation.Vertical)
    {
        _viewCache = new Dictionary<Type, View>();
        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;

        // Array order is the on-screen order of this vertical layout: link panel, then diagram,
        // then header row.
        var views = new View[3];

        var linkPanel = new LinkPanel();
        linkPanel.SetMessage(Localizer.Translate(StringDecoder.GetString(1409889086), null));
        linkPanel.SetMask(128u);
        linkPanel.SetUrl(StringDecoder.GetString(1409889242));
        views[0] = linkPanel;

        var rackView = new RackView();
        rackView.SetEditController(this);
        // Gives the RackView a callback that asks the main window to release any pointer lock.
        rackView.SetInputFilter(() => MainWindow2.Instance.TryReleasePointerLock());
        // This must run before SetDocument below, because SetDocument reads and writes
        // GetContentView().ContentScale.
        SetContentView(rackView);

        var scrollView = new ScrollView();
        scrollView.ContentView = rackView;
        scrollView.Width = AutoSize.FillParent;
        scrollView.Height = AutoSize.FillParent;
        scrollView.EnableZoom = true;
        scrollView.MousePanKey = KeyCode.Shift;
        // Zoom is limited to the range 0.2 to 2, that is 20% to 200%.
        scrollView.MinZoom = 0.2;
        scrollView.MaxZoom = 2;
        _scrollView = scrollView;
        views[1] = scrollView;

        // The header must exist before SetDocument, because SetDocument ends in UpdateView, which
        // clears _columnHeader.ContentView.
        views[2] = _columnHeader = new ColumnHeaderLayout();

        InitSubViews = new ReadOnlyArray<View>(views);

        _cmd = new CommandDispatcher(this);
        // These edit commands are checked first in GetCommandTarget, before any handler based on
        // the selection.
        _cmd.AddTarget(new EditCommands(this));

        SetDocument(diagram);
    }

    protected override void OnRetireView()
    {
        // Passing null detaches the controller from the current rack. Because of the
        // same-reference check, a view that already has no document does nothing here.
        SetDocument(null);
    }

    public void AddConnectionView(RoutableObject2 connection)
    {
        // Selects only that connection's view and then scrolls it into view. The follow-route
        // commands reach this through AddItemView.
        GetContentView().SelectSingle(GetPresenter().TryGetConnectionView(connection));
        GetContentView().EnsureSelectionVisible();
    }

    public void AddObjectView(RoutableObject obj)
    {
        GetContentView().SelectSingle(GetPresenter().GetRoutableView(obj));
        GetContentView().EnsureSelectionVisible();
    }

    /// <summary>
    /// Each type check runs on its own. Items of any other type, including null, leave the
    /// selection unchanged.
    /// </summary>
    public void AddItemView(object item)
    {
        if (item is RoutableObject2 connection)
        {
            AddConnectionView(connection);
        }
        if (item is RoutableObject obj)
        {
            AddObjectView(obj);
        }
    }

    public RackView GetContentView()
    {
        return _rackView;
    }

    private void SetContentView(RackView view)
    {
        _rackView = view;
    }

    string IProvideCommandContext.GetCommandContext()
    {
        return StringDecoder.GetString(1410053152);
    }

    public RackDocument GetDocument()
    {
        return _diagram;
    }

    public RackDocument GetModel()
    {
        return _diagram;
    }

    public void SetDocument(RackDocument diagram)
    {
        // Setting the current document again is a no-op, so its selection, zoom and layout are
        // kept.
        if (ReferenceEquals(_diagram, diagram))
            return;

        // Every document switch resets zoom to the stored default, which OnZoomSetDefault can
        // change.
        GetContentView().ContentScale = (ScaleFactor)MainWindow2.Instance.DefaultWiringScale;
        _diagram = diagram;

        if (_wiringController != null)
        {
            _wiringController.DetachRack();
            _wiringController = null;
        }

        // A new controller is built even when diagram is null; it is then attached to null.
        _wiringController = new RackWiringController(GetContentView());
        _wiringController.AttachRack(_diagram);

        if (_diagram != null)
        {
            // Port expansion is stored per document, so it is reapplied from the model on each
            // switch.
            GetContentView().SetShowAllPorts(_diagram.GetShowPorts());
            GetContentView().Relayout(true);
        }

        UpdateView();
    }

    public IEnumerable<object> GetSelectedObjects()
    {
        // The result is lazy, so each enumeration reads the current selection again through the
        // controller.
        return GetContentView().GetSelectedItems().Select(x => _wiringController.GetViewValue(x));
    }

    public object GetSingleSelectedItem()
    {
        var selection = GetSelectedObjects();
        // Returns null for an empty selection and for a selection of more than one item.
        if (selection.Count() == 1)
            return selection.First();
        return null;
    }

    bool IBooleanState.IsReady()
    {
        return false;
    }

    object IBooleanState.GetState()
    {
        return GetSingleSelectedItem();
    }

    public RackWiringController GetPresenter()
    {
        return _wiringController;
    }

    protected override View FindViewToTakeFocus()
    {
        return GetContentView();
    }

    ICommandTarget IProvideCommandTarget.GetCommandTarget(string commandId)
    {
        // A null commandId, as passed by OnContextMenu and ExecuteDefaultAction, skips this check
        // and goes straight to the selection-based handlers.
        if (commandId != null && _cmd.IsKnownCommand(commandId))
            return _cmd;

        if (GetSingleSelectedItem() is RoutableObject obj)
        {
            // The casts below rely on GetObjectKind matching the concrete type. Any other kind
            // falls through to the route check and then to null.
            switch (obj.GetObjectKind())
            {
                case RoutableObjectKind.Plugin:
                    return new PluginCommandHandler((PluginHost)obj);

                case RoutableObjectKind.RackHost:
                    // The tabs panel is looked up lazily, when the handler asks for it, rather
                    // than now.
                    return new EditCommands2(() => SuperviewOfType<RackTabsPanel>(), (RackHost2)obj);

                case RoutableObjectKind.MediaPlayer:
                    return new MediaPlayerCommands((MediaPlayerRack)obj);

                case RoutableObjectKind.InputPortProvider:
                    return new ContextMenuProvider((RackInputPorts)obj);

                case RoutableObjectKind.OutputPortProvider:
                    return new TrackMenuProvider((OutputPorts)obj);
            }
        }

        if (GetSingleSelectedItem() is RoutableObject2 connection)
        {
            // Passes the GetSplitRackView method so the handler can find the enclosing split view
            // when it needs it.
            return new MidiRouteCommands(GetSplitRackView, connection);
        }

        return null;
    }

    protected override void OnContextMenu(PointerKind kind, View clickedView, Vector? pos)
    {
        var dispatcher = ((IProvideCommandTarget)this).GetCommandTarget(null) as MenuCommandDispatcher;
        if (dispatcher != null)
        {
            object port = null;
            var hovered = GetContentView().GetHoveredPort();
            if (hovered != null)
            {
                // Turns the hovered port marker into the port object of its owning view, so the
                // dispatcher menu can act on that port.
                port = (hovered.Source as RoutableObjectView).GetPort(hovered.IsAlternate, hovered.Index);
            }
            // Without a pointer position, such as a menu opened from the keyboard, the menu opens
            // at (10,10).
            TrackPopupMenu(dispatcher.CreateMenu(true, port), pos.HasValue ? pos.Value : new Vector(10, 10), kind);
            return;
        }

        Menu m;
        // With nothing selected the menu gets one item. With a selection it gets four item
        // commands.
        if (GetSelectedObjects().Count() == 0)
        {
            m = new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044907), null), StringDecoder.GetString(1410059400)),
                }
            };
        }
        else
        {
            m = new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044418), null), StringDecoder.GetString(1410057347)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044424), null), StringDecoder.GetString(1410057368)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044907), null), StringDecoder.GetString(1410059400)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044919), null), StringDecoder.GetString(1410057402)),
                }
            };
        }

        // RouteConfig items are left out of colouring even when they implement IColored. The
        // colour submenu appears only if something colourable remains.
        var colored = GetSelectedObjects().Where(x => !(x is RouteConfig)).OfType<IColored>();
        if (colored.Any())
        {
            m.Items.Add(new MenuSeparator());
            m.Items.Add(new ColorMenu(new ColorGroup(colored), null, false, null));
        }

        // Ten fixed entries, eight items and two separators, are inserted at indices 0 to 9. They
        // always head the menu, in this order, above the selection-dependent items.
        m.Items.Insert(0, new MenuItem(Localizer.Translate(StringDecoder.GetString(1409888795), null), StringDecoder.GetString(1409992349)));
        m.Items.Insert(1, new MenuItem(Localizer.Translate(StringDecoder.GetString(1409888808), null), StringDecoder.GetString(1409983301)));
        m.Items.Insert(2, new MenuSeparator());
        m.Items.Insert(3, new MenuItem(Localizer.Translate(StringDecoder.GetString(1409888829), null), StringDecoder.GetString(1410060177)));
        m.Items.Insert(4, new MenuItem(Localizer.Translate(StringDecoder.GetString(1409888853), null), StringDecoder.GetString(1410060213)));
        m.Items.Insert(5, new MenuItem(Localizer.Translate(StringDecoder.GetString(1409888881), null), StringDecoder.GetString(1410060263)));
        m.Items.Insert(6, new MenuItem(Localizer.Translate(StringDecoder.GetString(1409888926), null), StringDecoder.GetString(1410059813)));
        m.Items.Insert(7, new MenuItem(Localizer.Translate(StringDecoder.GetString(1409888957), null), StringDecoder.GetString(1410059863)));
        m.Items.Insert(8, new MenuItem(Localizer.Translate(StringDecoder.GetString(1409888999), null), StringDecoder.GetString(1410059919)));
        m.Items.Insert(9, new MenuSeparator());

        // Filtering runs after every item is added, so it covers the fixed entries and the colour
        // menu too.
        CommandAuth.FilterMenu(m);

        // The position is captured by the click handler, so a chosen command gets the spot where
        // the menu opened, converted to wiring coordinates.
        var menuPos = pos.HasValue ? pos.Value : new Vector(5, 5);
        m.ContainedItemClicked = (item) =>
        {
            MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(item.Id, RoutableObjectView.FromWiringPosition(_diagram, menuPos));
        };

        TrackPopupMenu(m, menuPos, kind);
    }

    [Command("diagram|edit.autoArrange")]
    void OnAutoArrange()
    {
        GetContentView().Relayout(false);
    }

    [Command("diagram|view.toggleExpandObjectPorts")]
    void OnToggleExpandObjectPorts()
    {
        // The flag is flipped on the document first, and the view then reads it back, so model and
        // view cannot disagree.
        _diagram.SetShowPorts(!_diagram.GetShowPorts());
        GetContentView().SetShowAllPorts(_diagram.GetShowPorts());
    }

    [CommandState("diagram|view.toggleExpandObjectPorts")]
    CommandState OnToggleExpandObjectPortsState()
    {
        // Reports Checked while ports are expanded and Enabled while they are collapsed.
        if (!_diagram.GetShowPorts())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    public void ExecuteDefaultAction()
    {
        // Acts only when the selection-based target is a MenuCommandDispatcher; otherwise nothing
        // happens.
        var dispatcher = ((IProvideCommandTarget)this).GetCommandTarget(null) as MenuCommandDispatcher;
        if (dispatcher != null)
        {
            dispatcher.RefreshMenu();
        }
    }

    public void ShowContextMenuAt(Rectangle rect)
    {
        ValueRange position;
        // An empty diagram has no useful rect position, so the new-node position from the RackView
        // is used instead.
        if (GetContentView().GetIsBlankSlate())
        {
            var pointer = GetContentView().GetNewNodePosition();
            position = RoutableObjectView.FromWiringPosition(_diagram, pointer);
        }
        else
        {
            position = RoutableObjectView.FromWiringPosition(_diagram, rect.Center);
        }
        // Builds the add-object command menu for this document at that wiring position and shows
        // it to the right of rect.
        PagesMenuView.BuildPageCommands(_diagram, position).Track(GetContentView(), rect, Gravity.Right);
    }

    protected override void OnPreviewKey(Key key)
    {
        if (key.IsPress)
        {
            // Return alone or with Control only runs the default action and is consumed. Other
            // modifier mixes and other keys go to the base handler.
            if (key.Modifiers == KeyModifier.None || key.Modifiers == KeyModifier.Control)
            {
                if (key.KeyCode == KeyCode.Return)
                {
                    ExecuteDefaultAction();
                    return;
                }
            }
        }
        base.OnPreviewKey(key);
    }

    protected override void OnHostAttached()
    {
        base.OnHostAttached();
        // UpdateView returns early while the view is not hosted, so the header is filled here once
        // hosting begins.
        UpdateView();
    }

    /// <summary>
    /// Shows, under the diagram, the row of the single selected object or route (the same rows as
    /// the routing list), or a note when nothing or several things are selected. Skipped while the
    /// view is not hosted; OnHostAttached runs it again.
    /// </summary>
    void UpdateView()
    {
        // Clearing first means no stale editor stays in place, whether the method returns early
        // below or the selected type matches no case.
        _columnHeader.ContentView = null;

        if (!IsHostAttached)
            return;

        // Lets an enclosing SplitRackView, if there is one, refresh its plugin editor for the new
        // selection.
        SuperviewOfType<SplitRackView>()?.UpdateActivePluginEditor();

        // Reads the selection once into a list, because GetSelectedObjects is lazy and would
        // otherwise be enumerated again for each use.
        var selection = GetSelectedObjects().ToList();
        if (selection.Count != 1)
        {
            if (_placeholderText == null)
            {
                // Created once on first need and kept for later updates; only its text changes.
                _placeholderText = new TextView()
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    Gravity = Gravity.Center,
                };
            }
            _placeholderText.Text = Localizer.Translate(selection.Count == 0 ? "(no selection)" : "(multiple selection)", null);
            _columnHeader.ContentView = _placeholderText;
            return;
        }

        // The first matching case wins. Selected items of any other type leave the header empty.
        switch (selection[0])
        {
            case PluginHost plugin:
                var pluginRow = GetCachedView<TrackView>();
                pluginRow.BindModel(plugin);
                _columnHeader.ContentView = pluginRow;
                break;

            case MediaPlayerRack mediaPlayer:
                var mediaPlayerRow = GetCachedView<TrackInspectorView>();
                mediaPlayerRow.BindTrack(mediaPlayer);
                _columnHeader.ContentView = mediaPlayerRow;
                break;

            case RackHost2 rack:
                var rackRow = GetCachedView<SongPanelView>();
                rackRow.SetViewModel(rack);
                _columnHeader.ContentView = rackRow;
                break;

            case OutputPorts outputPorts:
                var outputRow = GetCachedView<ItemEditorView>();
                outputRow.Bind(outputPorts);
                _columnHeader.ContentView = outputRow;
                break;

            case RoutableObject2 route:
                var routeRow = GetCachedView<TrackInspectorView2>();
                routeRow.BindTrack(route);
                _columnHeader.ContentView = routeRow;
                break;
        }
    }

    /// <summary>
    /// Returns the single cached instance of T, creating and storing it on first use. A reused
    /// instance is retired before it is returned, which releases its old binding before the caller
    /// binds the new model. For example, selecting one plugin and then another reuses one
    /// TrackView.
    /// </summary>
    T GetCachedView<T>() where T : View, new()
    {
        if (_viewCache.TryGetValue(typeof(T), out var view))
        {
            view.RetireView();
            return (T)view;
        }
        view = new T();
        _viewCache.Add(typeof(T), view);
        return (T)view;
    }

    [Command("view.zoomIn")]
    void OnZoomIn()
    {
        _scrollView.ZoomInOut(true);
    }

    [Command("view.zoomOut")]
    void OnZoomOut()
    {
        _scrollView.ZoomInOut(false);
    }

    [Command("view.zoom100Percent")]
    void OnZoom100Percent()
    {
        // Sets the scale to exactly 1.0 directly on the RackView, rather than stepping zoom
        // through the ScrollView.
        GetContentView().ContentScale = (ScaleFactor)1.0;
    }

    [Command("view.zoomSetDefault")]
    void OnZoomSetDefault()
    {
        // Stores the current zoom as the default that SetDocument applies on the next document
        // switch.
        MainWindow2.Instance.DefaultWiringScale = (float)(double)GetContentView().ContentScale;
    }

    [Command("edit.followRouteForward")]
    void OnFollowRouteForward()
    {
        // Selects whatever the resolver returns for the single selected item. Results that are
        // neither a route nor a routable object leave the selection unchanged.
        AddItemView(ItemResolver.ResolveValue(GetSingleSelectedItem()));
    }

    [Command("edit.followRouteReverse")]
    void OnFollowRouteReverse()
    {
        AddItemView(ItemResolver.PickItem(GetSingleSelectedItem()));
    }

    void ISurfaceController.BeginPaint()
    {
        // Each paint pass refreshes the header row from the current selection.
        UpdateView();
    }

    void ISurfaceController.EndPaint()
    {
    }

    void ISurfaceController.Invalidate()
    {
        ExecuteDefaultAction();
    }

    bool ISurfaceController.Intersects(ItemReference source, ItemReference target)
    {
        // Refuses a connection when the target already depends on the source, and allows it
        // otherwise. For example, if A feeds B, dragging from B onto A returns false.
        var sourceObject = (RoutableObject)GetPresenter().GetViewValue(source.Source);
        if (((RoutableObject)GetPresenter().GetViewValue(target.Source)).DependsOn(sourceObject, null))
            return false;
        return true;
    }

    void ISurfaceController.Translate(ItemReference source, ItemReference target)
    {
        var sourceObject = (RoutableObject)GetPresenter().GetViewValue(source.Source);
        var targetObject = (RoutableObject)GetPresenter().GetViewValue(target.Source);
        // Uses the same dependency guard as Intersects, so no wire is added where Intersects would
        // refuse one.
        if (targetObject.DependsOn(sourceObject, null))
            return;

        RoutableObject2 route;
        // The source port's display name picks the route type: a match with the fixed string makes
        // a RouteConfig, and anything else makes an AudioRouteObject.
        if (source.GetDisplayName() == StringDecoder.GetString(1410011599))
        {
            route = new RouteConfig();
        }
        else
        {
            route = new AudioRouteObject();
        }

        // The source side uses the port's secondary category and the target side its category. The
        // target is stored by kind, name and category, not by object reference.
        route.SetSourcePort(source.Source.GetSecondaryCategory(source.Index));
        route.SetTarget(targetObject.GetObjectKind(), targetObject.GetName(), target.Source.GetCategory(target.Index));
        // The wire is added through the source object's document, with -1 as the index argument.
        sourceObject.GetDocument().AddWire(sourceObject, route, -1);
    }

    /// <summary>
    /// Moves the source end of an existing wire to another output port.
    /// </summary>
    bool ISurfaceController.HitTest(LinkConfig link, ItemReference target)
    {
        // Resolves the wire's route and the new object from the controller, then hands both to the
        // route's document. It returns true whatever the document does.
        var route = (RoutableObject2)GetPresenter().GetViewValue(link);
        var targetObject = (RoutableObject)GetPresenter().GetViewValue(target.Source);
        string port = target.Source.GetSecondaryCategory(target.Index);
        route.GetRoute().GetDocument().ReassignWire(route, targetObject, port);
        return true;
    }

    /// <summary>
    /// Moves the target end of an existing wire to another input port.
    /// </summary>
    bool ISurfaceController.HitTestEnd(LinkConfig link, ItemReference target)
    {
        var route = (RoutableObject2)GetPresenter().GetViewValue(link);
        var targetObject = (RoutableObject)GetPresenter().GetViewValue(target.Source);
        // Uses GetCategory here, where HitTest uses GetSecondaryCategory for its port.
        string port = target.Source.GetCategory(target.Index);
        route.GetRoute().GetDocument().ChangeWireSource(route, targetObject, port);
        return true;
    }

    void ISurfaceController.Clip(Rectangle rect)
    {
        // Opening the add menu here uses the blank-slate or rect-centre position logic of
        // ShowContextMenuAt.
        ShowContextMenuAt(rect);
    }

    SplitRackView GetSplitRackView()
    {
        return SuperviewOfType<SplitRackView>();
    }
}
