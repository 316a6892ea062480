/// <summary>
/// Builds a centred, padded help screen as one column: an image, a themed heading, a centred
/// message, a main button, a filler frame, a themed line of text and a bottom row of two buttons.
/// Both button handlers replace the panel held by content with a new PasswordChangeScreen. The last
/// button opens a fixed URL through the platform instead.
/// </summary>
internal sealed class HelpView : ThemedLinearLayout
{
    public HelpView()
    {
        Gravity = Topten.GuiKit.Gravity.Center;
        Padding = new Topten.GuiKit.EdgeInsets(10);

        InitSubViews = new Topten.GuiKit.View[]
        {
            new ThemedImageView(),
            new Topten.GuiKit.TextView()
            {
                ThemeClass = StringDecoder.GetString(1410014517),
                Text = Localizer.Translate(StringDecoder.GetString(1409978812), null),
                MarginTop = 15,
            },
            new Topten.GuiKit.TextView()
            {
                Text = Localizer.Translate(StringDecoder.GetString(1409978830), null),
                MarginTop = 15,
                Gravity = Topten.GuiKit.Gravity.Center | Topten.GuiKit.Gravity.HCenter,
            },
            new Topten.GuiKit.Button(Localizer.Translate(StringDecoder.GetString(1410046953), null))
            {
                // The main button is 250 wide and marked as the default. The FrameLayout after it
                // fills the parent's height, so the themed text and the button row sit below the
                // space it takes up.
                MarginTop = 30,
                IsDefault = true,
                Width = 250,
                Click = OnMainButtonClick,
            },
            new Topten.GuiKit.FrameLayout()
            {
                Height = Topten.GuiKit.AutoSize.FillParent,
            },

            new ThemedTextView(Localizer.Translate(StringDecoder.GetString(1410000486), null)),

            new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal)
            {
                Padding = new Topten.GuiKit.EdgeInsets(10),
                Height = 48,
                Spacing = 10,
                Width = Topten.GuiKit.AutoSize.WrapContent,
                InitSubViews = new Topten.GuiKit.View[]
                {
                    new Topten.GuiKit.Button(Localizer.Translate(StringDecoder.GetString(1409978449), null))
                    {
                        // Both bottom-row buttons are 160 wide. This one has the same outcome as
                        // the main button, because both handlers set a new PasswordChangeScreen.
                        Click = OnSideButtonClick,
                        Width = 160
                    },
                    new Topten.GuiKit.Button(Localizer.Translate(StringDecoder.GetString(1410000555), null))
                    {
                        Click = () => Topten.GuiKit.Platform.OpenURL(StringDecoder.GetString(1410000741)),
                        Width = 160
                    }
                }
            },
        };
    }

    private void OnMainButtonClick()
    {
        content.SetPanel(new PasswordChangeScreen());
    }

    private void OnSideButtonClick()
    {
        content.SetPanel(new PasswordChangeScreen());
    }
}
