/*
 * Binds one ControllerToSwitchFilter to a panel of pickers, combo boxes, value fields and a check
 * box. CreateView must run before UpdateView or ApplyChanges, since it assigns the control fields
 * that both of them read. UpdateView copies the filter's ten settings into the controls, and each
 * control's change callback calls SafeApply. Choosing a source or target controller kind first
 * re-targets the dependent value fields to that kind, so their contents are read under the new
 * kind.
 */
using Cantabile;
using Topten.GuiKit;

/// <summary>
/// Editor panel for a controller-to-switch filter. Controls are created in CreateView, filled from
/// the filter in UpdateView, and written back in ApplyChanges whenever any control
/// changes.
/// </summary>
public sealed class ControllerMappingEditor : ViewUpdater
{
    /// <summary>
    /// The filter being edited, set once in the constructor and then read by UpdateView and written
    /// by ApplyChanges.
    /// </summary>
    ControllerToSwitchFilter m_Filter;
    ChannelMaskPicker m_ChannelMask;
    ControllerKindComboBox m_SourceController;
    ControllerValueField m_SourceControllerValue;
    /// <summary>
    /// The threshold is configured with the source controller kind, while the on and off values are
    /// configured with the target kind.
    /// </summary>
    ValueSpinnerField m_Threshold;
    ControllerKindComboBox m_TargetController;
    ControllerValueField m_TargetControllerValue;
    ValueSpinnerField m_OnValue;
    ValueSpinnerField m_OffValue;
    ChannelComboBox m_ChannelRouterNewChannel;
    CheckBox m_Duplicate;

    public ControllerMappingEditor(FilterItemBase item) : base(item)
    {
        // The cast throws InvalidCastException for any other item type, so this editor can only be
        // built for a ControllerToSwitchFilter.
        m_Filter = (ControllerToSwitchFilter)item;
    }

    public override View CreateView()
    {
        // This field is created ahead of the layout and placed into the grid by reference, and its
        // text changes call SafeApply like the other fields.
        m_TargetControllerValue = new ControllerValueField()
        {
            TextChanged = SafeApply,
        };
        m_TargetControllerValue.SetAllowUnassigned(true);

        // The grid has six auto-sized columns and twelve children, giving two rows. The first
        // holds the source label, kind, value, threshold label, threshold and an empty View that
        // fills the sixth cell. The second holds the target label, kind, value, a label, the off
        // value and the on value. Changing the target kind re-targets the target value, on and off
        // fields before calling SafeApply.
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[] {
                new Label(Localizer.Translate(StringDecoder.GetString(1410019997), null)),
                (m_ChannelMask=new ChannelMaskPicker()
                {
                    ChangedCallback = SafeApply,
                }),

                new GridLayout()
                {
                    Columns = GridMetrics.Repeat(6, AutoSize.WrapContent),
                    ColumnSpacing = 10,
                    RowSpacing = 5,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410020057), null)),
                        (m_SourceController=new ControllerKindComboBox
                        {
                            SelectionChanged=m_SourceController_SelectionChanged,
                        }),
                        (m_SourceControllerValue=new ControllerValueField
                        {
                            TextChanged=SafeApply
                        }),
                        new Label(Localizer.Translate(StringDecoder.GetString(1410020516), null)),

                        (m_Threshold=new ValueSpinnerField
                        {
                            TextChanged=SafeApply,
                        }),
                        new View(),


