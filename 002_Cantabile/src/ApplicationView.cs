/*
 * Builds a resizable window that shows MIDI traffic from one ISearchable source: a toolbar, a
 * splitter holding a channel-state panel beside a log view, and a keyboard strip. SetMidiMonitor
 * starts the source's query and registers its change actions, and it undoes both when the window
 * closes. Each incoming MidiMessage goes through OnEventNoPause to the log, the channel panel and
 * the keyboard. It is also handed to a subscriber whose callback adds selected composite kinds to
 * the log and panel. While paused, both paths append to a shared queue that TogglePause replays on
 * resume, and commands reach the [Command] methods through a dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Core;
using Cantabile.Resources.Strings;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Offers two command-target routes: the overridden GetCommandTarget returns the bubbling target,
/// while the explicit interface method returns the dispatcher bound to this window.
/// </summary>
public sealed class ApplicationView : Window, IProvideCommandTarget
{
    public ApplicationView(ISearchable midiMonitor)
    {
        // Works on a clone of the shared settings, so filter edits stay with this window until
        // ShowSettings copies them back when its option is checked.
        _monitorSettings = Json.Clone(MainWindow2.Instance.MidiMonitorSettings);

        Resizeable = true;
        Size = new Topten.GuiKit.Size(880, 400);

        Content = new LinearLayout(Orientation.Vertical)
        {
            ThemeClass = "window.content",
            Width = AutoSize.FillParent,
            Height = AutoSize.FillParent,
            InitSubViews = new View[]
            {
                _toolbarView = new LinearLayout(Orientation.Horizontal)
                {
                    Id = "toolbarView",
                    ThemeClass = "window.toolbar",
                    Width = AutoSize.FillParent,
                    Height = 28,
                    Gravity = Gravity.BottomLeft,
                    InitSubViews = new View[]
                    {
                        _btPause = new Button("")
                        {
                            Id = "pause",
                            ThemeClass = "imagebutton",
                            Width = 28,
                            Height = AutoSize.FillParent,
                            Click = TogglePause,
                            TakesFocus = false,
                            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringCatalog.PauseMidiMonitor_Caption, null), Localizer.Translate(StringCatalog.PauseMidiMonitor_Tooltip, null)),
                        },
                        _btPorts = new Button("")
                        {
                            Id = "portSelect",
                            ThemeClass = "select",
                            MaxWidth = 150,
                            Width = AutoSize.FillParent,
                            Height = 24,
                            MinWidth = 50,
                            TrackPopup = TrackPortsPopup,
                            TakesFocus = false,
                        },
                        _txtStatus = new TextView(Localizer.Translate(StringCatalog.MidiMonitorWindow_PleaseSelectAPort, null))
                        {
                            Id = "statusText",
                            ThemeClass = "label",
                            Width = AutoSize.FillParent,
                        },
                        _btSettings = new Button("")
                        {
                            Id = "settings",
                            ThemeClass = "imagebutton",
                            Width = 28,
                            Height = AutoSize.FillParent,
                            TakesFocus = false,
                            TrackPopup = TrackMenusPopup,
                        },
                    }
                },
                new Splitter(Orientation.Horizontal)
                {
                    CanHideResizableView = false,
                    InitSubViews = new View[]
                    {
                        _channelStateView = new VirtualListPanel()
                        {
                            Width = 320,
                            MinWidth = 230,
                        },
                        _midiLogView = new MidiMonitorView(),
                    }
                },
                _keyboardView = new PianoRollView()
                {
                    Id = "keyboard",
                    Height = 70,
                    Enabled = false,
                }
            },
        };

        Menu menu = new Menu(null);
        menu.InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Translate(StringCatalog.Global_Pause, null), "midiMonitorWindow.paused"),
                new MenuItem(Localizer.Translate(StringCatalog.MidiMonitorWindow_ClearLogAndReset, null), "midiMonitorWindow.clearLogAndReset"),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringCatalog.MidiMonitorWindow_Settings, null), "midiMonitorWindow.settings"),
                new MenuItem(Localizer.Translate(StringCatalog.Global_Copy, null), "midiMonitorWindow.copy"),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringCatalog.Global_SelectAll, null), "midiMonitorWindow.selectAll"),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringCatalog.Global_Close, null), "midiMonitorWindow.close"),
            };
        _menu = menu;

        _dispatcher = new CommandDispatcher(this);

        // Binds keys to command ids, most of them shared with the menu, so the menu and the
        // keyboard end in the same [Command] methods through the dispatcher.
        ShortcutKeys = new ShortcutKeys(new[]
        {
            new ShortcutKey("$w", "midiMonitorWindow.close"),
            new ShortcutKey("$n", "midiMonitorWindow.settings"),
            new ShortcutKey("$c", "midiMonitorWindow.copy"),
            new ShortcutKey("$x", "edit.cut"),
            new ShortcutKey("$a", "midiMonitorWindow.selectAll"),
            new ShortcutKey("$k", "midiMonitorWindow.clearLogAndReset"),
            new ShortcutKey("alt$p", "midiMonitorWindow.paused"),
        });
        ShortcutKeys.UpdateMenu(_menu, false);

        // Don't need the log split area
        _midiLogView.GetSpacer().RemoveFromSuperview();

        // Attaches the source by starting the query and registering the title, port-change and
        // all-sounds-off actions; OnDidClose reverses this by passing null.
        SetMidiMonitor(midiMonitor);

        _midiLogView.SetFilter(_monitorSettings);

        // Status text reported by the log view replaces the toolbar label's initial prompt.
        _midiLogView.StatusReported = (s) =>
        {
            this._txtStatus.Text = s;
        };

        // Applies the Keyboard and ChannelState flags from the cloned settings before the window
        // is first shown.
        UpdateComponentVisibility();

        // Routing starts at the content's inactive focused view, or the content itself, and climbs
        // through superviews. A view without a superview hands over to the window, and the window
        // ends the chain by returning null.
        _commandTarget = new Topten.GuiKit.BubblingCommandTarget<object>()
        {
            GetContext = () => ((View)Content).InactiveFocusedView ?? (View)Content,
            GetOuterContext = (c) =>
            {
                if (c == this)
                    return null;
                var sv = ((View) c).Superview;
                if (sv == null)
                    return this;
                return sv;
            }
        };
    }

    // Static helper to show this window
    public static void ShowForSource(ISearchable midiMonitor)
    {
        // Reuses an open window already bound to the same source instance, so this helper never
        // opens a second window for that source.
        ApplicationView wnd = Window.AllWindows.OfType<ApplicationView>().FirstOrDefault(x => x._midiMonitor == midiMonitor);
        if (wnd != null)
        {
            wnd.Activate();
            return;
        }

        wnd = new ApplicationView(midiMonitor);
        // The main window becomes the owner of each new monitor window.
        wnd.Owner = MainWindow2.Instance;
        wnd.Open();
    }

    public MidiMonitorView GetActivityPanel()
    {
        return _midiLogView;
    }

    public VirtualListPanel GetEventLogView()
    {
        return _channelStateView;
    }

    protected override void OnWillOpen()
    {
        // The log view gets focus before the base open logic runs.
        _midiLogView.TakeFocus(true);
        base.OnWillOpen();
    }

    public override ICommandTarget GetCommandTarget()
    {
        return _commandTarget;
    }

    ICommandTarget IProvideCommandTarget.GetCommandTarget(string context)
    {
        return _dispatcher;
    }

    protected override bool OnPreviewKeyEvent(Key key)
    {
        // Escape closes the window before any child view sees the key.
        if (key.EventKind == KeyEventKind.KeyDown && key.KeyCode == KeyCode.Escape)
        {
            OnClose();
            return true;
        }
        return base.OnPreviewKeyEvent(key);
    }

    void SetMidiMonitor(ISearchable midiMonitor)
    {
        // Detaches the previous source first, using the stored query handle and the same delegates
        // that were added, so a reassigned or closing window stops receiving its callbacks.
        if (_midiMonitor != null)
        {
            _midiMonitor.EndQuery(_monitorEventHandlers);
            _midiMonitor.GetPrimaryImage().RemoveAction(UpdateWindowTitle);
            _midiMonitor.GetSecondaryImage().RemoveAction(OnPortsChanged);
            AppHost.GetInstance().allSoundsOffEvent.RemoveAction(OnLocked);
        }

        _midiMonitor = midiMonitor;

        if (_midiMonitor != null)
        {
            // Both the stored index and the query's first argument start at the source's GetCount
            // value; choosing a port in the popup later replaces both with the chosen index.
            _selectedIndex = _midiMonitor.GetCount();
            _midiMonitor.GetPrimaryImage().AddAction(UpdateWindowTitle, 0);
            _midiMonitor.GetSecondaryImage().AddAction(OnPortsChanged, 0);
            // The returned handle is kept because EndQuery needs it to stop this query.
            _monitorEventHandlers = _midiMonitor.BeginQuery(_midiMonitor.GetCount(), OnEventNoPause);
            AppHost.GetInstance().allSoundsOffEvent.AddAction(OnLocked, 0);
            // Title and port button are set at once instead of waiting for the source's actions to
            // fire.
            UpdateWindowTitle();
            UpdatePortButtonTitle();
        }
    }

    /// <summary>
    /// When all sounds are turned off, the displayed keys are released and the log's active-note
    /// display is refreshed, because the note-offs may never be seen.
    /// </summary>
    void OnLocked()
    {
        _keyboardView.ReleaseAllKeys(false);
        _midiLogView.RefreshActiveNotes();
    }

    void UpdatePortButtonTitle()
    {
        // Null when there is no source or it returns no name list; in that case the port button is
        // hidden instead of titled.
        var names = _midiMonitor?.GetNames()?.ToList();
        if (names == null)
            _btPorts.Gone = true;
        else
            _btPorts.Text = names[_selectedIndex];
    }

    void TrackPortsPopup()
    {
        // Get ports
        var portNames = _midiMonitor?.GetNames()?.ToList();
        if (portNames == null)
            return;

        var popupMenu = new ListPopup<int>(Localizer.Translate(StringCatalog.Select_Select, null));
        // Items are indices from 0 to Count-1, shown by name through the formatter; with three
        // names, for example, the list holds 0, 1 and 2.
        popupMenu.SetFormatter(n => portNames[n]);
        popupMenu.SetItemChosen(n =>
        {
            // Picking the current index does nothing. Otherwise the old query ends before a new
            // one starts on index n, and the views are cleared so the previous port's events don't
            // mix with the new ones.
            if (_selectedIndex != n)
            {
                _midiMonitor.EndQuery(_monitorEventHandlers);
                _monitorEventHandlers = null;
                _selectedIndex = n;
                _monitorEventHandlers = _midiMonitor.BeginQuery(n, OnEventNoPause);
                UpdatePortButtonTitle();
                ClearLogAndReset();
            }
        });
        popupMenu.AddItems(Enumerable.Range(0, portNames.Count));
        // Highlights the index currently being monitored.
        popupMenu.SelectItem(_selectedIndex);
        popupMenu.Track(_btPorts, Gravity.TopStretch);
    }

    void UpdateWindowTitle()
    {
        Title = string.Format(Localizer.Translate(StringCatalog.MidiMonitorWindow_TitlePort, null), _midiMonitor.GetName());
    }

    void OnPortsChanged()
    {
        // Any change signalled through the source's secondary image closes the window rather than
        // rebuilding the port list.
        Close();
    }


    protected override void OnDidClose()
    {
        // Passing null runs only the detach branch of SetMidiMonitor.
        SetMidiMonitor(null);
        base.OnDidClose();
    }

    // Show the tool menu
    void TrackMenusPopup()
    {
        _btSettings.TrackPopupMenu(_menu, Gravity.TopLeft, PointerKind.None);
    }

    // Close the window
    [Command("midiMonitorWindow.close")]
    void CmdClose()
    {
        InvokeClose();
    }

    // Pause / Resume the window updates
    [Command("midiMonitorWindow.paused")]
    void TogglePause()
    {
        // The flag drives both event handlers and is mirrored on the pause button; PausedState
        // reports it to the menu.
        paused = !paused;
        _btPause.StateChecked = paused;
        if (paused)
        {
            // Begin pause, start queueing events
            _queuedEvents = new List<TimeRangeItem>();
        }
        else
        {
            // End of pause, show the queued events
            _midiLogView.AddItems(_queuedEvents);
            // Replay keeps arrival order: the log gets the whole batch at once, then each key
            // event updates the channel panel and keyboard and each match updates the panel, as
            // the live handlers would have done.
            foreach (var evt in _queuedEvents)
            {
                if (evt is MidiEventKey keyEvent)
                {
                    _channelStateView.HandleMidiEvent(keyEvent.GetMessage());
                    UpdateComponentsFromMessage(keyEvent.GetMessage());
                }
                else if (evt is EventMatch match)
                {
                    _channelStateView.HandleCompositeEvent(match.GetTemplate());
                }
            }
            // The queue exists only while paused, and both handlers add to it only when paused is
            // true.
            _queuedEvents = null;
        }
    }

    [CommandState("midiMonitorWindow.paused")]
    CommandState PausedState()
    {
        // On shows the pause command as checked; Enabled leaves it available but unchecked.
        return paused ? CommandState.On : CommandState.Enabled;
    }

    // Clear log & reset
    [Command("midiMonitorWindow.clearLogAndReset")]
    void ClearLogAndReset()
    {
        // Also runs after a port change, so the log, channel state and pressed keys all start
        // empty for the new port.
        _midiLogView.ClearItems();
        _channelStateView.Reset();
        _keyboardView.ReleaseAllKeys(false);
    }

    // Show the settings dialog
    [Command("midiMonitorWindow.settings")]
    void ShowSettings()
    {
        var dlg = new MidiMonitorFilterDialog(_monitorSettings);
        // A cancelled dialog returns here, so nothing below is reapplied.
        if (!dlg.DoModal())
            return;

        // Apply
        _midiLogView.ApplyFilter();
        // Flags may have changed, so keyboard and channel panel visibility are recomputed.
        UpdateComponentVisibility();

        // Only when the dialog's option is checked is a clone written back to the shared settings,
        // which later windows clone in their constructors.
        if (dlg.IsOptionChecked())
        {
            MainWindow2.Instance.MidiMonitorSettings = Json.Clone(_monitorSettings);
        }
    }

    void UpdateComponentVisibility()
    {
        // A view is hidden when its flag bit is clear; for example, Flags without Keyboard sets
        // the keyboard to Gone.
        _keyboardView.Gone = (_monitorSettings.Flags & MidiMonitorFlags.Keyboard) == 0;
        _channelStateView.Gone = (_monitorSettings.Flags & MidiMonitorFlags.ChannelState) == 0;
    }

    void UpdateComponentsFromMessage(MidiMessage message)
    {
        // Note on and note off are tested separately, not as else-if, with Data1 as the note
        // number and the channel passed along to the keyboard.
        if (message.IsNoteOff())
        {
            _keyboardView.SetPitchPressed(message.GetData1Value(), message.GetChannel(), false);
        }

        if (message.IsNoteOn())
        {
            _keyboardView.SetPitchPressed(message.GetData1Value(), message.GetChannel(), true);
        }

        // In MIDI, controllers 123 (All Notes Off) and 120 (All Sound Off) both release every
        // displayed key.
        if (message.IsControlChange() && (message.GetControllerNumber() == 123 || message.GetControllerNumber() == 120)) // All notes off
        {
            _keyboardView.ReleaseAllKeys(false);
        }
    }

    void OnEventNoPause(MidiMessage message)
    {
        // Each message becomes a log item, queued while paused and shown at once otherwise.
        var item = new MidiEventKey(message);
        if (paused)
        {
            _queuedEvents.Add(item);
        }
        else
        {
            _midiLogView.AddItem(item);
            _channelStateView.HandleMidiEvent(message);
            UpdateComponentsFromMessage(message);
        }

        // Runs whether or not the window is paused, so composite events are still produced and
        // land in the queue during a pause.
        _subscriber.Subscribe(message, OnCompositeEvent);
    }

    void OnCompositeEvent(MidiCompositeEvent2 compositeEvent)
    {
        // Only the listed kinds pass; any other kind returns before a match is created, so it
        // reaches neither the log nor the channel panel.
        switch (compositeEvent.Kind)
        {
            case MidiCompositeEventKind.FineController:
            case MidiCompositeEventKind.BankedProgramChange:
            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
            case MidiCompositeEventKind.MmcStop:
            case MidiCompositeEventKind.MmcPlay:
            case MidiCompositeEventKind.MmcDeferredPlay:
            case MidiCompositeEventKind.MmcFastForward:
            case MidiCompositeEventKind.MmcRewind:
            case MidiCompositeEventKind.MmcRecordPunchIn:
            case MidiCompositeEventKind.MmcRecordPunchOut:
            case MidiCompositeEventKind.MmcRecordReady:
            case MidiCompositeEventKind.MmcPause:
            case MidiCompositeEventKind.MmcEject:
            case MidiCompositeEventKind.MmcChase:
            case MidiCompositeEventKind.MmcReset:
                break;

            default:
                return;
        }

        // Matches follow the same pause rule as raw messages and go into the shared queue that
        // TogglePause replays.
        var match = new EventMatch(_eventId, compositeEvent);
        if (paused)
        {
            _queuedEvents.Add(match);
            return;
        }

        _midiLogView.AddItem(match);
        _channelStateView.HandleCompositeEvent(compositeEvent);
    }

    /// <summary>
    /// Read by both event handlers and by PausedState.
    /// </summary>
    private bool paused;

    private Button _btPause;
    private Button _btPorts;
    private TextView _txtStatus;
    private Button _btSettings;
    private VirtualListPanel _channelStateView;
    private MidiMonitorView _midiLogView;
    private PianoRollView _keyboardView;
    private CommandDispatcher _dispatcher;
    private Topten.GuiKit.BubblingCommandTarget<object> _commandTarget;
    private View _toolbarView;
    private Menu _menu;

    /// <summary>
    /// Index passed to BeginQuery and used to pick the port button's title from the names list.
    /// </summary>
    private int _selectedIndex;
    /// <summary>
    /// Non-null only while paused.
    /// </summary>
    private List<TimeRangeItem> _queuedEvents;
    private ISearchable _midiMonitor;
    private MidiMonitorFilter _monitorSettings;
    /// <summary>
    /// Handle from BeginQuery, needed by EndQuery when the port changes or the source is detached.
    /// </summary>
    private object _monitorEventHandlers;
    /// <summary>
    /// One subscriber receives every message this window gets, whichever port index is selected.
    /// </summary>
    private MidiEventSubscriber _subscriber = new MidiEventSubscriber();
    private uint _eventId;
}
