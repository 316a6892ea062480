/*
 * Builds a screen for entering registration details and sends them through LicenseManager.
 * Submitting works in one of two ways, depending on the checkbox. When it is unchecked, the name
 * and the trimmed text of the second field go straight to SendAsync. When it is checked, the name
 * and the password are first exchanged for a key with ExchangeCodeAsync, and that key is then
 * sent. The input controls stay disabled while a request is pending and are enabled again on any
 * failure.
 */
using System;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

sealed class PasswordChangeScreen : ThemedLinearLayout
{
    /// <summary>
    /// Filled in at construction with LicenseManager's email address, and used untrimmed as the
    /// name in both submission paths.
    /// </summary>
    TextField nameField;
    Label licenseLabel;
    /// <summary>
    /// Despite its name, this field supplies the key when the checkbox is unchecked, and it is
    /// hidden while the checkbox is checked.
    /// </summary>
    TextField changeNameField;
    /// <summary>
    /// Hidden until the checkbox is checked, and read only on the ExchangeCodeAsync path.
    /// </summary>
    TextField passwordField;
    CheckBox changeNameCheckBox;
    Button registerButton;

    public PasswordChangeScreen()
    {
        // The content host's SetPanel swaps this screen out on success or when another page is
        // chosen.
        this.Gravity = Gravity.Center;
        this.Padding = new EdgeInsets(10);

        InitSubViews = new View[]
        {
            new ThemedLinearLayout.ThemedImageView(),
            new TextView(Localizer.Translate("We38sBQDjkaZ42QXQ_6-sw", null))
            {
                ThemeClass = StringDecoder.GetString(1410014517),
            },
            new TextView()
            {
                Text = Localizer.Translate("MXFTecjO3EGU2M2IXvZV6g", null),
                MarginTop = 20,
            },
            new LinearLayout(Orientation.Horizontal)
            {
                MarginTop = 30,
                Spacing = 15,
                Width = -2,
                Height = -2,
                Gravity = Gravity.Middle,
                InitSubViews = new View[]
                {
                    // Registration fields
                    new GridLayout()
                    {
                        Columns = new GridMetrics[]
                        {
                            new GridMetrics(-2) { size = -2},
                            new GridMetrics(-2) { size = -2},
                        },
                        ColumnSpacing = 10,
                        RowSpacing = 10,
                        Height = -2,
                        Width = -2,
                        InitSubViews = new View[]
                        {
                            new Label(Localizer.Translate("i85l7kQvyUWA6ClpkojuFA", null)) {},
                            nameField = new TextField()
                            {
                                Width = 250,
                                Text = LicenseManager.Instance.GetEmailAddress()
                            },
                            licenseLabel = new Label(Localizer.Translate("iCSLmKcBaUmWrhotKVrjIw", null)) {  },
                            changeNameField = new TextField()
                            {
                                Width = 250,
                            },
                            passwordField = new TextField()
                            {
                                PasswordMode = true,
                                Width = 250,
                                Gone = true,
                            },
                            new TextView(string.Empty) { },

                            changeNameCheckBox = new CheckBox(Localizer.Translate("1CD-I0fF9k6gR_C7SbKCew", null))
                            {
                                Click = OnChangeNameCheckedChanged,
                            },
                        }
                    },
                    
                    registerButton = new Button(Localizer.Translate("c_JKvSWOeUSQfe2vIJb53Q", null))
                    {
                        IsDefault = true,
                        Click = OnRegister,
                        MarginTop = -28,
                    },
                }
            },
            
            new FrameLayout()
            {
                Height=-1,
            },
            new ThemedTextView(Localizer.Translate("cRCUmzm0QEiV8wzRaJEeOw", null)),
            new LinearLayout(Orientation.Horizontal)
            {
                Padding = new EdgeInsets(10),
                Height = 48,
                Spacing = 10,
                Width = -2,
                InitSubViews = new View[]
                {
                    new Button(Localizer.Translate("3-z6nDUw3UmPuur-dG6sVg", null))
                    {
                        // Each of the three bottom buttons leaves this screen, either by replacing
                        // the panel or by opening a URL.
                        Click = OnRegisterExisting,
                        Width = 160,
                    },
                    new Button(Localizer.Translate("b8kPZlWXwk6mCz28zXHzYA", null))
                    {
                        Width = 160,
                        Click = () => content.SetPanel(new LoginPage()),
                    },
                    new Button(Localizer.Translate("u71ikyxwvEaSChvU0j-XCg", null))
                    {
                        Click = () => Platform.OpenURL(AppUrls.FindPurchase),
                        Width = 160,
                    },
                },
            }
        };
    }

    /// <summary>
    /// Disabling these five controls blocks a second OnRegister while a request is pending. Only
    /// the failure paths re-enable them, because on success the whole panel is replaced.
    /// </summary>
    void SetControlsEnabled(bool bEnabled)
    {
        nameField.Enabled = bEnabled;
        changeNameField.Enabled = bEnabled;
        passwordField.Enabled = bEnabled;
        registerButton.Enabled = bEnabled;
        changeNameCheckBox.Enabled = bEnabled;
    }

    /// <summary>
    /// This method is async void, so callers cannot await it or catch its exceptions. Any SendAsync
    /// failure is handled here by re-enabling the controls and showing the error.
    /// </summary>
    async void PerformRegistration(string name, string key)
    {
        try
        {
            await LicenseManager.Instance.SendAsync(name, key);
            content.SetPanel(new DialogResult(false));
        }
        catch (Exception ex)
        {
            SetControlsEnabled(true);
            MessageBox.Error(ex);
        }
    }

    /// <summary>
    /// The checkbox is read only after the controls are disabled, so the chosen path cannot change
    /// during the call.
    /// </summary>
    async void OnRegister()
    {
        SetControlsEnabled(false);

        if (changeNameCheckBox.Checked)
        {
            try
            {
                string key = await LicenseManager.Instance.ExchangeCodeAsync(nameField.Text, passwordField.Text);
                // This call is not awaited, so the catch below covers only ExchangeCodeAsync
                // failures, while PerformRegistration handles its own.
                PerformRegistration(nameField.Text, key);
            }
            catch (Exception ex)
            {
                SetControlsEnabled(true);
                MessageBox.Error(ex);
            }
        }
        else
        {
            // Only the key is trimmed, so input such as " ABC " is sent as "ABC".
            PerformRegistration(nameField.Text, changeNameField.Text.Trim());
        }
    }

    void OnRegisterExisting()
    {
        // WelcomePage receives a factory that builds a new PasswordChangeScreen rather than a
        // reference to this one.
        content.SetPanel(new WelcomePage(() => new PasswordChangeScreen()));
    }

    /// <summary>
    /// Exactly one of the two input fields is visible at a time. The unchecked label text uses the
    /// same key as the constructor, so unchecking the box restores the initial layout.
    /// </summary>
    void OnChangeNameCheckedChanged()
    {
        changeNameField.Gone = changeNameCheckBox.Checked;
        passwordField.Gone = !changeNameCheckBox.Checked;
        licenseLabel.Text = changeNameCheckBox.Checked ? Localizer.Translate("WPCFHe3LZkmFvy30ZNlFHw", null) : Localizer.Translate("iCSLmKcBaUmWrhotKVrjIw", null);
    }
}
