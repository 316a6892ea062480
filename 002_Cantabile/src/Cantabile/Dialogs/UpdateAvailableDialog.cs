/*
 * Tells the user that a newer build is available and offers download, more-information and
 * subscription actions. The constructor reads the update info from the update service and compares
 * the latest build's release date with the license's subscription expiry. When the build is newer
 * than the expiry, it asks the license manager to activate a renewed subscription. It then builds
 * the view, including release notes gathered from every available build. Last, it calls UpdateUI
 * to set the subscription label and button states; the activation callback sets them again to
 * Valid or Expired. OK opens the download address.
 */
using System;
using System.Globalization;
using System.Linq;
using Cantabile.Licensing;
using Cantabile.Utils;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class UpdateAvailableDialog : Dialog
    {
        /// <summary>
        /// Read again in UpdateUI and OnOK for the current UpdateInfo.
        /// </summary>
        UpdateService _service;
        Button _downloadButton;
        Button _renewButton;
        TextView _subscriptionDueLabel;
        Button _aboutButton;
        Button _moreInfoButton;

        public UpdateAvailableDialog(UpdateService updateService)
        {
            _service = updateService;
            Title = Translation.T("Update Available");
            var info = _service.UpdateInfo;

            // Decides whether the dialog opens in the Checking state instead of Valid.
            bool autoCheckingSubscription = false;
            var latestBuild = _service.LatestBuild;
            // All of these must hold: there is an activation with a subscription expiry, there is
            // a latest build, its release date parses in the invariant culture and is taken as
            // UTC, and that date is later than the expiry, which is stored as Unix milliseconds. A
            // build released after the expiry starts the check; one released on or before it does
            // not.
            if (Edition.LicenseActivation != null &&
                Edition.LicenseActivation.subscriptionExpiry != null &&
                latestBuild != null &&
                DateTime.TryParse(latestBuild.ReleaseDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var latestBuildReleaseDate) &&
                latestBuildReleaseDate > UnixTime.FromUnixMilliseconds(Edition.LicenseActivation.subscriptionExpiry.Value))
            {
                autoCheckingSubscription = true; 

                // The release date goes with the activation request; the callback maps success to
                // Valid and failure to Expired.
                LicenseManager.Instance.AutoActivateSubscription(Edition.LicenseActivation, latestBuildReleaseDate, success =>
                {
                    if (success)
                        UpdateUI(UIState.Valid);
                    else
                        UpdateUI(UIState.Expired);
                });
            }


            // Notes stay null when the latest build has no points, and the text area below is then
            // marked Gone.
            string notes = null;
            if (latestBuild.Points != null)
            {
                // Points from every available build are flattened into one list, and at most 30
                // become bullet lines. For 45 points, 30 bullets are shown, followed by a line
                // reading +15 more...
                var allNotes = _service.AvailableBuilds.SelectMany(x => x.Points).ToList();
                notes = string.Join("\n", allNotes.Take(30).Select(x => $"• {x}"));
                if (allNotes.Count > 30)
                    notes += $"\n +{allNotes.Count - 30} more...";
            }

            Content = new LinearLayout(Orientation.Horizontal)
            {
                Padding = new EdgeInsets(10),
                Spacing = 10,
                MinWidth = 550,
                InitSubViews = new View[]
                {
                    new DrawableView()
                    {
                        ThemeClass = "UpdateAvailableIcon",
                        Width = 38,
                        Height = 38,
                    },
                    new LinearLayout(Orientation.Vertical)
                    {
                        Spacing = 10,
                        InitSubViews = new View[]
                        {
                            new TextView(Translation.T("An updated version of Cantabile is available now!")) 
                            { 
                                ThemeClass = "TextViewBold" 
                            },
                            new TextView(info.Message)
                            {
                                Width = 380,
                                Gone = string.IsNullOrEmpty(info.Message),
                            },
                            new TextArea()
                            {
                                Text = notes, 
                                ReadOnly = true, 
                                Width = -1,
                                Gone= string.IsNullOrEmpty(notes),
                                Height = 150,
                            },
                            new TextView(string.Format(Translation.T("This build: {0}  Available build: {1}"), Edition.BuildNumber, latestBuild.BuildNumber)),
                            _subscriptionDueLabel = new TextView("X")
                            {
                                ThemeClass = "TextViewBold",
                                Visible = false,
                                Width = -1,
                            },
                            new LinearLayout(Orientation.Horizontal)
                            {
                                Width = -1,
                                Height = -2,
                                Gravity = Gravity.Right | Gravity.Top,
                                Spacing = 5,
                                InitSubViews = new View[]
                                {
                                    _aboutButton = new Button(Translation.T("About Subscriptions"))
                                    {
                                        Click = () => Platform.OpenURL(@"https://www.vendor.example/blog/explaining-the-subscription-model/"),
                                        Visible = false,
                                    },
                                    _renewButton = new Button(Translation.T("Renew Subscription"))
                                    {
                                        Click = () => LicenseManager.Instance.OpenPortal(),
                                        Visible = false,
                                    },
                                    _moreInfoButton = new Button(Translation.T("More Information"))
                                    {
                                        Click = () => 
                                        {
                                            Platform.OpenURL(info.MoreInfoUrl);
                                            OnClose();
                                        },
                                        Gone = string.IsNullOrEmpty(info.MoreInfoUrl),
                                    },
                                    _downloadButton = new Button(Translation.T("Download"))
                                    {
                                        Click = () => Platform.OpenURL(info.DownloadUrl),
                                        Gone = info.DownloadUrl == null,
                                        IsDefault = true,
                                    },                                   
                                    new Button(Translation.T("Cancel"))
                                    {
                                        IsCancel = true,
                                    },

                                },
                            },
                        }
                    },
                }
            };

            // Sets the state the dialog opens in from the subscription check above.
            UpdateUI(autoCheckingSubscription ? UIState.Checking : UIState.Valid);
        }

        /// <summary>
        /// States of the subscription line. Valid hides it, Checking shows a waiting message, and
        /// Expired shows a warning and clears Gone on the about and renew buttons.
        /// </summary>
        enum UIState
        {
            Valid,
            Checking,
            Expired,
        }

        void UpdateUI(UIState state)
        {
            // Each state sets the label's text and visibility, the Gone flag of the about and
            // renew buttons, and which of renew or download is the default button. Valid only
            // hides the label and leaves its text as it was.
            switch (state)
            {
                case UIState.Expired:
                    _subscriptionDueLabel.Text = Translation.T("Your update subscription may not cover this build :(");
                    _subscriptionDueLabel.Visible = true;
                    _aboutButton.Gone = false;
                    _renewButton.Gone = false;
                    _renewButton.IsDefault = true;
                    _downloadButton.IsDefault = false;
                    break;

                case UIState.Checking:
                    _subscriptionDueLabel.Text = Translation.T("Checking for an updated subscription...");
                    _subscriptionDueLabel.Visible = true;
                    _aboutButton.Gone = true;
                    _renewButton.Gone = true;
                    _renewButton.IsDefault = false;
                    _downloadButton.IsDefault = true;
                    break;

                case UIState.Valid:
                    _subscriptionDueLabel.Visible = false;
                    _aboutButton.Gone = true;
                    _renewButton.Gone = true;
                    _renewButton.IsDefault = false;
                    _downloadButton.IsDefault = true;
                    break;
            }

            // More Information is marked Gone whenever the renew button is not Gone, which is the
            // Expired state, or when there is no address to open. In the Valid or Checking state
            // with an address, it stays.
            _moreInfoButton.Gone = !_renewButton.Gone || string.IsNullOrEmpty(_service.UpdateInfo.MoreInfoUrl);
        }

        /// <summary>
        /// OK opens the download address and then goes through the base OK handling; the Download
        /// button's own click only opens the address.
        /// </summary>
        protected override void OnOK()
        {
            Platform.OpenURL(_service.UpdateInfo.DownloadUrl);
            base.OnOK();
        }

        /// <summary>
        /// Before the dialog opens, focus is placed on the Download button, which is the default
        /// button in the Checking and Valid states.
        /// </summary>
        protected override void OnWillOpen()
        {
            _downloadButton.TakeFocus(false);
        }
    }
}
