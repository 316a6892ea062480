/*
 * Shows a welcome screen among the options pages that has no settings of its own. CreateLayout
 * shows the shared licensing welcome graphic, a list of the areas to be configured and a button
 * that opens the getting-started videos.
 */
namespace Cantabile.Options
{
    using Topten.GuiKit;
    using static Translation;

    class WelcomePage : OptionsPage
    {
        public WelcomePage() : base(T("Welcome"))
        {
        }

        /// <summary>
        /// Both overrides are empty because the page has no controls whose values are loaded or
        /// saved.
        /// </summary>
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
                InitSubViews = new View[]
                {
                    new Licensing.LicensingPage.WelcomeGraphic(),
                    new TitleLabel(T("Getting Started")),
                    new TextView(string.Format(T("Welcome to {0}!  Before starting, there are a few things that need to be configured:"), Edition.ApplicationName))
                    {
                        // Uses the same 20-unit side margins as the closing paragraph below, so
                        // the two blocks of text line up.
                        MarginTop = 10,
                        MarginLeft = 20,
                        MarginRight = 20,
                    },
                    new LinearLayout(Orientation.Vertical)
                    {
                        Height = -2,
                        Padding = new EdgeInsets(40, 15, 15, 15),
                        InitSubViews = new View[]
                        {
                            new TextView(T("    • The audio driver that you want to use")),
                            new TextView(T("    • Audio ports for external microphones and speakers")),
                            new TextView(T("    • MIDI ports for keyboards and external synths")),
                            new TextView(T("    • The location of your plugins")),
                        }
                    },
                    new TextView(T("You can get back to these settings later in Options.  Click Next to continue or..."))
                    {
                        MarginTop = 10,
                        MarginLeft = 20,
                        MarginRight = 20,
                    },
                    new Button("Watch the Getting Started Videos...")
                    {
                        MarginTop = 20,
                        GravityOverride = Gravity.BottomLeft,
                        Click = () =>
                        {
                            // Hands the videos page address to Platform.OpenURL.
                            Platform.OpenURL("http://www.vendor.example/videos");
                        },
                    },
                }
            };
        }
    }
}
