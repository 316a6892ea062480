/*
 * Builds the About options page and fills in its licence line. CreateLayout creates the view tree
 * and stores the controls that other methods use later, so it must run before OnDidLoad,
 * ApplyChanges or any button handler. OnDidLoad and ChangeEdition both call UpdateVersionText,
 * which reads the current document and writes the licence text. When AppEnvironment.Settings is
 * present, the update and licence sections are hidden. Settings can also add a second module's
 * version details and a row of extra link buttons just above the support section.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Topten.GuiKit;

/// <summary>
/// Options page whose controls are created in CreateLayout and then read back by the other members.
/// </summary>
sealed class AboutPage : OptionsPage
{
    /// <summary>
    /// An empty tag leaves the heading line as the versioned folder alone; any other value is
    /// appended after a warning sign.
    /// </summary>
    private const string PreReleaseTag = "";

    /// <summary>
    /// Passes the translated page title to OptionsPage.
    /// </summary>
    public AboutPage() : base(Localizer.Translate("Options.About", null))
    {

    }

    // Turn a four character big endian ASCII string into an unsigned 32-bit int
    uint stou32(string s)
    {
        // Packs four characters, high byte first, so "ABCD" gives 0x41<<24 | 0x42<<16 | 0x43<<8 |
        // 0x44 = 0x41424344; a string shorter than four characters throws.
        return ((uint)s[0]) << 24 |
            ((uint)s[1]) << 16 |
            ((uint)s[2]) << 8 |
            s[3];
    }

    /// <summary>
    /// Called after the layout exists, because it writes into _aboutText, which CreateLayout
    /// assigns.
    /// </summary>
    void UpdateVersionText()
    {
        var pl = AppEnvironment.GetCurrentDocument();
        // No licence yet (unlicensed run): there is no licence line to show
        if (pl == null)
            return;

        // Try to guess license type
        string licenceType = "Commercial";
        // IndexOf returns -1 when there is no dot, so Substring(0) keeps the whole string; "A.B"
        // yields "B" and "A.B.C" yields "B.C".
        int pos = pl.LicenseType.IndexOf('.');
        string p = pl.LicenseType.Substring(pos + 1);
        // Each branch pairs one or two suffixes with a display name; a suffix that matches none
        // keeps "Commercial".
        if (p == StringDecoder.GetString(1410005803) || p == StringDecoder.GetString(1410005790))
        {
            licenceType = StringDecoder.GetString(1409966699);
        }
        else if (p == StringDecoder.GetString(1410005808) || p == StringDecoder.GetString(1410005247))
        {
            licenceType = StringDecoder.GetString(1409966705);
        }
        else if (p == StringDecoder.GetString(1410005777) || p == StringDecoder.GetString(1410005764))
        {
            licenceType = StringDecoder.GetString(1409966724);
        }
        else if (p == StringDecoder.GetString(1410005821))
        {
            licenceType = StringDecoder.GetString(1409966744);
        }

        // Trial expiry
        string trialTime = string.Empty;
        // The remaining time is added only when TrialExpiry has no value and SubscriptionExpiry has
        // one. Otherwise the suffix stays empty.
        if (!pl.TrialExpiry.HasValue && pl.SubscriptionExpiry.HasValue)
        {
            // The translated text must keep its {0} placeholder, which receives SubscriptionExpiry
            // converted from Unix milliseconds.
            trialTime = string.Format(Localizer.Translate(" | Trial remaining: {0}", null), UnixTime.FromUnixMilliseconds(pl.SubscriptionExpiry.Value));
        }

        // Set the text
        _aboutText.Text = string.Format("Licence: {0} ({1}){2}", 
            pl.LicenseHolder, 
            licenceType, 
            trialTime);
    }

    /// <summary>
    /// Fills the licence line once the page has loaded, replacing the placeholder text set in
    /// CreateLayout.
    /// </summary>
    public override void OnDidLoad()
    {
        UpdateVersionText();
    }

    /// <summary>
    /// The checkboxes are hidden when the feature flag is off, and in that case their states are
    /// not written back.
    /// </summary>
    public override void ApplyChanges()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.SoftwareUpdated))
        {
            UpdateChecker.Instance.AutomaticallyCheckForUpdates = _automaticUpdates.Checked;
            UpdateChecker.Instance.SetExperimentalBuilds(_experimentalBuilds.Checked);
        }
    }

    /// <summary>
    /// Takes the current document before the dialog is shown and again after it, and reloads only
    /// when the two differ under !=.
    /// </summary>
    void ChangeEdition()
    {
        var currentPl = AppEnvironment.GetCurrentDocument();

        var ws = new SwappablePanelDialog(null);
        ws.DoModal();

        // If the licence changed, reload.
        var newPl = AppEnvironment.GetCurrentDocument();
        if (currentPl !=  newPl)
        {
            MainWindow2.Instance.SetReloading(true);
            UpdateVersionText();
        }
    }

    /// <summary>
    /// Builds the fixed page first, then adds the optional module details and link rows to the
    /// finished tree.
    /// </summary>
    public override View CreateLayout()
    {
        // A settings image is loaded relative to Settings.Ports; otherwise the built-in
        // "Cantabile" image is used.
        Image editionLogoImage = null;
        if (AppEnvironment.Settings?.IconImage != null)
        {
            // Path.Combine returns IconFile unchanged when IconFile is an absolute path.
            editionLogoImage = Image.FromFile(Path.Combine(AppEnvironment.Settings.Ports, AppEnvironment.Settings.IconFile));
        }
        else
        {
            editionLogoImage = new Image("Cantabile");
        }

        // Kept so the optional link section can be inserted at this caption's index later on.
        OffsetLabel supportCaption;

        // Setup the about content
        var view = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            InitSubViews = new View[]
            {
                // Edition logo
                new LinearLayout(Orientation.Horizontal)
                {
                    MarginLeft = -10,
                    MarginTop = 15,
                    Height = AutoSize.WrapContent,
                    Spacing = 10,
                    InitSubViews = new View[]
                    {
                        new ImageView()
                        {
                            Width = 64,
                            Height = 64,
                            Image = editionLogoImage,
                        },
                        (_editionDetails = new LinearLayout(Orientation.Vertical)
                        {
                            Height = AutoSize.WrapContent,
                            InitSubViews = new View[]
                            {
                                new TextView(string.Format("Cantabile® {0}{1}", AppEnvironment.GetVersionedFolder(), string.IsNullOrEmpty(PreReleaseTag) ? string.Empty : string.Format(" — ⚠ {0}", PreReleaseTag)))
                                {
                                    // The module title added later uses this same theme class, so
                                    // the two headings match.
                                    ThemeClass = StringDecoder.GetString(1409994707),
                                },
                                new TextView(string.Format("{0} {1}{2}", AppEnvironment.GetMajorMinorVersion(), AppEnvironment.GetBuildNumber(), BuildInfo3.Timestamp)),
                                new TextView(AppEnvironment.GetCopyright()),
                                new TextView(string.Format(Localizer.Translate(StringDecoder.GetString(1409979577), null), DataDirectory.GetDataRoot()))
                                {
                                    // The data-folder line takes up no space when there is no data
                                    // root.
                                    Gone = !DataDirectory.HasDataRoot(),
                                },
                            }
                        }),
                    },
                },
                new OffsetLabel(Localizer.Translate("Software Updates", null))
                {
                    Gone = AppEnvironment.Settings != null,
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    MarginTop = 5,
                    MarginBottom = 5,
                    Spacing = 7,
                    Gravity = Gravity.CenterY,
                    Gone = AppEnvironment.Settings != null,
                    InitSubViews = new View[]
                    {
                        _automaticUpdates = new CheckBox(Localizer.Translate("Automatically check for new versions of Cantabile", null))
                        {
                            Value = UpdateChecker.Instance.AutomaticallyCheckForUpdates,
                            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.SoftwareUpdated),
                        },
                        _experimentalBuilds = new CheckBox(Localizer.Translate("Automatically download new patch sets", null))
                        {
                            Value = UpdateChecker.Instance.IsExperimentalBuilds(),
                            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.SoftwareUpdated),
                        },
                        new View()
                        {
                            Width = AutoSize.FillParent,
                        },
                        _checkForUpdatesButton = new Button(Localizer.Translate("Check for updates now", null))
                        {
                            Width = 140,
                            Click = async () =>
                            {
                                // Disabled for the whole await so a second click cannot start
                                // another check. The finally block turns it back on after either
                                // outcome.
                                _checkForUpdatesButton.Enabled = false;
                                // Stores the checkbox choice before checking, so the check uses it
                                // even if ApplyChanges never runs.
                                UpdateChecker.Instance.SetExperimentalBuilds(_experimentalBuilds.Checked);
                                try
                                {
                                    await UpdateChecker.Instance.CheckForUpdatesAsync(false); 
                                    // Release info is shown only after the check completes without
                                    // an exception.
                                    MainWindow2.Instance.ShowReleaseInfo();
                                }
                                catch (Exception ex)
                                {
                                    // Any exception from the check or from showing release info
                                    // ends up here, and only its Message is shown.
                                    MessageBox.Warning(string.Format(Localizer.Translate("Failed to check for updates. Please check your internet connection. (Error: {0})", null), ex.Message));
                                }
                                finally
                                {
                                    _checkForUpdatesButton.Enabled = true;
                                }
                            },
                        },
                    },
                },
                // Licence Key
                new OffsetLabel(Localizer.Translate("Licence", null))
                {
                    Gone = AppEnvironment.Settings != null,
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    MarginTop = 5,
                    MarginBottom = 5,
                    Spacing = 10,
                    Gravity = Gravity.CenterY,
                    Gone = AppEnvironment.Settings != null,
                    InitSubViews = new View[]
                    {
                        _aboutText = new TextView(Localizer.Translate("Cantabile® Commercial for 64-Bit Windows (with 32-bit support)", null))
                        {
                            Width = AutoSize.FillParent,
                        },
                        new Button(Localizer.Translate("Select Edition", null))
                        {
                            Width = 140,
                            Click = () => ChangeEdition(),
                        }
                    },
                },
                (supportCaption = new OffsetLabel(Localizer.Translate("Support", null))),
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    MarginTop = 5,
                    MarginBottom = 5,
                    Spacing = 10,
                    Gravity = Gravity.Center,
                    InitSubViews = new View[]
                    {
                        new Button(Localizer.Translate("Support Forum", null))
                        {
                            Width = 140,
                            Click = () =>
                            {
                                // Ctrl+Alt+Shift stops audio, Ctrl+Alt raises a test exception
                                if (Keyboard.IsKeyPressed(17) && Keyboard.IsKeyPressed(18))
                                {
                                    if (Keyboard.IsKeyPressed(16))
                                    {
                                        NativeBridge.StopAudio();
                                    }
                                    else
                                    {
                                        // The throw leaves the handler before OpenURL, so the
                                        // forum does not open. With Shift also held, audio stops
                                        // and the forum still opens.
                                        throw new InvalidOperationException(StringDecoder.GetString(1409967044));
                                    }
                                }
                                Platform.OpenURL("https://forum.vendor.example/");
                            },
                        },
                        new Button(Localizer.Translate("Contact Us", null))
                        {
                            Width = 140,
                            Click = () => Platform.OpenURL("https://www.vendor.example/contact.htm"),
                        },
                    },
                },
                new OffsetLabel(Localizer.Translate("Bug Reporting", null)),
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    MarginTop = 5,
                    MarginBottom = 5,
                    Spacing = 10,
                    Gravity = Gravity.CenterY,
                    InitSubViews = new View[]
                    {
                        new TextView(Localizer.Translate(StringDecoder.GetString(1409967162), null) +
                            Localizer.Translate(StringDecoder.GetString(1409967223), null) +
                            Localizer.Translate(StringDecoder.GetString(1409967882), null) +
                            Localizer.Translate(StringDecoder.GetString(1409968017), null) +
                            Localizer.Translate(StringDecoder.GetString(1409967642), null) +
                            Localizer.Translate(StringDecoder.GetString(1409967723), null))
                        {
                            // Filling the width pushes the button to the right edge of the row.
                            Width = AutoSize.FillParent,
                        },
                        new Button(Localizer.Translate(StringDecoder.GetString(1409967868), null))
                        {
                            Width = 140,
                            Click = () => Platform.OpenURL(StringDecoder.GetString(1409966605)),
                        },
                    },
                },
            }
        };

        // Module details
        if (AppEnvironment.Settings?.VersionTitle != null)
        {
            // GetVersionInfo and GetLastWriteTimeUtc both run before any Add. If either throws,
            // nothing is added, and the catch hides the failure.
            try
            {
                string modulePath = Path.Combine(AppEnvironment.Settings.Ports, AppEnvironment.Settings.VersionFile);
                var versionInfo = FileVersionInfo.GetVersionInfo(modulePath);
                var modified = File.GetLastWriteTimeUtc(modulePath);
                _editionDetails.SubViews.Add(new TextView(string.Format(StringDecoder.GetString(1410056976), AppEnvironment.Settings.VersionTitle))
                {
                    ThemeClass = StringDecoder.GetString(1409994707),
                    MarginTop = 10,
                });
                // The format receives the file version and the file's last-write time in UTC.
                _editionDetails.SubViews.Add(new TextView(string.Format(StringDecoder.GetString(1409947927), versionInfo.FileVersion, modified)));
                _editionDetails.SubViews.Add(new TextView(versionInfo.LegalCopyright));
            }
            catch
            {
            }
        }

        // With Settings null, the lifted comparison null > 0 is false, so the section is skipped.
        if (AppEnvironment.Settings?.AboutLinks.Length>0)
        {
            // With the support caption at index 5, the title goes in at 5, the button row at 6,
            // and the support caption moves to 7.
            int index = view.SubViews.IndexOf(supportCaption);

            // Edition caption
            view.SubViews.Insert(index++, new OffsetLabel(AppEnvironment.Settings.AboutLinksTitle));

            // Edition buttons
            view.SubViews.Insert(index++, new LinearLayout(Orientation.Horizontal)
            {
                Height = AutoSize.WrapContent,
                MarginTop = 5,
                MarginBottom = 5,
                Spacing = 10,
                Gravity = Gravity.Center,
                InitSubViews = AppEnvironment.Settings.AboutLinks.Select(x =>
                    new Button(x.Title)
                    {
                        Width = 140,
                        Click = () => Platform.OpenURL(x.Target)
                    }).ToArray()
            });
        }

        // Returns the tree with any optional rows already included.
        return view;
    }

    /// <summary>
    /// These fields are assigned inside CreateLayout's initializers and stay null until it runs.
    /// </summary>
    private TextView _aboutText;
    private LinearLayout _editionDetails;
    private CheckBox _automaticUpdates;
    private CheckBox _experimentalBuilds;
    private Button _checkForUpdatesButton;
}
