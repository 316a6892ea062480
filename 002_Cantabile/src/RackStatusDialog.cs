/*
 * Shows one shared, non-modal dialog for a binding slot: settings, sets and jumps panels, notes, a
 * status line and a bottom bar of toggles and buttons. Show creates the single instance the first
 * time it gets a slot. Show and RetargetIfOpen then go through OpenForRack, which moves the slot's
 * change, update, owner, kind and message subscriptions from the old slot to the new one before
 * refreshing the UI. Closing hides the window and detaches it by retargeting to no slot. The
 * m_ignoreUIChanges flag keeps refreshes from the engine and edits from the notes box from feeding
 * back into each other.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Racks;
using System.Runtime.CompilerServices;
using System.Text;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;
using Timer = Topten.GuiKit.Timer;

// Singleton status dialog for binding slots
public sealed class RackStatusDialog : Dialog
{
    /// <summary>
    /// The layout has a fixed-height row of three group boxes, a notes area that takes the
    /// remaining height, a status line, and a bottom bar.
    /// </summary>
    public RackStatusDialog()
    {
        Title = CantabileEnUs.Rack_RackSettings_Title;

        Resizeable = true;
        MinimumSize = new Size(880, 380);

        Content = new LinearLayout(Orientation.Vertical)
        {
            InitSubViews = [
                new LinearLayout(Orientation.Horizontal)
                {
                    Width = Sizing.Fill,
                    Height = 250,
                    Padding = new EdgeInsets(10, 10, 10, 0),
                    Spacing = 5,
                    InitSubViews = [
                        new GroupBox(CantabileEnUs.Rack_RackSettings_Settings)
                        {
                            ContentView = (m_rackSettings = new MenuBuilder()),
                            Width = Sizing.Fill,
                            Height = Sizing.Fill,
                            MinWidth = 0,
                        },
                        new GroupBox(CantabileEnUs.Rack_RackSettings_Sets)
                        {
                            ContentView = (m_rackSets = new ControllerPanel()),
                            Width = Sizing.Fill,
                            Height = Sizing.Fill,
                            MinWidth = 0,
                        },
                        (m_jumpsGroup = new GroupBox(CantabileEnUs.Rack_RackSettings_Jumps)
                        {
                            Width = Sizing.Fill,
                            Height = Sizing.Fill,
                            MinWidth = 0,
                            ContentView = (m_rackJumps = new ChannelRouting()),
                        })
                        ]
                },
                (m_notes = new TextArea
                {
                    Width = Sizing.Fill,
                    Height = Sizing.Fill,
                    PlaceholderText = CantabileEnUs.Rack_Notes_Placeholder,
                    TextChanged = OnNotesChanged,
                    Margins = new EdgeInsets(10,5,10,10),
                }),
                (m_status=new TextView(string.Empty)
                {
                    MarginTop = 5,
                    Gravity = Gravity.Left | Gravity.Bottom,
                    Width = Sizing.Fill,
                }),
                new LinearLayout(Orientation.Horizontal)
                {
                    Width = Sizing.Fill,
                    Height = Sizing.Auto,
                    Padding = new EdgeInsets(10),
                    Spacing = 10,
                    Gravity = Gravity.Bottom,
                    InitSubViews = [
                        (m_indicator = new TriStateIndicatorView()),
                        m_enabled = new CheckBox(CantabileEnUs.Rack_RackSettings_EditFXP)
                        {
                            MarginLeft = -5,
                            Click=OnEnabledClicked,
                        },
                        m_bidirectional = new CheckBox(CantabileEnUs.Rack_RackSettings_Tthru)
                        {
                            Click=OnBidirectionalClicked,
                        },
                        new Button(CantabileEnUs.Rack_RackSettings_ViewClone)
                        {
                            Click = () =>
                            {
                                // Without an attached slot this button does nothing.
                                if (m_slot!=null)
                                    new BindingSettingsDialog(m_slot).DoModal();
                            }
                        },
                        m_menuButton = new Button(CantabileEnUs.Rack_RackSettings_Save)
                        {
                            Click = OnMenuButton,
                            TrackPopup= OnMenuButtonPopup,
                        },
                        new Button(CantabileEnUs.Rack_RackSettings_Clone)
                        {
                            HasDropArrow = true,
                            PopupMenu = new Menu(null)
                            {
                                InitItems=[
                                    new MenuItem(CantabileEnUs.Rack_RackSettings_CloneCopySettings){ Clicked=((mi)=>ToClipboard(0)) },
                                    new MenuSeparator(),
                                    new MenuItem(CantabileEnUs.Rack_RackSettings_CloneCopyAll){ Clicked=((mi)=>ToClipboard(1)) },
                                    new MenuItem(CantabileEnUs.Rack_RackSettings_CloneCopyDelays){ Clicked=((mi)=>ToClipboard(2)) },
                                    new MenuItem(CantabileEnUs.Rack_RackSettings_CloneCopySoundOnOff){ Clicked=((mi)=>ToClipboard(3)) },
                                ],
                            },
                        },
                        (m_rackInfoLabel=new TextView(string.Empty)
                        {
                            Width = Sizing.Fill,
                            Gravity = Gravity.Right | Gravity.CenterY,
                            ThemeClass = CantabileTheme.General_Aux,
                        })
                        ],
                },
            ],
        };
    }

    /// <summary>
    /// Serializes the slot to JSON, keeps only the keys listed for the mode, and puts the filtered
    /// JSON on the clipboard as text. Mode 0's list is the union of the lists for modes 1, 2 and 3
    /// (4 + 4 + 2 = 10 keys). Any other mode returns before the clipboard is touched. A listed key
    /// that is missing from the serialized slot is simply absent from the output.
    /// </summary>
    void ToClipboard(int mode)
    {
        // Formatting and re-parsing turns the slot into a name-to-value map, so fields can be
        // filtered by key name.
        var dict = Json.Parse<Dictionary<string, object?>>(Json.Format(m_slot));

        string[] include;
        switch (mode)
        {
            case 0:
                include =
                    [
                    StringDecoder.GetString(1410011038),
                    StringDecoder.GetString(1410011063),
                    StringDecoder.GetString(1410011084),
                    StringDecoder.GetString(1410011115),
                    StringDecoder.GetString(1410010630),
                    StringDecoder.GetString(1410010649),
                    StringDecoder.GetString(1410010678),
                    StringDecoder.GetString(1410010701),
                    StringDecoder.GetString(1410010728),
                    StringDecoder.GetString(1410010754),
                    ];
                break;

            case 1:
                include =
                    [
                    StringDecoder.GetString(1410011038),
                    StringDecoder.GetString(1410011063),
                    StringDecoder.GetString(1410011084),
                    StringDecoder.GetString(1410011115),
                    ];
                break;

            case 2:
                include =
                    [
                    StringDecoder.GetString(1410010630),
                    StringDecoder.GetString(1410010649),
                    StringDecoder.GetString(1410010678),
                    StringDecoder.GetString(1410010701),
                    ];
                break;

            case 3:
                include =
                    [
                    StringDecoder.GetString(1410010728),
                    StringDecoder.GetString(1410010754),
                    ];
                break;

            default:
                return;
        }

        var filtered = dict.Where(x => include.Contains(x.Key)).ToDictionary(x=>x.Key, x=>x.Value);

        var data = new DataBundle();
        data.Add(DataFormats.Text, Json.Format(filtered));
        data.SetClipboard();
    }

    /// <summary>
    /// With a slot, the title names the session's document, the owner, and the slot's 1-based
    /// position in that owner. For example, index 0 shows as 1.
    /// </summary>
    void OnModelKindChanged()
    {
        if (m_slot is null)
            Title = CantabileEnUs.Rack_RackSettings_Title;
        else
            Title = string.Format(CantabileEnUs.Rack_RackSettings_TitleDetailed, m_slot.GetRackSession().GetDocumentName(), m_slot.GetOwner().GetName3(), m_slot.GetOwner().IndexOfItem(m_slot)+1);
    }

    protected override bool OnPreviewKeyEvent(Key key)
    {
        // Escape hides the dialog instead of passing the key on.
        if (key.EventKind == KeyEventKind.Press && key.KeyCode == KeyCode.Escape)
        {
            OnClose();
            return true;
        }
        return base.OnPreviewKeyEvent(key);
    }

    /// <summary>
    /// Subscriptions change only when a different slot object arrives, so showing the same slot
    /// again adds no duplicate handlers. The UI refresh, focus and title update still run every
    /// time.
    /// </summary>
    void OpenForRack(BindingSlot? slot, ActivationMode focus)
    {
        if (!object.ReferenceEquals(m_slot, slot))
        {
            // Unhook existing
            if (m_slot != null)
            {
                m_slot.RemoveChangedHandler(OnEngineRackChanged);
                m_slot.RemoveUpdatedHandler(OnSlotUpdated);
                m_slot.GetOwnerNotifier().RemoveAction(OnCloseClicked);
                m_slot.changeNotifier.RemoveAction(OnModelKindChanged);
                m_slot.messages.RemoveHandler(OnIssueRecorded);
                // Clears any transient message left from the old slot. A pending or error status
                // stays, because OnIssueRecorded leaves those alone.
                OnIssueRecorded(false, null);
            }

            // Hook new
            m_slot = slot;
            // The panels are retargeted even to null, which detaches them when the dialog closes.
            m_rackSettings.SetSource(slot);
            m_rackJumps.SetSource(slot);
            m_rackSets.SetSource(slot);

            if (m_slot != null)
            {
                m_slot.AddChangedHandler(OnEngineRackChanged);
                m_slot.AddUpdatedHandler(OnSlotUpdated);
                m_slot.changeNotifier.AddAction(OnModelKindChanged, 0);
                m_slot.GetOwnerNotifier().AddAction(OnCloseClicked, 0);
                m_slot.messages.AddHandler(OnIssueRecorded, 0);
            }
        }
        
        if (m_slot != null)
        {
            OnEngineRackChanged();
        }

        // Focus goes to the first tab stop of the requested panel. ActivationMode.Nothing, and any
        // mode not listed here, leaves focus where it is.
        switch (focus)
        {
            case ActivationMode.Rack:
                m_rackSettings.FindNextTabStop(1, false)?.TakeFocus(true);
                break;

            case ActivationMode.RackSets:
                m_rackSets.FindNextTabStop(1, false)?.TakeFocus(true);
                break;

            case ActivationMode.RackJumps:
                m_rackJumps.FindNextTabStop(1, false)?.TakeFocus(true);
                break;

            case ActivationMode.RackNotes:
                m_notes.TakeFocus(true);
                break;
        }

        OnModelKindChanged();
    }

    void OnCloseClicked()
    {
        OnClose();
    }

    /// <summary>
    /// Placement is saved only while the dialog is visible, so a second close cannot overwrite it
    /// with a hidden window's placement. It is read through s_instance, the one dialog.
    /// </summary>
    public override void OnClose()
    {
        if (!Hidden)
            MainWindow2.Instance.BindingSettingsDialogPlacement = s_instance!.Placement;
        Hidden = true;
        // Retargeting to null removes every slot subscription, so a hidden dialog gets no engine
        // callbacks.
        OpenForRack(null, ActivationMode.Nothing);
    }

    /// <summary>
    /// Shows a transient issue from the slot's messages. When force is true the issue is styled as
    /// an error. The message is cleared by a timer after an interval of 2, and a null issue clears
    /// it at once. A pending-save or error status set by OnEngineRackChanged takes priority and is
    /// never overwritten here.
    /// </summary>
    private void OnIssueRecorded(bool force, string? issue)
    {
        // Don't overwrite status
        if ((m_status.ControlState & (ControlState.kStatePending | ControlState.Error)) != 0)
            return;

        if (issue is null)
        {
            m_status.Text = string.Empty;
            m_statusTimer?.Stop();
        }
        else
        {
            m_status.Text = issue;
            m_status.StateError = force;
            // The timer is created once and then reused. Restart begins the countdown again for
            // each new issue.
            m_statusTimer ??= new Timer(2, ClearStatus, false);
            m_statusTimer.Restart();
        }
    }

    private void OnSlotUpdated()
    {
        m_indicator.RecordStateChange(IndicatorState.Active);
    }

    private void OnEngineRackChanged()
    {
        // Guards against re-entry: setting m_notes.Text below raises OnNotesChanged. That handler
        // sees the flag and does not write the notes back to the slot.
        if (m_ignoreUIChanges)
            return;

        m_ignoreUIChanges = true;

        m_enabled.Checked = m_slot!.IsEnabled();
        m_bidirectional.Checked = m_slot.GetBidirectional();

        switch (m_slot.GetStatus())
        {
            case ObjectStatus.NeedsSave:
                if (m_slot.IsEnabled())
                {
                    m_status.Text = CantabileEnUs.Rack_SaveTips_Unsaved;
                }
                else
                {
                    m_status.Text = CantabileEnUs.Rack_SaveTips_NativeRack;
                }
                // The pending state blocks transient issues from replacing this text. Stopping the
                // timer keeps ClearStatus from wiping it.
                m_status.ControlState = ControlState.kStatePending;
                m_statusTimer?.Stop();
                break;

            case ObjectStatus.Ok:
                m_status.Text = string.Empty;
                m_status.ControlState = 0;
                break;

            case ObjectStatus.Error:
                // Error text also stays until the status changes. Transient messages are blocked
                // and the timer is stopped.
                m_status.Text = m_slot.GetLastError();
                m_status.ControlState = ControlState.Error;
                m_statusTimer?.Stop();
                break;

            // Other statuses reset the state but leave the current text in place.
            default:
                m_status.ControlState = 0;
                break;
        }

        // The save menu button works only when the slot reports Ok.
        m_menuButton.Enabled = m_slot.GetStatus() == ObjectStatus.Ok;
        m_notes.Text = m_slot.GetTitle();

        m_rackSettings.SyncItems();
        m_rackJumps.SyncItems();
        m_rackSets.SyncItems();

        m_ignoreUIChanges = false;

        // Called with a previous mode of 0 because only the current mode matters to the label.
        UpdateRackInfo(0, NativeHost.Current.GetMode());
    }

    /// <summary>
    /// Does nothing if the dialog was never created or is hidden, so it never opens the window by
    /// itself.
    /// </summary>
    public static void RetargetIfOpen(BindingSlot? r)
    {
        if (s_instance is not null)
        {
            if (!s_instance.Hidden)
                s_instance.OpenForRack(r, ActivationMode.Nothing);
        }
    }

    /// <summary>
    /// Builds the bottom-right label from the slot's unique id, or 0 with no slot. For each of mode
    /// bits 0 to 3 that is set, it adds a fixed string followed by bit number + 1. Example: mode 5
    /// (bits 0 and 2) adds entries ending in 1 and 3, joined and wrapped around the id text. Bits
    /// above 3 are ignored. Mode 0 shows only the id text.
    /// </summary>
    private void UpdateRackInfo(uint previousMode, uint mode)
    {
        string text = string.Format(StringDecoder.GetString(1410007303), m_slot?.uniqueId ?? 0);
        if (mode != 0)
        {
            var parts = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                if ((mode & (1u << i)) != 0)
                    parts.Add(StringDecoder.GetString(1410057067) + (i + 1));
            }
            text = string.Format(StringDecoder.GetString(1410007316), string.Join(StringDecoder.GetString(1410030788), parts), text);
        }
        m_rackInfoLabel.Text = text;
    }

    protected override void OnWillOpen()
    {
        // Mode-change updates are received only between opening and closing, matched by the
        // removal in OnDidClose.
        NativeHost.Current.modeChanges.AddHandler(UpdateRackInfo, 0);
        base.OnWillOpen();
    }

    protected override void OnDidClose()
    {
        NativeHost.Current.modeChanges.RemoveHandler(UpdateRackInfo);
        base.OnDidClose();
    }

    /// <summary>
    /// A first call with a null slot does nothing. The first call with a slot creates the dialog,
    /// restores its saved placement and registers two handlers. A song change closes the dialog,
    /// and a main-window save stores the placement while it is visible. Because this happens only
    /// at creation, each handler is added once. Later calls retarget the dialog: a slot brings it
    /// forward, and null hides it.
    /// </summary>
    public static void Show(BindingSlot? slot, ActivationMode focus)
    {
        if (s_instance is null)
        {
            if (slot is null)
                return;

            s_instance = new RackStatusDialog();
            s_instance.Owner = MainWindow2.Instance;
            s_instance.Placement = MainWindow2.Instance.BindingSettingsDialogPlacement;
            s_instance.Open();
            s_instance.Hidden = false;
            AppHost.GetInstance().songChangedHandler.AddHandler(song => s_instance!.OnClose(), 0);
            MainWindow2.Instance.SaveRequested.AddAction(() =>
            {
                if (!s_instance!.Hidden)
                    MainWindow2.Instance.BindingSettingsDialogPlacement = s_instance.Placement;
            }, 0);
        }

        s_instance.OpenForRack(slot, focus);

        if (slot != null)
        {
            s_instance.Activate();
            return;
        }

        s_instance.Hidden = true;
    }

    private void OnNotesChanged()
    {
        // Skips writes while a refresh is filling the notes. The flag set around SetUserNotes
        // keeps the slot's change callback from refreshing the notes box while the user is typing.
        if (m_slot != null && !m_ignoreUIChanges)
        {
            m_ignoreUIChanges = true;
            m_slot.SetUserNotes(m_notes.Text);
            m_ignoreUIChanges = false;
        }
    }

    /// <summary>
    /// Expects a slot to be attached when the checkbox is clicked.
    /// </summary>
    private void OnEnabledClicked()
    {
        m_slot!.SetEnabled(m_enabled.Checked);
    }

    private void OnBidirectionalClicked()
    {
        m_slot!.SetBidirectional(m_bidirectional.Checked);
    }

    private void OnMenuButton()
    {
        // Both handlers show the same binding menu; the last argument is false for a plain click
        // and true for a popup.
        BindingMenus.ShowBindingMenu(m_slot!, m_menuButton, false);
    }

    private void OnMenuButtonPopup()
    {
        BindingMenus.ShowBindingMenu(m_slot!, m_menuButton, true);
    }

    private void ClearStatus()
    {
        // Runs from the status timer. It clears the text and error styling but not ControlState,
        // so pending and error states set by a refresh are not affected.
        m_status.Text = null;
        m_status.StateError = false;
    }

    TriStateIndicatorView m_indicator;
    CheckBox m_enabled;
    CheckBox m_bidirectional;
    Button m_menuButton;
    TextView m_rackInfoLabel;
    TextArea m_notes;
    TextView m_status;
    bool m_ignoreUIChanges;
    /// <summary>
    /// Null while the dialog is hidden or was never opened.
    /// </summary>
    BindingSlot? m_slot;
    Timer? m_statusTimer;

    MenuBuilder m_rackSettings;
    ChannelRouting m_rackJumps;
    ControllerPanel m_rackSets;
    GroupBox m_jumpsGroup;

    /// <summary>
    /// Once created, the instance is hidden and shown again and is never recreated.
    /// </summary>
    static RackStatusDialog? s_instance;
}
