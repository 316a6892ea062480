/*
 * Shows a zoomable routing diagram above a properties slot for the current selection, and turns
 * diagram actions into changes on the assigned rack. A ProxySet built from the rack maps diagram
 * elements back to routes and routable objects. Selection, command routing, context menus and wire
 * edits all go through that mapping. The WiringView calls back through IWiringViewSite for
 * selection changes, double clicks, wire checks and edits, and the add popup. RackBase must be
 * assigned before anything reads ProxySet or SelectedObjects, because _proxySet stays null until
 * then.
 */
using System;
using Topten.GuiKit;
using Cantabile.Racks;
using Cantabile.Wiring;
using System.Linq;
using System.Collections.Generic;
using static Cantabile.Translation;

namespace Cantabile.Wiring
{
    /// <summary>
    /// The wiring panel, contains a WiringView and a properties slot
    /// for the current selection.
    /// </summary>
    public class WiringPanel : LinearLayout, IRoutingPanelView, IViewWithActiveObject, IProvideCommandTarget, IProvideCommandContext, IWiringViewSite
    {
        /// <summary>
        /// Stacks the scroll view, which hosts the diagram, above the slot container. The
        /// PointerLock delegate asks the main window each time it is called rather than caching the
        /// answer.
        /// </summary>
        public WiringPanel() : base(Orientation.Vertical)
        {
            // Holds one slot view per slot type, filled lazily by GetSlotView, so switching
            // selection reuses views instead of creating new ones.
            _slotViews = new Dictionary<Type, View>();

            Width = FillParent;
            Height = FillParent;

            InitSubViews = new View[]
                {
                    _scrollView = new ScrollView()
                    {
                        ContentView = WiringView = new WiringView()
                        {
                            Site = this,
                            PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                        },
                        Width = FillParent,
                        Height = FillParent,
                        EnableZoom = true,
                        MousePanKey = KeyCode.Shift,
                        MinZoom = 0.2,
                        MaxZoom = 2.0,
                    },
                    _slotContainer = new SlotContainer(),
                };

            // Becomes the target for the fixed command ids listed in GetCommandTarget; the
            // [Command] and [CommandState] methods on this class handle those ids.
            _commandDispatcher = new CommandDispatcher(this);
        }


        CommandDispatcher _commandDispatcher;
        ScrollView _scrollView;
        SlotContainer _slotContainer;
        RackBase _rackBase;
        ProxySet _proxySet;
        TextView _noSelView;
        /// <summary>
        /// Finds the diagram proxy for the route, selects it, then scrolls the view so the
        /// selection can be seen.
        /// </summary>
        public void SelectRoute(Route r)
        {
            WiringView.SetSelection(ProxySet.GetRouteProxy(r));
            WiringView.EnsureSelectionVisible();
        }

        public void SelectObject(RoutableObject ro)
        {
            WiringView.SetSelection(ProxySet.GetObjectProxy(ro));
            WiringView.EnsureSelectionVisible();
        }

        /// <summary>
        /// Dispatches on the runtime type. Anything that is neither a Route nor a RoutableObject is
        /// ignored, and a null argument does nothing.
        /// </summary>
        public void SelectObject(object o)
        {
            Route r = o as Route;
            if (r != null)
            {
                SelectRoute(r);
            }

            RoutableObject ro = o as RoutableObject;
            if (ro != null)
            {
                SelectObject(ro);
            }
        }

        public WiringView WiringView { get; private set; }

