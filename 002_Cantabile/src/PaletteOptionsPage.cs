/*
 * Two option pages. The palette page edits a list of color entries and a smoothing amount.
 * Selecting an entry loads its name and color into the edit fields, and edits are written straight
 * back into that entry object. ApplyChanges copies the entries and the smoothing value into the
 * static ColorScheme. The channel page binds two single-select channel pickers to a
 * HuiSwitchDecoderItem's channel mask and target channel.
 */
using System;
using System.Linq;

using Topten.RichTextKit;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.JsonKit;

internal sealed class PaletteOptionsPage : OptionsPage
{
    /// <summary>
    /// Its value is shown as a percentage in PolarityLabel and stored in ColorScheme.fadeAlpha on
    /// apply.
    /// </summary>
    GainSlider SmoothingAmount;
    TextView PolarityLabel;
    ListBox<ColorScheme.ColorEntry> ColorStops;
    TextField ColorStopPosition;
    ColorButton ColorStopColor;

    public PaletteOptionsPage()
        : base(TR.VSTHost.ScopeUi.TransformConfig.Title)
    {
    }

    public override void OnDidLoad()
    {
        base.OnDidLoad();
        UpdateCurrentGain();
        UpdateAppearance();
    }

    void UpdateAppearance()
    {
        // The int cast truncates, so a value of 0.75 shows as 75.
        PolarityLabel.Text = string.Format(TR.VSTHost.ScopeUi.TransformConfig.SmoothingValueX.Text, (int)(SmoothingAmount.Value * 100));
    }

    /// <summary>
    /// Entry the edit fields currently belong to. It is kept apart from ColorStops.SelectedItem so
    /// that, when the selection changes, pending edits can still be written into the previously
    /// selected entry.
    /// </summary>
    ColorScheme.ColorEntry _selectedEntry;

    public override void ApplyChanges()
    {
        // Apply the current values
        ApplyCurrentGain();

        ColorScheme.fadeAlpha = (float)SmoothingAmount.Value;
        // The array holds the list's own entry objects, which have already been changed in place.
        ColorScheme.SetColorEntries(ColorStops.Items.ToArray());
    }

    void UpdateButtonsEnablement(bool enable)
    {
        ColorStopPosition.Enabled = enable;
        ColorStopColor.Enabled = enable;
    }

    void ColorStops_SelectionChanged()
    {
        // Order matters: the fields are first saved into the old entry, which _selectedEntry still
        // references, and only then is the new selection loaded. Reversed, the old entry's edits
        // would be lost.
        ApplyCurrentGain();
        UpdateCurrentGain();
    }

    void UpdateCurrentGain()
    {
        var item = ColorStops.SelectedItem;
        _selectedEntry = item;
        // With no selection the fields are disabled but keep their previous text.
        UpdateButtonsEnablement(item != null);
        if (item != null)
        {
            ColorStopPosition.Text = item.name;
            ColorStopColor.Value = item.color;
        }
    }

    void ApplyCurrentGain()
    {
        var item = _selectedEntry;
        // Nothing to save when no entry is selected.
        if (item == null)
            return;
        item.name = ColorStopPosition.Text;
        item.color = ColorStopColor.Value;
    }

    void ColorStopPosition_TextChanged()
    {
        if (_selectedEntry != null)
        {
            _selectedEntry.name = ColorStopPosition.Text;
            // Redraws the row so the Position column updates while typing.
            ColorStops.UpdateItemAt(ColorStops.SelectedIndex);
        }
    }

    void ColorStopColor_Click()
    {
        // No null check here; the button is disabled whenever nothing is selected.
        _selectedEntry.color = ColorStopColor.Value;
        ColorStops.UpdateItemAt(ColorStops.SelectedIndex);
    }

    void ResetToDefault()
    {
        if (!MessageBox.PromptYesNo(TR.VSTHost.ScopeUi.TransformConfig.ResetToDefault.ConfirmMessage))
            return;

        // Defaults are read from index i + 1, so entry 0 gets defaultNames[1]. Both default arrays
        // need at least Count + 1 items, or indexing throws.
        for (int i = 0; i < ColorStops.Items.Count; i++)
        {
            ColorStops.Items[i].name = ColorScheme.defaultNames[i+1];
            ColorStops.Items[i].color = ColorScheme.defaultColors[i+1];
        }

        // Reloads the edit fields from the reset entry; otherwise their old text would be written
        // back on the next save.
        ColorStops.UpdateAllItems();
        UpdateCurrentGain();

        // Smoothing resets to 0.4, and the percentage label is refreshed to match.
        SmoothingAmount.Value = 0.4f;
        UpdateAppearance();
    }

