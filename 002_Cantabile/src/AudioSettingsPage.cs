/*
 * Builds an options page for audio output: the user picks an output device from a popup menu, the
 * page opens a driver object for it, fills the latency and buffering lists from that driver, shows
 * the resulting latency, and ApplyChanges writes every choice back through AppHost. CreateLayout
 * must run before OnDidLoad, because it assigns the control fields that OnDidLoad fills from
 * stored settings. Picking a device runs OnSelectDevice, then RefreshMenu, InitializeAudioSystem
 * and OnAudioDeviceChanged, which rebuilds the controls from the new driver.
 * _internalLatencyChange stops the combo handlers from writing back to the driver while the page
 * rebuilds their lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Cantabile;
using Cantabile.Core;
using Topten.GuiKit;

sealed class AudioSettingsPage : OptionsPage
{
    /// <summary>
    /// The open driver for the selected device, or null when no device is selected, opening failed,
    /// or the page has released it.
    /// </summary>
    AudioDevice _portAudio;
    /// <summary>
    /// Set when the device's own settings dialog is requested, so the driver is reopened once the
    /// page disappears.
    /// </summary>
    bool _returnFromAudioSetup = false;
    Button _btnSetup;
    CheckBox _checkSharedMode;
    Button _btnStop;
    Button _btnPopout;
    /// <summary>
    /// True only while UpdateLatency or UpdateBufferingCount rebuild their lists, so the
    /// SelectionChanged handlers skip driver calls.
    /// </summary>
    bool _internalLatencyChange = false;

    ComboBox<int> _comboLatency;
    ComboBox<int> _comboBufferingCount;
    ComboBox<int> _comboChannelCount;
    ComboBox<ThreadAffinityMode> _comboAffinityMode;
    ComboBox<string> _comboSrcQual;
    ComboBox<DeviceItem> _comboDevices;
    CheckBox _checkFadeOutStop;
    CheckBox _checkAutoResample;
    TextField _tbVolumeCtrlStep;
    TextView _txtActualLatency;
    /// <summary>
    /// The device picked in the menu; null until OnDidLoad or the user picks one, and
    /// GetSelectedDevice falls back to the stored driver meanwhile.
    /// </summary>
    DeviceInfo _selectedDevice;
    /// <summary>
    /// The DeviceInfo object that last failed to open; InitializeAudioSystem skips it rather than
    /// retrying on every refresh.
    /// </summary>
    DeviceInfo _failedDevice;
    Menu _menu;

    public AudioSettingsPage() : base(Localizer.Translate("GuiKit.LayoutDump.General", null))
    {
    }

    public DeviceInfo GetSelectedDevice()
    {
        // Until a device is picked, the driver stored in AppHost stands in as the selection.
        return _selectedDevice ?? AppHost.GetInstance().GetAudioDriver();
    }

    public DeviceInfo GetFailedDevice()
    {
        return _failedDevice;
    }

    public AudioDevice GetDriver()
    {
        // With no device there is nothing to open, so null is returned without touching
        // _portAudio.
        if (GetSelectedDevice() == null)
        {
            return null;
        }

        if (_portAudio == null)
        {
            // Opens the driver on first use; _portAudio can still be null afterwards if the device
            // is the failed one or the open throws.
            InitializeAudioSystem();
        }

        return _portAudio;
    }

    public void ReleaseDriver()
    {
        if (_portAudio != null)
        {
            // The handler is removed before Dispose so the disposed driver has no way left to call
            // back into this page.
            _portAudio.RemoveChangedHandler(OnAudioDeviceChanged);
            _portAudio.Dispose();
            _portAudio = null;
        }
    }

    /// <summary>
    /// Sets up the audio system
    /// </summary>
    /// <remarks>
    /// Any existing instance is released and a new one is created for the selected device,
    /// unless that device has already failed to open
    /// </remarks>
    void InitializeAudioSystem()
    {
        // The old driver is disposed and unhooked first, so at most one device is open and a
        // failed open leaves _portAudio null rather than stale.
        ReleaseDriver();

        if (GetSelectedDevice() == null)
        {
            return;
        }

        // Already failed to open this device?
        if (ReferenceEquals(GetSelectedDevice(), _failedDevice))
        {
            return;
        }

        // Wrapped in try/block in case device can't be opened
        try
        {
            // Create audio output system
            _portAudio = AppHost.GetInstance().CreateAudioDevice(MainWindow2.Instance.Handle, GetSelectedDevice());
        }
        catch (Exception x)
        {
            AppLogger.LogError("General.AudioDeviceInitFailed", x);
            // Remembered so later refreshes on this same device return early instead of logging
            // the error again.
            _failedDevice = GetSelectedDevice();
            return;
        }

        // A successful open clears the failure, so a device that failed earlier can be tried once
        // more later.
        _failedDevice = null;

        // Handle changes
        _portAudio.AddChangedHandler(OnAudioDeviceChanged);
    }

    public override void OnDidLoad()
    {
        base.OnDidLoad();

        // Marks the entry flagged IsSelected by BuildDeviceItems; FirstOrDefault leaves no
        // selection if no entry is flagged.
        _comboDevices.SelectedItem = _comboDevices.Items.FirstOrDefault(x => x.IsSelected);

        // Build the device menu, separating each kind of device
        var lastKind = AudioBackendKind.Null;
        // The menu is kept in _menu so OnSelectDevice can move the check mark later.
        var menu = _menu = new Menu(null);
        foreach (DeviceInfo device in AudioDevice.GetAvailableDrivers())
        {
            // lastKind starts at Null, so a separator comes before the first device unless that
            // device's kind is Null, and again at each change of kind.
            if (device.GetDeviceType() != lastKind)
            {
                menu.Items.Add(new MenuSeparator());
            }

            var menuItem = new MenuItem(device.GetDisplayName(), null);
            menuItem.Tag = device;
            // The stored driver gets the check mark, the button caption and _selectedDevice; if
            // several devices match, the last one wins.
            menuItem.Checked = device.IsSameAs(AppHost.GetInstance().GetAudioDriver());
            menuItem.Clicked = OnSelectDevice;
            if (menuItem.Checked)
            {
                _btnSetup.Text = device.GetDisplayName();
                _selectedDevice = device;
            }
            menu.Items.Add(menuItem);
            lastKind = device.GetDeviceType();
        }
        _btnSetup.PopupMenu = menu;

        // Runs after the menu loop so the driver opens for the device found there, or for the
        // stored driver if none matched.
        InitializeAudioSystem();

        // Entries run from 0 to the number of set bits in the available mask; for example a mask
        // with 8 bits set gives the 9 entries 0 through 8.
        int channelCount = BitOperations.PopCount(NativeProxy.GetAvailableMask());
        for (int i = 0; i <= channelCount; i++)
        {
            _comboChannelCount.Items.Add(i);
        }

        _comboChannelCount.SelectedItem = AppHost.GetInstance().GetThreadPoolSize();
        _comboAffinityMode.SelectedItem = AppHost.GetInstance().GetThreadAffinityMode();
        // The index is cast to SrcQuality, so the order of the quality list built in CreateLayout
        // must follow that enum's values.
        _comboSrcQual.SelectedIndex = (int)AppHost.GetInstance().GetSrcQuality();
        _checkFadeOutStop.Checked = AppHost.GetInstance().GetEnableAudioLimiter();
        // The step is stored as a fraction and shown as a rounded percent. For example, 0.05 * 100
        // + 0.5 = 5.5, which truncates to 5. The text is read back as a whole number, so it holds
        // the number alone (a resource key used as the format gave text that never read back).
        _tbVolumeCtrlStep.Text = ((int)(AppHost.GetInstance().GetAudioLimiterThreshold() * 100 + 0.5f)).ToString();
        _checkAutoResample.Checked = AppHost.GetInstance().GetDoublePrecisionAudio();

        // Runs last so the latency and buffering lists are built from the driver opened above.
        UpdateControlStates();
    }

    public override void OnWillUnload()
    {
        // The driver is released when the page unloads, so the device is not left open by this
        // page.
        ReleaseDriver();

        base.OnWillUnload();
    }

    void UpdateLatency()
    {
        // Set before Clear and the selections below so the latency combo's handler does not call
        // SetSampleRate for these programmatic changes.
        _internalLatencyChange = true;
        try
        {
            // The list is cleared first even without a driver, so it never shows rates from a
            // previous device.
            _comboLatency.Items.Clear();

            // Check device initialized
            if (_portAudio == null)
            {
                _comboLatency.Enabled = false;
                return;
            }
            // In shared mode the rate is not user-selectable, so the list is shown but disabled.
            _comboLatency.Enabled = !_portAudio.IsSharedMode();

            // Build the list
            _comboLatency.Items.AddRange(_portAudio.GetIds());

            // Store setting
            _comboLatency.SelectedItem = _portAudio.IsSharedMode() ? _portAudio.GetMaximum() : _portAudio.GetSampleRate();

            // If its not a valid name
            if (_comboLatency.SelectedIndex < 0)
            {
                // If the preferred value is not in the list, 44100 is tried, then 48000, then the
                // first entry; for example a list of 96000 and 192000 ends on 96000.
                _comboLatency.SelectedItem = 44100;
            }

            if (_comboLatency.SelectedIndex < 0)
            {
                _comboLatency.SelectedItem = 48000;
            }

            if (_comboLatency.SelectedIndex < 0)
            {
                _comboLatency.SelectedIndex = 0;
            }
        }
        finally
        {
            // The finally block clears the flag on the early return for a missing driver too, and
            // always refreshes the latency text.
            _internalLatencyChange = false;

            // Should really do this in a separate handler when latency changed, but keep it simple
            // and do it here
            UpdateActualLatencyText();
        }
    }

    void UpdateBufferingCount()
    {
        // Same guard as UpdateLatency, here for the buffering combo's SetBufferSize handler.
        _internalLatencyChange = true;
        try
        {
            _comboBufferingCount.Items.Clear();

            // Check device initialized
            if (_portAudio == null)
            {
                _comboBufferingCount.Enabled = false;
                return;
            }
            _comboBufferingCount.Enabled = true;

            // Build the list
            _comboBufferingCount.Items.AddRange(_portAudio.FetchIds());

            // Store setting
            _comboBufferingCount.SelectedItem = _portAudio.GetBufferSize();

            // If its not a valid name
            if (_comboBufferingCount.SelectedIndex < 0)
            {
                _comboBufferingCount.SelectedItem = 256;
            }

            // Last resort
            if (_comboBufferingCount.SelectedIndex < 0)
            {
                _comboBufferingCount.SelectedIndex = 0;
            }
        }
        finally
        {
            _internalLatencyChange = false;

            // Should really do this in a separate handler when latency changed, but keep it simple
            // and do it here
            UpdateActualLatencyText();
        }
    }

    void UpdateActualLatencyText()
    {
        // Both lists need a selection and a rate above zero, so there is no division by zero and
        // the -1 entry shown as no limit gives the dash.
        if (_comboBufferingCount.SelectedIndex >= 0 &&
            _comboLatency.SelectedIndex >= 0 && 
            _comboLatency.SelectedItem > 0)
        {
            // Buffer size in samples over rate, in milliseconds: for example 256 * 1000.0 / 48000
            // gives about 5.33 ms.
            double latencyMs = _comboBufferingCount.SelectedItem * 1000.0 / _comboLatency.SelectedItem;
            _txtActualLatency.Text = string.Format(Localizer.Translate("General.ActualLatencyMs", null), latencyMs);
        }
        else
        {
            _txtActualLatency.Text = "Global.Dash";
        }
    }

    void OnSelectDevice(MenuItem obj)
    {
        // Each device menu item carries its DeviceInfo in Tag, as set in OnDidLoad.
        var device = (DeviceInfo)obj.Tag;
        _selectedDevice = device;
        // Reopens the driver for the new device and rebuilds the controls before the caption and
        // check marks change.
        RefreshMenu();
        _btnSetup.Text = _selectedDevice.GetDisplayName();

        foreach (var i in _menu.Items.OfType<MenuItem>())
        {
            // OfType skips the separators; the mark is compared by reference with the Tag object,
            // so exactly the clicked item ends up checked.
            i.Checked = i.Tag == _selectedDevice;
        }

        // The list page is reloaded so it reflects the newly selected device.
        GetListOptionsPage().LoadPage();
    }

    ListOptionsPage GetListOptionsPage()
    {
        // Single throws unless the dialog holds exactly one ListOptionsPage.
        return OptionsDialog.Pages.OfType<ListOptionsPage>().Single();
    }

    void RefreshMenu()
    {
        // Reopening happens before the refresh, so the controls read from the new driver or go
        // disabled if it failed to open.
        InitializeAudioSystem();
        OnAudioDeviceChanged();
    }

    void UpdateControlStates()
    {
        // Each state checks for a null driver, so a device that failed to open leaves these
        // controls disabled or unchecked and the popout button hidden.
        _btnStop.Enabled = _portAudio != null && _portAudio.HasSettingsDialog();
        _checkSharedMode.Enabled = _portAudio != null && _portAudio.CanWasapiSharedMode();
        _checkSharedMode.Checked = _portAudio != null && _portAudio.IsSharedMode();
        _btnPopout.Visible = _portAudio != null && _portAudio.GetDeviceGroup() != null;

        // Rebuilds both lists from the driver; each rebuild also refreshes the latency text.
        UpdateLatency();
        UpdateBufferingCount();
        UpdateActualLatencyText();
    }

    void OnAudioDeviceChanged()
    {
        UpdateControlStates();
        // The list page is refreshed on each device change, from the driver's handler or from
        // RefreshMenu.
        OptionsDialog.Pages.OfType<ListOptionsPage>().Single().RefreshItems();
    }

    public override void OnWillDisappear()
    {
        // Restart audio system so we catch changes to ASIO/WASAPI settings
        base.OnWillDisappear();
        // Only after the device's settings dialog was requested is the driver reopened, so changes
        // made there are read back.
        if (_returnFromAudioSetup)
        {
            RefreshMenu();
            // Cleared so later disappearances do not reopen the driver again.
            _returnFromAudioSetup = false;
        }
    }

    public override void ApplyChanges()
    {
        var settings = AppHost.GetInstance();
        // The device choice is stored even when no driver could be opened.
        settings.SetAudioDriver(GetSelectedDevice());

        // Buffer size, rate and shared mode are stored only with an open driver, since the combos
        // are filled only from one.
        if (_portAudio != null)
        {
            settings.SetAudioDriverSettings(GetSelectedDevice(), new AudioSettings()
            {
                BufferSize = _comboBufferingCount.SelectedItem,
                SampleRate = _comboLatency.SelectedItem,
                SharedMode = _checkSharedMode.Checked,
            });

            // The warning appears once: the bit is tested first and set after the message, so
            // later applies skip it.
            if (GetSelectedDevice().GetDeviceType() == AudioBackendKind.WASAPIOut &&
                (AppHost.GetInstance().ShownUserWarnings & UserWarnings.WasapiIsInputOnly) != UserWarnings.WasapiIsInputOnly)
            {
                MessageBox.Warning(Localizer.Translate(StringDecoder.GetString(1409947689), null));
                AppHost.GetInstance().ShownUserWarnings |= UserWarnings.WasapiIsInputOnly;
            }
        }

        settings.SetThreadPoolSize(_comboChannelCount.SelectedItem);
        settings.SetThreadAffinityMode(_comboAffinityMode.SelectedItem);
        // Stored as the list index cast to SrcQuality, matching how OnDidLoad selects it.
        settings.SetSrcQuality((SrcQuality)_comboSrcQual.SelectedIndex);
        settings.SetEnableAudioLimiter(_checkFadeOutStop.Checked);
        settings.SetDoublePrecisionAudio(_checkAutoResample.Checked);
        // The default entry has a null Name, so choosing it, or having no selection, passes null.
        settings.SetPowerPlan(_comboDevices.SelectedItem?.Name);
        // The step field is read as a whole percent and checked against the range 1 to 99 before
        // it is stored.
        float stepPerc = _tbVolumeCtrlStep.GetValue<int>(Localizer.Translate("General.VolumeStepValidationDesc", null));
        _tbVolumeCtrlStep.Validate(stepPerc>=1 && stepPerc<=99, Localizer.Translate("General.VolumeStepValidation", null));
        // Stored as a fraction: for example 5 becomes 5 / 100 = 0.05, the form OnDidLoad turns
        // back into a percent.
        settings.SetAudioLimiterThreshold(stepPerc / 100);
    }

    public override View CreateLayout()
    {
        // The count of set bits is captured for the thread count labels, matching the list
        // OnDidLoad builds.
        ulong affinityMask=NativeProxy.GetAvailableMask();
        int channelCount = BitOperations.PopCount(affinityMask);

        return new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            Spacing = 5,

            InitSubViews = new View[]
            {
                new OffsetLabel(Localizer.Translate("General.Devices", null)),

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    InitSubViews = new View[]{
                        new Label(Localizer.Translate("General.OutputDevice", null)) { Width = 120 },
                        _btnSetup = new Button(Localizer.Translate("General.SelectDevice", null)) { HasDropArrow = true, Width = 385, },
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    Gone=OptionsDialog.WizardMode,
                    InitSubViews = new View[]{
                        new View() { Width = 120 },
                        _btnStop = new Button(Localizer.Translate("General.StopAudio", null)) { Width=190, Click=()=>{
                            // This button is enabled only when the driver has its own settings
                            // dialog; the flag makes OnWillDisappear reopen the driver afterwards.
                            if (_portAudio != null && _portAudio.HasSettingsDialog())
                            {
                                _portAudio.SetParentWindow(IntPtr.Zero);
                                _returnFromAudioSetup = true;
                            }
                        }},
                        _btnPopout = new Button("General.PopoutUI") { ThemeClass="btn-with-img btn-popout", Click=()=>{
                            // The button is visible only when GetDeviceGroup is non-null, as set
                            // in UpdateControlStates.
                            Platform.OpenURL(_portAudio.GetDeviceGroup());
                        }, Visible=false },
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    MarginTop = 5,
                    InitSubViews = new View[]{
                        new Label(Localizer.Translate("General.Latency", null)){Width=120},
                        _comboLatency = new ComboBox<int>() {
                            Width=190, 
                            SelectionChanged=()=>{
                                // Skips the rebuilds done by UpdateLatency, so only user choices
                                // reach the driver.
                                if (_internalLatencyChange)
                                    return;

                                if (_portAudio!=null)
                                {
                                    // The chosen value goes to the driver as its sample rate, and
                                    // the buffering list is rebuilt from the driver afterwards.
                                    _portAudio.SetSampleRate(_comboLatency.SelectedItem);
                                    UpdateBufferingCount();
                                }

                                UpdateActualLatencyText();
                            },
                            FormatItem = (a) => {
                                // The value -1 is shown as a no-limit entry; every other value
                                // goes through the translated item format.
                                if (a == -1)
                                    return Localizer.Translate("General.NoLimit", null);
                                else
                                    return string.Format(Localizer.Translate("General.AAAItems", null), a);
                            }},
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    InitSubViews = new View[]{
                        new Label(Localizer.Translate("General.Buffering", null)){Width=120},
                        _comboBufferingCount = new ComboBox<int>() {
                            Width=190, 
                            SelectionChanged=()=>{
                                // Skips the rebuilds done by UpdateBufferingCount, so only user
                                // choices set the buffer size.
                                if (_internalLatencyChange)
                                    return;

                                if (_portAudio!=null)
                                {
                                    _portAudio.SetBufferSize(_comboBufferingCount.SelectedItem);
                                }

                                UpdateActualLatencyText();
                            }},
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    MarginTop = 5,
                    InitSubViews = new View[]{
                        new View() { Width = 120 },
                        new LinearLayout(Orientation.Vertical) {
                            InitSubViews = new View[] {
                                _checkSharedMode = new CheckBox(Localizer.Translate("General.WasapiSharedMode", null)) { Click = ()=>{
                                    // The checkbox is enabled only while a driver is open (see
                                    // UpdateControlStates), and this handler uses _portAudio
                                    // directly.
                                    _portAudio.SetSharedMode(_checkSharedMode.Checked);
                                    _comboLatency.Enabled = !_checkSharedMode.Checked;
                                    // Uses the same rule as UpdateLatency: the maximum in shared
                                    // mode, otherwise the current sample rate.
                                    _comboLatency.SelectedItem = _portAudio.IsSharedMode() ? _portAudio.GetMaximum() : _portAudio.GetSampleRate();
                                },},
                            }
                        },
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    InitSubViews = new View[]{
                        new TextView(Localizer.Translate("General.ApproxLatency", null)) { Width = 120 },
                        _txtActualLatency = new TextView(StringDecoder.GetString(1409948253)) { Width = 190 },
                    }
                },

                new LinearLayout(Orientation.Vertical)
                {
                    Spacing = 5,
                    Gone=OptionsDialog.WizardMode,
                    InitSubViews = new View[]
                    {
                        new OffsetLabel(Localizer.Translate("GuiKit.LayoutDump.General", null)),

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Gravity = Gravity.CenterV,
                            Height = AutoSize.WrapContent,
                            Spacing = 5,
                            InitSubViews = new View[]{
                                new Label(Localizer.Translate("General.MaxSimultaneousOutputs", null)){Width=220},
                                _comboChannelCount = new ComboBox<int>() {
                                    Width=200,
                                    FormatItem = (a) => {
                                        // Entry 0 shows a translated label built with the count of
                                        // available bits, entry 1 another translated label, and
                                        // larger counts their number.
                                        if (a == 0)
                                            return string.Format(Localizer.Translate(StringDecoder.GetString(1409948057), null), channelCount);
                                        if (a == 1)
                                            return Localizer.Translate(StringDecoder.GetString(1409948083), null);
                                        return a.ToString();
                                    }},
                            }
                        },

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Gravity = Gravity.CenterV,
                            Height = AutoSize.WrapContent,
                            Spacing = 5,
                            InitSubViews = new View[] {
                                new Label(Localizer.Translate("General.ThreadAffinity", null)) { Width=220},
                                _comboAffinityMode = new ComboBox<ThreadAffinityMode>() {
                                    Width=200,
                                    FormatItem=a=>{
                                        switch (a)
                                        {
                                            case ThreadAffinityMode.Disabled:
                                                return Localizer.Translate("General.Disabled", null);
                                            case ThreadAffinityMode.Preferred:
                                                return Localizer.Translate("General.Preferred", null);
                                            case ThreadAffinityMode.Force:
                                                return Localizer.Translate("General.Force", null);
                                        }
                                        // Only the three modes loaded below have translated names;
                                        // any other value gets this fixed text.
                                        return "General.Error";
                                    },
                                    LoadItems = new[] {
                                        ThreadAffinityMode.Disabled,
                                        ThreadAffinityMode.Preferred,
                                        ThreadAffinityMode.Force,
                                    }
                                },
                            }
                        },

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Gone=!AppEnvironment.IsFormatEnabled(FeatureFlag.SampleRateConversion),
                            Gravity = Gravity.CenterV,
                            Height = AutoSize.WrapContent,
                            Spacing = 5,
                            InitSubViews = new View[] {
                                new Label(Localizer.Translate("General.SrcQuality", null)) { Width=220},
                                _comboSrcQual = new ComboBox<string>() {
                                    Width=200,
                                    LoadItems = new[] {
                                        Localizer.Translate("General.Quality.HighQuality", null),
                                        Localizer.Translate("General.Quality.Medium", null),
                                        Localizer.Translate("General.Quality.Low", null),
                                    }
                                },
                            }
                        },

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Gravity = Gravity.CenterV,
                            Height = AutoSize.WrapContent,
                            Spacing = 5,
                            InitSubViews = new View[] {
                                new Label(Localizer.Translate(StringDecoder.GetString(1409948403), null)) { Width=220},
                                _comboDevices = new ComboBox<DeviceItem>() {
                                    Width=200,
                                    FormatItem = a => a.GetDisplayName(),
                                    LoadItems = BuildDeviceItems(),
                                },
                            }
                        },

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Gravity = Gravity.CenterV,
                            Height = AutoSize.WrapContent,
                            Spacing = 5,
                            InitSubViews = new View[] {
                                _checkFadeOutStop = new CheckBox(Localizer.Translate("General.FadeOutStop", null)) {
                                    Width = 220,
                                },
                                _tbVolumeCtrlStep = new TextField() {
                                    Margins = new EdgeInsets(0),
                                    Width=80,
                                    HasSpinner = true,
                                    SpinnerFunction = TextField.CreateSpinnerFunction(1, 80, 1, 99),
                                },
                                new TextView("ValueDisplay.PercentSymbol")
                            }
                        },

                        new LinearLayout(Orientation.Vertical)
                        {
                            Gone=!AppEnvironment.IsFormatEnabled(FeatureFlag.AutoResample),
                            Height=AutoSize.WrapContent,
                            Spacing=4,
                            InitSubViews = new View[] {
                                _checkAutoResample = new CheckBox(Localizer.Translate("General.AutoResampleExternalSongs", null))
                            }
                        },
                    }
                },

                new AutoSizedTextView(Localizer.Translate("General.Hints", null)) { Gone = !OptionsDialog.WizardMode },
            }
        };
    }

    IEnumerable<DeviceItem> BuildDeviceItems()
    {
        // Scheme names are sorted so the list order does not depend on the order they are reported
        // in.
        var names = PowerSchemeNative.GetSchemeNames().OrderBy(x => x);

        string preferredName = PowerSchemeNative.GetActiveSchemeName();
        // An empty active name is treated as none, so the leading null entry becomes the selected
        // one.
        if (string.IsNullOrEmpty(preferredName))
        {
            preferredName = null;
        }

        // A null name is put first as the default entry; for example with no active scheme, x ==
        // preferredName is true only for that entry.
        var items = Enumerable.Repeat<string>(null, 1).Concat(names).Select(x => new DeviceItem()
        {
            Name = x,
            IsBuiltIn = true,
            IsSelected = x == preferredName,
        }).ToList();

        // Active scheme not in the list, add it after the default entry
        if (!items.Any(x => x.IsSelected) && !string.IsNullOrEmpty(preferredName))
        {
            // Index 1 puts the active scheme right after the default entry; IsBuiltIn false makes
            // its display name carry the suffix.
            items.Insert(1, new DeviceItem()
            {
                Name = preferredName,
                IsBuiltIn = false,
                IsSelected = true,
            });
        }

        return items;
    }

    sealed class DeviceItem
    {
        /// <summary>
        /// Null stands for the default entry, which displays a translated label in place of a name.
        /// </summary>
        public string Name;
        public bool IsBuiltIn;
        /// <summary>
        /// Read once by OnDidLoad to choose the initial selection.
        /// </summary>
        public bool IsSelected;

        public string GetDisplayName()
        {
            // The default entry has no name of its own, so it shows the translated label.
            if (Name == null)
            {
                return Localizer.Translate(StringDecoder.GetString(1410012341), null);
            }

            if (IsBuiltIn)
            {
                return Name;
            }

            // Entries that are not built in show their name with a fixed suffix added.
            return Name + StringDecoder.GetString(1409948118);
        }
    }
}
