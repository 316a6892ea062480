/*
 * Builds the About options page, which shows the edition, version and build, the update
 * preferences, the license holder, vendor and third-party links, and branded extras. CreateLayout
 * builds the view tree and, through Assign, stores the license text view, both update check boxes
 * and the version column in fields. OnDidLoad then fills in the license text, so the layout must
 * exist first. ApplyChanges writes the check box states to UpdateService only for editions with
 * the Update feature. Changing the license refreshes the text and flags a restart, while branded
 * editions get extra version lines and link buttons after the main tree is built.
 */
using System;
using System.Linq;
using Topten.GuiKit;
using System.Diagnostics;
using System.IO;
using Obvolio.Utils;
using Obvolio.Core;

namespace Obvolio.Options
{
    /// <summary>
    /// All widget fields stay null until CreateLayout runs, so every member that reads them depends
    /// on that call having happened first.
    /// </summary>
    class AboutPage : OptionsPage
    {
        /// <summary>
        /// Passes the translated page title to the base options page.
        /// </summary>
        public AboutPage()
            : base(T("About"))
        {
        }

        /// <summary>
        /// Starts as the "Not Licensed" placeholder until ShowLicenseInfo overwrites it with the
        /// holder and license kind.
        /// </summary>
        TextView _licensedTo;
        CheckBox _autoUpdateCheckBox;
        CheckBox _experimentalBuilds;
        /// <summary>
        /// The text column beside the icon, kept so that branded version lines can be appended to
        /// it after the tree is built.
        /// </summary>
        LinearLayout _mainVersionArea;


        uint MakeID(string str)
        {
            return (uint)str[0] << 24 | (uint)str[1] << 16 | (uint)str[2] << 8 | (uint)str[3];
        }

        /// <summary>
        /// Combines the holder, a short license description and, for non-trial licenses with a
        /// subscription, the subscription expiry date into the license text view. It requires
        /// _licensedTo to have been set by CreateLayout.
        /// </summary>
        void ShowLicenseInfo()
        {
            var license = Edition.LicenseActivation;

            // Parse
            int p = license.licenseType.IndexOf('.');
            // Takes the text after the first dot as the license code, so "X.SOLO" gives "SOLO".
            // With no dot, IndexOf returns -1 and Substring(0) keeps the whole string.
            String desc = license.licenseType.Substring(p + 1);

            // Get description
            String licenseShortDesc = "Invalid License";
            // Codes not listed here keep "Invalid License", and several codes share one
            // description.
            switch (desc)
            {
                case "NFRP":
                case "NFRS":
                    licenseShortDesc = "NFR";
                    break;

                case "PERF":
                case "SOLO":
                    licenseShortDesc = "Retail License";
                    break;

                case "XTRP":
                case "XTRS":
                    licenseShortDesc = "Trial License";
                    break;

                case "LITE":
                    licenseShortDesc = "Free License";
                    break;
            }

            // Get subscription info
            String subsInfo = "";
            // A trial expiry suppresses the subscription line even when a subscription expiry
            // exists. The leading newline in the format puts the date on its own line under the
            // holder.
            if (!license.trialExpiry.HasValue && license.subscriptionExpiry.HasValue)
            {
                // The expiry is stored in Unix milliseconds and shown with the long date pattern
                // "D".
                subsInfo = String.Format(T("\nSubscription valid until {0:D}"), UnixTime.FromUnixMilliseconds(license.subscriptionExpiry.Value));
            }

            // Set now
            _licensedTo.Text = String.Format("{0} ({1}){2}", license.licenseHolder, licenseShortDesc, subsInfo);
        }

        /// <summary>
        /// Fills in the license text once the page has loaded, by which time CreateLayout has
        /// assigned _licensedTo.
        /// </summary>
        public override void OnDidLoad()
        {
            ShowLicenseInfo();
        }

        /// <summary>
        /// Without the Update feature both check boxes are hidden, so their states are not written
        /// back and the service settings stay as they were.
        /// </summary>
        public override void ApplyChanges()
        {
            if (Edition.Has(Feature.Update))
            {
                UpdateService.Instance.AutomaticallyCheckForUpdates = _autoUpdateCheckBox.Checked;
                UpdateService.Instance.ExperimentalBuilds = _experimentalBuilds.Checked;
            }
        }

        /// <summary>
        /// Shows the licensing dialog modally and compares the activation object by reference
        /// before and after. Any new object counts as a change, even one with the same content.
        /// </summary>
        void OnChangeLicense()
        {
            var activation = Edition.LicenseActivation;
            new Obvolio.Licensing.LicensingDialog(null).DoModal();
            if (!ReferenceEquals(activation, Edition.LicenseActivation))
            {
                // Because the version name in the about box includes the basic/gold designator, need to restart
                MainWindow.Instance.RestartNeeded = true;

                // Update name
                ShowLicenseInfo();
            }
        }

