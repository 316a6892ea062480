/*
 * A dialog that shows the running build and the current release, with buttons for the release
 * notes, a direct download, the website and a license refresh. The constructor starts
 * CheckForUpdates before it builds Content, then sets the first state. CheckForUpdates compares
 * the release date with the license's subscription expiry, runs an async license check and calls
 * SetState with the result. SetState switches the status text, which buttons show and which button
 * is the default. OK and the download button both open DirectDownloadLink.
 */
using System;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

/// <summary>
/// The update dialog
/// </summary>
public sealed class UpdateDialog
    : Dialog
{
    /// <summary>
    /// Set in CheckForUpdates only when the release is newer than the subscription expiry. The
    /// constructor reads it to pick the first state.
    /// </summary>
    private bool _updateAvailable;
    private readonly UpdateChecker _updater;
    private Button _uiOK;
    private Button _uiRefreshLicense;
    private TextView _uiText;
    private Button _uiWebsite;

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateDialog"/> class.
    /// </summary>
    /// <param name="updater"> The updater instance to use.</param>
    public UpdateDialog(UpdateChecker updater)
    {
        // Stored first, because CheckForUpdates and DirectDownloadLink both read it.
        _updater = updater;

        Title = Localizer.Translate(StringDecoder.GetString(1409994596), null);

        // Captured by the release-notes button's click handler below.
        var info = _updater.ReleaseInfo;

        // The licence gets checked asynchronously
        CheckForUpdates();

        // Used both in the build-number text and to build the release-notes link.
        var version = _updater.GetCurrentRelease();

        Content =
            new LinearLayout(Orientation.Horizontal)
            {
                Padding = new EdgeInsets(10),
                Spacing = 10,
                MinWidth = 550,
                InitSubViews =
                [
                    new DrawableView() { ThemeClass = StringDecoder.GetString(1409994621), Width = 38, Height = 38 },
                    new LinearLayout(Orientation.Vertical)
                    {
                        Spacing = 10,
                        InitSubViews = new View[]
                        {
                            new TextView(Localizer.Translate(StringDecoder.GetString(1409994651), null)) { ThemeClass = StringDecoder.GetString(1409994707) },
                            new TextView(string.Format(Localizer.Translate(StringDecoder.GetString(1409994720), null), AppEnvironment.GetBuildNumber(), version.Build)),
                            _uiText = new TextView("**Checking for updates...**") { ThemeClass = StringDecoder.GetString(1409994707), Visible = false, Width = AutoSize.FillParent },
                            new LinearLayout(Orientation.Horizontal)
                            {
                                Width = AutoSize.FillParent,
                                Height = AutoSize.WrapContent,
                                Gravity = Gravity.Right | Gravity.Top,
                                Spacing = 5,
                                InitSubViews = new View[]
                                {
                                    _uiWebsite = new Button(Localizer.Translate(StringDecoder.GetString(1409994252), null))
                                        {
                                            // Starts hidden and is meant only for the Error state.
                                            Visible = false,
                                            Click = () => Platform.OpenURL(StringDecoder.GetString(1409994496)),
                                        },
                                    _uiRefreshLicense = new Button(Localizer.Translate(StringDecoder.GetString(1409994282), null))
                                        {
                                            // Starts hidden like the website button. It triggers
                                            // an async license refresh and does not wait for it.
                                            Visible = false,
                                            Click = () => LicenseManager.Instance.RefreshAsync(),
                                        },
                                    new Button(Localizer.Translate(StringDecoder.GetString(1409994305), null))
                                        {
                                            // Opens the notes for the current release, then closes
                                            // the dialog without going through OnOK.
                                            Click = () =>
                                            {
                                                Platform.OpenURL(info.GetReleaseNotesLink(version));
                                                OnClose();
                                            },
                                            Gone = String.IsNullOrEmpty(info.ReleaseNotesUrl),
                                        },
                                    _uiOK = new Button(Localizer.Translate(StringDecoder.GetString(1409994325), null))
                                        {
                                            // Shown only when a setup link exists. It is the
                                            // default button until an Error state hands the
                                            // default to the refresh button.
                                            Click = () =>
                                            {
                                                Platform.OpenURL(DirectDownloadLink);
                                                OnClose();
                                            },
                                            Gone = this.DirectDownloadLink == null,
                                            IsDefault = true,
                                        },
                                    new Button(Localizer.Translate(StringDecoder.GetString(1410052473), null))
                                        {
                                            IsCancel = true,
                                        },
                                }
                            }
                        }
                    }
                ]
            };

        // CheckForUpdates runs synchronously up to its first await, so a passed date check has
        // already set _updateAvailable here and the dialog starts in Checking. The awaited license
        // check may replace that state later.
        SetState(_updateAvailable ? UIState.Checking : UIState.UpToDate);
    }

    /// <summary>
    /// Returns without changing state if there is no current document, no expiry, no release or no
    /// parseable release date. It also returns if the release was published at or before the
    /// expiry; the expiry is stored in Unix milliseconds and converted before the comparison.
    /// </summary>
    private async void CheckForUpdates()
    {
        var latest = _updater.GetCurrentRelease();
        var license = AppEnvironment.GetCurrentDocument();
        if (license == null || license.SubscriptionExpiry == null || latest == null)
            return;

        var publishTime = latest.ParseReleaseDate();
        if (publishTime == null)
            return;

        if (publishTime.Value <= UnixTime.FromUnixMilliseconds(license.SubscriptionExpiry.Value))
            return;

        // Set before the await, so the constructor sees it once this method yields.
        _updateAvailable = true;

        try
        {
            // A true result is treated as up to date and clears the flag. A false result or any
            // exception shows the Error state.
            if (await LicenseManager.Instance.IsExpiredAsync(AppEnvironment.GetCurrentDocument(), publishTime.Value))
            {
                _updateAvailable = false;
                SetState(UIState.UpToDate);
            }
            else
            {
                SetState(UIState.Error);
            }
        }
        catch
        {
            SetState(UIState.Error);
        }
    }

    // Set dialog state
    void SetState(UIState state)
    {
        // In Error, the default moves from OK to the refresh button, so Enter triggers a license
        // refresh there.
        switch (state)
        {
            case UIState.Error:
                _uiText.Text = Localizer.Translate(StringDecoder.GetString(1409994342), null);
                _uiText.Visible = true;
                _uiWebsite.Gone = false;
                _uiRefreshLicense.Gone = false;
                _uiRefreshLicense.IsDefault = true;
                _uiOK.IsDefault = false;
                break;

            case UIState.Checking:
                _uiText.Text = Localizer.Translate(StringDecoder.GetString(1409994403), null);
                _uiText.Visible = true;
                _uiWebsite.Gone = true;
                _uiRefreshLicense.Gone = true;
                _uiRefreshLicense.IsDefault = false;
                _uiOK.IsDefault = true;
                break;

            case UIState.UpToDate:
                // Only hides the status text; the previous message text is left as it was.
                _uiText.Visible = false;
                _uiWebsite.Gone = true;
                _uiRefreshLicense.Gone = true;
                _uiRefreshLicense.IsDefault = false;
                _uiOK.IsDefault = true;
                break;
        }
    }

    /// <summary>
    /// Worked out again on each access from the current release. At construction, a null value
    /// hides the download button.
    /// </summary>
    string DirectDownloadLink => _updater.ReleaseInfo.GetSetupLink(_updater.GetCurrentRelease());

    protected override void OnOK()
    {
        // Opens the download before the base class finishes OK handling.
        Platform.OpenURL(DirectDownloadLink);
        base.OnOK();
    }

    // Dialog states
    enum UIState
    {
        UpToDate,
        Checking,
        Error,
    }

    // Show it
    protected override void OnWillOpen()
    {
        // Puts initial focus on the download button.
        _uiOK.TakeFocus(false);
    }
}