        string IProvideCommandContext.GetCommandContext()
        {
            // The panel-specific command ids handled here carry the same "diagram|" prefix as this
            // context string.
            return "diagram";
        }
        public RackBase RackBase
        {
            get
            {
                return _rackBase;
            }

            set
            {
                // Assigning the same rack again returns early, so the proxies are not rebuilt and
                // the diagram is not auto-arranged again.
                if (_rackBase == value)
                    return;

                _rackBase = value;

                // The old proxy set is reset before being dropped so it does not stay attached to
                // the shared WiringView.
                if (_proxySet != null)
                {
                    _proxySet.Reset();
                    _proxySet = null;
                }

                // A new ProxySet is created even when the value is null, so after the first
                // assignment _proxySet is never null again.
                _proxySet = new ProxySet(WiringView);
                _proxySet.BuildProxies(_rackBase);

                if (_rackBase != null)
                {
                    // The expanded-ports setting is stored on the rack, so each rack brings its
                    // own setting into the view.
                    WiringView.PortsVisible = _rackBase.ShowPortsInRoutingDiagram;
                    WiringView.AutoArrange(true);
                }
                // Rebuilds the properties slot and updates the active object for the new rack's
                // selection.
                OnSelectionChanged();
            }
        }

        public IEnumerable<object> SelectedObjects
        {
            get
            {
                // The query runs each time it is enumerated, mapping each selected proxy back to
                // its model object through the current proxy set.
                return WiringView.Selection.Select(x => _proxySet.GetObjectFromProxy(x));
            }
        }

        public object SelectedObject
        {
            get
            {
                // Returns the object only when exactly one item is selected; both an empty and a
                // multiple selection give null.
                var sel = SelectedObjects;
                if (sel.Count() == 1)
                    return sel.First();

                return null;
            }
        }

        bool IViewWithActiveObject.MonitorsActiveObject => false;
        object IViewWithActiveObject.ActiveObject => SelectedObject;

        public ProxySet ProxySet => _proxySet;

        protected override View FindViewToTakeFocus()
        {
            return WiringView;            
        }

        /// <summary>
        /// The fixed ids always go to the panel's own dispatcher, whatever is selected. Any other
        /// id gets a new dispatcher built for the single selected object, chosen by its kind. A
        /// null id, as passed by OnContextMenu and OnDoubleClick, skips the fixed switch. Kinds not
        /// listed, and a null selection, fall through to the route check and then return null.
        /// </summary>
        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {            
            // Common commands...
            switch (id)
            {
                case "diagram|edit.autoArrange":
                case "diagram|view.toggleExpandObjectPorts":
                case "view.zoomIn":
                case "view.zoomOut":
                case "view.zoom100Percent":
                case "edit.followRouteForward":
                case "edit.followRouteReverse":
                    return _commandDispatcher;
            }


            var o = SelectedObject;

            // Get command target for the selected object
            var ro = o as RoutableObject;
            if (ro != null)
            {
                switch (ro.Kind)
                {
                    case RoutableObjectKind.Plugin:
                        return new PluginCommandDispatcher((Plugin)ro);

                    case RoutableObjectKind.Rack:
                        // The racks container is looked up lazily through the delegate, at the
                        // time the dispatcher needs it.
                        return new RackHostCommandDispatcher(() => SuperviewOfType<RacksContainer>(), (RackHost)ro);

                    case RoutableObjectKind.MediaPlayer:
                        return new MediaPlayerCommandDispatcher((MediaPlayer)ro);

                    case RoutableObjectKind.ExternalInputPorts:
                        return new InputPortsCommandDispatcher((ExternalInputPorts)ro);

                    case RoutableObjectKind.ExternalOutputPorts:
                        return new OutputPortsCommandDispatcher((ExternalOutputPorts)ro);
                }
            }

            // Get command target for the selected route
            var r = o as Route;
            if (r != null)
            {
                // The main window view is looked up lazily through the delegate, just as the rack
                // case does for its container.
                return new RouteCommandDispatcher(() => SuperviewOfType<MainWindowView>(), (Route)r);
            }

            return null;
        }