        /// <summary>
        /// Builds the whole page as one vertical layout. Assign stores each needed widget in its
        /// field while the initializer runs, and both the Do step and the other methods rely on
        /// that.
        /// </summary>
        public override View CreateLayout()
        {
            Image icon = null;
            if (Edition.Branding?.IconImage != null)
            {
                // Branded editions load their icon from the branding directory, and other editions
                // use the built-in 64-pixel image.
                icon = Image.FromFile(Path.Combine(Edition.Branding.BaseDir, Edition.Branding.IconFile));
            }
            else
            {
                icon =  new Image("ObvolioIcon64.png");
            }

            // Declared before the initializer so the button's click lambda can refer to the button
            // itself. Assign sets it before any click can happen.
            Button checkUpdateButton = null;

            return new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                InitSubViews = new View[]
                {
                    // Info
                    new LinearLayout(Orientation.Horizontal)
                        {
                            MarginLeft = -10,
                            MarginTop = 15,
                            Height = -2,
                            Spacing = 10,
                            InitSubViews = new View[]
                            {
                                new ImageView(null, Gravity.Top)
                                {
                                    Width = 64,
                                    Height = 64,
                                    Image = icon,
                                },
                                new LinearLayout(Orientation.Vertical)
                                {
                                    Height=-2,
                                    InitSubViews = new View[]
                                    {
                                        new TextView($"{Edition.ApplicationEditionName} {(String.IsNullOrEmpty("") ? "": $" ({""})")}")
                                        {
                                            ThemeClass = "TextViewBold",
                                        },
                                        new TextView(String.Format("Version {0} Build {1} ({2})\n{3:dd MMMM yyyy hh:mm tt}",
                                            Edition.DisplayVersion, Edition.BuildNumber,
                                            System.Environment.Is64BitProcess ? "x64" : "x86", BuildInfo.Date)),
                                        new TextView(Edition.CopyrightMessage)
                                    }
                                }.Assign(out _mainVersionArea),
                            }
                        },

                        // Updates
                        new OutsetTitleLabel(T("Get Updates")),

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Height = -2,
                            MarginTop = 5,
                            MarginBottom = 5,
                            Spacing = 7,
                            Gravity = Gravity.CentreV,
                            InitSubViews = new View[]
                            {
                                new CheckBox(T("A&utomatically check for updates")) { Value = UpdateService.Instance.AutomaticallyCheckForUpdates, Gone = !Edition.Has(Feature.Update) }.Assign(out _autoUpdateCheckBox),
                                new CheckBox(T("Include E&xperimental Builds")) { Value = UpdateService.Instance.ExperimentalBuilds, Gone = !Edition.Has(Feature.Update) }.Assign(out _experimentalBuilds),
                                new View() { Width = -1 },
                                new Button(T("&Check for Updates")) 
                                    {
                                        Width = 140, 
                                        Click = () =>
                                        {
                                            // The button stays disabled while a check runs, so
                                            // repeated clicks can't start overlapping checks. The
                                            // callback enables it again whether the check
                                            // succeeded or failed.
                                            checkUpdateButton.Enabled = false;

                                            // Pushes the experimental-builds choice to the service
                                            // immediately so this check uses it, without waiting
                                            // for ApplyChanges.
                                            UpdateService.Instance.ExperimentalBuilds = _experimentalBuilds.Checked;
                                            UpdateService.Instance.CheckForUpdates(false, errorMessage =>
                                            {
                                                checkUpdateButton.Enabled = true;

                                                // A non-null message means the check failed: it is
                                                // shown as a warning and the update info is not
                                                // opened.
                                                if (errorMessage != null)
                                                {
                                                    MessageBox.Warning(String.Format(T("Failed to check for updates - {0}"), errorMessage));
                                                    return;
                                                }

                                                // Show update info
                                                MainWindow.Instance.ShowUpdateInfo();
                                            });
                                        }
                                    }.Assign(out checkUpdateButton),
                            }
                        },

                        // User Info
                        new OutsetTitleLabel(T("Licensed To")) { Gone = Edition.Branding != null },

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Height = -2,
                            MarginTop = 5,
                            MarginBottom = 5,
                            Spacing = 10,
                            Gravity = Gravity.CentreV,
                            Gone = Edition.Branding != null,
                            InitSubViews = new View[]
                            {
                                new TextView(T("Not Licensed")) { Width = -1 }.Assign(out _licensedTo),
                                new Button(T("C&hange")) { Width = 140, Click = OnChangeLicense },
                            }
                        },


