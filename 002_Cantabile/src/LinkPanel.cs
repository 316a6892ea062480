/*
 * Builds a vertical settings panel that shows a message above a row of three buttons, and hides or
 * shows panels by a bit mask shared by every instance. Each panel carries its own flags, and it is
 * hidden whenever its flags and the shared level have any bit in common. ApplyMask replaces the
 * shared level and re-evaluates every registered panel, while SetMask re-evaluates only its own
 * panel. The three buttons merge this panel's flags into the shared level, open the panel's stored
 * link, or set all 31 bits below the sign bit.
 */
using Topten.GuiKit;
using Topten.RichTextKit;

public sealed class LinkPanel : LinearLayout
{
    public LinkPanel() 
        : base(Orientation.Vertical)
    {
        Width = AutoSize.FillParent;
        Height = AutoSize.WrapContent;
        ThemeClass = "settings-view";            
        Padding = new EdgeInsets(10);
        Spacing = 10;

        InitSubViews = [
            _text = new TextView
            {
                ThemeClass="outdated-settings-tip",
                Gravity=Gravity.Left | Gravity.Top,
                Width = AutoSize.FillParent,
                Height=AutoSize.WrapContent,
            },
            new LinearLayout(Orientation.Horizontal)
            {
                Spacing=10,
                Gravity=Gravity.Left | Gravity.Top,
                InitSubViews=[
                    new Button(Localizer.Translate("CloseButton", null))
                    {
                        ThemeClass="dialog-button switch",
                        TakesFocus=false,
                        Click=() => FactoryReset()
                    },
                    new Button(Localizer.Translate("SafeModeButton", null))
                    {
                        ThemeClass="dialog-button switch",
                        TakesFocus=false,
                        Click=() => Platform.OpenURL(GetUrl())
                    },
                    new Button(Localizer.Translate("FactoryResetButton", null))
                    {
                        ThemeClass="dialog-button switch",
                        TakesFocus=false,
                        Click=() => ApplyMask(0x7fffffff)
                    },
                ]
            }
        ];
        // Registering here is what lets a later ApplyMask call, whether from this panel, another
        // panel or a static caller, update this panel's visibility.
        _instances.Add(this);
    }

    static uint s_resetLevel;
    uint _resetFlags;
    string _feedbackLink;
    TextView _text;

    static WeakReferenceList<LinkPanel> _instances = new ();

    public static void ApplyMask(uint resetLevel)
    {
        // Example: a shared level of 0b0110 hides a panel whose mask is 0b0100 and leaves one
        // whose mask is 0b0001 visible, and a panel with a zero mask is never hidden.
        s_resetLevel = resetLevel;
        foreach (var i in _instances.Enumerate())
        {
            i.Gone = (s_resetLevel & i.GetMask()) != 0;
        }
    }

    public static uint GetSharedMask()
    {
        return s_resetLevel;
    }

    public uint GetMask()
    {
        return _resetFlags;
    }

    public void SetMask(uint value)
    {
        _resetFlags = value;
        // The panel is checked against the shared level as it stands now, so a panel created after
        // ApplyMask still picks up the current level.
        Gone = (s_resetLevel & _resetFlags) != 0;
    }

    public string GetUrl()
    {
        return _feedbackLink;
    }

    public void SetUrl(string value)
    {
        _feedbackLink = value;
    }

    public string GetMessage()
    {
        return _text.Text;
    }

    public void SetMessage(string value)
    {
        _text.Text = value;
    }

    void FactoryReset()
    {
        // OR-ing rather than replacing the level keeps every panel that is already hidden hidden,
        // and also hides this panel and any other panel whose flags overlap its own.
        ApplyMask(s_resetLevel | _resetFlags);
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        Background = GetThemeClass<ThemeData>().Background;
    }

    class ThemeData
    {
        public IDrawable Background;
    }

}