                        new Label(Localizer.Translate(StringDecoder.GetString(1410020068), null)),
                        (m_TargetController=new ControllerKindComboBox
                        {
                            SelectionChanged=()=>{ m_TargetControllerValue.SetControllerKind(m_TargetController.SelectedItem); m_OnValue.SetControllerKind(m_TargetController.SelectedItem, null); m_OffValue.SetControllerKind(m_TargetController.SelectedItem, null); SafeApply(); },
                        }),
                        m_TargetControllerValue,
                        new Label(Localizer.Translate(StringDecoder.GetString(1410020539), null)),
                        (m_OffValue=new ValueSpinnerField
                        {
                            TextChanged=SafeApply,
                        }),
                        (m_OnValue=new ValueSpinnerField
                        {
                            TextChanged=SafeApply,
                        }),
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.Top,
                    Height = AutoSize.WrapContent,
                    Spacing = 10,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410020081), null)),
                        (m_ChannelRouterNewChannel=new ChannelComboBox()
                        {
                            SelectionChanged = SafeApply,
                        }),
                        (m_Duplicate=new CheckBox(Localizer.Translate(StringDecoder.GetString(1410020613), null))
                        {
                            // Toggling the duplicate check box applies at once, as with every
                            // other control in the panel.
                            Click = SafeApply
                        })
                    }
                }
            }
        };
    }

    /// <summary>
    /// Each value field gets its controller kind before its value is written, so the value is shown
    /// under the filter's stored kind rather than whatever kind the field held before.
    /// </summary>
    protected override void UpdateView()
    {
        m_ChannelMask.SetChannelMask(m_Filter.ChannelMask);
        m_SourceController.SelectedItem = m_Filter.SourceControllerKind;
        m_SourceControllerValue.SetControllerKind(m_Filter.SourceControllerKind);
        m_SourceControllerValue.DisplayValue(m_Filter.SourceController);
        m_Threshold.SetControllerKind(m_Filter.SourceControllerKind, null);
        m_Threshold.WriteValue(m_Filter.Threshold);
        m_TargetController.SelectedItem = m_Filter.TargetControllerKind;
        m_TargetControllerValue.SetControllerKind(m_Filter.TargetControllerKind);
        m_TargetControllerValue.DisplayValue(m_Filter.TargetController);
        m_OnValue.SetControllerKind(m_Filter.TargetControllerKind, null);
        m_OnValue.WriteValue(m_Filter.OnValue);
        m_OffValue.SetControllerKind(m_Filter.TargetControllerKind, null);
        m_OffValue.WriteValue(m_Filter.OffValue);
        m_ChannelRouterNewChannel.SelectedItem = m_Filter.NewChannel;
        m_Duplicate.Checked = m_Filter.Duplicate;
    }

    /// <summary>
    /// All ten filter settings are rewritten from the controls on each change, not only the one
    /// that changed, so the filter mirrors the whole panel after every call.
    /// </summary>
    protected override void ApplyChanges()
    {
        m_Filter.ChannelMask = m_ChannelMask.GetChannelMask();
        m_Filter.SourceControllerKind = m_SourceController.SelectedItem;
        m_Filter.SourceController = m_SourceControllerValue.ParseValue();
        m_Filter.Threshold = m_Threshold.ReadValue();
        m_Filter.TargetControllerKind = m_TargetController.SelectedItem;
        m_Filter.TargetController = m_TargetControllerValue.ParseValue();
        m_Filter.OnValue = m_OnValue.ReadValue();
        m_Filter.OffValue = m_OffValue.ReadValue();
        m_Filter.NewChannel = m_ChannelRouterNewChannel.SelectedItem;
        m_Filter.Duplicate = m_Duplicate.Checked;
    }

    /// <summary>
    /// The base handling is skipped for the target value, on value and off value controls, so the
    /// incoming message never changes them. Every other control is passed to the base
    /// implementation.
    /// </summary>
    public override void ApplyViewState(View control, MidiMessage to)
    {
        if (control == m_TargetControllerValue || control == m_OnValue || control == m_OffValue)
            return;

        base.ApplyViewState(control, to);
    }

    /// <summary>
    /// Re-targets the source value field and the threshold to the newly selected kind, then
    /// applies, so the stored source settings are read under the new kind.
    /// </summary>
    void m_SourceController_SelectionChanged()
    {
        m_SourceControllerValue.SetControllerKind(m_SourceController.SelectedItem);
        m_Threshold.SetControllerKind(m_SourceController.SelectedItem, null);
        m_Threshold.SetControllerKind(m_SourceController.SelectedItem, null);
        SafeApply();
    }

    /// <summary>
    /// Offers eleven controller kinds in a fixed order with None last. The item text comes from
    /// ChannelControllerMapFilterItem.GetControllerKindName, so the labels match that class's
    /// naming.
    /// </summary>
    public sealed class ControllerKindComboBox : ComboBox<ControllerKind>
    {
        public ControllerKindComboBox()
        {
            Items.AddRange(new ControllerKind[]
            {
                ControllerKind.CCCoarse,
                ControllerKind.CCFine,
                ControllerKind.NRPNCoarse,
                ControllerKind.NRPNFine,
                ControllerKind.RPNCoarse,
                ControllerKind.RPNFine,
                ControllerKind.ChannelPressure,
                ControllerKind.PitchBend,
                ControllerKind.ProgramNumber,
                ControllerKind.SongSelect,
                ControllerKind.None
            });
        }

        protected override string OnFormatItem(ControllerKind kind)
        {
            return ChannelControllerMapFilterItem.GetControllerKindName(kind);
        }
    }
}
