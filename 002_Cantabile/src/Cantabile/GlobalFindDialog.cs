/*
 * Provides a modal search dialog that fuzzy-matches typed text against the routable objects, named
 * routes and states of the current song and its nested racks, plus the songs of the current set
 * list. Each text change rebuilds the FindTarget list from the live song, scores every target with
 * StringScore.Score, and lists those scoring above zero in descending order with the top row
 * selected. Each FindTarget subclass wraps one kind of object and supplies a name, a type label, a
 * Goto action used by OK or double-click, and an optional Open action used by the Open button or
 * Alt+Return. Subrack targets append their rack's contents while the target list is being walked,
 * so nested racks are followed to any depth.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Topten.GuiKit;
using Cantabile.Core;
using Cantabile.SetLists;
using Cantabile.Racks;
using Cantabile.Utils;
using static Topten.GuiKit.ColumnHeaders;
using Cantabile.Dialogs;

namespace Cantabile
{
    public class GlobalFindDialog : Dialog
    {
        public GlobalFindDialog()
        {
            Title = Translation.T("Find");

            // Layout
            this.Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews = new View[] 
                {
                    (_textField = new TextField()
                    {
                        Id = "textSearch",
                        Width = -1,
                        MarginTop=-3,
                        PlaceholderText = Translation.T("Type to find anything..."),
                        TextChanged=OnTextChanged,
                    }),

                    (_listView = new ListBox<FindTarget>
                    {
                        Id = "listResults",
                        Width = -1,
                        Height = -1,
                        Columns=new Column[]
                        {
                            new Column(Translation.T("Name"), 260),
                            new Column(Translation.T("Type"), 260),
                        },
                        FormatSubItem=(item, pos)=>
                        {
                            // Column position 0 shows DisplayName, which carries the owning rack
                            // path, and position 1 shows TypeName; any other position shows "?".
                            switch (pos)
                            {
                                case 0:
                                    return item.DisplayName;
                                case 1:
                                    return item.TypeName;
                            }
                            return "?";
                        },
                        DoubleClick=() =>
                        {
                            // Double-clicking a row behaves like OK: the modal loop ends and the
                            // selected target's Goto runs.
                            OnOK();
                        },
                        SelectionChanged=UpdateButtons,
                    }),

                    (_okButtons = new OKCancelButtons()),
                },
            };
            // The Open button is inserted at index 0 so it sits before OK and Cancel in the button
            // row; OK and Open both start disabled until UpdateButtons sees a selection.
            _okButtons.SubViews.Insert(0, _openButton = new Button()
            {
                Text = Translation.T("&Open"),
                Enabled = false,
                Click=OnOpenButton,
            });
            _okButtons.OKButton.Enabled = false;

            Resizeable = true;
            MinimumSize = new Size(600, 400);

            ((ViewHost)Client).RegisterKeyboardFilter(KeyboardFilter);
        }

        private ListBox<FindTarget> _listView;
        TextField _textField;

        List<FindTarget> _findTargets = new List<FindTarget>();

        OKCancelButtons _okButtons;
        Button _openButton;

        /// <summary>
        /// OK needs any selected row, while Open also needs the target's CanOpen, so a selected
        /// audio route enables OK but leaves Open disabled; this runs on every selection change and
        /// after every text change.
        /// </summary>
        void UpdateButtons()
        {
            _okButtons.OKButton.Enabled = _listView.SelectedItem != null;
            _openButton.Enabled = _listView.SelectedItem != null && _listView.SelectedItem.CanOpen;
        }

        /// <summary>
        /// Up, Down, PageUp and PageDown pressed while the text field has focus are sent to the
        /// list and the original key is cancelled, so the selection moves while typing continues in
        /// the field.
        /// </summary>
        private void KeyboardFilter(Key key)
        {
            // Forward navigation keys to the list view
            if (key.IsPress && key.TargetView.IsSubviewOf(_textField))
            {
                switch (key.KeyCode)
                {
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.PageUp:
                    case Keys.PageDown:
                        _listView.SendKey(key);
                        key.Cancel();
                        break;
                }
            }
        }

        protected override bool OnPreviewKeyEvent(Key key)
        {
            // Alt+Return triggers the Open action, and the key is still passed on to the base
            // handler afterwards.
            if (key.KeyCode == Keys.Return && Keyboard.IsKeyPressed(Keys.Alt))
            {
                OnOpenButton();
            }

            return base.OnPreviewKeyEvent(key);
        }

        protected override void OnWillOpen()
        {
            // Placement and column widths are restored from MainWindow here and written back in
            // OnWillClose, so the dialog keeps its position, size and columns between uses.
            Placement = MainWindow.Instance.GlobalFindPlacement;
            _listView.ColumnWidthsByPosition = MainWindow.Instance.GlobalFindColumnLayout;
            base.OnWillOpen();
        }

        protected override void OnWillClose()
        {
            MainWindow.Instance.GlobalFindPlacement = Placement;
            MainWindow.Instance.GlobalFindColumnLayout = _listView.ColumnWidthsByPosition;
            base.OnWillClose();
        }

        void OnOpenButton()
        {
            if (_listView.SelectedItem == null || !_listView.SelectedItem.CanOpen)
                return;

            // The modal loop is ended with a true result first, then the selected item is read
            // again from the list and its Open runs.
            this.EndModal(true);
            _listView.SelectedItem.Open();
        }

        protected override void OnOK()
        {
            if (_listView.SelectedItem == null)
                return;

            this.EndModal(true);
            _listView.SelectedItem.Goto();
        }

        void OnTextChanged()
        {
            // Get the search text
            var searchText = _textField.Text;

            // Clear the list?
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // Empty or whitespace-only text empties the results instead of scoring every
                // target.
                _listView.Items.Clear();
                UpdateButtons();
                return;
            }

            // Load find targets
            LoadFindTargets();

            // Score each
            foreach (var ft in _findTargets)
            {
                // Scoring uses Name rather than DisplayName, so the rack path prefix shown in the
                // list never affects matching.
                ft.Score = StringScore.Score(ft.Name, searchText);
            }

            // Only targets scoring above zero are listed, highest first, and this replaces
            // whatever the list held before.
            _listView.LoadItems = _findTargets.Where(x => x.Score > 0).OrderByDescending(x => x.Score);

            if (_listView.Items.Count > 0)
            {
                // Selecting the first row lets Return go straight to the best match without
                // touching the list.
                _listView.SelectedIndex = 0;
            }

            UpdateButtons();
        }

        /// <summary>
        /// Joins a parent path and a name with an arrow, returning the name alone when the parent
        /// is null or empty; for example ("Drums", "Kick") gives "Drums → Kick" and ("", "Kick")
        /// gives "Kick".
        /// </summary>
        static string ArrowString(string a, string b)
        {
            if (string.IsNullOrEmpty(a))
                return b;

            return string.Format("{0} → {1}", a, b);
        }

        /// <summary>
        /// Builds the path of rack host names from outermost to innermost by recursing through each
        /// rack's PrimaryHost.Owner; null gives null, and a container that is not a Rack with a
        /// primary host gives "". For example, if rack Inner is hosted in rack Outer whose host's
        /// owner yields "", the result is ArrowString("Outer", "Inner"), which is "Outer → Inner".
        /// </summary>
        static string FullName(RouteContainer rb)
        {
            if (rb == null)
                return null;

            var rack = rb as Rack;
            if (rack != null && rack.PrimaryHost != null)
            {
                return ArrowString(FullName(rack.PrimaryHost.Owner), rack.PrimaryHost.Name);
            }

            return "";
        }

        /// <summary>
        /// Wraps one named route; the type label is "MIDI Route" for a MidiRoute and "Audio Route"
        /// for anything else, and only MIDI routes can be opened, which shows their settings
        /// dialog.
        /// </summary>
        class RouteFindTarget : FindTarget
        {
            Route _route;

            public RouteFindTarget(Route r)
            {
                _route = r;
            }

            public override string DisplayName
            {
                get { return ArrowString(GlobalFindDialog.FullName(_route.Owner.Owner), _route.Name); }
            }

            public override string TypeName
            {
                get { return (_route is MidiRoute ? Translation.T("MIDI Route") : Translation.T("Audio Route")); }
            }

            public override string Name
            {
                 get { return _route.Name; }
            }

            public override void Goto()
            {
                MainWindow.Instance.RacksContainer.SelectRoute(_route);
            }

            public override bool CanOpen
            {
                get { return _route is MidiRoute; }
            }

            public override void Open()
            {
                MidiRouteSettingsDialog.Show(_route as MidiRoute);
            }
        }

        /// <summary>
        /// Shared base for entries taken from a rack's Objects: it matches on the object's name,
        /// prefixes the display with its owner's path and navigates by selecting the object in the
        /// racks container, leaving the type label and Open behaviour to subclasses.
        /// </summary>
        abstract class RoutableObjectFindTarget : FindTarget
        {
            protected RoutableObject _ro;

            public RoutableObjectFindTarget(RoutableObject ro)
            {
                _ro = ro;
            }

            public override string Name
            {
                get { return _ro.Name; }
            }

            public override void Goto()
            {
                MainWindow.Instance.RacksContainer.SelectObject(_ro);
            }

            public override string DisplayName
            {
                get { return ArrowString(GlobalFindDialog.FullName(_ro.Owner), _ro.Name); }
            }
        }

        class PluginFindTarget : RoutableObjectFindTarget
        {
            public PluginFindTarget(Plugin plugin)
                : base(plugin)
            {
            }

            public override string TypeName
            {
                get { return Translation.T("Plugin"); }
            }

            /// <summary>
            /// A plugin is openable only when it has a PluginHost; Open then passes it to
            /// OpenPluginEditor.
            /// </summary>
            public override bool CanOpen
            {
                get
                {
                    var plugin = _ro as Plugin;
                    if (plugin.PluginHost == null)
                        return false;

                    return true;
                }
            }

            public override void Open()
            {
                var plugin = _ro as Plugin;
                CantabileApp.Instance.OpenPluginEditor(plugin);
            }

        }

        class RackHostFindTarget : RoutableObjectFindTarget
        {
            RackHost _rackHost;

            public RackHostFindTarget(RackHost rh)
                : base(rh)
            {
                _rackHost = rh;
            }

            public override string TypeName
            {
                get { return Translation.T("Rack"); }
            }

            /// <summary>
            /// Appends the hosted rack's objects, routes and states to the same list
            /// LoadFindTargets is iterating; because that loop re-reads Count on each pass, the new
            /// entries are visited too and any subracks inside them expand in turn.
            /// </summary>
            public override void LoadOtherTargets(List<FindTarget> targets)
            {
                if (_rackHost.Rack != null)
                {
                    LoadFindTargets(targets, _rackHost.Rack);
                }
                base.LoadOtherTargets(targets);
            }

            public override bool CanOpen
            {
                // A subrack with no loaded Rack is still listed, but it cannot be opened.
                get { return _rackHost.Rack != null; }
            }

            public override void Open()
            {
                MainWindow.Instance.RacksContainer.ShowRack(_rackHost.Rack);
            }
        }

        class MediaPlayerFindTarget : RoutableObjectFindTarget
        {
            public MediaPlayerFindTarget(MediaPlayer mp)
                : base(mp)
            {
            }

            public override string TypeName
            {
                get { return Translation.T("Media Player"); }
            }

            public override bool CanOpen
            {
                get { return true; }
            }

            public override void Open()
            {
                // The media player dialog is run through PostedCallback.Invoke rather than
                // directly inside Open.
                PostedCallback.Invoke(() =>
                {
                    var dlg = new MediaPlayerDialog(_ro as MediaPlayer);
                    dlg.DoModal();
                });
            }
        }

        /// <summary>
        /// Wraps one rack or song state; its type label depends on whether the owning container
        /// IsSong, and Open loads the state through LoadStateInteractive.
        /// </summary>
        class StateFindTarget : FindTarget
        {
            State _state;

            public StateFindTarget(State s)
            {
                _state = s;
            }

            public override string TypeName
            {
                get { return _state.Owner.IsSong ?  Translation.T("Song State") : Translation.T("Rack State"); }
            }

            public override string DisplayName
            {
                get { return ArrowString(GlobalFindDialog.FullName(_state.Owner), _state.Name); }
            }

            public override string Name
            {
                get{ return _state.Name; }
            }

            /// <summary>
            /// The owning rack is selected first and the States tab shown before the state itself
            /// is selected in the States panel.
            /// </summary>
            public override void Goto()
            {
                MainWindow.Instance.RacksContainer.SelectRack(_state.Owner);
                MainWindow.Instance.SidePanelActiveTab = SidePanelTab.States;
                MainWindow.Instance.SidePanel.StatesPanel.SelectState(_state);
            }

            public override bool CanOpen
            {
                get { return true; }
            }

            public override void Open()
            {
                _state.Owner.LoadStateInteractive(_state);
            }
        }

        /// <summary>
        /// Wraps one set list song; it keeps the base DisplayName, so the list shows the plain song
        /// name with no path, and Open loads it with the SetListManualChange reason.
        /// </summary>
        class SongFindTarget : FindTarget
        {
            SetListSong _song;

            public SongFindTarget(SetListSong s)
            {
                _song = s;
            }

            public override string TypeName
            {
                get { return Translation.T("Song"); }
            }

            public override string Name
            {
                get { return _song.Name; }
            }

            public override void Goto()
            {
                MainWindow.Instance.SidePanelActiveTab = SidePanelTab.SetList;
                MainWindow.Instance.SidePanel.SetListPanel.SelectSong(_song);
            }

            public override bool CanOpen
            {
                get { return true; }
            }

            public override void Open()
            {
                _song.Owner.LoadSongInteractive(SwitchSongReason.SetListManualChange, _song);
            }
        }

        /// <summary>
        /// Objects whose kind CreateFindTarget does not handle are dropped as nulls, routes with a
        /// null or empty name are skipped, and every state is added.
        /// </summary>
        static void LoadFindTargets(List<FindTarget> targets, RackBase rb)
        {
            targets.AddRange(rb.Objects.Select(x => GlobalFindDialog.CreateFindTarget(x)).Where(x => x!=null));
            targets.AddRange(rb.AllRoutes.Where(x=> string.IsNullOrEmpty(x.Name)==false).Select(x => new RouteFindTarget(x)));
            targets.AddRange(rb.States.Select(x => new StateFindTarget(x)));
        }

        /// <summary>
        /// Each call discards the previous targets and builds a fresh list, so the results reflect
        /// the song's contents at the time of the keystroke.
        /// </summary>
        void LoadFindTargets()
        {
            if (this._findTargets == null)
                return;

            // Create a new find targets set
            _findTargets = new List<FindTarget>();

            // Song objects
            LoadFindTargets(_findTargets, CantabileApp.Instance.Song);
            // An index loop over a growing list is used so that targets appended by
            // LoadOtherTargets are expanded as well; set list songs are added after the loop and
            // so are never expanded.
            for (int i = 0; i < _findTargets.Count; i++)
            {
                _findTargets[i].LoadOtherTargets(_findTargets);
            }

            // Include set list songs
            if (CantabileApp.Instance.SetList != null)
            {
                _findTargets.AddRange(CantabileApp.Instance.SetList.JustSongs.Select(x => new SongFindTarget(x)));
            }
        }

        /// <summary>
        /// Score is written by OnTextChanged before sorting; by default a target cannot be opened,
        /// Open does nothing, DisplayName equals Name and LoadOtherTargets adds nothing.
        /// </summary>
        abstract class FindTarget
        {
            public double Score;

            abstract public string Name
            { 
                get;
            }

            abstract public string TypeName
            { 
                get;
            }
            
            abstract public void Goto();

            public virtual void Open()
            { 
            }

            public virtual bool CanOpen
            {
                get { return false; }
            }

            public virtual string DisplayName
            {
                get { return Name; }
            }

            public virtual void LoadOtherTargets(List<FindTarget> targets)
            {
            }
        }

        /// <summary>
        /// Maps media players, plugins and subracks to their targets and returns null for any other
        /// kind, which the caller filters out.
        /// </summary>
        static FindTarget CreateFindTarget(RoutableObject ro)
        {
            switch (ro.Kind)
            {
                case RoutableObjectKind.MediaPlayer:
                    return new MediaPlayerFindTarget(ro as MediaPlayer);
                case RoutableObjectKind.Plugin:
                    return new PluginFindTarget(ro as Plugin);
                case RoutableObjectKind.SubRack:
                    return new RackHostFindTarget(ro as RackHost);
            }
            return null;
        }
    }
}
