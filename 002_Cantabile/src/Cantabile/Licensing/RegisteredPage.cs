/*
 * Confirms a successful registration and tells the user to look for the license key in their
 * email. Both the Continue button and the Use an Existing License button move the owner to a new
 * LoginPage, where the emailed key is entered. The contact button only opens a browser and leaves
 * this page in place.
 */
using Topten.GuiKit;

namespace Cantabile.Licensing
{
    class RegisteredPage : LicensingPage
    {
        public RegisteredPage()
        {
            Gravity = Gravity.Center;
            Padding = new EdgeInsets(10);

            InitSubViews = new View[] {
                new WelcomeGraphic(),
                new TextView()
                {
                    ThemeClass = "TextViewLarge",
                    Text = Translation.T("Thanks!"),
                    MarginTop = 15,
                },
                new TextView()
                {
                    Text = Translation.T("Please check your email.\n(Don't forget to check your spam folder)\n\nClick continue when you're ready to enter your license key."),
                    MarginTop = 15,
                    Gravity = Gravity.Top | Gravity.Center,
                },
                new Button(Translation.T("Continue"))
                {
                    MarginTop = 30,
                    IsDefault = true,
                    Width = 250,
                    Click = () => _owner.SetPage(new LoginPage())
                },
                new FrameLayout()
                {
                    Height = LayoutSpec.Fill
                },
                new TitleLabel(Translation.T("Alternatively")),
                new LinearLayout(Orientation.Horizontal)
                {
                    Padding = new EdgeInsets(10),
                    Height = 48,
                    Spacing = 10,
                    Width = LayoutSpec.Content,
                    InitSubViews = new View[] {
                        new Button(Translation.T("&Use an Existing License"))
                        {
                            // Same destination as Continue. Neither button passes any registration
                            // details on, so the login page fills its email only from
                            // LicenseManager.
                            Click = () => _owner.SetPage(new LoginPage()),
                            Width = 160
                        },
                        new Button(Translation.T("&Contact Us"))
                        {
                            Click = () => Platform.OpenURL("http://www.vendor.example/contact"),
                            Width = 160
                        }
                    }
                }
            };
        }
    }
}
