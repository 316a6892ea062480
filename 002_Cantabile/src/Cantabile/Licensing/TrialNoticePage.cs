/*
 * Announces a trial activation before it is accepted, showing the trial's product name and its
 * expiry date in local time. When the lowest flag bit is set, Continue stays disabled while
 * LicenseManager validates the activation. Pressing Continue stores the activation in
 * Edition.LicenseActivation and ends the owner's modal session. The bottom buttons go back to
 * choosing a license, or open the purchase and contact pages in a browser.
 */
using Cantabile.Utils;
using Topten.GuiKit;

namespace Cantabile.Licensing
{
    class TrialNoticePage : LicensingPage
    {
        /// <summary>
        /// Held until Continue is pressed; nothing is committed to Edition while the notice is only
        /// being shown.
        /// </summary>
        LicenseActivation _activation;
        Button _continueButton;

        public TrialNoticePage(LicenseActivation activation)
        {
            _activation = activation;

            // trialExpiry is nullable and read with .Value, so an activation without an expiry
            // throws here; the value is treated as Unix milliseconds and shown in local time with
            // the long date format {1:D}.
            var dt = UnixTime.FromUnixMilliseconds(activation.trialExpiry.Value).ToLocalTime();

            string name = Edition.ApplicationName;
            // Exact equality: a feature set that is neither exactly SOLO nor exactly PERFORMER
            // leaves the plain application name.
            if (Edition.FeaturesFromActivation(_activation) == Feature.SOLO)
                name += " Solo";
            if (Edition.FeaturesFromActivation(_activation) == Feature.PERFORMER)
                name += " Performer";

            Gravity = Gravity.Center;
            Padding = new EdgeInsets(10);

            InitSubViews = new View[] {
                new WelcomeGraphic(),
                new TextView()
                {
                    ThemeClass = "TextViewLarge",
                    Text = string.Format(Translation.T("Welcome to your {0} Trial"), name),
                    MarginTop = 15,
                },
                new TextView()
                {
                    Text = string.Format(Translation.T("This is a trial version of {0} provided for evaluation purposes only.\n\nIt is not restricted in any way except that it requires an internet connection and\nwill not run after {1:D}"), name, dt),
                    MarginTop = 15,
                    MarginLeft = 30,
                    MarginRight = 30,
                    Gravity = Gravity.Top | Gravity.Center,
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    MarginTop = 40,
                    Spacing = 10,
                    Width = LayoutSpec.Content,
                    Height = LayoutSpec.Content,
                    InitSubViews = new View[]
                    {
                        _continueButton = new Button("")
                        {
                            IsDefault = true,
                            Width = 200,
                            Click = () =>
                            {
                                // The activation is stored before the modal ends, so code that
                                // runs once EndModal returns already sees it.
                                Edition.LicenseActivation = _activation;
                                _owner.EndModal(false);
                            },
                        }
                    }
                },
                new TextView()
                {
                    ThemeClass = "TextViewSmall",
                    Text = Translation.T("Please note that although this trial requires an internet connection, purchased licenses do not."),
                    Gravity = Gravity.Top | Gravity.Center,
                    MarginTop = 40,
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
                        new Button(Translation.T("Choose a &Different License"))
                        {
                            Width = 160,
                            Click = () => _owner.SetPage(new ChooseLicensePage(true)),
                        },
                        new Button(Translation.T("&Buy Now"))
                        {
                            Click = () => Platform.OpenURL("http://www.vendor.example/purchase"),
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

            // When the lowest flag bit is set, Continue starts disabled and relabelled while
            // LicenseManager validates the activation; otherwise it is enabled straight away.
            if ((_activation.flags & 1) != 0)
            {
                _continueButton.Text = Translation.T("Verifying License...");
                _continueButton.Enabled = false;
                LicenseManager.Instance.ValidateLicense(_activation, (err) =>
                {
                    // On a validation error the message is shown and the button stays disabled
                    // with its verifying text, so only the bottom-row buttons remain for leaving
                    // the page.
                    if (!string.IsNullOrEmpty(err))
                    {
                        MessageBox.Error(err);
                        return;
                    }

                    _continueButton.Text = Translation.T("Continue");
                    _continueButton.Enabled = true;
                    // Once validated, the button is restored and given focus so the default action
                    // is ready; the else branch sets the same label without moving focus.
                    _continueButton.TakeFocus(false);
                });
            }
            else
            {
                _continueButton.Text = Translation.T("Continue");
                _continueButton.Enabled = true;
            }
        }
    }
}