        /// <summary>
        /// A single selection whose target is a RoutableObjectCommandDispatcher shows that
        /// dispatcher's own menu. Every other case builds a generic menu of edit, color and insert
        /// items.
        /// </summary>
        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            var ccb = ((IProvideCommandTarget)this).GetCommandTarget(null) as RoutableObjectCommandDispatcher;
            if (ccb != null)
            {
                // With no pointer position, as when the menu is opened from the keyboard, the menu
                // opens at (10, 10).
                TrackPopupMenu(ccb.GetContextMenu(), pt.HasValue ? pt.Value : new Vector(10.0, 10.0), pointerKind);
                return;
            }

            Menu menu;
            // An empty selection offers only Paste. Any other selection that reaches this point
            // gets Cut, Copy, Paste and Delete.
            if (SelectedObjects.Count() == 0)
            {
                menu = new Menu
                {
                    InitItems = new MenuBase[] 
                    {
                    new MenuItem(T("Paste"), "edit.paste"),
                    }
                };
            }
            else
            {
                menu = new Menu
                {
                    InitItems = new MenuBase[] 
                    {
                        new MenuItem(T("Cut"), "edit.cut"),
                        new MenuItem(T("Copy"), "edit.copy"),
                        new MenuItem(T("Paste"), "edit.paste"),
                        new MenuItem(T("Delete"), "edit.delete"),
                    }
                };
            }

            // MIDI routes are left out of the color menu. The color items go after the edit items
            // and before the insert block added next.
            var colorable = SelectedObjects
                .Where(x => !(x is MidiRoute))
                .OfType<IObjectWithBasicColor>();
            if (colorable.Any())
            {
                menu.Items.Add(new MenuSeparator());
                menu.Items.Add(new ColorMenu(new ObjectsWithBasicColor(colorable)));
            }

            

            // The insert block is placed at indexes 0 to 9 after the other items are built, so it
            // always sits above them whichever branch made the menu. The indexes must stay
            // consecutive.
            menu.Items.Insert(0, new MenuItem(T("Auto Arrange"), "diagram|edit.autoArrange"));
            menu.Items.Insert(1, new MenuItem(T("Expand Ports"), "diagram|view.toggleExpandObjectPorts"));
            menu.Items.Insert(2, new MenuSeparator());
            menu.Items.Insert(3, new MenuItem(T("Insert &Plugin..."), "insert.plugin"));
            menu.Items.Insert(4, new MenuItem(T("Insert &Embedded Rack"), "insert.embeddedRack"));
            menu.Items.Insert(5, new MenuItem(T("Insert Embedded Rack (from &file)..."), "insert.embeddedRackFromFile"));
            menu.Items.Insert(6, new MenuItem(T("Insert New Linked &Rack..."), "insert.newRack"));
            menu.Items.Insert(7, new MenuItem(T("Insert E&xisting Linked Rack..."), "insert.existingRack"));
            menu.Items.Insert(8, new MenuItem(T("Insert Media Pla&yer"), "insert.mediaPlayer"));
            menu.Items.Insert(9, new MenuSeparator());

            // Filtering runs after every item has been added, so the inserted items are checked as
            // well.
            CommandAuth.FilterMenu(menu);

            // InsertAtMouse is subscribed to ObjectAdded only while ExecuteCommand runs. As a
            // result, only objects added by the clicked command are moved to the click point. Its
            // int argument is not used.
            menu.ContainedItemClicked = mi =>
            {
                // Position op objects being created to the current mouse coords
                Action<int, RoutableObject> InsertAtMouse = (pos, obj)=>
                {
                    // The menu point is in this panel's coordinates and is converted to WiringView
                    // coordinates before it is stored as the object's wiring position.
                    var wiringPt = ConvertCoordsTo(WiringView, pt.HasValue ? pt.Value : new Vector(5.0, 5.0));
                    obj.WiringPositionX = wiringPt.X;
                    obj.WiringPositionY = wiringPt.Y;
                };

                _rackBase.ObjectAdded += InsertAtMouse;
                MainWindow.Instance.BubbleTarget.ExecuteCommand(mi.Id, null);
                _rackBase.ObjectAdded -= InsertAtMouse;
            };

