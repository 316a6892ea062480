/*
 * Edits one named mapping's list of mix channel records: each record's assigned audio channel, its
 * level and, when the host allows editing, its pan and fade placement. Records from
 * _editing.GetChildren(_parent) are passed through Json.Clone into a list box. Selecting a row
 * runs FillDetailsControls, which loads that record into the detail controls, and changes in those
 * controls run EditDetails, which writes them back into the same record. The _updating flag stops
 * the loading from feeding straight back into the record. Add and Delete change only the list box,
 * and OnOK writes the name and the list items back to _editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.JsonKit;

#nullable enable

sealed class ChannelMixDialog : Dialog
{
    /// <summary>
    /// Only consulted once, through AllowsEditing, to decide whether the pan and fade controls
    /// exist.
    /// </summary>
    private readonly PresetPanel.IPresetHost _host;
    private readonly INodeTree _mapping;
    private readonly INamedNode _editing;
    /// <summary>
    /// Key passed to both GetChildren and SetChildren, so the records are read from and written
    /// back to the same place.
    /// </summary>
    private readonly object _parent;
    /// <summary>
    /// Channels the user can pick: FirstValue is the identifier stored in AssignedChannel,
    /// SecondValue is the display text.
    /// </summary>
    private readonly StringPair[] _availableChannels;

    private ListBox<AssignmentRecord> _lbMixChannels;
    private ComboBox<StringPair?> _cbAudioChannel;
    private TextField _txLevel;
    /// <summary>
    /// Null unless the host allows editing, so every use below checks for null first.
    /// </summary>
    private ComboBox<PanPlacement>? _cbPanPlacement;
    private ComboBox<FadePlacement>? _cbFadePlacement;
    private TextField _txMappingName;

    public ChannelMixDialog(PresetPanel.IPresetHost host, INodeTree mapping, INamedNode editing, object parent, StringPair[] availableChannels)
    {
        _host = host;
        _mapping = mapping;
        _editing = editing;
        _parent = parent;
        _availableChannels = availableChannels;

        // Title
        Resizeable = true;
        // The title depends on whether the mapping is an input (sidechain) one, so one dialog
        // serves both sidechain and output mappings.
        Title = string.Format(Localizer.Translate("Edit {0} Mapping", null), mapping.IsInput() ? Localizer.Translate("Sidechain", null) : Localizer.Translate("Output", null));

        GridLayout grid;

        // Setup dialog layout
        Content = new LinearLayout(Orientation.Horizontal)
        {
            Padding = new EdgeInsets(10),
            Width = AutoSize.FillParent,
            Spacing = 10,
            InitSubViews =
            [
                new LinearLayout(Orientation.Vertical)
                {
                    Spacing = 5,
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    MinWidth = 450,           // Enough room for default name (longest)
                    InitSubViews =
                    [
                        // Configuration name
                        new Label(Localizer.Translate("Mapping Name:", null)),
                        _txMappingName = new TextField { Width = AutoSize.FillParent },

                        // Mix channels
                        new Label(Localizer.Translate("Mix Channels:", null)),
                        _lbMixChannels = new ListBox<AssignmentRecord>
                        {
                            Width = AutoSize.FillParent,
                            MinHeight = 120,
                            Height = AutoSize.FillParent,
                            Weight = 1,
                            Columns = [
                                        new Column(Localizer.Translate("Audio Channel", null), 260),
                                        new Column(Localizer.Translate("Level", null), 100),
                                    ],
                            SelectionChanged = FillDetailsControls,
                            FormatSubItem = FormatSubItem,
                            LoadItems = _editing.GetChildren(parent).Select(x => Json.Clone(x))
                        },

                        // Mix channel details
                        new GroupBox(Localizer.Translate("Selected Mix Channel:", null))
                        {
                            Width=AutoSize.FillParent,
                            Height = AutoSize.WrapContent,
                            ContentView = new LinearLayout(Orientation.Vertical)
                            {
                                Spacing = 5.0,
                                InitSubViews = [
                                    grid = new GridLayout
                                    {
                                        Columns = new[] {
                                            new GridMetrics { size = AutoSize.WrapContent },
                                            new GridMetrics { size = AutoSize.WrapContent },
                                            new GridMetrics { size = AutoSize.WrapContent },
                                            new GridMetrics { size = AutoSize.WrapContent },
                                            new GridMetrics { size = AutoSize.WrapContent },
                                            new GridMetrics { size = AutoSize.WrapContent },
                                            new GridMetrics { size = AutoSize.FillParent },
                                        },
                                        ColumnSpacing = 10,
                                        RowSpacing = 10,
                                        Height = AutoSize.WrapContent,
                                        InitSubViews = [
                                            // Channel
                                            new Label(Localizer.Translate("Channel:", null)),
                                            _cbAudioChannel = new ComboBox<StringPair?>
                                            {
                                                Width = AutoSize.FillParent,
                                                SelectionChanged = EditDetails,
                                                ColumnSpan = 6,
                                                FormatItem= x => x?.SecondValue ?? string.Format(Localizer.Translate("<Unknown ({0})>", null), _mix!.AssignedChannel),
                                                LoadItems = _availableChannels,
                                            },

                                            // Level
                                            new Label(Localizer.Translate("Level:", null)),
                                            _txLevel = new TextField
                                            {
                                                HasSpinner = true,
                                                ColumnSpan = 6,
                                                Width = 80d,
                                                SpinnerFunction = TextField.CreateSpinnerFunction(1, 100, 0, default),
                                                TextChanged = EditDetails,
                                            },
                                        ]
                                    },
                                ],
                            },
                        },
                    ]
                },
                new LinearLayout(Orientation.Vertical)
                {
                    Spacing=5,
                    Width=AutoSize.WrapContent,
                    InitSubViews=[
                        new Button(Localizer.Translate("_OK", null)) {IsDefault=true },
                        new Button(Localizer.Translate("_Cancel", null)) {IsCancel = true},

                        // Add/Remove buttons
                        new Button(Localizer.Translate("_Add", null)) { MarginTop = 10, Click=OnAddMix},
                        new Button(Localizer.Translate("_Delete", null))
                        {
                            Click=OnRemoveMix
                        },
                    ]
                }
            ]
        };

        // The two placement combos are added to the grid after construction only in this case, and
        // their labels fill the grid's next cells.
        if (_host.AllowsEditing())
        {
            _cbFadePlacement = new ComboBox<FadePlacement>
            {
                Width = 120,
                FormatItem = x => PanFadeFormatting.FadePlacementName(x),
                LoadItems = [FadePlacement.None, FadePlacement.FrontBalance, FadePlacement.RearBalance, FadePlacement.FrontPan, FadePlacement.RearPan],
                SelectionChanged = EditDetails
            };
            _cbPanPlacement = new ComboBox<PanPlacement>
            {
                Width = 120,
                FormatItem = x => PanFadeFormatting.PanPlacementName(x),
                LoadItems = [PanPlacement.None, PanPlacement.LeftBalance, PanPlacement.RightBalance, PanPlacement.LeftPan, PanPlacement.RightPan],
                SelectionChanged = EditDetails
            };

            grid.SubViews.AddRange([
                new Label(Localizer.Translate("Pan Placement:", null)),
                _cbPanPlacement,
                new Label(Localizer.Translate("Fade Placement:", null)),
                _cbFadePlacement]);
        }

        _txMappingName.Text = _editing.Name;

        // FillDetailsControls is also called directly, so the detail controls are set up even if
        // assigning the index raises no SelectionChanged.
        _lbMixChannels.SelectedIndex = 0;
        FillDetailsControls();
    }

    void OnAddMix()
    {
        // Check we have at least one available output
        if (_availableChannels.Length == 0)
        {
            MessageBox.Information(Localizer.Translate("There are no available audio channels/busses to add to the plugin", null));
            return;
        }

        // Add a new output channel
        var mapping = _editing.GetParent();

        // A new record starts on the first available channel at level 1, which the level field
        // shows as 100.
        mapping.AssignedChannel = _availableChannels[0].FirstValue;
        mapping.MixLevel = 1f;
        _lbMixChannels.Items.Add(mapping);
        _lbMixChannels.SelectedIndex = _lbMixChannels.Items.Count - 1;
    }

    void OnRemoveMix()
    {
        int n = _lbMixChannels.SelectedIndex;
        if (n >= 0)
        {
            _lbMixChannels.Items.RemoveAt(_lbMixChannels.SelectedIndex);
            // Reselecting the same index selects the item that moved up into the removed one's
            // place.
            _lbMixChannels.SelectedIndex = n;
        }
    }

    /// <summary>
    /// Record currently shown in the detail controls, or null when no row is selected.
    /// </summary>
    AssignmentRecord? _mix;
    /// <summary>
    /// True while FillDetailsControls sets control values, since those setters can raise the events
    /// that call EditDetails.
    /// </summary>
    bool _updating;
    /// <summary>
    /// True while a null placeholder sits at index 0 of the channel combo, shifting every real
    /// channel down by one.
    /// </summary>
    bool _addedEmptyEntry;

    void FillDetailsControls()
    {
        _updating = true;
        try
        {
            _mix = _lbMixChannels.SelectedItem;

            // The placeholder must go before the lookup below, or the indexes from Array.FindIndex
            // would be off by one against the combo's items.
            if (_addedEmptyEntry)
            {
                _cbAudioChannel.Items.RemoveAt(0);
                _addedEmptyEntry = false;
            }

            _cbAudioChannel.Enabled = _mix != null;
            _txLevel.Enabled = _mix != null;
            _cbPanPlacement?.Enabled = _mix != null;
            _cbFadePlacement?.Enabled = _mix != null;

            if (_mix == null)
            {
                _cbAudioChannel.SelectedIndex = -1;
                _txLevel.Text = string.Empty;
                if (_cbFadePlacement is not null)
                    _cbFadePlacement.SelectedIndex = -1;
                if (_cbPanPlacement is not null)
                    _cbPanPlacement.SelectedIndex = -1;
                return;
            }

            var index = Array.FindIndex(_availableChannels, x => x.FirstValue == _mix.AssignedChannel);

            // Example: with channels [A, B] and a record on channel X, the index is -1, so the
            // combo becomes [null, A, B] and shows the unknown entry at 0.
            if (index < 0)
            {
                _addedEmptyEntry = true;
                _cbAudioChannel.Items.Insert(0, null);
                _cbAudioChannel.SelectedIndex = 0;
            }
            else
            {
                _cbAudioChannel.SelectedIndex = index;
            }

            // The stored level is a fraction and is shown as a percentage: 0.755 gives "75.5" and
            // 1 gives "100".
            _txLevel.Text = (_mix.MixLevel * 100f).ToString("0.#");
            if (_cbPanPlacement is not null)
                _cbPanPlacement.SelectedItem = _mix.PanPlacement;
            if (_cbFadePlacement is not null)
                _cbFadePlacement.SelectedItem = _mix.FadePlacement;
        }
        finally
        {
            _updating = false;
        }
    }

    void EditDetails()
    {
        if (_mix == null || _updating) return;

        // Picking the placeholder leaves the record's unknown channel as it is. SelectedItem, not
        // the index, supplies the value, so the shift caused by the placeholder does not matter.
        if (!_addedEmptyEntry || _cbAudioChannel!.SelectedIndex != 0)
            _mix.AssignedChannel = _cbAudioChannel.SelectedItem!.FirstValue;

        float mixLevel;
        // Text that does not parse counts as 100, so "abc" stores 1.0 and "50" stores 0.5.
        if (!float.TryParse(_txLevel.Text, out mixLevel))
            mixLevel = 100;
        _mix.MixLevel = mixLevel / 100.0f;
        if (_cbFadePlacement is not null)
            _mix.FadePlacement = _cbFadePlacement.SelectedItem;
        if (_cbPanPlacement is not null)
            _mix.PanPlacement = _cbPanPlacement.SelectedItem;
        // Redraws the row so its columns show the edited values straight away.
        _lbMixChannels.UpdateItemAt(_lbMixChannels.SelectedIndex);
    }

    protected override void OnOK()
    {
        // The text is checked for blanks before it is trimmed, so a name made only of spaces fails
        // the check rather than being stored empty.
        _txMappingName.Validate(!string.IsNullOrWhiteSpace(_txMappingName.Text), Localizer.Translate("Please provide a name for the mapping", null));
        _editing.Name = _txMappingName.Text.Trim();
        // The edited list items themselves are handed over, not the records that GetChildren
        // returned.
        _editing.SetChildren(_parent, _lbMixChannels.Items);
        base.OnOK();
    }

    /// <summary>
    /// Builds the list box cell text: column 0 is the channel's display name and any other column
    /// is the level.
    /// </summary>
    string FormatSubItem(AssignmentRecord o, int i)
    {
        if (o.AssignedChannel == null)
            return i == 0 ? Localizer.Translate("<Unknown>", null) : string.Empty;
        if (i == 0)
        {
            var a = _availableChannels.FirstOrDefault(x => x.FirstValue == o.AssignedChannel);
            if (a != null)
                return a.SecondValue;
            // A channel id that is not among the available channels is shown raw with a "(not
            // found)" suffix.
            return o.AssignedChannel + Localizer.Translate(" (not found)", null);
        }
        // 0.5 is shown as "50%" and 0.1234 as "12.3%".
        return string.Format("{0:0.#}%", o.MixLevel * 100f);
    }
}
