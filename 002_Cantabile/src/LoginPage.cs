/*
 * Builds a page that collects two text entries and a splash-screen choice. When the default button
 * is pressed, it hands them to LicenseManager.Instance.SaveLicenseAsync. While that call runs, the
 * inputs are disabled. On success a new HelpView goes to content.SetPanel; on failure the
 * exception message is shown and the inputs come back. Footer buttons switch to other pages or
 * open a link.
 */
using System;
using Topten.GuiKit;

internal sealed class LoginPage : ThemedLinearLayout
{
    /// <summary>
    /// The four input controls are kept in fields so SetControlsEnabled and Download can reach them
    /// after construction; they are assigned inline inside the view tree below.
    /// </summary>
    readonly TextField TextFieldUrl;
    readonly TextField TextFieldVersion;
    readonly CheckBox CheckBoxShowSplashScreen;
    readonly Button DownloadButton;

    public LoginPage()
    {
        Gravity = Gravity.CenterHorizontal;
        Padding = new EdgeInsets(10);
        // The field assignments inside this initializer run while the tree is built, so all four
        // fields are set before the constructor returns.
        InitSubViews = new View[]
        {
            new ThemedLinearLayout.ThemedImageView(),
            new TextView(string.Format(Localizer.Translate(StringDecoder.GetString(1409981980), null), AppEnvironment.documentsFolderName))
            {
                ThemeClass = StringDecoder.GetString(1410014517),
            },
            new TextView()
            {
                Text = Localizer.Translate(StringDecoder.GetString(1409982006), null),
                MarginTop = 20,
            },
            new LinearLayout(Orientation.Horizontal)
            {
                MarginTop = 30,
                Spacing = 15,
                Width = -2,
                Height = -2,
                Gravity = Gravity.CenterVertical,
                InitSubViews = new View[]
                {
                    new GridLayout()
                    {
                        // Two column definitions; the four children below alternate label and text
                        // field, pairing each label with its entry.
                        Columns = new GridMetrics[]
                        {
                            new GridMetrics(-2, Gravity.Left | Gravity.CenterVertical, 1, 0, double.MaxValue) { size = -2 },
                            new GridMetrics(-2, Gravity.Left | Gravity.CenterVertical, 1, 0, double.MaxValue) { size = -2 }
                        },
                        ColumnSpacing = 10,
                        RowSpacing = 10,
                        Height = -2,
                        Width = -2,
                        InitSubViews = new View[]
                        {
                            new Label(Localizer.Translate(StringDecoder.GetString(1410012568), null)),
                            TextFieldUrl = new TextField() { Width = 250 },
                            new Label(Localizer.Translate(StringDecoder.GetString(1409981521), null)),
                            TextFieldVersion = new TextField() { Width = 250 },
                        }
                    },
                    DownloadButton = new Button(Localizer.Translate(StringDecoder.GetString(1409982118), null))
                    {
                        // Click is wired to Download, which saves the entries and keeps this
                        // button disabled unless the save fails.
                        IsDefault = true,
                        Click = Download
                    },

                }
            },
            CheckBoxShowSplashScreen = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409982143), null))
            {
                // Checked starts true, so unless the user clears it, true is passed as the last
                // argument to SaveLicenseAsync.
                MarginTop = 5,
                Checked = true,
                GravityOverride = Gravity.CenterHorizontal | Gravity.CenterVertical,
            },
            new TextView()
            {
                Text = Localizer.Translate(StringDecoder.GetString(1409982204), null),
                MarginTop = 20,
                ThemeClass = StringDecoder.GetString(1410013939),
                Gravity = Gravity.CenterHorizontal | Gravity.CenterVertical,
            },
            new FrameLayout()
            {
                Height = -1
            },
            new ThemedTextView(Localizer.Translate(StringDecoder.GetString(1410000486), null)),
            new LinearLayout(Orientation.Horizontal)
            {
                Padding = new EdgeInsets(10),
                Height = 48,
                Spacing = 10,
                Width = -2,
                InitSubViews = new View[]
                {
                    new Button(Localizer.Translate(StringDecoder.GetString(1410000506), null)) { Click = ShowWelcome, Width = 160 },
                    new Button(Localizer.Translate(StringDecoder.GetString(1409978761), null)) { Click = ShowPasswordChange, Width = 160 },
                    new Button(Localizer.Translate(StringDecoder.GetString(1409978794), null)) { Click = ()=>Platform.OpenURL(StringDecoder.GetString(1409982451)), Width = 160 },
                }
            }
        };
    }

    /// <summary>
    /// Toggles only the four inputs that Download reads; the footer buttons stay enabled
    /// throughout.
    /// </summary>
    void SetControlsEnabled(bool enabled)
    {
        TextFieldUrl.Enabled = enabled;
        TextFieldVersion.Enabled = enabled;
        CheckBoxShowSplashScreen.Enabled = enabled;
        DownloadButton.Enabled = enabled;
    }


    /// <summary>
    /// Being async void, the caller does not wait, and the catch below is the only place a save
    /// failure is handled. On success the controls are left disabled and a HelpView is set instead.
    /// </summary>
    async void Download()
    {
        SetControlsEnabled(false);
        try
        {
            await LicenseManager.Instance.SaveLicenseAsync(TextFieldUrl.Text, TextFieldVersion.Text, CheckBoxShowSplashScreen.Checked);
            content.SetPanel(new HelpView());
        }
        catch (Exception x)
        {
            MessageBox.Error(x.Message);
            // Re-enabled only on failure, so the user can correct the entries and press Download
            // again.
            SetControlsEnabled(true);
        }
    }

    void ShowWelcome()
    {
        // The welcome page receives a factory that builds a fresh LoginPage rather than a
        // reference to this instance.
        content.SetPanel(new WelcomePage(() => new LoginPage()));
    }

    void ShowPasswordChange()
    {
        content.SetPanel(new PasswordChangeScreen());
    }
}