            // If the menu opened from the keyboard (pt null), the fallback position is used here,
            // and InsertAtMouse uses the same fallback position for inserted objects.
            TrackPopupMenu(menu, pt.HasValue ? pt.Value : new Vector(5.0, 5.0), pointerKind);
        }

        [Command("diagram|edit.autoArrange")]
        void onAutoArrange()
        {
            WiringView.AutoArrange(false);
        }

        [Command("diagram|view.toggleExpandObjectPorts")]
        void onShowObjectPorts()
        {
            // Flips the flag stored on the rack and copies it to the view. This needs a rack to be
            // assigned.
            _rackBase.ShowPortsInRoutingDiagram = !_rackBase.ShowPortsInRoutingDiagram;
            WiringView.PortsVisible = _rackBase.ShowPortsInRoutingDiagram;
        }

        [CommandState("diagram|view.toggleExpandObjectPorts")]
        CommandState onShowObjectPortsState()
        {
            // Shows as checked while ports are expanded, and as plainly enabled while they are
            // collapsed.
            if (!_rackBase.ShowPortsInRoutingDiagram)
                return CommandState.Enabled;
            else
                return CommandState.Checked;
        }

        /// <summary>
        /// Runs the primary action of the selected object's dispatcher. When the selection's target
        /// is not a RoutableObjectCommandDispatcher, nothing happens.
        /// </summary>
        public void OnDoubleClick()
        {
            var ccb = ((IProvideCommandTarget)this).GetCommandTarget(null) as RoutableObjectCommandDispatcher;
            if (ccb != null)
            {
                ccb.InvokePrimaryAction();
            }
        }

        /// <summary>
        /// In normal mode, objects added while Track runs are placed at the centre of the add
        /// button, and the handler is removed once Track returns. In blank-slate mode no handler is
        /// attached, and the diagram is auto-arranged after Track returns instead.
        /// </summary>
        public void OnAddPopup(Rectangle addButtonRect)
        {
            Action<int, RoutableObject> positionAtButton = (arg1, arg2) =>
            {
                arg2.WiringPositionX = addButtonRect.Center.X;
                arg2.WiringPositionY = addButtonRect.Center.Y;
            };

            var blankSlateMode = WiringView.BlankSlateMode;
            if (!blankSlateMode)
            {
                // For non-blank-slate case we need to position adding to the add button
                _rackBase.ObjectAdded += positionAtButton;
            }

            AddObjectFooterSlot.CreateInsertObjectPopup(_rackBase)
                .Track(WiringView, addButtonRect, Gravity.Right);

            if (blankSlateMode)
            {
                // Auto-arrange in blank slate mode
                WiringView.AutoArrange(false);
            }
            else
            {
                // For non-blank-slate case remove the event handler added above
                _rackBase.ObjectAdded -= positionAtButton;
            }
        }

        protected override void OnPreviewKey(Key key)
        {
            if (key.IsPress)
            {
                // Return, pressed alone or with Ctrl only, acts as a double click and is consumed.
                // Every other key, and every key release, goes on to the base handler.
                if (key.Modifiers == KeyModifier.None || key.Modifiers == KeyModifier.Ctrl)
                {
                    if (key.KeyCode == KeyCode.Return)
                    {
                        OnDoubleClick();
                        return;
                    }
                }
            }
            base.OnPreviewKey(key);
        }

        protected override void OnHostAttached()
        {
            base.OnHostAttached();
            // The slot is only built once a host is attached, because OnSelectionChanged returns
            // early before then.
            OnSelectionChanged();
        }

