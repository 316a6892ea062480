/*
 * A vertical panel that lists the enabled ports from AppHost and lets the user choose which ones
 * are recorded and auto-recorded, and save or load those choices as named presets or as a default
 * set. The list's rows are PortItemView instances served through the IVirtualListProvider members,
 * each bound by index to one entry of the indicators list. Port changes from AppHost rebuild that
 * list and reload the view, while record-state changes only reload it. Keyboard shortcuts and row
 * buttons write straight to the recording settings, each gated by CanEditPorts. The dropdown row
 * and the panel-menu command open the same preset menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Tools.Ipc;
using Topten.GuiKit;

public sealed class VisualizerPanel : LinearLayout, IVirtualListProvider, Topten.GuiKit.IProvideCommandTarget
{
    private ThemeData themeData;
    private Topten.GuiKit.CommandDispatcher commandDispatcher;
    private string currentPresetName;
    private DropdownRow presetsRow;
    private Topten.GuiKit.VirtualList list;
    /// <summary>
    /// Snapshot of ports whose Enabled flag was set when last rebuilt; a list row index is an index
    /// into this list, so it must be replaced before the list reloads.
    /// </summary>
    private System.Collections.Generic.List<IndicatorDefinition> indicators
    = new System.Collections.Generic.List<IndicatorDefinition>();
    public VisualizerPanel() : base(Orientation.Vertical)
    {
        // Id, ThemeClass and the theme lookup in OnLoadTheme all use the same decoded string.
        Id = StringDecoder.GetString(1409916489);
        ThemeClass = StringDecoder.GetString(1409916489);
        this.Width = AutoSize.FillParent; this.Height = 220;
        MinHeight = 20; MaxHeight = 400;
        presetsRow = new DropdownRow
        {
            StateAlternate = true,
        };
        presetsRow.SetLabelText(Localizer.Translate(StringDecoder.GetString(1409916512), null));
        presetsRow.SetDropdownAction(ShowPresetMenu);
        presetsRow.SetDropdownTooltip(new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409916538), null),
            Localizer.Translate(StringDecoder.GetString(1409916560), null)));
        // The presets row sits above a scroll view that holds the multi-select virtual list;
        // GetItemSize below throws, so row sizing comes from the fixed 28-pixel height set here.
        InitSubViews = new View[]
        {
            presetsRow,
            new ScrollView
            {
                ThemeClass=null,
                ContentView=list=new Topten.GuiKit.
                    VirtualList{Width=AutoSize.FillParent,Height=AutoSize.FillParent,
                    MultiSelect=true,
                    ListLayout=new Topten.GuiKit.VirtualListVerticalLayout{FixedItemHeight=28},
                },
            },
        };
        list.Provider = this;
        // The same Enabled filter is applied again in OnIndicatorsChanged, so both paths produce
        // matching snapshots.
        indicators = AppHost.GetInstance().GetAllPorts().Where(a => a.Enabled).ToList();
        AppHost.GetInstance().PortsActivated.AddAction(OnIndicatorsChanged, 0);
        AppHost.GetInstance().GetRecordingSettings().RecordPortsChanged.AddAction(OnRecordStateChanged, 0);
        // The dispatcher returned from GetCommandTarget wraps this panel, which is how the
        // Command-attributed ShowPanelMenuCommand is reached.
        commandDispatcher = new Topten.GuiKit.CommandDispatcher(this);
    }
    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        // The theme class's Selection drawable is drawn over the list's combined selection.
        themeData = Theme.GetClass<ThemeData>(StringDecoder.GetString(1409916489));
        list.CombinedSelectionPostDrawable = themeData.Selection;
    }
    public Topten.GuiKit.ICommandTarget GetCommandTarget(string context)
    {
        return commandDispatcher;
    }
    /// <summary>
    /// Applies a saved preset's record and auto-record ports to the recording settings. If the
    /// lookup yields null, the settings stay as they were but currentPresetName is still updated;
    /// any exception is shown in an error box with the tag formatted into the message.
    /// </summary>
    private void LoadPreset(string tag)
    {
        try
        {
            var combo = MainWindow2.Instance.GetRecorderPortSets()[tag];
            if (combo != null)
            {
                AppHost.GetInstance().GetRecordingSettings().SetRecordPorts(combo.RecordPorts);
                AppHost.GetInstance().GetRecordingSettings().SetAutoRecordPorts(combo.AutoRecordPorts);
            }
            // The remembered name becomes the suggested text the next time SaveAsPreset opens its
            // dialog.
            currentPresetName = tag;
        }
        catch (Exception ex)
        {
            Topten.GuiKit.MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409916623), null), tag), ex);
        }
    }
    private void SaveAsDefault()
    {
        // ToArray gives the default set new arrays, so later changes to the live settings do not
        // flow into it.
        AppHost.GetInstance().DefaultRecordingSet.RecordPorts = AppHost.GetInstance().GetRecordingSettings().GetRecordPorts().ToArray();
        AppHost.GetInstance().DefaultRecordingSet.AutoRecordPorts = AppHost.GetInstance().GetRecordingSettings().GetAutoRecordPorts().ToArray();
    }
    private void LoadDefault()
    {
        // Unlike the key and button paths, loading the default does not check CanEditPorts first.
        AppHost.GetInstance().GetRecordingSettings().SetRecordPorts(AppHost.GetInstance().DefaultRecordingSet.RecordPorts);
        AppHost.GetInstance().GetRecordingSettings().SetAutoRecordPorts(AppHost.GetInstance().DefaultRecordingSet.AutoRecordPorts);
    }
    private void SaveAsPreset()
    {
        // The dialog starts with the last loaded or saved preset name. Its callback checks for an
        // existing preset with the entered name and, if the user declines to overwrite, throws
        // OperationCanceledException.
        var dlg = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409916659), null), currentPresetName, (a) =>
        {
            if (MainWindow2.Instance.GetRecorderPortSets().ContainsKey(a))
            {
                if (!Topten.GuiKit.MessageBox.PromptYesNo(StringDecoder.GetString(1409916691) + a + StringDecoder.GetString(1410061592)))
                    throw new OperationCanceledException();
            }
        });
        dlg.SetAllowEmpty(false);
        // A dialog that is not confirmed returns here without saving anything.
        if (!dlg.DoModal())
            return;
        try
        {
            // Assigning through the indexer replaces any preset with the same name, which the
            // prompt above has already allowed.
            MainWindow2.Instance.GetRecorderPortSets()[dlg.GetResultText()] = new PortRecordingOptions
            {
                RecordPorts = AppHost.GetInstance().GetRecordingSettings().GetRecordPorts().ToArray(),
                AutoRecordPorts = AppHost.GetInstance().GetRecordingSettings().GetAutoRecordPorts().ToArray(),
            };
            currentPresetName = dlg.GetResultText();
        }
        catch (Exception ex)
        {
            Topten.GuiKit.MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409913095), null), dlg.GetResultText()), ex);
        }
    }
    [Command("view.panelMenu")]
    private void ShowPanelMenuCommand()
    {
        // The menu is anchored to the presets row's dropdown button even when opened by command.
        ShowPresetMenu();
    }
    /// <summary>
    /// Builds the menu on every open, so it reflects the current presets. The fixed items are save
    /// default, load default and save as preset; when presets exist, a separator, an edit submenu
    /// and another separator follow, then one load item per preset sorted by name.
    /// </summary>
    private void ShowPresetMenu()
    {
        // Create menu
        var presetMenu = new Menu {
                InitItems=
                [
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409913131), null), null)
                    {
                        Clicked=OnSaveAsDefaultClicked,
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409913150), null), null)
                    {
                        Clicked=(a) => LoadDefault(),
                    },
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409978138), null), null)
                    {
                        Clicked=OnSaveAsPresetClicked,
                    },
                ],
            };

        // Add the list of presets
        var presets = MainWindow2.Instance.GetRecorderPortSets
            ();
        // Stays null when there are no presets, so no empty submenu is added.
        Topten.GuiKit.Menu editMenu = null;
        if (presets.Count > 0)
        {
            presetMenu.Items.Add(new MenuSeparator());
            editMenu = new Topten.GuiKit.Menu(StringDecoder.GetString(1410057384));
            presetMenu.Items.Add(editMenu);
            presetMenu.Items.Add(new MenuSeparator());

            foreach (var preset in presets.Keys.OrderBy(a => a))
            {
                // Each lambda captures its own copy of the name.
                var tmp_preset = preset;
                presetMenu.Items.Add(new MenuItem(tmp_preset, null)
                {
                    Clicked=(a) => LoadPreset(tmp_preset),
                });
                // The submenu item removes the preset as soon as it is clicked, with no
                // confirmation.
                if (editMenu is not null)
                    editMenu.Items.Add(new MenuItem(tmp_preset, null)
                    {
                        Clicked=(a) => MainWindow2.Instance.GetRecorderPortSets().Remove(tmp_preset),
                    });
            }
        }

        // Show the popup
        presetsRow.GetDropdownButton().TrackPopupMenu(presetMenu, Gravity.CenterVertical, PointerKind.Mouse);
    }
    /// <summary>
    /// Gate used before any change to record or auto-record ports. With no active recording set it
    /// shows an information message and returns false. While the recording settings report busy it
    /// returns false without a message.
    /// </summary>
    public static bool CanEditPorts()
    {
        if (AppHost.GetInstance().GetActiveRecordingSet() == null)
        {
            Topten.GuiKit.MessageBox.Show(StringDecoder.GetString(1409913171), Topten.GuiKit.MessageBox.Button.Ok, Topten.GuiKit.MessageBox.Icon.Information);
            return false;
        }

        if (AppHost.GetInstance().GetRecordingSettings().IsBusy())
            return false;

        return true;
    }
    protected override void OnPreviewKey(Key key)
    {
        // Only key presses are handled; keys that are not consumed fall through to the base
        // handler.
        if (key.IsPress)
        {
            bool processed=false;
            List<int> SelectedItems;

            if (key.KeyCode==Topten.GuiKit.KeyCode.Return)
            {
                if (!CanEditPorts())
                    return;
                // Selected items are row indices, which index directly into indicators.
                SelectedItems=this.list.SelectedItems.ToList();
                if (SelectedItems.Count>0)
                {
                    if (Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Control))
                    {
                        // Ctrl+Enter - toggles auto record for the selected ports
                        bool? first=null;
                        // Only ports already set to record are affected. The new auto value is the
                        // inverse of the first such port's state, so a mixed selection becomes
                        // uniform: with A recording and auto on, B not recording, and C recording
                        // and auto off, first becomes false, A and C are set off, and B is
                        // skipped.
                        for (int i=0; i<SelectedItems.Count; i++)
                        {
                            var port=this.indicators[SelectedItems[i]];
                            if (AppHost.GetInstance().GetRecordingSettings().IsRecordPortEnabled(port))
                            {
                                if (!first.HasValue)
                                {
                                    first=!AppHost.GetInstance().GetRecordingSettings().IsAutoRecordPortEnabled(port);
                                }
                                AppHost.GetInstance().GetRecordingSettings().SetAutoRecordPortEnabled(port, first.Value);
                            }
                        }
                    }
                    else
                    {
                        // Enter - toggles ports to default record
                        bool bRecord=!AppHost.GetInstance().GetRecordingSettings().IsRecordPortEnabled(this.indicators[SelectedItems[0]]);
                        // The new record value is the inverse of the first selected port's state.
                        // Turning recording off also clears auto-record, and turning it on sets
                        // auto-record to whether the port is an input; for example, enabling an
                        // input and an output gives auto on and auto off respectively.
                        for (int i=0; i<SelectedItems.Count; i++)
                        {
                            AppHost.GetInstance().GetRecordingSettings().SetRecordPortEnabled(this.indicators[SelectedItems[i]], bRecord);
                            if (!bRecord)
                            {
                                AppHost.GetInstance().GetRecordingSettings().SetAutoRecordPortEnabled(this.indicators[SelectedItems[i]], false);
                            }
                            else
                            {
                                AppHost.GetInstance().GetRecordingSettings().SetAutoRecordPortEnabled(this.indicators[SelectedItems[i]],
                                    this.indicators[SelectedItems[i]].IsInput());
                            }
                        }
                    }
                    // The rows' buttons read their state in Bind, so the list is reloaded to show
                    // the new settings.
                    this.list.ReloadItems();
                    processed=true;
                }
            }

            // Selects every row by moving the current item to row 0 with no selection, extending
            // the selection to the last row, then scrolling back to the top.
            if (key.CharCode=='A' && Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Control))
            {
                // Ctrl+A - select all
                if (this.indicators.Count>0)
                {
                    list.MoveCurrentItem(0, SelectMode.Unselect);
                    list.MoveCurrentItem(this.indicators.Count-1, SelectMode.Extend);
                    list.EnsureItemVisible(0);
                    processed=true;
                }
            }

            if (processed)
                return;
        }

        base.OnPreviewKey(key);
    }
    void IVirtualListProvider.SetList(VirtualList list)
    {
    }
    int IVirtualListProvider.GetItemCount()
    {
        // Falls back to 0 if indicators is null.
        return indicators?.Count ?? 0;
    }
    bool IVirtualListProvider.IsHeaderItem(int index)
    {
        return false;
    }
    View IVirtualListProvider.GetItemView(int index)
    {
        // Views may be reused, so Bind must overwrite every piece of state the previous port left
        // behind.
        var v = list.CreateReusableView<PortItemView>();
        v.Bind(indicators[index]);
        return v;
    }
    Topten.GuiKit.Size IVirtualListProvider.GetItemSize(int index)
    {
        // Not used for sizing, because the list layout has a fixed item height.
        throw new NotSupportedException();
    }
    string IVirtualListProvider.GetItemAutomationText(int index)
    {
        return null;
    }
    /// <summary>
    /// One list row: an auto-record toggle, a record toggle and a single-line caption, laid out
    /// left to right.
    /// </summary>
    sealed class PortItemView : LinearLayout
    {
        private IndicatorDefinition indicator;
        private TextView captionText;
        private Button enableButton;
        private Button autoRecordButton;
        public PortItemView() : base(Orientation.Horizontal)
        {
            ThemeClass = StringDecoder.GetString(1409979094);
            Gravity = Gravity.Left | Gravity.Bottom;
            InitSubViews = new View[]
            {
                autoRecordButton=new Button(string.Empty)
                {
                    ThemeClass=StringDecoder.GetString(1409916752),
                    Width=24,
                    Height=AutoSize.FillParent,
                    TakesFocus=false,
                    Click=() =>
                    {
                        // The button toggles its own checked state first and then writes that
                        // state to the recording settings.
                        if(!CanEditPorts())
                            return;
                        autoRecordButton.StateChecked=!autoRecordButton.StateChecked;
                        AppHost.GetInstance().GetRecordingSettings().SetAutoRecordPortEnabled(indicator,autoRecordButton.StateChecked);
                    },
                    TooltipInfo=new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409916776), null), Localizer.Translate(StringDecoder.GetString(1409916806), null)),
                },
                enableButton=new Button(string.Empty)
                {
                    ThemeClass=StringDecoder.GetString(1409916883),
                    Width=24,
                    Height=AutoSize.FillParent,
                    TakesFocus=false,
                    Click=OnEnableClicked,
                    TooltipInfo=new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409916903), null), Localizer.Translate(StringDecoder.GetString(1409916917), null)),
                },
                captionText=new TextView
                {
                    ThemeClass=StringDecoder.GetString(1410007798),
                    Text=string.Empty,
                    Width=AutoSize.FillParent,Height=AutoSize.WrapContent,
                    MaxLines=1,
                },
            };
        }
        /// <summary>
        /// Toggles recording for the bound port. Once recording is off, the auto button is
        /// disabled, hidden and unchecked; once it is on, auto-record defaults to true for inputs
        /// and false otherwise. Both settings are then written, so auto-record never stays on for a
        /// port that is not recording.
        /// </summary>
        public void OnEnableClicked()
        {
            if (!CanEditPorts())
                return;
            enableButton.StateChecked=!enableButton.StateChecked;
            autoRecordButton.StateDisabled=!enableButton.StateChecked;
            bool auto=enableButton.StateChecked && indicator.IsInput();
            autoRecordButton.StateChecked=auto;
            autoRecordButton.Visible=enableButton.StateChecked;
            AppHost.GetInstance().GetRecordingSettings().SetRecordPortEnabled(indicator, enableButton.StateChecked);
            AppHost.GetInstance().GetRecordingSettings().SetAutoRecordPortEnabled(indicator, auto);
        }
        /// <summary>
        /// Applies the same toggle as the auto button's click handler.
        /// </summary>
        public void OnAutoRecordClicked()
        {
            if (!CanEditPorts())
                return;
            autoRecordButton.StateChecked=!autoRecordButton.StateChecked;
            AppHost.GetInstance().GetRecordingSettings().SetAutoRecordPortEnabled(indicator, autoRecordButton.StateChecked);
        }
        /// <summary>
        /// Refreshes the row for a port. The caption fills a format string with the port name, one
        /// of two localized strings chosen by IsActive, and one of two chosen by IsInput. Button
        /// states are read from the recording settings, and the auto button is hidden and disabled
        /// whenever recording is off.
        /// </summary>
        public void Bind(IndicatorDefinition definition)
        {
            indicator=definition;
            string caption=string.Format(StringDecoder.GetString(1409916469), definition.GetName(),
                definition.IsActive() ? Localizer.Translate(StringDecoder.GetString(1410011599), null) : Localizer.Translate(StringDecoder.GetString(1409916307), null),
                definition.IsInput() ? Localizer.Translate(StringDecoder.GetString(1410057523), null) : Localizer.Translate(StringDecoder.GetString(1410047824), null));
            captionText.Text=caption;
            enableButton.StateChecked=AppHost.GetInstance().GetRecordingSettings().IsRecordPortEnabled(indicator);
            autoRecordButton.StateDisabled=!enableButton.StateChecked;
            autoRecordButton.StateChecked=AppHost.GetInstance().GetRecordingSettings().IsAutoRecordPortEnabled(indicator);
            autoRecordButton.Visible=enableButton.StateChecked;
        }
    }
    /// <summary>
    /// Theme values for the panel, loaded in OnLoadTheme.
    /// </summary>
    private class ThemeData
    {
        public IDrawable Selection;
    }
    private void OnIndicatorsChanged()
    {
        // The snapshot is rebuilt before ReloadData, so the item count and row indices match the
        // new port set.
        this.indicators=AppHost.GetInstance().GetAllPorts().Where(a => a.Enabled).ToList();
        this.list.ReloadData();
    }
    private void OnRecordStateChanged()
    {
        // Record settings changed but the ports did not, so the existing snapshot is kept and only
        // the rows are rebound.
        this.list.ReloadData();
    }
    /// <summary>
    /// The clicked menu item is ignored; only the action matters.
    /// </summary>
    private void OnSaveAsDefaultClicked(Topten.GuiKit.MenuItem item)
    {
        this.SaveAsDefault();
    }
    private void OnSaveAsPresetClicked(Topten.GuiKit.MenuItem item)
    {
        this.SaveAsPreset();
    }
}
