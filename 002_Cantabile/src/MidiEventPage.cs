/*
 * Builds an editing page for a button-bank filter item and keeps it in step with that item.
 * CreateView creates the controls and stores them in fields, so it must run before UpdateView or
 * ApplyChanges touch them. UpdateView copies the item's channels, two bank settings and event
 * settings into the controls. Each control's change callback calls SafeApply, and ApplyChanges
 * copies the same values back to the item in the same grouping.
 */
using System;
using System.Linq;
using Topten.GuiKit;

public sealed class MidiEventPage : ViewUpdater
{
    public MidiEventPage(FilterItemBase item) : base(item)
    {
        // The cast throws InvalidCastException if the page is given any other filter item type, so
        // this page works only with a ButtonBankFilterItem.
        m_item = (ButtonBankFilterItem)item;
    }

    public override View CreateView()
    {
        // The grid has six auto-sized columns and is filled row by row. Each bank row is label,
        // controller text, label, base, label, multiplier, which makes six cells. The event row is
        // label, a combo spanning three columns, label and controller field, which is again six
        // cells.
        var layout = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate("General_Channels", null)),
                m_channelsField = new ChannelMaskPicker { ChangedCallback = () => SafeApply() },
                new GridLayout
                {
                    Columns = GridMetrics.Repeat(6, AutoSize.WrapContent),
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate("ProgramChangePatcherSettings.Inputs", null)),
                        m_inputFilterField = new TextField{ TextChanged = () => SafeApply() },

                        new Label(Localizer.Translate("ProgramChangePatcherSettings.Base", null)),
                        m_aBase = new IntegerField { HasSpinner=false, Width=42, TextChanged = () => SafeApply() },
                        new Label(Localizer.Translate("ProgramChangePatcherSettings.Multiplier", null)),
                        m_aMultiplier = new IntegerField { HasSpinner=false, Width=42, TextChanged = () => SafeApply() },
                        new Label(Localizer.Translate("ProgramChangePatcherSettings.Outputs", null)),
                        m_outputFilterField = new TextField{ TextChanged = () => SafeApply() },

                        new Label(Localizer.Translate("ProgramChangePatcherSettings.Base", null)),
                        m_b_base = new IntegerField { HasSpinner=false, Width=42, TextChanged = () => SafeApply() },
                        new Label(Localizer.Translate("ProgramChangePatcherSettings.Multiplier", null)),
                        m_b_multiplier = new IntegerField { HasSpinner=false, Width=42, TextChanged = () => SafeApply() },


                        new Label(Localizer.Translate("ProgramChangePatcherSettings.Event", null)),
                        m_eventTypeCombo = new ComboBox<ButtonBankFilterItem.MidiEventType>
                        { 
                            ColumnSpan=3,
                            Width = AutoSize.FillParent, 
                            FormatItem = x => ButtonBankFilterItem.DescribeEventType(x),
                            LoadItems = Enum.GetValues(typeof(ButtonBankFilterItem.MidiEventType)).Cast<ButtonBankFilterItem.MidiEventType>(), 
                            SelectionChanged = () =>
                            {
                                // A controller number applies only to controller event types, so
                                // the field is disabled for any other type.
                                m_eventControllerField.Enabled = ButtonBankFilterItem.IsControllerEventType(m_eventTypeCombo.SelectedItem);
                                SafeApply();
                            }
                        },
                        new Label(Localizer.Translate("ProgramChangePatcherSettings.Controller", null)),
                        m_eventControllerField = new IntegerField { HasSpinner=false, Width=42, TextChanged = () => SafeApply() },
                    },
                }
            },
        };

        return layout;
    }

    protected override void UpdateView()
    {
        m_channelsField.SetChannelMask(m_item.ChannelMask);

        // The field labelled Inputs holds bank A's controller list, and the field labelled Outputs
        // holds bank B's.
        m_inputFilterField.Text = m_item.BankAControllers;
        m_aBase.Value = m_item.BankABase;
        m_aMultiplier.Value = m_item.BankAMultiplier;

        m_outputFilterField.Text = m_item.BankBControllers;
        m_b_base.Value = m_item.BankBBase;
        m_b_multiplier.Value = m_item.BankBMultiplier;

        m_eventTypeCombo.SelectedItem = m_item.EventType;
        m_eventControllerField.Value = m_item.EventController;
        // This repeats the enable rule from the combo's selection callback, so a freshly loaded
        // item also gets the right enabled state.
        m_eventControllerField.Enabled = ButtonBankFilterItem.IsControllerEventType(m_eventTypeCombo.SelectedItem);
    }

    protected override void ApplyChanges()
    {
        m_item.ChannelMask = m_channelsField.GetChannelMask();

        m_item.BankAControllers = m_inputFilterField.Text;
        m_item.BankABase = m_aBase.Value;
        m_item.BankAMultiplier = m_aMultiplier.Value;

        m_item.BankBControllers = m_outputFilterField.Text;
        m_item.BankBBase = m_b_base.Value;
        m_item.BankBMultiplier = m_b_multiplier.Value;

        m_item.EventType = m_eventTypeCombo.SelectedItem;
        // The controller number is written back even when the field is disabled, so a number
        // entered earlier is kept while a non-controller event type is selected.
        m_item.EventController = m_eventControllerField.Value;
    }

    /// <summary>
    /// Set once in the constructor; the control fields below are assigned in CreateView.
    /// </summary>
    private ButtonBankFilterItem m_item;
    private ChannelMaskPicker m_channelsField;
    private TextField m_inputFilterField;
    private IntegerField m_aBase;
    private IntegerField m_aMultiplier;

    private TextField m_outputFilterField;
    private IntegerField m_b_base;
    private IntegerField m_b_multiplier;

    private ComboBox<ButtonBankFilterItem.MidiEventType> m_eventTypeCombo;
    private IntegerField m_eventControllerField;
}
