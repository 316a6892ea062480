/*
 * Defines a switch binding point whose only setting is an inversion flag, and a resizable search
 * dialog that fuzzy-matches names of objects, named wires, presets or song states, and set list
 * songs in the current song. Each change of the search text rebuilds the candidate list by walking
 * the current song's document and its nested racks. It then scores each candidate's name against
 * the text and lists the positive scores best first. OK or a double click reveals the selected
 * item in the main window, while Apply or Alt+Return runs the item's own action when CanExecute
 * allows it. Navigation keys typed in the search box are forwarded to the list, so the selection
 * moves without leaving the text field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Racks;
using Topten.GuiKit;
using Topten.JsonKit;

[DualName("switchToSwitch", "Switch to Switch")]
sealed partial class SwitchToSwitchAction : BindingPointBase
{
    /// <summary>
    /// Holds the inversion flag; it is given to the handle at construction and again on every
    /// connection.
    /// </summary>
    StreamHandle.StreamConfig _settings;
    StreamHandle _handle;

    public SwitchToSwitchAction()
    {
        // The handle is created once and returned by every CreateHandle call, so all callers share
        // one instance.
        _handle = new StreamHandle(_settings);
    }

    protected override void OnConnected()
    {
        // Passes the current settings to the handle before the base connection logic runs, so a
        // flag set after construction is handed over.
        _handle.SetValue(_settings);
        base.OnConnected();
    }

    protected override NativeValueControl CreateHandle()
    {
        return _handle;
    }

    /// <summary>
    /// Serialized under the key "inverted"; the setter stores the flag in _settings and then calls
    /// Complete().
    /// </summary>
    [Json("inverted"), SourceLine("Inverted", 38, Scope = ParameterEditorKind.Boolean)]
    public bool Inverted
    {
        get
        {
            return _settings.Inverted;
        }
        set
        {
            _settings.Inverted = value;
            Complete();
        }
    }

    public override string GetName()
    {
        // The display label depends on the flag, so toggling Inverted changes the name.
        return Inverted
            ? Labels.Global.SignalTypes.SwitchToSwitchInverted
            : Labels.Global.SignalTypes.SwitchToSwitch;
    }

    public override bool IsOpen()
    {
        return true;
    }

    /// <summary>
    /// The current value is the target's.
    /// </summary>
    public override double GetVolume()
    {
        // Reads the volume of this object's preset through its IPluginSlot view, and returns 0
        // when GetPreset yields null.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    public override IPluginSlot GetParent()
    {
        // Returns a new instance that copies only the Inverted flag.
        return new SwitchToSwitchAction()
        {
            Inverted = Inverted
        };
    }
}

public sealed class FindRoutableDialog : Dialog
{
    /// <summary>
    /// Key codes compared against Key.KeyCode in the keyboard filter and in OnPreviewKeyEvent.
    /// </summary>
    const int KeyReturn = 13;
    const int KeyAlt = 18;
    const int KeyPageUp = 33;
    const int KeyPageDown = 34;
    const int KeyUp = 38;
    const int KeyDown = 40;

    TextField searchTextField;
    ListBox<SearchResultItem> results;
    /// <summary>
    /// Candidates from the last refresh; RefreshAllItems replaces the whole list and UpdateSearch
    /// filters it into results.
    /// </summary>
    List<SearchResultItem> allItems = new List<SearchResultItem>();
    OKCancelButtons okCancelButtons;
    /// <summary>
    /// Apply runs Play on the selection, while OK runs Reveal.
    /// </summary>
    Button applyButton;

    public FindRoutableDialog()
    {
        Title = Labels.Global.SPR.GlobalFindTitle;

        var layout = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews = new View[]
            {
                searchTextField=new TextField()
                {
                    Id="searchText",
                    Width = AutoSize.FillParent,
                    MarginTop = -3,
                    PlaceholderText = Labels.Global.SPR.GlobalFindPlaceholder,
                    TextChanged=() => { UpdateSearch(); },
                },
                results =  new ListBox<SearchResultItem>()
                {
                    Id="results",
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,

                    Columns = new ColumnHeaders.Column[]
                    {
                        new ColumnHeaders.Column(Labels.Global.SPR.GlobalFindPath, 260),
                        new ColumnHeaders.Column(Labels.Global.SPR.GlobalFindType, 260),
                    },

                    FormatSubItem = (item, col) =>
                    {
                        // Column 0 shows the item's path and column 1 its kind label; any other
                        // column index falls back to fixed placeholder text.
                        switch (col)
                        {
                            case 0: return item.GetFullPath();
                            case 1: return item.GetKind();
                        }
                        return "subitem ";
                    },

                    DoubleClick = () =>
                    {
                        // A double click behaves like OK: it reveals the item rather than running
                        // it.
                        DoubleClickedItem();
                    },

                    SelectionChanged=()=>
                    {
                        // Keeps OK and Apply enablement in step with the current selection.
                        UpdateOKButton();
                    }
                },
                okCancelButtons = new OKCancelButtons(Orientation.Horizontal)
                {
                }
            }
        };

        Content = layout;

        // Inserted at index 0 so Apply comes first in the button row; it stays disabled until a
        // selection whose CanExecute is true exists.
        okCancelButtons.SubViews.Insert(0, applyButton = new Button(Labels.Global.Buttons.Apply)
        {
            Enabled = false,
            Click = ExecuteSelection
        });

        // OK starts disabled because the list is empty until text is typed.
        okCancelButtons.OKButton.Enabled = false;

        Resizeable = true;
        MinimumSize = new Size(600, 400);

        (Client as ViewHost).RegisterKeyboardFilter((k) =>
        {
            // Only presses aimed at the search field or its children are redirected; PageUp,
            // PageDown, Up and Down go to the list and are cancelled, so the text field does not
            // also act on them.
            if (k.IsPress && k.TargetView.IsSubviewOf(searchTextField))
            {
                switch (k.KeyCode)
                {
                    case KeyPageUp:
                    case KeyPageDown:
                    case KeyUp:
                    case KeyDown:
                        results.SendKey(k);
                        k.Cancel();
                        break;
                }
            }
        });
    }

    void UpdateOKButton()
    {
        // OK needs only a selection, while Apply also needs the item's CanExecute to return true.
        okCancelButtons.OKButton.Enabled = results.SelectedItem != null;
        applyButton.Enabled = results.SelectedItem != null && results.SelectedItem.CanExecute();
    }

    void SearchTextFieldFilter(Key k)
    {
        // Same routing as the filter registered in the constructor: navigation keys typed in the
        // search field move the list selection instead.
        if (k.IsPress && k.TargetView.IsSubviewOf(searchTextField))
        {
            switch (k.KeyCode)
            {
                case KeyPageUp:
                case KeyPageDown:
                case KeyUp:
                case KeyDown:
                    results.SendKey(k);
                    k.Cancel();
                    break;
            }
        }
    }

    protected override bool OnPreviewKeyEvent(Key k)
    {
        // Alt+Return runs the selected item instead of revealing it; the event still goes to the
        // base handler afterwards.
        if (k.KeyCode == KeyReturn && Keyboard.IsKeyPressed(KeyAlt))
        {
            ExecuteSelection();
        }
        return base.OnPreviewKeyEvent(k);
    }

    protected override void OnWillOpen()
    {
        // Restores the placement and column widths stored on the main window at the last close, so
        // the dialog reopens as it was left.
        Placement = MainWindow2.Instance.GlobalFindPlacement;
        results.ColumnWidthsByPosition = MainWindow2.Instance.GlobalFindColumnLayout;
        base.OnWillOpen();
    }

    protected override void OnWillClose()
    {
        // Writes placement and column widths back to the main window for the next opening.
        MainWindow2.Instance.GlobalFindPlacement = Placement;
        MainWindow2.Instance.GlobalFindColumnLayout = results.ColumnWidthsByPosition;
        base.OnWillClose();
    }

    void ExecuteSelection()
    {
        // Does nothing without a selection or when the item cannot run, matching the Apply
        // button's enablement.
        if (results.SelectedItem == null || !results.SelectedItem.CanExecute())
            return;

        // Ends the modal loop first, then runs the item; SelectedItem is read again after
        // EndModal.
        EndModal(true);
        results.SelectedItem.Play();
    }

    protected override void OnOK()
    {
        if (results.SelectedItem == null)
            return;

        EndModal(true);
        // Reveal brings the item up in the main window after the dialog has been ended.
        results.SelectedItem.Reveal();
    }

    void UpdateSearch()
    {
        // Get search string
        var term = searchTextField.Text;
        // Blank or whitespace-only text empties the list without rebuilding the candidates.
        if (string.IsNullOrWhiteSpace(term))
        {
            results.Items.Clear();
        }
        else
        {
            // Refresh cached results
            RefreshAllItems();

            // Update scores
            foreach (var item in allItems)
            {
                // Scores compare the search text with GetName only, not with the full path shown
                // in the first column.
                item.Score = FuzzyScorer.ComputeSimilarity(item.GetName(), term);
            }

            // Set results
            results.LoadItems = allItems
                .Where(x => x.Score > 0)
                .OrderByDescending(x => x.Score);

            // Select first item
            if (results.Items.Count > 0)
            {
                // Pre-selects the best match so OK acts on the top result right away.
                results.SelectedIndex = 0;
            }
        }

        // Runs on both branches, so the buttons are also disabled when the list is cleared.
        UpdateOKButton();
    }

    static string GetPathFrom(string str, string ident)
    {
        // A null or empty prefix yields the bare name; otherwise the parts are joined with " / ",
        // e.g. ("Rack A", "Piano") gives "Rack A / Piano".
        if (string.IsNullOrEmpty(str))
            return ident;

        return str + " / " + ident;
    }

    static string GetPath(RackDocument doc)
    {
        // A null document gives null, which GetPathFrom treats like an empty prefix.
        if (doc == null)
            return null;

        var rack = doc as AudioMidiRack;
        // Only a rack with a parent rack adds a segment: the path of the parent's document
        // followed by the parent's name, built recursively; any other document yields an empty
        // string. For example, if the parent's document gives "" and the parent is named "Keys",
        // the result is "Keys".
        if (rack != null && rack.GetParentRack() != null)
        {
            return GetPathFrom(GetPath(rack.GetParentRack()?.GetDocument()), rack.GetParentRack().GetName());
        }

        return string.Empty;
    }

    static SearchResultItem GetItemForObject(RoutableObject s)
    {
        // Only media players, plugins and rack hosts become results; other kinds return null, and
        // AddItemsFrom drops them.
        switch (s.GetObjectKind())
        {
            case RoutableObjectKind.MediaPlayer:
                return new MediaPlayerResultItem(s as MediaPlayerRack);

            case RoutableObjectKind.Plugin:
                return new PluginResultItem(s as PluginHost);

            case RoutableObjectKind.RackHost:
                return new RackHostResultItem(s as RackHost2);
        }

        return null;
    }

    static void AddItemsFrom(List<SearchResultItem> coll, RackDocument root)
    {
        // Collects three groups from one document: its routable objects, its wires with a
        // non-empty name, and every state in its state list.
        coll.AddRange(root.GetObjects()
            .Select(s => GetItemForObject(s))
            .Where(x =>x!=null)
            );

        coll.AddRange(root.EnumerateAllWires()
            .Where(o => !string.IsNullOrEmpty(o.GetName()))
            .Select(o => new PluginParameterResultItem(o)));

        coll.AddRange(root.GetStateList().Select(x => new PresetResultItem(x)));
    }

    void RefreshAllItems()
    {
        if (allItems == null)
            return;

        // Rebuilt from scratch on every search so the results reflect the song as it is now.
        allItems = new List<SearchResultItem>();

        // Add rack content
        AddItemsFrom(allItems, AppHost.GetInstance().GetCurrentSong());

        // Add child items
        for (int i = 0; i < allItems.Count; i++)
        {
            // Count is re-read on each pass, so items appended by a rack host's AddChildren are
            // visited too, which expands nested racks to any depth.
            allItems[i].AddChildren(allItems);
        }

        // Add additional items
        if (AppHost.GetInstance().GetCurrentRack() != null)
        {
            // Set list entries come from the current rack's songs and are added after the child
            // pass, so they are never asked for children.
            allItems.AddRange(AppHost.GetInstance().GetCurrentRack().GetSongs().OfType<SongPerformance>().Select(x => new SetListResultItem(x)));
        }
    }

    void DoubleClickedItem()
    {
        OnOK();
    }

    abstract class SearchResultItem
    {
        /// <summary>
        /// Left at its default of false, so CanExecute reports that Play cannot run unless a
        /// subclass overrides it.
        /// </summary>
        private readonly bool _defaultCanExecute;

        /// <summary>
        /// Set by UpdateSearch; only items scoring above 0 are listed, highest first.
        /// </summary>
        public double Score;

        public abstract string GetName();
        public abstract string GetKind();
        public abstract void Reveal();

        protected SearchResultItem()
        {
        }

        public virtual void Play()
        {
        }

        public virtual bool CanExecute()
        {
            return _defaultCanExecute;
        }

        /// <summary>
        /// Defaults to the bare name; subclasses that have a location prepend the rack path.
        /// </summary>
        public virtual string GetFullPath()
        {
            return GetName();
        }

        /// <summary>
        /// Receives the shared candidate list so an item can append more items during
        /// RefreshAllItems.
        /// </summary>
        public virtual void AddChildren(List<SearchResultItem> list)
        {
        }

    }

    sealed class PresetResultItem : SearchResultItem
    {
        RackState _state;

        public PresetResultItem(RackState state)
        {
            _state = state;
        }

        public override string GetKind()
        {
            // A state whose owner is a song is labelled as a song state, otherwise as a preset.
            return _state.GetOwner().IsSong()
                ? Labels.Global.SPR.ItemSongState
                : Labels.Global.SPR.ItemPreset;
        }

        public override string GetFullPath()
        {
            return GetPathFrom(GetPath(_state.GetOwner()), _state.GetName());
        }

        public override string GetName()
        {
            return _state.GetName();
        }

        public override void Reveal()
        {
            // Opens the owning rack's command handler, switches the side panel to the states tab,
            // and scrolls to this state when GetPendingPanel returns a panel.
            MainWindow2.Instance.GetRackCommandHandler(_state.GetOwner(), true);
            MainWindow2.Instance.SetSidePanelTab(SidePanelTab.States);
            MainWindow2.Instance.GetSidePanelView().GetPendingPanel()?.ScrollToState(_state);
        }

        public override bool CanExecute()
        {
            return true;
        }

        public override void Play()
        {
            // Loads this state into its owner in instant mode.
            _state.GetOwner().LoadState(_state, LoadMode.Instant, null);
        }
    }

    abstract class ObjectResultItem : SearchResultItem
    {
        protected RoutableObject routable;

        public ObjectResultItem(RoutableObject s)
        {
            routable = s;
        }

        public override string GetName()
        {
            return routable.GetName();
        }

        public override void Reveal()
        {
            // Gets the command handler for the object's document and passes the object to
            // AddPluginInstance.
            MainWindow2.Instance.GetRackCommandHandler(routable.GetDocument(), true).AddPluginInstance(routable);
        }

        public override string GetFullPath()
        {
            return GetPathFrom(GetPath(routable.GetDocument()), routable.GetName());
        }
    }

    sealed class PluginResultItem : ObjectResultItem
    {
        public PluginResultItem(PluginHost plugin)
            : base(plugin)
        {
        }

        public override string GetKind()
        {
            return Labels.Global.SPR.ItemPlugin;
        }

        public override bool CanExecute()
        {
            // A plugin host can run only while it holds a plugin instance; Play then opens that
            // plugin's editor.
            return (routable as PluginHost).GetPluginInstance() != null;
        }

        public override void Play()
        {
            var plugin = routable as PluginHost;
            AppHost.GetInstance().OpenPluginEditor(plugin, false, null, true);
        }
    }

    sealed class SetListResultItem : SearchResultItem
    {
        SongPerformance _set;

        public SetListResultItem(SongPerformance set)
        {
            _set = set;
        }

        public override string GetKind()
        {
            return Labels.Global.SPR.ItemSetListItem;
        }

        public override string GetName()
        {
            return _set.GetSongName();
        }

        public override void Reveal()
        {
            MainWindow2.Instance.SetSidePanelTab(SidePanelTab.SetList);
            // Switches to the set list tab and selects this song in the monitor panel.
            MainWindow2.Instance.GetSidePanelView().GetMonitorPanel().SelectSong(_set);
        }

        public override bool CanExecute()
        {
            return true;
        }

        public override void Play()
        {
            // Loads this song through its owner in instant mode, with the song history label.
            _set.GetOwner().LoadTrack(LoadTarget.Song, _set, LoadMode.Instant, Labels.Panels.SPR.SongHistory, null);
        }
    }

    sealed class MediaPlayerResultItem : ObjectResultItem
    {
        public MediaPlayerResultItem(MediaPlayerRack rh)
            : base(rh)
        {
        }

        public override string GetKind()
        {
            return Labels.Global.SPR.ItemMediaPlayer;
        }

        public override bool CanExecute()
        {
            return true;
        }

        public override void Play()
        {
            // The playlist editor is shown modally, and it is handed to PostedCallback.Invoke
            // instead of being opened directly inside Play.
            PostedCallback.Invoke(ShowPlaylistEditor);
        }

        void ShowPlaylistEditor()
        {
            var dlg = new PlaylistEditorDialog(routable as MediaPlayerRack);
            dlg.DoModal();
        }
    }

    sealed class RackHostResultItem : ObjectResultItem
    {
        RackHost2 _host;

        public RackHostResultItem(RackHost2 r)
            : base(r)
        {
            // Kept as RackHost2 so the hosted rack can be reached without casting routable.
            _host = r;
        }

        public override string GetKind()
        {
            return Labels.Global.SPR.ItemRackContainer;
        }

        public override void AddChildren(List<SearchResultItem> list)
        {
            // A host without a rack adds nothing and cannot run; otherwise the hosted rack's
            // contents join the candidate list.
            if (_host.GetRack() != null)
            {
                AddItemsFrom(list, _host.GetRack());
            }
            base.AddChildren(list);
        }

        public override bool CanExecute()
        {
            return _host.GetRack() != null;
        }

        public override void Play()
        {
            MainWindow2.Instance.GetRackCommandHandler(_host.GetRack(), true);
        }
    }

    sealed class PluginParameterResultItem : SearchResultItem
    {
        RoutableObject2 _conn;

        public PluginParameterResultItem(RoutableObject2 conn)
        {
            _conn = conn;
        }

        public override string GetFullPath()
        {
            // The path comes from the document of the connection's route.
            return GetPathFrom(GetPath(_conn.GetRoute().GetDocument()), _conn.GetName());
        }

        public override string GetKind()
        {
            // Only RouteConfig connections count as MIDI map entries; only they can run, and Play
            // opens their route dialog.
            return (_conn is RouteConfig)
                ? Labels.Global.SPR.ItemMidiMapEntry
                : Labels.Global.SPR.ItemScriptSignal;
        }

        public override string GetName()
        {
            return _conn.GetName();
        }

        public override void Reveal()
        {
            MainWindow2.Instance.GetRackCommandHandler(_conn.GetRoute().GetDocument(), true).AddRackItem(_conn);
        }

        public override bool CanExecute()
        {
            return _conn is RouteConfig;
        }

        public override void Play()
        {
            MidiRouteDialog.Show(_conn as RouteConfig);
        }
    }
}
