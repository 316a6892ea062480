/*
 * Registers a new user by name and email, with a marketing opt-in, through
 * LicenseManager.RegisterUser. Pressing the default button disables the form and sends the
 * request. The callback either shows the error and re-enables the form, or moves the owner to
 * RegisteredPage. The bottom row offers offline licensing, a switch to the login page for users
 * who already have details, and the privacy policy in a browser.
 */
using Topten.GuiKit;

namespace Cantabile.Licensing
{
    class RegisterPage : LicensingPage
    {
        /// <summary>
        /// Name and email are sent as typed, with no trimming or local validation; any rejection
        /// comes back as the callback's error.
        /// </summary>
        TextField _name;
        TextField _email;
        /// <summary>
        /// Starts checked, so the opt-in flag sent is true unless the user clears it.
        /// </summary>
        CheckBox _optIn;
        Button _registerButton;

        public RegisterPage()
        {
            Gravity = Gravity.Center;
            Padding = new EdgeInsets(10);

            InitSubViews = new View[] {
                new WelcomeGraphic(),
                new TextView(string.Format(Translation.T("Welcome to {0}!"), Edition.ApplicationName))
                {
                    // The heading inserts the application name from Edition into the translated
                    // template, so a translation without the {0} placeholder simply drops the
                    // name.
                    ThemeClass = "TextViewLarge",
                },
                new TextView()
                {
                    Text = Translation.T("Please register to get your free Cantabile Lite licence and 30-day trial of Cantabile Solo and Performer."),
                    MarginTop = 20,
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    MarginTop = 30,
                    Spacing = 15,
                    Width = LayoutSpec.Content,
                    Height = LayoutSpec.Content,
                    Gravity = Gravity.Top,

                    InitSubViews = new View[] {
                        new GridLayout()
                        {
                            // Two content-sized, top-left aligned columns pair each label with its
                            // text field.
                            Columns = new GridMetrics[]
                            {
                                new GridMetrics(LayoutSpec.Content, Gravity.Top | Gravity.Left),
                                new GridMetrics(LayoutSpec.Content, Gravity.Top | Gravity.Left)
                            },
                            ColumnSpacing = 10,
                            RowSpacing = 10,

                            Height = LayoutSpec.Content,
                            Width = LayoutSpec.Content,

                            InitSubViews = new View[] {
                                new Label(Translation.T("&Name:")),
                                _name = new TextField()
                                {
                                    Width = 250,
                                },

                                new Label(Translation.T("&Email Address:")),
                                _email = new TextField()
                                {
                                    Width = 250,
                                },
                            },
                        },
                        _registerButton = new Button(Translation.T("Get Free License"))
                        {
                            IsDefault = true,
                            Click = OnRegisterUser,
                        }
                    }
                },
                _optIn = new CheckBox(Translation.T("Occa&ssionally notify me of new features and special offers.")) {  MarginTop = 5, Checked = true, GravityOverride = Gravity.Top | Gravity.Center },
                new TextView()
                {
                    Text = Translation.T("We respect your privacy and will never sell, give away or otherwise\nshare any of your details with any other person or organisation."),
                    MarginTop = 20,
                    ThemeClass = "TextViewSmall",
                    Gravity = Gravity.Top | Gravity.Center,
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
                        new Button(Translation.T("&Offline Licensing"))
                        {
                            // As on the login page, Offline Licensing is given a factory, here for
                            // a new RegisterPage, so Go Back returns to a blank registration form.
                            Click = () => _owner.SetPage(new OfflinePage(() => new RegisterPage())),
                            Width = 160
                        },
                        new Button(Translation.T("I've &Already Registered"))
                        {
                            Click = () => _owner.SetPage(new LoginPage()),
                           Width = 160
                        },
                        new Button(Translation.T("&Privacy Policy"))
                        {
                            Click = () => Platform.OpenURL("http://www.vendor.example/privacy"),
                            Width = 160
                        }
                    }
                }
            };

        }

        /// <summary>
        /// Disables the whole form, including the opt-in, while a registration request is in
        /// flight; it is re-enabled only when the request fails.
        /// </summary>
        void EnableFields(bool enable)
        {
            _name.Enabled = enable;
            _email.Enabled = enable;
            _optIn.Enabled = enable;
            _registerButton.Enabled = enable;
        }

        void OnRegisterUser()
        {
            EnableFields(false);

            // The opt-in state is captured at call time along with the name and email, and the
            // form stays disabled so none of them can change before the reply.
            LicenseManager.Instance.RegisterUser(_name.Text, _email.Text, _optIn.Checked, (err) =>
            {
                // If the page has lost its owner by the time the reply arrives, the reply is
                // ignored entirely, including any error.
                if (_owner == null)
                    return;

                if (err != null)
                {
                    MessageBox.Error(err);
                    EnableFields(true);
                    return;
                }

                // Success does not re-enable the form because the page is replaced by the
                // confirmation page.
                _owner.SetPage(new RegisteredPage());
            });
        }
    }
}
