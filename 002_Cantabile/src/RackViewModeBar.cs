/*
 * A horizontal strip of three icon buttons that picks how a rack view host shows its rack: table,
 * wiring or bindings. A plain click switches the host's own view mode. A Control-click instead
 * asks the enclosing tabs panel for a tab showing the host's current rack in that mode.
 * SetCheckedMode ticks the button whose list position matches the mode's integer value.
 */
using Topten.GuiKit;
using Cantabile;
using Topten.JsonKit;
using System.Text;
using Cantabile.Racks;

// The view mode selector control

public sealed class RackViewModeBar : LinearLayout
{
    const int VK_CONTROL = 0x11;

    RackViewHost TabContent;

    public RackViewModeBar(RackViewHost tab)
        : base(Orientation.Horizontal)
    {
        TabContent = tab;

        // SetCheckedMode checks the button whose index equals (int)mode. The bindings button stays
        // in this list even when Gone, so the indices of the other buttons do not shift.
        this.InitSubViews =
        [
            new IconButton(StringDecoder.GetString(1409935717))
            {
                FireOnInitialClick = true,
                Width = 30,
                Height = AutoSize.FillParent,
                StateChecked = true,
                Click = () => SetMode(RackViewMode.Table),
                TakesFocus = false,
            },
            new IconButton(StringDecoder.GetString(1409935751))
            {
                FireOnInitialClick = true,
                Width = 30,
                Height = AutoSize.FillParent,
                Click = () => SetMode(RackViewMode.Wiring),
                TakesFocus = false,
            },
            new IconButton(StringDecoder.GetString(1409935776))
            {
                FireOnInitialClick = true,
                Width = 30,
                Height = AutoSize.FillParent,
                Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.Bindings),
                Click = () => SetMode(RackViewMode.Bindings),
                TakesFocus = false,
            },
        ];

        Width = AutoSize.WrapContent;
    }

    void SetMode(RackViewMode mode)
    {
        // With Control held, the host's own mode is left unchanged.
        if (Keyboard.IsKeyPressed(VK_CONTROL))
        {
            SuperviewOfType<RackTabsPanel>().GetOrCreateRackTab(TabContent.GetCurrentRack(), mode);
            return;
        }
        else
        {
            TabContent.SetViewMode(mode);
        }
    }

    public void SetCheckedMode(RackViewMode mode)
    {
        for (int i=0; i<SubViews.Count; ++i)
        {
            SubViews[i].StateChecked = (i == (int)mode);
        }
    }
}
