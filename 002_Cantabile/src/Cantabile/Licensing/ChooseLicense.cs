/*
 * Builds two pages of the licensing dialog. The first lists the account's licenses and activates
 * the chosen one. The second is shown for a license state that blocks use, and offers that state's
 * call to action plus ways to pick another license. Pages are swapped with _owner.SetPage and the
 * dialog is closed with _owner.EndModal. The chooser reads LicenseManager.Instance, can ask it to
 * refresh the list, and calls SelectLicense to activate; both calls report through callbacks whose
 * error string is null on success. A flag shared by the two callbacks stops a late refresh reply
 * from rebuilding the list once activation has begun.
 */
namespace Cantabile.Licensing
{
    using System;
    using System.Linq;
    using Topten.GuiKit;
    using Cantabile.Utils;
    using static Translation;

    class ChooseLicensePage : LicensingPage
    {
        /// <summary>
        /// refreshList picks one of two paths: DoRefresh, which shows the cached list and then asks
        /// for a fresh one, or a load of the cached list only; the offline page rebuilds this page
        /// with false.
        /// </summary>
        public ChooseLicensePage(bool refreshList)
        {
            Gravity = Gravity.Top | Gravity.CenterHorizontal;
            Padding = new EdgeInsets(10);
            InitSubViews = new View[]
            {
                new WelcomeGraphic(),
                new TextView(T("Select License"))
                {
                    ThemeClass="TextViewLarge",
                },
                _list = new ListBox<License>()
                {
                    MarginTop=15,
                    Width=400,
                    Height=105,
                    Columns=new[]
                    {
                        new ColumnHeaders.Column(T("License"), 370),
                    },
                    FormatSubItem = (License item, int pos) =>
                    {
                        return FormatLicense(item);
                    },
                    SelectionChanged = () =>
                    {
                        OnSelectedLicenseChanged();
                    },
                    DoubleClick = () =>
                    {
                        OnActivateLicense();
                    },
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    MarginTop=10,
                    Spacing=10,
                    Width=AutoSize,
                    InitSubViews = new View[]
                    {
                        _activateButton = new Button(T("&Use Selected License"))
                        {
                            Width=160,
                            Click=OnActivateLicense,
                            IsDefault=true,
                        },
                        _refreshButton = new Button(T("&Refresh List"))
                        {
                            Width=160,
                            Click=DoRefresh,
                        }
                    }
                },
                new TextView()
                {
                    Text = T("You can change license later by selecting Change License from the Help menu"),
                    Gravity=Gravity.BottomLeft,
                    MarginTop=10,
                },
                new FrameLayout()
                {
                    Height=-1,
                },
                new TitleLabel(T("Alternatively")),
                new LinearLayout(Orientation.Horizontal)
                {
                    Padding=new EdgeInsets(10),
                    Height=48,
                    Spacing=10,
                    Width=AutoSize,
                    InitSubViews = new View[]
                    {
                        new Button(T("&Offline Licensing"))
                        {
                            Width=160,
                            Click = () =>
                            {
                                // The offline page gets a factory rather than a page, so going
                                // back builds a new chooser that shows the cached list without a
                                // network refresh.
                                _owner.SetPage(new OfflinePage(() =>
                                {
                                    return new ChooseLicensePage(false);
                                }));
                            }
                        },
                        new Button(T("Change &Account"))
                        {
                            Click = () =>
                            {
                                _owner.SetPage(new LoginPage());
                            },
                            Width=160,
                        },
                        new Button(T("&Contact Us"))
                        {
                            Click = () =>
                            {
                                Platform.OpenURL("http://www.vendor.example/contact");
                            },
                            Width=160,
                        }
                    }
                },
            };

            if (refreshList)
            {
                DoRefresh();
            }
            else
            {
                // Load rereads the manager's stored licenses before LoadLicenseList copies them
                // into the list box.
                LicenseManager.Instance.Load();
                LoadLicenseList();
            }
        }

        /// <summary>
        /// Builds the list text for a license: the name with "Cantabile 3" shortened to
        /// "Cantabile", plus, for a subscription, the date up to which releases are covered.
        /// subscriptionExpiry is in Unix milliseconds. When this build's date falls after it, " not
        /// this build" is added, so an expiry before the build date reads "(covers releases up to
        /// &lt;expiry&gt;, not this build)" and a later one drops that suffix.
        /// </summary>
        string FormatLicense(License license)
        {
            var name  = license.name.Replace("Cantabile 3", "Cantabile");

            if (license.subscriptionExpiry!=null)
            {
                var dtExpiry = UnixTime.FromUnixMilliseconds(license.subscriptionExpiry.Value);

                if (global::BuildInfo.Date > dtExpiry)
                    return $"{name} (covers releases up to {dtExpiry.ToShortDateString()}, not this build)";
                else
                    return $"{name} (covers releases up to {dtExpiry.ToShortDateString()})";
            }
            else
                return name;
        }

        /// <summary>
        /// Set when activation starts and cleared when a refresh starts; the refresh callback
        /// checks it so a reply arriving after the user has picked a license leaves the list alone.
        /// </summary>
        bool _ignoreNextRefreshResponse = false;

        ListBox<License> _list;
        Button _activateButton;
        Button _refreshButton;

