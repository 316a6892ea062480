/*
 * Options view for a sostenuto filter item, made of a multi-select channel picker, a mode combo
 * and a checkbox. UpdateView copies the item's values into the controls, and ApplyChanges copies
 * them back. Every control's change handler calls SafeApply. CreateView must run before UpdateView
 * or ApplyChanges, because it creates the controls they use.
 */
using System;
using Cantabile.Core;
using Topten.GuiKit;

public sealed class SostenutoOptionsPage : ViewUpdater
{
    private SostenutoFilterItem _item;
    private ChannelMaskPicker _channelPicker;
    private ComboBox<SostenutoMode> _modeCombo;
    private CheckBox _suppressCheck;

    public SostenutoOptionsPage(FilterItemBase item) : base(item)
    {
        // The cast throws InvalidCastException when the item is not a SostenutoFilterItem.
        this._item = (SostenutoFilterItem)item;
    }

    public override View CreateView()
    {
        ChannelMaskPicker channelPicker = new ChannelMaskPicker
        {
            ChangedCallback = new Action(this.SafeApply)
        };
        // Multi-select lets the mask cover several channels at once.
        channelPicker.SetMultiSelect(true);
        this._channelPicker = channelPicker;

        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5.0,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1410018643), null)),
                this._channelPicker,
                new Label(Localizer.Translate(StringDecoder.GetString(1410021084), null))
                {
                    MarginTop = 10.0
                },
                this._modeCombo = new ComboBox<SostenutoMode>
                {
                    FormatItem = SostenutoFilterItem.ModeToText,
                    LoadItems = new SostenutoMode[]
                    {
                        SostenutoMode.Retriggerable,
                        SostenutoMode.NotRetriggerable
                    },
                    Width = 350.0,
                    SelectionChanged = new Action(this.SafeApply)
                },
                this._suppressCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410018658), null))
                {
                    Click = new Action(this.SafeApply)
                }
            }
        };
    }

    protected override void UpdateView()
    {
        this._channelPicker.SetChannelMask(this._item.ChannelMask);
        this._modeCombo.SelectedItem = this._item.Mode;
        this._suppressCheck.Checked = this._item.SuppressSostenutoCC;
    }

    protected override void ApplyChanges()
    {
        // Control values are written straight into the item, with no checks on the mask or mode.
        this._item.ChannelMask = this._channelPicker.GetChannelMask();
        this._item.Mode = this._modeCombo.SelectedItem;
        this._item.SuppressSostenutoCC = this._suppressCheck.Checked;
    }

    public override void ApplyViewState(View view, MidiMessage message)
    {
        base.ApplyViewState(view, message);
    }
}
