/*
 * Builds the About options page as one vertical stack: an image, a heading, a version line, an
 * indented intro with three credit lines, a warranty notice and a centred donate button. The load
 * and apply hooks do nothing, so the page only displays text and never changes settings.
 */
using Topten.GuiKit;

internal sealed class AboutPage2 : OptionsPage
{
    public AboutPage2() : base(SR.OptionsPage_Misc)
    {
    }

    public override void OnDidLoad()
    {
    }

    public override void ApplyChanges()
    {
    }

    public override View CreateLayout()
    {
        return new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10, 30, 10, 10),
            InitSubViews =
            {
                new ThemedLinearLayout.ThemedImageView(),
                new ThemedTextView(SR.OptionsPage_Heading_About),
                new TextView(string.Format(SR.OptionsPage_Misc_VersionFormat, AppEnvironment.documentsFolderName))
                {
                    MarginTop = 10,
                    MarginLeft = 20,
                    MarginRight = 20,
                },
                new LinearLayout(Orientation.Vertical)
                {
                    Height = AutoSize.WrapContent,
                    Padding = new EdgeInsets(40, 15, 15, 15),
                    InitSubViews =
                    {
                        new TextView(SR.OptionsPage_Misc_AboutIntro),
                        new TextView(SR.OptionsPage_Misc_Credits_1),
                        new TextView(SR.OptionsPage_Misc_Credits_2),
                        new TextView(SR.OptionsPage_Misc_Credits_3),
                    }
                },
                new TextView(SR.OptionsPage_Misc_WarrantyDisclaimer)
                {
                    MarginTop = 10,
                    MarginLeft = 20,
                    MarginRight = 20,
                },
                new Button(SR.OptionsPage_Button_Donate)
                {
                    MarginTop = 20,
                    GravityOverride = Gravity.Centre,
                    Click = () => Platform.OpenURL(SR.OptionsPage_Misc_DonateNowUrl),
                },
            }
        };
    }
}