        /// <summary>
        /// Rebuilds the list from the manager's current licenses and selects the one whose id
        /// matches the app's LicenseId; with no match the selection is null and the activate button
        /// ends disabled.
        /// </summary>
        void LoadLicenseList()
        {
            _list.Items.Clear();
            _list.LoadItems = LicenseManager.Instance.Licenses;

            // Try to set the selection to the license we have

            // The Default doesn't work because we sort models with subscription on the top
            // and the default is normally at the bottom
            _list.SelectedItem = LicenseManager.Instance.Licenses.FirstOrDefault(x => x.id == CantabileApp.Instance.LicenseId);
            // Brings the activate button in line with the selection set just above.
            OnSelectedLicenseChanged();
        }

        void OnSelectedLicenseChanged()
        {
            _activateButton.Enabled = _list.SelectedItem != null;
        }

        /// <summary>
        /// Shared by the activate button and the list's double-click; does nothing when no license
        /// is selected.
        /// </summary>
        void OnActivateLicense()
        {
            var selectedLicense = _list.SelectedItem;
            if (selectedLicense == null)
                return;

            _ignoreNextRefreshResponse=true;

            // The list and activate button stay disabled while SelectLicense runs; they are
            // re-enabled only on error, because on success the page is replaced or the dialog
            // ends.
            _list.Enabled = false;
            _activateButton.Enabled = false;

            LicenseManager.Instance.SelectLicense(selectedLicense, (string err) =>
            {
                if (err!=null)
                {
                    MessageBox.Error(err);
                    _activateButton.Enabled = true;
                    _list.Enabled = true;
                    return;
                }

                // Return the trial expiry notice page?
                var activation = Edition.LicenseActivation;
                // The trial notice appears only when the new activation carries a trial expiry and
                // the manager reports the license can be hot-switched; otherwise the dialog ends
                // with EndModal(false).
                if (activation?.trialExpiry != null && LicenseManager.Instance.CanHotSwitchLicense)
                {
                    _owner.SetPage(new TrialNoticePage(activation));
                    return;
                }

                _owner.EndModal(false);
            });
        }

        /// <summary>
        /// Shows the cached list at once, then asks the manager to fetch the list again; the
        /// refresh button stays disabled until the reply arrives.
        /// </summary>
        void DoRefresh()
        {
            LicenseManager.Instance.Load();
            LoadLicenseList();

            _refreshButton.Enabled = false;
            // Cleared so this request's reply is used unless an activation starts before it
            // returns.
            _ignoreNextRefreshResponse = false;

            LicenseManager.Instance.RefreshLicenseList((string err) =>
            {
                // An activation started after this request, so only the button is restored and the
                // list is not reloaded.
                if (_ignoreNextRefreshResponse)
                {
                    _refreshButton.Enabled = true;
                    return;
                }

                // With no owner the reply is dropped and the refresh button is left as it is.
                if (_owner == null)
                    return;

                if (err==null)
                {
                    LoadLicenseList();
                }
                else
                {
                    MessageBox.Error(string.Format(T("Failed to refresh license list - {0}"), err));
                }
                _refreshButton.Enabled = true;
            });
        }
    }

    /// <summary>
    /// The heading, body, call-to-action caption and click action all come from LicenseManager for
    /// the given license state.
    /// </summary>
    class ExpiredPage : LicensingPage
    {
        public ExpiredPage(LicenseActivation activation, LicenseState licenseState)
        {
            _activation = activation;
            _licenseState = licenseState;

            // Split message into two paragraphs
            var messageParts = LicenseManager.MessageForLicenseState(licenseState).Split('\n');

            Gravity = Gravity.Top | Gravity.CenterHorizontal;
            Padding = new EdgeInsets(10);
            // messageParts[0] becomes the large heading and messageParts[1] the body, so the
            // state's message needs at least one newline.
            InitSubViews = new View[]
            {
                new WelcomeGraphic(),
                new TextView()
                {
                    ThemeClass="TextViewLarge",
                    Text = messageParts[0],
                    MarginTop=15,
                },
                new TextView()
                {
                    Text = messageParts[1],
                    MarginTop=15,
                },
                new TextView()
                {
                    Text = T("If you've already purchased a license, you can install it\nby clicking the Use a Different License button below."),
                    MarginTop=15,
                    Gravity=Gravity.BottomLeft,
                },
                new Button("")
                {
                    Text = LicenseManager.CtaForLicenseState(licenseState),
                    MarginTop=40,
                    Click = () =>
                    {
                        // Caption and action come from the same license state, so the button does
                        // what its text offers.
                        LicenseManager.InvokeCtaForLicenseState(licenseState);
                    }
                },
                new FrameLayout()
                {
                    Height=-1,
                },
                new TitleLabel(T("Alternatively")),
                new LinearLayout(Orientation.Horizontal)
                {
                    Padding=new EdgeInsets(10),
                    Height=48,
                    Spacing=10,
                    Width=AutoSize,
                    InitSubViews = new View[]
                    {
                        new Button(T("&Use a Different License"))
                        {
                            Width=160,
                            Click = () =>
                            {
                                // Passing true makes the chooser refresh the license list as it
                                // opens.
                                _owner.SetPage(new ChooseLicensePage(true));
                            }
                        },
                        new Button(T("Change &Account"))
                        {
                            Click = () =>
                            {
                                _owner.SetPage(new LoginPage());
                            },
                            Width=160,
                        },
                        new Button(T("&Contact Us"))
                        {
                            Click = () =>
                            {
                                Platform.OpenURL("http://www.vendor.example/contact");
                            },
                            Width=160,
                        }
                    }
                },
            };
        }

        LicenseActivation _activation;
        LicenseState _licenseState;
    }

}
