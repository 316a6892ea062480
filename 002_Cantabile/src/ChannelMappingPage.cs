/*
 * Edits a filter's channel-mask, key-range, transpose and output-channel settings. CreateView
 * builds the controls and keeps them in fields, UpdateView copies the settings into those
 * controls, and ApplyChanges reads every control back into the settings. Every control's change
 * callback goes through SafeApply. Because ApplyChanges writes all six settings at once, any
 * single edit stores the whole page's current state. CreateView must run before UpdateView or
 * ApplyChanges, since both use the fields it sets.
 */
using Topten.GuiKit;

/// <summary>
/// Editor page for channel and key range mapping settings
/// </summary>
public sealed class ChannelMappingPage : ViewUpdater
{
    public ChannelMappingPage(FilterItemBase filter)
        : base(filter)
    {
        // The cast throws an InvalidCastException if the filter passed in is not a
        // ChannelMappingSettings, so the page only works for that filter type.
        _settings = (ChannelMappingSettings)filter;
    }

    ChannelMappingSettings _settings;
    ChannelMaskPicker _channelMask;
    IntegerSpinnerField2 _keyRangeMin;
    IntegerSpinnerField2 _keyRangeMax;
    NumericField _transpose;
    /// <summary>
    /// Holds the global-transpose choice as an int. Only 0, 1 and -1 are offered as items, and each
    /// maps to its own translated label in FormatItem.
    /// </summary>
    ComboBox<int> _useGlobalTranspose;
    ChannelComboBox _newChannel;

    public override View CreateView()
    {
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),
                (_channelMask = new ChannelMaskPicker()
                {
                    ChangedCallback = () => SafeApply(),
                }),

                new GridLayout()
                {
                    MarginTop = 10,
                    Columns = GridMetrics.Repeat(4, AutoSize.WrapContent),
                    ColumnSpacing = 10,
                    RowSpacing = 5,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410021321), null)),
                        (_keyRangeMin = new IntegerSpinnerField2()
                        {
                            TextChanged = () => SafeApply(),
                        }),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410019054), null)),
                        (_keyRangeMax = new IntegerSpinnerField2()
                        {
                            TextChanged = () => SafeApply(),
                        }),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410021348), null)),
                        (_transpose = new NumericField()
                        {
                            Width = AutoSize.FillParent,
                            TextChanged = () => SafeApply(),
                            ColumnSpan = 3,
                        }),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410021370), null)),
                        (_useGlobalTranspose = new ComboBox<int>()
                        {
                            FormatItem = (a) =>
                            {
                                // Any value other than the three loaded items gets a fixed string
                                // that is not passed through the localizer.
                                switch (a)
                                {
                                    case 0:
                                        return Localizer.Translate(StringDecoder.GetString(1410021268), null);
                                    case 1:
                                        return Localizer.Translate(StringDecoder.GetString(1410021287), null);
                                    case -1:
                                        return Localizer.Translate(StringDecoder.GetString(1410021299), null);
                                    default:
                                        return StringDecoder.GetString(1410021310);
                                }
                            },
                            LoadItems = new int[] { 0, 1, -1 },
                            SelectionChanged = () => SafeApply(),
                        }),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410020394), null)),
                        (_newChannel = new ChannelComboBox()
                        {
                            SelectionChanged = () => SafeApply(),
                            ColumnSpan = 1,
                        }),
                    }
                }
            }
        };
    }

    /// <summary>
    /// Copies each setting into its control. The key-range fields take ints through SetIntValue,
    /// and both combo boxes select their item by value.
    /// </summary>
    protected override void UpdateView()
    {
        _channelMask.SetChannelMask(_settings.ChannelMask);
        _keyRangeMin.SetIntValue(_settings.KeyRangeMin);
        _keyRangeMax.SetIntValue(_settings.KeyRangeMax);
        _transpose.SetValue(_settings.Transpose);
        _useGlobalTranspose.SelectedItem = _settings.UseGlobalTranspose;
        _newChannel.SelectedItem = _settings.NewChannel;
    }

    /// <summary>
    /// The key range values come from ParseValue on the spinner text, while the other values come
    /// from the control selections and the numeric field.
    /// </summary>
    protected override void ApplyChanges()
    {
        _settings.ChannelMask = _channelMask.GetChannelMask();
        _settings.KeyRangeMin = _keyRangeMin.ParseValue();
        _settings.KeyRangeMax = _keyRangeMax.ParseValue();
        _settings.Transpose = _transpose.GetValue();
        _settings.UseGlobalTranspose = _useGlobalTranspose.SelectedItem;
        _settings.NewChannel = _newChannel.SelectedItem;
    }
}
