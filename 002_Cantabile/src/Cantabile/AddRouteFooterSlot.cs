/*
 * Builds the footer row under a routable object, with an "Add Route" button. Init binds the object
 * and OnRetireView clears it, so the row must be initialised before its popup is opened. The popup
 * lists the object's MIDI sources followed by its audio sources. Picking an entry creates a MIDI
 * or audio route from that source port and inserts it into the object's owning rack. The
 * paste-only context menu is created lazily once and shared by all instances.
 */
using Cantabile.Racks;
using System;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.Platform;

namespace Cantabile
{
	public class AddRouteFooterSlot : TableRow
    {
        Button _addRouteButton;
        RoutableObject _object;

        public AddRouteFooterSlot() : base("TableRow_ChildFooter")
        {
            InitSubViews = new View[] {
                new LinearLayout {
                    Orientation = Orientation.Horizontal,
                    Gravity = Gravity.Top,
                    InitSubViews = new View[] {
                        new Gripper()
                    }
                },
                _addRouteButton = new SlotButton(Translation.T("Add Route")) {
                    TrackPopup = OnAddRoutePopup,
                    GetContextMenu = GetContextMenu,
                    TooltipInfo = new CantabileTooltipInfo(Translation.T("Add Route"), Translation.T("Adds a new audio or MIDI route from this object to another object.")),
                    PointerLock = MainWindow.Instance.IsPointerLocked,
                    InternalId = 6
                }
            };
        }

        public override string OnGetClassName()
        {
            return "AddRouteSlot";
        }

        protected override void OnRetireView()
        {
            _object = null;
            base.OnRetireView();
        }

        public void Init(RoutableObject obj)
        {
            _object = obj;
        }

        /// <summary>
        /// One popup entry: a source port name and whether that port is a MIDI source or an audio
        /// source.
        /// </summary>
        class RouteInfo
        {
            public bool IsMidiSource;
            public String Name;
        }

        /// <summary>
        /// For a MIDI source, the new route's IgnoreSharedTranspose comes from the object's report
        /// on whether that source is already transposed. Audio routes take only the source port.
        /// Insertion goes through the object's Owner treated as a RackBase.
        /// </summary>
        void AddRoute(RouteInfo ri)
        {
            Route route;
            if (ri.IsMidiSource)
            {
                var mr = new MidiRoute();
                route = mr;
                mr.IgnoreSharedTranspose = _object.IsMidiSourceAlreadyTransposed(ri.Name);
            }
            else
            {
                route = new AudioRoute();
            }

            route.SourcePort = ri.Name;
            (_object.Owner as RackBase).InsertRoute(_object, route);
        }

        /// <summary>
        /// SelectedIndex -1 shows no entry as current. Because MIDI sources are added first, they
        /// always appear above the audio sources in the list.
        /// </summary>
        void OnAddRoutePopup()
        {
            var popup = new PopupMenu<RouteInfo>(Translation.T("New Route From"))
            {
                FormatItem = (item) => item.Name,
                ClickItem = AddRoute,
                SelectedIndex = -1,
            };

            popup.Items.AddRange(_object.GetMidiSources(true).Select(x => new RouteInfo { IsMidiSource = true, Name = x }));
            popup.Items.AddRange(_object.GetAudioSources(true).Select(x => new RouteInfo { IsMidiSource = false, Name = x }));
            popup.Track(_addRouteButton);
        }

        static Menu _contextMenu;
        /// <summary>
        /// Created on first use and then reused, since the field is static; its single item runs
        /// "edit.paste".
        /// </summary>
        static Menu GetContextMenu()
        {
            if (_contextMenu == null)
            {
                _contextMenu = new Menu
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem ( Translation.T("&Paste"), "edit.paste"),
                    }
                };
            }
            return _contextMenu;
        }
	}
}