    public override View CreateLayout()
    {
        return new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            Spacing = 7,
            InitSubViews =
            [
                new OffsetLabel(TR.VSTHost.ScopeUi.TransformConfig.Title),

                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    InitSubViews =
                    [
                        new Label(TR.VSTHost.ScopeUi.TransformConfig.SmoothingLabel.Text),
                        SmoothingAmount = new GainSlider { TrackInPopup = false, Width = 200, Value = ColorScheme.fadeAlpha, ValueChanged = UpdateAppearance, ShowValueOnChange=false },
                        PolarityLabel = new TextView("") { Width = 50 },
                    ]
                },

                new Label(TR.VSTHost.ScopeUi.TransformConfig.ColorStopsLabel.Text),

                ColorStops = new ListBox<ColorScheme.ColorEntry>()
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    Weight = 1,
                    Columns = new Column[]
                    {
                        new Column(TR.VSTHost.ScopeUi.TransformConfig.ColorStopsColumns.Position, 260),
                        new Column(TR.VSTHost.ScopeUi.TransformConfig.ColorStopsColumns.Color, 100),
                    },
                    FormatSubItem = (item, col) =>
                    {
                        switch (col)
                        {
                            case 0: return item.name;
                            // Color as six hex digits without alpha, e.g. R=255, G=128, B=0 gives
                            // "FF8000".
                            case 1: return $"{item.color.R:X2}{item.color.G:X2}{item.color.B:X2}";
                            default:
                                return String.Empty;
                        }
                    },
                    SelectionChanged = ColorStops_SelectionChanged,
                    LoadItems = ColorScheme.GetColorEntries(),
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    MarginTop = 10,
                    Gravity = Gravity.CenterY,
                    InitSubViews =
                    [
                        new Label(TR.VSTHost.ScopeUi.TransformConfig.Edit.Position),
                        ColorStopPosition = new TextField() { Width = AutoSize.FillParent, TextChanged = ColorStopPosition_TextChanged },
                        ColorStopColor = new ColorButton() { Click = ColorStopColor_Click },
                    ],
                },

                new Button(TR.VSTHost.ScopeUi.TransformConfig.ResetToDefault.Button)
                {
                    MarginTop=20,
                    GravityOverride = Gravity.Left,
                    Click = ResetToDefault
                }
            ]
        };
    }
}


/// <summary>
/// Channel settings page for a HuiSwitchDecoderItem. The base class calls UpdateView to show the
/// plugin's values and ApplyChanges to store the pickers' values.
/// </summary>
public sealed class ChannelOptionsPage : ViewUpdater
{
    HuiSwitchDecoderItem _plugin;
    ChannelMaskPicker Channels;
    ChannelMaskPicker TargetChannel;

    /// <summary>
    /// The plugin must be a HuiSwitchDecoderItem, or the cast throws.
    /// </summary>
    public ChannelOptionsPage(FilterItemBase plugin)
        : base(plugin)
    {
        _plugin = (HuiSwitchDecoderItem)plugin;
    }

    public override View CreateView()
    {
        // Both pickers allow one selection only, and any change triggers SafeApply.
        Channels = new ChannelMaskPicker() { ChangedCallback = SafeApply };
        Channels.SetMultiSelect(false);

        TargetChannel = new ChannelMaskPicker() { ChangedCallback = SafeApply };
        TargetChannel.SetMultiSelect(false);

        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews =
            [
                new Label(Localizer.Localize("Target Channel:", null)),

                Channels,

                new Label(Localizer.Localize("Target Point:", null)),

                TargetChannel,

                new TextView(Localizer.Localize("Alt: Snap to -3, 0 and +3dB", null)),

                new TextView(Localizer.Localize("Shift: Snap to reset", null)),
            ]
        };
    }
    protected override void UpdateView()
    {
        // Channels holds the plugin's channel mask, and TargetChannel holds its TargetChannel
        // index.
        Channels.SetChannelMask(_plugin.ChannelMask);
        TargetChannel.SetSelectedIndex(_plugin.TargetChannel);
    }
    protected override void ApplyChanges()
    {
        // Mirror of UpdateView: reads both pickers back into the plugin.
        _plugin.ChannelMask = Channels.GetChannelMask();
        _plugin.TargetChannel = TargetChannel.GetSelectedIndex();
    }
}
