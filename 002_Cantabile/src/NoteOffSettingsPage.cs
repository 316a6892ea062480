/*
 * Builds an editing page for a note-off conversion filter item, with a channel picker and a combo
 * that chooses the conversion direction. CreateView creates and stores the controls, and
 * UpdateView loads the item's channel mask and mode into them. Any change calls SafeApply, and
 * ApplyChanges writes both values back to the item.
 */
using Cantabile.Core;
using Topten.GuiKit;

public sealed class NoteOffSettingsPage : ViewUpdater
{
    public NoteOffSettingsPage(FilterItemBase item) : base(item)
    {
        // Throws InvalidCastException if the item is not a NoteOffConverter2.
        m_item = (NoteOffConverter2)item;
    }

    public override View CreateView()
    {
        // The mode combo offers only two modes, velocity-0 to note-off and note-off to velocity-0,
        // and names them with NoteOffConverter2.GetModeName.
        var layout = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate("General_Channels", null)),
                m_channelsField = new ChannelMaskPicker { ChangedCallback = () => SafeApply() },
                new Label(Localizer.Translate("NoteOffConversionSettings.Mode", null)) { MarginTop=10 },
                m_modeCombo = new ComboBox<NoteOffConversionMode>
                { 
                    FormatItem = NoteOffConverter2.GetModeName,
                    LoadItems = new NoteOffConversionMode[]{ NoteOffConversionMode.Velocity0ToNoteOff, NoteOffConversionMode.NoteOffToVelocity0 },
                    Width = 350,
                    SelectionChanged = () => SafeApply(), 
                },
            },
        };


        return layout;
    }

    protected override void UpdateView()
    {
        m_channelsField.SetChannelMask(m_item.ChannelMask);
        m_modeCombo.SelectedItem = m_item.Mode;
    }

    protected override void ApplyChanges()
    {
        m_item.ChannelMask = m_channelsField.GetChannelMask();
        m_item.Mode = m_modeCombo.SelectedItem;
    }

    private NoteOffConverter2 m_item;
    private ChannelMaskPicker m_channelsField;
    private ComboBox<NoteOffConversionMode> m_modeCombo;
}
