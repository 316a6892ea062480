/*
 * Shows the caption of an attached CustomButton record and lets the user edit it from a context
 * menu. The menu opens TextInputDialog5 on the current record; on OK the dialog's values are
 * stored and SelectionChanged is raised.
 */
using System;
using Topten.GuiKit;

public sealed class InfoButton : Button
{
    public Action SelectionChanged;
    AudioMidiRack.CustomButton _info;

    public InfoButton() : base(string.Empty)
    {
        ThemeClass = StringDecoder.GetString2(1410011419);
        Width = 24;
        Height = 24;
        MarginRight = 2;
        // Placeholder text, kept until SetInfo replaces it with the record's caption.
        Text = StringDecoder.GetString2(1410011436);
    }

    protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
    {
        var menu = new Menu(null)
        {
            InitItems = new MenuItem[]
            {
                new MenuItem(Localizer.Localize(StringDecoder.GetString2(1410011444), null), null)
                {
                    Clicked = item => Edit(),
                },
            }
        };
        TrackPopupMenu(menu, position ?? VisibleBounds.Center, kind);
    }

    void Edit()
    {
        var dlg = new TextInputDialog5(_info);
        if (dlg.DoModal())
        {
            SetInfo(dlg.ReadValues());
            SelectionChanged?.Invoke();
        }
    }

    public AudioMidiRack.CustomButton GetInfo()
    {
        return _info;
    }

    public void SetInfo(AudioMidiRack.CustomButton info)
    {
        _info = info;
        Text = _info?.Caption;
        // A null record or an empty caption switches the button to its alternate state.
        StateAlternate = string.IsNullOrEmpty(_info?.Caption);
    }

    public override TooltipInfo OnGetTooltipInfo(Vector? position)
    {
        // With no record attached, both tooltip parts are null.
        return new ValueTooltipInfo(_info?.TooltipTitle, _info?.TooltipDescription).Resolve(this);
    }
}