        /// <summary>
        /// First detaches the current slot content. If a host is attached, it then updates the main
        /// window's active object and fills the slot. Zero or several selected items show a text
        /// view. One selected item shows the slot view matching its kind, or the route slot for a
        /// route.
        /// </summary>
        public void OnSelectionChanged()
        {
            if (_slotContainer.ContentView != null)
            {
                // Retire
                var old = _slotContainer.ContentView;

                // Remove 'page'
                _slotContainer.ContentView = null;
            }

            // Without a host the slot container is left empty.
            if (!IsHostAttached)
                return;

            SuperviewOfType<MainWindowView>()?.UpdateActiveObject();

            var prevSlotView = _slotContainer.ContentView;

            // Get current selection
            var selection = WiringView.Selection.ToList();

            // Single selection?
            if (selection.Count != 1)
            {
                // No selection
                if (_noSelView == null)
                {
                    // The placeholder text view is created once, on first use, and its text is
                    // updated on every call after that.
                    _noSelView = new TextView()
                    {
                        Width = FillParent,
                        Height = FillParent,
                        Gravity = Gravity.Center,
                    };
                }
                _noSelView.Text = selection.Count == 0 ? T("(no selection)") : T("(multiple selection)");
                _slotContainer.ContentView = _noSelView;
            }
            else
            {
                // The single selected proxy is mapped back to its model object to choose the slot.
                var el = ProxySet.GetObjectFromProxy(selection[0]);

                // Setup the content investigator
                var ro = el as RoutableObject;
                if (ro != null)
                {
                    switch (ro.Kind)
                    {
                        case RoutableObjectKind.ExternalInputPorts:
                            {
                                var ip = GetSlotView<InputPortsSlot>();
                                ip.Init((ExternalInputPorts)ro);
                                _slotContainer.ContentView = ip;
                                break;
                            }

                        case RoutableObjectKind.ExternalOutputPorts:
                            {
                                var op = GetSlotView<OutputPortsSlot>();
                                op.Init((ExternalOutputPorts)ro);
                                _slotContainer.ContentView = op;
                                break;
                            }

                        case RoutableObjectKind.Plugin:
                            {
                                var p = GetSlotView<PluginSlot>();
                                p.Init((Plugin)ro);
                                _slotContainer.ContentView = p;
                                break;
                            }

                        case RoutableObjectKind.Rack:
                            {
                                var r = GetSlotView<RackHostSlot>();
                                r.Init((RackHost)ro);
                                _slotContainer.ContentView = r;
                                break;
                            }

                        case RoutableObjectKind.MediaPlayer:
                            {
                                var m = GetSlotView<MediaPlayerSlot>();
                                m.Init((MediaPlayer)ro);
                                _slotContainer.ContentView = m;
                                break;
                            }

                        // Any other kind leaves the slot empty.
                        default:
                            _slotContainer.ContentView = null;
                            break;
                    }
                }

                // Setup Route Config
                var r2 = el as Route;
                if (r2 != null)
                {
                    var rs = GetSlotView<RouteSlot>();
                    rs.Init(r2);
                    _slotContainer.ContentView = rs;
                }
            }

            // Retire old work area content
            if (_slotContainer.ContentView != prevSlotView)
                prevSlotView?.RetireView();
        }

        Dictionary<Type, View> _slotViews;
        /// <summary>
        /// Keeps one instance per slot type. A cached instance has RetireView called on it before
        /// it is returned for the caller to Init again. A missing instance is created with its
        /// parameterless constructor and cached.
        /// </summary>
        T GetSlotView<T>() where T:View, new()
        {
            View view;
            if (_slotViews.TryGetValue(typeof(T), out view))
            {
                view.RetireView();
                return (T)view;
            }
            else
            {
                view = new T();
                _slotViews.Add(typeof(T), view);
                return (T)view;
            }
        }


        [Command("view.zoomIn")]
        void OnZoomIn()
        {
            // Zoom in and out go through the scroll view, on which zoom was enabled in the
            // constructor with limits of 0.2 and 2.0.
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
            // Resets the scale directly on the WiringView rather than through the scroll view.
            WiringView.ContentScale = 1.0;
        }


