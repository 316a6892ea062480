/*
 * Builds the layout of an options page as one vertical stack. Two captioned groups each hold a row
 * with a combo box and a row with a gain slider. A checkbox follows them. A third group holds a
 * combo box filled with three fixed items. The first two combo boxes are given no items, and the
 * page keeps no fields of its own; none of the controls is kept in a field or wired to handlers
 * here.
 */
using Topten.GuiKit;

sealed class MonitorOptionsPage : OptionsPage
{
    /// <summary>
    /// The text passed to the base constructor serves as the page's caption.
    /// </summary>
    public MonitorOptionsPage()
        : base(StringDecoder.GetString(1410046849))
    {
    }

    /// <summary>
    /// Returns a new control tree each time it is called.
    /// </summary>
    public override View CreateLayout()
    {
        // The negative top padding pulls the first caption upward. Every row label has a fixed
        // width of 70, so the controls after the labels line up in one column. The two gain
        // sliders are 180 wide and do not show their value while it changes.
        return new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            InitSubViews =
            [
                new OffsetLabel(StringDecoder.GetString(1409941863)),
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    InitSubViews =
                    [
                        new Label(StringDecoder.GetString(1409941873)) { Width = 70 },
                        new ComboBox<string>() { Width = AutoSize.FillParent }
                    ]
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    MarginTop = 5,
                    InitSubViews =
                    [
                        new Label(StringDecoder.GetString(1409941891)) { Width = 70 },
                        new GainSlider()
                        {
                            Width = 180,
                            ShowValueOnChange = false
                        }
                    ]
                },

                new OffsetLabel(StringDecoder.GetString(1409941900)),
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    InitSubViews =
                    [
                        new Label(StringDecoder.GetString(1409941913)){ Width = 70 },
                        new ComboBox<string>() { Width = AutoSize.FillParent }
                    ]
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    MarginTop = 5,
                    InitSubViews =
                    [
                        new Label(StringDecoder.GetString(1409941931)){ Width = 70 },
                        new GainSlider()
                        {
                            Width = 180,
                            ShowValueOnChange = false
                        }
                    ]
                },

                new CheckBox(StringDecoder.GetString(1409941940))
                {
                    MarginTop = 15
                },

                new OffsetLabel(StringDecoder.GetString(1409959343)),
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    InitSubViews =
                    [
                        new Label(StringDecoder.GetString(1409941992)){ Width = 70 },
                        new ComboBox<string>() 
                        { 
                            Width = 250,
                            LoadItems = [ StringDecoder.GetString(1409942012), 
                                          StringDecoder.GetString(1409941538),
                                          StringDecoder.GetString(1409941555)
                                        ]
                        }
                    ]
                }
            ]
        };
    }

    public override void ApplyChanges()
    {

    }
}
