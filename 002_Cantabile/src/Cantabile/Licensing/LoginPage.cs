/*
 * Collects an email address plus either a license key or an account password, and logs the user in
 * through the shared LicenseManager. The Continue button runs OnLogin, which disables the inputs
 * and, if the password route is chosen, first exchanges the password for a key with
 * FetchLicenseKey. It then passes the key to DoLogin. Any error re-enables the inputs, while
 * success replaces the page with a ChooseLicensePage. The bottom-row buttons switch the owner to
 * the offline or registration pages, or open the contact page in a browser.
 */
using System;
using Topten.GuiKit;

namespace Cantabile.Licensing
{
    class LoginPage : LicensingPage
    {
        TextField _email;
        /// <summary>
        /// Shared caption for whichever credential field is showing; the check box handler swaps
        /// its text between the license key and password wording.
        /// </summary>
        Label _methodLabel;
        /// <summary>
        /// Only one of _licenseKey and _password is visible at a time; _password starts hidden, so
        /// the key field is the default method.
        /// </summary>
        TextField _licenseKey;
        TextField _password;
        /// <summary>
        /// When checked, OnLogin takes the password route instead of reading the key field.
        /// </summary>
        CheckBox _usePassword;
        Button _continueButton;

        public LoginPage()
        {
            Gravity = Gravity.Center;
            Padding = new EdgeInsets(10);

            InitSubViews = new View[] {
                new WelcomeGraphic(),
                new TextView(Translation.T("Enter Your License Details"))
                {
                    ThemeClass = "TextViewLarge",
                },
                new TextView()
                {
                    Text = Translation.T("Please enter your email address and license key to continue."),
                    MarginTop = 20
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
                                new Label(Translation.T("&Email Address:")),
                                _email = new TextField()
                                {
                                    Width = 250,
                                    Text = LicenseManager.Instance.EmailAddress,
                                },

                                _methodLabel = new Label(Translation.T("&License Key:")),
                                _licenseKey = new TextField()
                                {
                                    Width = 250,
                                },
                                _password = new TextField()
                                {
                                    PasswordMode = true,
                                    Width = 250,
                                    Gone = true,
                                },
                                new TextView(""), _usePassword = new CheckBox(Translation.T("Use password instead"))
                                {
                                    Click = () =>
                                    {
                                        // Both fields keep their text while hidden, so toggling
                                        // back and forth loses nothing already typed.
                                        _licenseKey.Gone = _usePassword.Checked;
                                        _password.Gone = !_usePassword.Checked;
                                        _methodLabel.Text = _usePassword.Checked ? Translation.T("&Password:") : Translation.T("&License Key:");
                                    }
                                }
                            },
                        },
                        _continueButton = new Button(Translation.T("Continue"))
                        {
                            IsDefault = true,
                            Click = OnLogin,
                            MarginTop = -28
                        }
                    }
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
                            // The offline page receives a factory rather than this instance, so Go
                            // Back there builds a fresh login page whose email is read again from
                            // LicenseManager and whose key field is empty.
                            Click = () => _owner.SetPage(new OfflinePage(() => new LoginPage())),
                            Width = 160
                        },
                        new Button(Translation.T("I &Don't Have a License Key"))
                        {
                            Width = 160,
                            Click = () => _owner.SetPage(new RegisterPage())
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

        /// <summary>
        /// Toggles every input and the Continue button together so a second request cannot be
        /// started while one is pending; callers pass false before a request and true only on
        /// failure.
        /// </summary>
        void EnableFields(bool enabled)
        {
            _email.Enabled = enabled;
            _licenseKey.Enabled = enabled;
            _password.Enabled = enabled;
            _continueButton.Enabled = enabled;
            _usePassword.Enabled = enabled;
        }

        /// <summary>
        /// Final step of both login routes; on success the fields are not re-enabled because the
        /// page is replaced.
        /// </summary>
        void DoLogin(string email, string licenseKey)
        {
            LicenseManager.Instance.LoginUser(email, licenseKey, (err) =>
            {
                if (err != null)
                {
                    // Re-enables after showing the error so the user can correct the details and
                    // press Continue again.
                    MessageBox.Error(err);
                    EnableFields(true);
                    return;
                }

                _owner.SetPage(new ChooseLicensePage(false));
            });
        }

        /// <summary>
        /// Example: with the check box ticked, the password is sent first and the returned key is
        /// then passed to DoLogin, so two server calls happen before the page changes; unticked,
        /// only one call is made.
        /// </summary>
        void OnLogin()
        {
            EnableFields(false);

            if (_usePassword.Checked)
            {
                // The fields stay disabled across both calls, which is why reading _email.Text
                // again inside the callback still gives the value that was sent.
                LicenseManager.Instance.FetchLicenseKey(_email.Text, _password.Text, (err, key) =>
                {
                    if (err != null)
                    {
                        MessageBox.Error(err);
                        EnableFields(true);
                        return;
                    }

                    DoLogin(_email.Text, key);
                });
            }
            else
            {
                // Surrounding whitespace is trimmed from a typed key; the email and a fetched key
                // are passed unchanged.
                DoLogin(_email.Text, _licenseKey.Text.Trim());
            }
        }
    }
}