        [Command("edit.followRouteForward")]
        void onFollowRouteForward()
        {
            // Follows the route from the single selected object. The result goes to the object
            // overload of SelectObject, which ignores values of any other type.
            SelectObject(FollowRoute.FollowRouteForward(SelectedObject));
        }

        [Command("edit.followRouteReverse")]
        void onFollowRouteReverse()
        {
            SelectObject(FollowRoute.FollowRouteReverse(SelectedObject));
        }

        void IWiringViewSite.OnSelectionChanged()
        {
            OnSelectionChanged();
        }

        /// <summary>
        /// Nothing needs to happen here when the view cancels auto layout.
        /// </summary>
        void IWiringViewSite.OnCancelAutoLayout()
        {
        }

        void IWiringViewSite.OnDoubleClick()
        {
            OnDoubleClick();
        }

        /// <summary>
        /// Rejects a wire if the target already routes back to the source. For example, with A
        /// routed to B, dragging B to A gives toRO = A and fromRO = B; A.DoesRouteTo(B) is true, so
        /// the wire is refused. Both components are cast to RoutableObject.
        /// </summary>
        bool IWiringViewSite.OnCanAddWire(PortSpec from, PortSpec to)
        {
            var fromRO = (RoutableObject)ProxySet.GetObjectFromProxy(from.Component);
            var toRO = (RoutableObject)ProxySet.GetObjectFromProxy(to.Component);

            // Would it create a loop?
            if (toRO.DoesRouteTo(fromRO))
                return false;

            return true;
        }

        /// <summary>
        /// Repeats the loop check before adding. A port kind of "MIDI" makes a MidiRoute and any
        /// other kind makes an AudioRoute. Port indexes are turned into port names, and the route
        /// is inserted through the rack that owns the source object.
        /// </summary>
        void IWiringViewSite.OnAddWire(PortSpec from, PortSpec to)
        {
            var fromRO = (RoutableObject)ProxySet.GetObjectFromProxy(from.Component);
            var toRO = (RoutableObject)ProxySet.GetObjectFromProxy(to.Component);

            // Does it actually create a loop?
            if (toRO.DoesRouteTo(fromRO))
                return;

            Route r;
            if (from.Kind == "MIDI")
                r = new MidiRoute();
            else
                r = new AudioRoute();
            r.SourcePort = from.Component.OutputPortName(from.PortIndex);
            r.SetTarget(toRO.Kind, toRO.Name, to.Component.InputPortName(to.PortIndex));
            ((RackBase)(fromRO.Owner as RackBase)).InsertRoute(fromRO, r);
        }

        bool IWiringViewSite.OnEditWireSource(Wire wire, PortSpec from)
        {
            // The wire proxy maps to a Route. The rack two owners up performs the edit, and the
            // method always returns true.
            var r = (Route)ProxySet.GetObjectFromProxy(wire);
            var ro = (RoutableObject)ProxySet.GetObjectFromProxy(from.Component);
            string output = from.Component.OutputPortName(from.PortIndex);
            ((RackBase)r.Owner.Owner).EditRouteSource(r, ro, output);
            return true;
        }

        bool IWiringViewSite.OnEditWireTarget(Wire wire, PortSpec to)
        {
            // Works like the source edit, but changes the route's target input. It also always
            // returns true.
            var r = (Route)ProxySet.GetObjectFromProxy(wire);
            var ro = (RoutableObject)ProxySet.GetObjectFromProxy(to.Component);
            string input = to.Component.InputPortName(to.PortIndex);
            ((RackBase)r.Owner.Owner).EditRouteTarget(r, ro, input);
            return true;
        }

        /// <summary>
        /// Forwards the view's request to the public OnAddPopup.
        /// </summary>
        void IWiringViewSite.OnAddPopup(Rectangle addButtonRect)
        {
            OnAddPopup(addButtonRect);
        }
    }
}
