/*
 * Builds a centred panel that lists license records as selectable portals, with buttons to open
 * the selected one, refresh the list through a sync, and switch the shared content to other
 * panels. The constructor either starts a refresh at once (connect true) or loads the records and
 * fills the list. Opening notifies the license manager of the selection, then shows an update view
 * or ends the modal. Refreshing syncs and refills the list unless an open began meanwhile, and the
 * _connected flag carries that between the two async handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

sealed class DialogResult : ThemedLinearLayout
{
    /// <summary>
    /// Set when an open begins and cleared when a refresh starts, so a sync that completes after an
    /// open has begun leaves the list untouched.
    /// </summary>
    bool _connected;
    ListBox<LicenseRecord> _list;
    Button _openButton;
    Button _newButton;

    public DialogResult(bool connect)
    {
        Gravity = Gravity.Center;
        Padding = new EdgeInsets(10);
        InitSubViews = new View[] {
            new ThemedImageView(),
            new TextView(Localizer.Translate("Available online portals:", null)) { ThemeClass="informational" },
            _list = new ListBox<LicenseRecord>()
            {
                MarginTop = 15,
                Width = 400,
                Height = 105,
                Columns = new ColumnHeaders.Column[]{
                    new ColumnHeaders.Column(Localizer.Translate("Available portals", null), 370),
                },
                FormatSubItem=(data, item)=>FormatPortalName(data),
                SelectionChanged=()=>OnSelectionChanged(),
                DoubleClick=()=>OnOpenPortal(),
            },
            new LinearLayout(Orientation.Horizontal)
            {
                MarginTop=10,
                Spacing=10,
                Width=DimMath.WrapContent,
                InitSubViews = new View[] {
                    _openButton = new Button(Localizer.Translate("Open Selected Portal", null))
                    {
                            Width=160,
                            Click=()=>OnOpenPortal(),
                            IsDefault=true,
                    },
                    _newButton = new Button(Localizer.Translate("New Portal...", null))
                    {
                        Width=160,
                        Click=()=>OnNewPortal(),
                    }
                }
            },
            new TextView
            {
                Text=Localizer.Translate("Select an exising Portal to collaborate with or connect to or create a new portal to share your set list with others", null),
                Gravity=Gravity.Center|Gravity.HCenter,
                MarginTop=10,
            },
            new FrameLayout()
            {
                Height=DimMath.FillWidth,
            },
            new ThemedTextView(Localizer.Translate("settings", null)),
            new LinearLayout(Orientation.Horizontal)
            {
                Padding =  new EdgeInsets(10),
                Height=48,
                Spacing=10,
                Width=DimMath.WrapContent,
                InitSubViews = new View[] {
                    new Button(Localizer.Translate("Manage Portals...", null)) {
                        Width=160,
                        Click=()=>OnOpeningPortalFromSettings()
                    },
                    new Button(Localizer.Translate("Participant List...", null)) {
                        Click = ()=>
                        {
                            content.SetPanel(new PasswordChangeScreen());
                        },
                        Width=160,
                    },
                    new Button(Localizer.Translate("Help...", null)) {
                        Width=160,
                        Click=()=>OnHelp(),
                    }
                }
            }
        };

        // The early return skips the Load below, since OnNewPortal loads and fills the list itself
        // before syncing.
        if (connect)
        {
            OnNewPortal();
            return;
        }

        LicenseManager.Instance.Load();
        UpdatePortalList();
    }

    string FormatPortalName(LicenseRecord info)
    {
        // Removes every occurrence of the suffix, not only a trailing one: "Band.cpxml" shows as
        // "Band".
        var strName = info.Name.Replace(".cpxml", "");

        if (info.SubscriptionExpiry.HasValue)
        {
            var dt = UnixTime.FromUnixMilliseconds(info.SubscriptionExpiry.Value);
            // The expiry is milliseconds since the Unix epoch. An expiry earlier than the build
            // timestamp puts "last used" and the date on a second line. Otherwise the date follows
            // on the same line.
            if (BuildInfo3.Timestamp > dt)
                return string.Format("{0}\n(last used {1})", strName, dt.ToShortDateString());
            else
                return string.Format("{0} (today at {1})", strName, dt.ToShortDateString());
        }
        return strName;
    }

    void UpdatePortalList()
    {
        _list.Items.Clear();
        _list.LoadItems = LicenseManager.Instance.Licenses;
        // Preselects the record whose Id matches the host's current license id, or nothing when
        // none matches. The direct OnSelectionChanged call then keeps the open button in step with
        // that selection.
        _list.SelectedItem = LicenseManager.Instance.Licenses.FirstOrDefault(x => x.Id == AppHost.GetInstance().GetLicenseId());
        OnSelectionChanged();
    }

    void OnSelectionChanged()
    {
        _openButton.Enabled = _list.SelectedItem != null;
    }

    async void OnOpenPortal()
    {
        var portalInfo = _list.SelectedItem;
        if (portalInfo == null)
            return;

        // Raising the flag before the await stops a refresh still in its sync from refilling the
        // list under this open.
        _connected = true;
        // List and button stay disabled while the notify is awaited, which blocks a second open.
        // They are re-enabled only in the catch, because success moves away from this panel.
        _list.Enabled = false;
        _openButton.Enabled = false;
        try
        {
            await LicenseManager.Instance.NotifyLicenseAsync(portalInfo);

            // Choose what we do next...
            var docPortal = AppEnvironment.GetCurrentDocument();
            // The update view appears only when a current document exists, has a trial expiry and
            // the license manager reports loaded. In every other case the modal ends with false.
            if (docPortal != null && docPortal.TrialExpiry.HasValue && LicenseManager.Instance.IsLoaded())
            {
                content.SetPanel(new UpdateNoticeView(docPortal));
            }
            else
            {
                content.EndModal(false);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Error(ex);
            _openButton.Enabled = true;
            _list.Enabled = true;
        }
    }

    async void OnNewPortal()
    {
        // Reloading and refilling first lets the list show the stored records while the sync runs.
        LicenseManager.Instance.Load();
        UpdatePortalList();
        // Disabling the button prevents overlapping syncs. The finally block re-enables it whether
        // the sync succeeds or throws.
        _newButton.Enabled = false;
        _connected = false;
        try
        {
            await LicenseManager.Instance.SyncAsync();
            if (!_connected && content != null)
            {
                UpdatePortalList();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Error(string.Format(Localizer.Translate("Refresh failed: {0}", null), ex.Message));
        }
        finally
        {
            _newButton.Enabled = true;
        }
    }

    void OnOpeningPortalFromSettings()
    {
        // The page gets a factory that builds a fresh panel with connect false, so returning loads
        // the list without starting a sync.
        content.SetPanel(new WelcomePage(() => new DialogResult(false)));
    }

    static void OnHelp()
    {
        Platform.OpenURL("http://www.cantabilemusic.com/__help/playlist-online-collaboration");
    }
}