                        // About
                        new OutsetTitleLabel(T("Obvolio Software")).Assign(out var obvolioTitle),
                        new LinearLayout(Orientation.Horizontal)
                        {
                            Height = -2,
                            MarginTop = 5,
                            MarginBottom = 5,
                            Spacing = 10,
                            Gravity = Gravity.CentreH | Gravity.CentreV,
                            InitSubViews = new View[]
                            {

                                new Button(T("&Website")) { Width = 140, Click = () => Platform.OpenURL("http://www.vendor.example") },
                                new Button(T("Co&ntact Us")) { Width = 140, Click = () => Platform.OpenURL("http://www.vendor.example/contact") },
                                new Button(T("&Twitter")) { Width = 140, Click = () =>
                                    {
                                        // Holding keys 17 and 18 while clicking turns this button
                                        // into a crash test. If key 16 is also held,
                                        // CrashReporting raises a native exception; otherwise a
                                        // managed InvalidOperationException is thrown. In both
                                        // cases the link is not opened.
                                        if (Keyboard.IsKeyPressed(17) && Keyboard.IsKeyPressed(18))
                                        {
                                            if (Keyboard.IsKeyPressed(16))
                                                CrashReporting.ThrowNativeException();
                                            else 
                                                throw new InvalidOperationException("Deliberate test exception");
                                        }
                                        // The link opens only when the key test above does not
                                        // throw.
                                        Platform.OpenURL("http://twitter.com/ExampleVendorApp");
                                    }},
                            }
                        },

                        new OutsetTitleLabel(T("Third Party Legal Notices")),
                        new LinearLayout(Orientation.Horizontal)
                        {
                            Height = -2,
                            MarginTop = 5,
                            MarginBottom = 5,
                            Spacing = 10,
                            Gravity = Gravity.CentreV,
                            InitSubViews =  new View[]
                            {
                                new TextView(
                                    T("This product uses the following licensed products:\n\n") +
                                    T("• VST PlugIn Interface Technology by Steinberg Media Technologies GmbH\n") +
                                    T("• ASIO Interface Technology by Steinberg Soft- und Hardware GmbH\n") +
                                    T("• The Rubber Band Library audio timestretcher by Breakfast Quay\n") +
                                    T("• MPG123 by Michael Hipp and others\n") +
                                    T("• FLAC Free Lossless Audio Codec by Josh Coalson and Xiph.Org Foundation")
                                    ) { Width = -1 },
                                new Button(T("&Legal Notices")) { Width = 140, Click = () => Platform.OpenURL("http://www.vendor.example/thirdparty") },
                            }
                        },

                }
            }.Do(container =>
            {
                // If edition has a branded version, show it too
                if (Edition.Branding?.VersionTitle != null)
                {
                    // Any failure while reading the version file is swallowed. The file is read
                    // before the first Add, so a failure there leaves the version column
                    // unchanged.
                    try
                    {
                        string versionFile = Path.Combine(Edition.Branding.BaseDir, Edition.Branding.VersionFile);
                        var vi = FileVersionInfo.GetVersionInfo(versionFile);
                        var versionFileDate = File.GetLastWriteTimeUtc(versionFile);

                        _mainVersionArea.SubViews.Add(new TextView($"{Edition.Branding.VersionTitle}")
                        {
                            ThemeClass = "TextViewBold",
                            MarginTop = 10,
                        });

                        // Uses the same 12-hour day-month-year layout as the main build date, so
                        // the two versions line up.
                        _mainVersionArea.SubViews.Add(new TextView(string.Format("Version {0}\n{1:dd MMMM yyyy hh:mm tt}", vi.FileVersion, versionFileDate)));

                        _mainVersionArea.SubViews.Add(new TextView(vi.LegalCopyright));
                    }
                    catch
                    {

                    }
                }

                // If edition has branded links, show them too
                if (Edition.Branding != null && Edition.Branding.AboutLinks.Length != 0)
                {
                    // Puts the branded links directly above the vendor section. For example, with
                    // the vendor title at index 7, the new label goes to 7, the button row to 8,
                    // and the vendor title moves to 9.
                    int i = container.SubViews.IndexOf(obvolioTitle);
                    container.SubViews.Insert(i++, new OutsetTitleLabel(Edition.Branding.AboutLinksTitle));
                    // Adds one button per branding link, each opening its own target. Each lambda
                    // captures its own x, so every button keeps its own link.
                    container.SubViews.Insert(i++, new LinearLayout(Orientation.Horizontal)
                    {
                        Height = -2,
                        MarginTop = 5,
                        MarginBottom = 5,
                        Spacing = 10,
                        Gravity = Gravity.CentreH | Gravity.CentreV,
                        InitSubViews = Edition.Branding.AboutLinks.Select(x => new Button(x.Title) { Width = 140, Click = () => Platform.OpenURL(x.Target) })
                    });
                }
            });
        }
    }
}
