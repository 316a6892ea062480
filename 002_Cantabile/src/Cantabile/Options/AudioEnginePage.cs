/*
 * Lets the user pick an audio driver and set engine options. The page keeps a live driver object
 * for the selected driver so that the sample rate and buffer size lists come from what that driver
 * reports. Picking an entry in the driver popup menu disposes that driver and creates a new one,
 * refreshes the controls and tells the audio ports page. Sample rate and buffer size edits go to
 * the live driver at once, but environment settings are written only in ApplyChanges. OnDidLoad
 * fills the controls that CreateLayout builds, and the _populating flag mutes their selection
 * handlers while lists are refilled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;
using DarkView;
using Cantabile.Core;

namespace Cantabile.Options
{
    class AudioEnginePage : OptionsPage
    {
        public AudioEnginePage()
            : base(Translation.T("Audio Engine"))
        {
        }

        /// <summary>
        /// Falls back to the environment's saved driver spec until a menu entry matches it in
        /// OnDidLoad or the user picks one, so it can still be null when the environment has no
        /// driver set.
        /// </summary>
        public AudioDriverSpec SelectedAudioDriver
        {
            get
            {
                if (_selectedAudioDriver == null)
                    return CantabileApp.Instance.Environment.AudioDriverSpec;
                else
                    return _selectedAudioDriver;
            }
        }

        /// <summary>
        /// Holds the spec whose last creation attempt threw, and is cleared only after a later
        /// creation succeeds.
        /// </summary>
        public AudioDriverSpec FailedAudioDriverSpec
        {
            get { return _failedAudioDriverSpec; }
        }

        /// <summary>
        /// Creates the driver lazily, so callers get the same instance until it is disposed. If the
        /// selected spec has already failed, CreateDriver returns without building a driver, and
        /// this returns null.
        /// </summary>
        public AudioDriver GetAudioDriver()
        {
            // Driver selected?
            if (SelectedAudioDriver == null)
                return null;

            // Create the driver if necessary
            if (_driver == null)
            {
                CreateDriver();
            }

            // Done!
            return _driver;
        }

        /// <summary>
        /// Unsubscribes before disposing so that the page gets no capability notifications from a
        /// disposed driver, and nulls the field so GetAudioDriver and CreateDriver know to build a
        /// new one.
        /// </summary>
        public void DisposeDriver()
        {
            if (_driver != null)
            {
                _driver.CapsChanged -= OnDriverCapsChanged;
                _driver.Dispose();
                _driver = null;
            }
        }

        /// <summary>
        /// Disposes first on every call, so _driver ends up null whenever the selection is empty,
        /// matches the remembered failure or fails to create. A spec equal to
        /// _failedAudioDriverSpec is skipped, so repeated calls do not retry a driver that just
        /// threw.
        /// </summary>
        void CreateDriver()
        {
            // Dispose the current driver
            DisposeDriver();

            // Nothing selected?
            if (SelectedAudioDriver == null)
                return;

            // Does this driver match an already failed driver?
            if (SelectedAudioDriver == _failedAudioDriverSpec)
                return;

            // Create the driver
            try
            {
                // When creation throws, the exception is logged rather than rethrown, so the page
                // stays usable with no driver and the driver-dependent controls disabled.
                _driver = CantabileApp.Instance.Environment.CreateAudioDriver(SelectedAudioDriver);
            }
            catch (Exception x)
            {
                Log.Exception("Error creating audio driver", x);
                // Remembers the failed spec so later calls to GetAudioDriver or CreateDriver with
                // the same selection return at once instead of trying again.
                _failedAudioDriverSpec = SelectedAudioDriver;
                return;
            }

            // Cleare the failed audio driver
            _failedAudioDriverSpec = null;

            // Get notified for capabilities updates
            _driver.CapsChanged += OnDriverCapsChanged;
        }

        /// <summary>
        /// Works in a fixed order: it selects the power plan, builds the driver menu (which also
        /// sets _selectedAudioDriver), creates the driver, copies environment values into the
        /// controls and then refreshes the driver-dependent controls. Each step uses control fields
        /// that CreateLayout assigns.
        /// </summary>
        public override void OnDidLoad()
        {
            base.OnDidLoad();

            // Select the power plan
            _powerPlan.SelectedItem = _powerPlan.Items.Where(x => x.Selected).FirstOrDefault();

            // Build menu of all available drivers
            AudioDriverType priorType = AudioDriverType.None;
            // A separator is added whenever the driver type differs from the previous entry.
            // Because priorType starts at None, one also comes before the first entry unless its
            // type is None. For example, types ASIO, ASIO, WASAPI give separator, ASIO, ASIO,
            // separator, WASAPI.
            var menu = _driverMenu = new Menu();
            foreach (var spec in CantabileApp.Instance.Environment.AudioDrivers)
            {
                if (spec.Type != priorType)
                {
                    menu.Items.Add(new MenuSeparator());
                }

                MenuItem mi = new MenuItem(spec.DisplayName);
                mi.Tag = spec;
                // Every spec that matches the environment's spec is checked. If more than one
                // matches, the last match sets the button text and _selectedAudioDriver.
                mi.Checked = spec.DoesMatch(CantabileApp.Instance.Environment.AudioDriverSpec);
                mi.Clicked = onDriverSelected;

                if (mi.Checked)
                {
                    _driverButton.Text = spec.DisplayName;
                    _selectedAudioDriver = spec;
                }

                menu.Items.Add(mi);

                priorType = spec.Type;
            }
            // The menu is also kept in _driverMenu so that onDriverSelected can move the check
            // mark later.
            _driverButton.PopupMenu = menu;

            // Create driver
            CreateDriver();

            // Initialize UI
            for (int i = 0; i <= CoreEngine.NumberOfVirtualProcessors; i++)
            {
                // The list runs from 0 to the virtual processor count inclusive, and 0 is shown as
                // Automatic. For example, 8 virtual processors give 9 entries, 0 through 8.
                _threadCount.Items.Add(i);
            }
            _threadCount.SelectedItem = CantabileApp.Instance.Environment.ThreadPoolSize;
            // The enum is cast straight to an index, so the list order set in CreateLayout
            // (Compatible, Aggressive) must match the enum's values. The same holds for the SRC
            // quality list below (Fast, Good, High).
            _multiCoreMode.SelectedIndex = (int)CantabileApp.Instance.Environment.MultiProcessorMode;
            _threadAffinityMode.SelectedItem= CantabileApp.Instance.Environment.ThreadAffinityMode;
            _pagingThreadMode.SelectedItem = CantabileApp.Instance.Environment.PagingThreadMode;
            _srcQuality.SelectedIndex = (int)CantabileApp.Instance.Environment.SampleRateConversionQuality;
            _enableOutputLimiter.Checked = CantabileApp.Instance.Environment.EnableAudioLimiter;
            // The threshold is stored as a fraction and shown as a whole percentage, rounded by
            // adding 0.5 before truncating. For example, 0.876 becomes 87.6, then 88.1, then 88.
            _outputLimiterThreshold.Text = string.Format("{0}", (int)(CantabileApp.Instance.Environment.AudioLimiterThreshold * 100.0f + 0.5f));
            _doublePrecisionAudio.Checked = CantabileApp.Instance.Environment.DoublePrecisionAudio;
            // Any BufferCount above zero counts as double buffered. ApplyChanges writes back only
            // 1 or 0.
            _doubleBuffered.Checked = CantabileApp.Instance.Environment.BufferCount > 0;

            // Update display
            UpdateDisplay();
        }

        /// <summary>
        /// Releases the live driver before the base class unloads the page. GetAudioDriver would
        /// create a new one if it were called again.
        /// </summary>
        public override void OnWillUnload()
        {
            DisposeDriver();
            base.OnWillUnload();
        }

        /// <summary>
        /// Sets _populating around the refill so that the combo's SelectionChanged handler does not
        /// send the driver a new requested rate or rebuild the buffer list. The finally block
        /// clears the flag and recalculates latency even on the early return taken when there is no
        /// driver.
        /// </summary>
        void PopulateSampleRates()
        {
            _populating = true;
            try
            {
                // Clear existing
                _sampleRate.Items.Clear();

                // No driver selected?
                // (all the items are auto-disabled)
                if (_driver == null)
                {
                    // With no driver the list stays empty and disabled, and UpdateLatency then
                    // shows "-" because nothing is selected.
                    _sampleRate.Enabled = false;
                    return;
                }

                // Enable the sample rate selection whenever possible
                _sampleRate.Enabled = !_driver.SharedMode;

                // Populate sample rates
                _sampleRate.Items.AddRange(_driver.SampleRates);

                // In shared mode the driver's actual rate is shown, otherwise the requested rate.
                // If that rate is not in the list, it tries 44100, then 48000, then the first
                // entry.
                _sampleRate.SelectedItem = _driver.SharedMode ? _driver.ActualSampleRate : _driver.RequestedSampleRate;
                if (_sampleRate.SelectedIndex < 0)
                    _sampleRate.SelectedItem = 44100;
                if (_sampleRate.SelectedIndex < 0)
                    _sampleRate.SelectedItem = 48000;
                if (_sampleRate.SelectedIndex < 0)
                    _sampleRate.SelectedIndex = 0;
            }
            finally
            {
                _populating = false;
                UpdateLatency();
            }
        }

        /// <summary>
        /// Works like PopulateSampleRates: it mutes the handler, fills the list from the driver and
        /// recalculates latency in finally. It also runs after every sample rate change because the
        /// driver's buffer sizes are read again.
        /// </summary>
        void PopulateBufferSizes()
        {
            _populating = true;
            try
            {
                _bufferSize.Items.Clear();
                if (_driver == null)
                {
                    _bufferSize.Enabled = false;
                    return;
                }
                _bufferSize.Enabled = true;
                _bufferSize.Items.AddRange(_driver.BufferSizes);

                // Selection falls back from the driver's requested size to 256 and then to the
                // first entry when the earlier value is not offered.
                _bufferSize.SelectedItem = _driver.RequestedBufferSize;
                if (_bufferSize.SelectedIndex < 0)
                    _bufferSize.SelectedItem = 256;
                if (_bufferSize.SelectedIndex < 0)
                    _bufferSize.SelectedIndex = 0;
            }
            finally
            {
                _populating = false;
                UpdateLatency();
            }
        }

        /// <summary>
        /// Shows the buffer time in milliseconds as buffer size × (2 if double buffered) × 1000 /
        /// sample rate. For example, 256 at 44100 Hz gives 5.80ms, and 11.61ms when double
        /// buffered.
        /// </summary>
        void UpdateLatency()
        {
            // The check for a rate above zero avoids dividing by zero and excludes the -1 entry,
            // which is formatted as "Shared Mode".
            if (_bufferSize.SelectedIndex >= 0 && _sampleRate.SelectedIndex >= 0 && _sampleRate.SelectedItem > 0)
            {
                double latency = _bufferSize.SelectedItem * (_doubleBuffered.Checked ? 2 : 1) * 1000.0 / _sampleRate.SelectedItem;
                _latency.Text = string.Format(Translation.T("{0:N2}ms"), latency);
            }
            else
            {
                _latency.Text = "-";
            }
        }

        /// <summary>
        /// Handles a click on a menu entry. It stores the chosen spec, rebuilds the driver (which
        /// refreshes the controls and notifies the ports page), updates the button and check marks,
        /// and then asks the ports page to create default assignments for the new driver.
        /// </summary>
        void onDriverSelected(MenuItem mi)
        {
            // Get the driver name
            _selectedAudioDriver = (AudioDriverSpec)mi.Tag;

            // Reload the driver
            ReloadDriver();

            // Set driver button
            _driverButton.Text = _selectedAudioDriver.DisplayName;
            // Check marks are recomputed for every entry, so only entries equal to the new
            // selection stay checked. Separators are skipped by OfType.
            foreach (var item in _driverMenu.Items.OfType<MenuItem>())
            {
                item.Checked = ((AudioDriverSpec)item.Tag) == _selectedAudioDriver;
            }

            // Automagically populate the port assignments (if we can!)
            AudioPortsPage.CreateDefaultAssignments();
        }

        /// <summary>
        /// Single throws unless the options dialog has exactly one AudioPortsPage.
        /// </summary>
        AudioPortsPage AudioPortsPage
        {
            get { return OptionsDialog.Pages.OfType<AudioPortsPage>().Single(); }
        }

        /// <summary>
        /// CreateDriver itself does not touch the UI, so the capabilities-changed path is called
        /// directly to refresh the controls and inform the ports page about the new driver.
        /// </summary>
        void ReloadDriver()
        {
            CreateDriver();
            OnDriverCapsChanged();
        }

        /// <summary>
        /// Each driver-dependent control falls back to disabled, unchecked or hidden when there is
        /// no driver, and then both lists are rebuilt from the current driver.
        /// </summary>
        void UpdateDisplay()
        {
            _controlPanel.Enabled = _driver != null && _driver.HasControlPanel;
            _sharedMode.Enabled = _driver != null && _driver.HasSharedMode;
            _sharedMode.Checked = _driver != null && _driver.SharedMode;
            _notesLink.Visible = _driver != null && _driver.NotesUrl != null;
            PopulateSampleRates();
            PopulateBufferSizes();
            UpdateLatency();
        }

        /// <summary>
        /// Runs both from ReloadDriver and from the driver's CapsChanged event, which CreateDriver
        /// subscribes to. Capability changes reported by the driver therefore rebuild the lists and
        /// reach the audio ports page.
        /// </summary>
        void OnDriverCapsChanged()
        {
            // Update the display
            UpdateDisplay();

            // Notify the routing page
            OptionsDialog.Pages.OfType<AudioPortsPage>().Single().OnAudioDriverChanged();
        }

        /// <summary>
        /// Once the driver's own control panel has been opened, the driver is recreated when the
        /// page is left so that the page reads the driver again after any changes made there. The
        /// flag is then reset so later departures do not reload.
        /// </summary>
        public override void OnWillDisappear()
        {
            base.OnWillDisappear();

            if (_controlPanelWasShown)
            {
                ReloadDriver();
                _controlPanelWasShown = false;
            }
        }

        /// <summary>
        /// The paging prompt runs before anything is saved, so that declining it resets the combo
        /// before its value is written to the environment further down.
        /// </summary>
        public override void ApplyChanges()
        {
            var env = CantabileApp.Instance.Environment;

            // Validate paging thread setup
            if (env.PagingThreadMode != _pagingThreadMode.SelectedItem && _pagingThreadMode.SelectedItem != PagingThreadMode.Disabled)
            {
                // The prompt appears only when the paging mode is changed to something other than
                // Disabled. Answering no switches the selection back to Disabled.
                if (!MessageBox.PromptYesNo(Translation.T("You've selected to enable memory paging prevention.\n\nYou should only use this option if you're having trouble with excessive memory page faults.  This option also conflicts with Windows 10 and will result in excessive CPU load on that platform.\n\nAre you sure you want to enable this option?")))
                {
                    _pagingThreadMode.SelectedItem = PagingThreadMode.Disabled;
                }
            }


            // Save settings
            env.AudioDriverSpec = SelectedAudioDriver;
            // The driver spec is saved even when it is null, but per-driver buffer, rate and
            // shared-mode settings are saved only when a live driver exists to have supplied those
            // lists.
            if (_driver != null)
            {
                env.SetDriverSettings(SelectedAudioDriver, new AudioDriverSettings()
                {
                    BufferSize = _bufferSize.SelectedItem,
                    SampleRate = _sampleRate.SelectedItem,
                    SharedMode = _sharedMode.Checked,
                });

                // The WASAPI warning is shown once. Setting the flag afterwards stops it from
                // appearing on later applies.
                if (SelectedAudioDriver.Type == AudioDriverType.Wasapi && !CantabileApp.Instance.ShownUserWarnings.HasFlag(UserWarnings.WasapiEngine))
                {
                    MessageBox.Warning(Translation.T("You've selected to use a WASAPI audio driver. Cantabile only supports audio output via WASAPI. For audio input support please select an ASIO driver.\n\nThis warning won't be shown again."));
                    CantabileApp.Instance.ShownUserWarnings |= UserWarnings.WasapiEngine;
                }
            }

            env.ThreadPoolSize = _threadCount.SelectedItem;
            env.MultiProcessorMode = (MultiProcessorMode)_multiCoreMode.SelectedIndex;
            env.ThreadAffinityMode = _threadAffinityMode.SelectedItem;
            env.PagingThreadMode = _pagingThreadMode.SelectedItem;
            env.SampleRateConversionQuality = (SrcQuality)_srcQuality.SelectedIndex;

            env.EnableAudioLimiter = _enableOutputLimiter.Checked;
            env.DoublePrecisionAudio = _doublePrecisionAudio.Checked;
            env.BufferCount = _doubleBuffered.Checked ? 1 : 0;
            env.PowerPlan = _powerPlan.SelectedItem?.Name;

            // The percentage entered is checked against the same 1 to 99 range as the spinner,
            // then converted back to a fraction. For example, 80 becomes 0.8.
            int value = _outputLimiterThreshold.GetValue<int>(Translation.T("audio limiter threshold"));
            _outputLimiterThreshold.Validate(value >= 1 && value <= 99, Translation.T("Please enter a value between 1 and 99 for the output limiter threshold"));
            env.AudioLimiterThreshold = (value / 100.0f);
        }

        /// <summary>
        /// Builds the whole control tree and assigns each control field inline, so every method
        /// that reads those fields needs this to have run first. Driver-related handlers are wired
        /// here; the audio engine section and the control panel row are hidden in wizard mode.
        /// </summary>
        public override View CreateLayout()
        {
            var fullLayout = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                Spacing = 5,

                new OutsetTitleLabel(Translation.T("Audio Driver")),

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = Layout.WrapContent,
                    Spacing = 5,
                    new Label(Translation.T("Audio Driver:")) { Width = LabelWidth },
                    (_driverButton = new Button(Translation.T("(no audio driver selected)")) { HasDropArrow = true, Width = DoubleColumnWidth }),
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = Layout.WrapContent,
                    Spacing = 5,
                    Gone = OptionsDialog.WizardMode,
                    new View() { Width = LabelWidth },
                    (_controlPanel = new Button(Translation.T("Control Panel"))
                    {
                        Width = ColumnWidth,
                        Click = () =>
                        {
                            // The button does nothing without a driver. A driver with its own
                            // control panel opens that panel. Otherwise, if the driver's config
                            // data is a MultiDriverConfig, a modal dialog edits it.
                            if (_driver != null)
                            {
                                if (_driver.HasControlPanel)
                                {
                                    _driver.ShowControlPanel(IntPtr.Zero);
                                    // Marks that the panel was opened so OnWillDisappear rebuilds
                                    // the driver when the page is left.
                                    _controlPanelWasShown = true;
                                }
                                else if (CantabileApp.Instance.Environment.GetAudioDriverConfigData(SelectedAudioDriver) is Drivers.MultiDriverConfig mc)
                                {
                                    var dlg = new MultiDriverConfigDialog(mc);
                                    dlg.DoModal();
                                }
                            }
                        }
                    }),

                    (_notesLink = new Button("Notes about this driver")
                    {
                        ThemeClass = "Hyperlink",
                        Click = () => Platform.OpenURL(_driver.NotesUrl),
                        Visible = false,
                    }),
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = Layout.WrapContent,
                    Spacing = 5,
                    MarginTop = 5,
                    new Label(Translation.T("&Sample Rate:")) { Width = LabelWidth},
                    (_sampleRate = new ComboBox<int>() 
                    { 
                        Width = ColumnWidth, 
                        SelectionChanged = () => 
                        {
                            // Skipped while lists are being refilled. A user change sets the
                            // driver's requested rate and then rebuilds the buffer list, because
                            // the driver's buffer sizes are read again after the rate changes.
                            if (!_populating)
                            {
                                if (_driver != null)
                                {
                                    _driver.RequestedSampleRate = _sampleRate.SelectedItem;
                                    PopulateBufferSizes();
                                }
                                UpdateLatency();
                            }
                        },
                        FormatItem = rate => rate == -1 ? Translation.T("Shared Mode") : string.Format(Translation.T("{0:#,##0}Hz"), rate),
                    }),
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = Layout.WrapContent,
                    Spacing = 5,
                    new Label(Translation.T("&Buffer Size:")) { Width = LabelWidth },
                    (_bufferSize = new ComboBox<int>() 
                    { 
                        Width = ColumnWidth, 
                        SelectionChanged = () => 
                        {
                            // Skipped while the list is being refilled. Otherwise the chosen size
                            // goes straight to the live driver, and the displayed latency follows.
                            if (!_populating)
                            {
                                if (_driver != null)
                                {
                                    _driver.RequestedBufferSize = _bufferSize.SelectedItem;
                                }
                                UpdateLatency();
                            }
                        } 
                    }),
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = Layout.WrapContent,
                    Spacing = 5,
                    MarginTop = 5,
                    new View() { Width = LabelWidth },
                    new LinearLayout(Orientation.Vertical)
                    {
                        (_sharedMode = new CheckBox(Translation.T("Shared Mode (allows other programs to use same sound card)"))
                        { 
                            Click = () =>
                            {
                                // Uses _driver without a null check and depends on UpdateDisplay
                                // enabling this checkbox only when a driver with shared mode
                                // exists. In shared mode the rate list is disabled and shows the
                                // driver's actual rate.
                                _driver.SharedMode = _sharedMode.Checked;
                                _sampleRate.Enabled = !_sharedMode.Checked;
                                _sampleRate.SelectedItem = _driver.SharedMode ? _driver.ActualSampleRate : _driver.RequestedSampleRate;
                            }
                        }),

                        (_doubleBuffered = new CheckBox(Translation.T("&Double Buffered Audio"))
                        { 
                            Click = () => UpdateLatency()
                        })
                    },
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterV,
                    Height = Layout.WrapContent,
                    Spacing = 5,
                    new TextView(Translation.T("Buffer Duration:")) { Width = LabelWidth },
                    (_latency = new TextView("1000ms") { Width = ColumnWidth }),
                },

                new LinearLayout(Orientation.Vertical)
                {
                    Spacing = 5,
                    Gone = OptionsDialog.WizardMode,

                    new OutsetTitleLabel(Translation.T("Audio Engine")),

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.CenterV,
                        Height = Layout.WrapContent,
                        Spacing = 5,
                        new Label(Translation.T("Number of Audio &Threads:")) { Width = BottomLabelWidth },
                        (_threadCount = new ComboBox<int>() 
                        { 
                            Width = ColumnWidth + 10,
                            FormatItem = x => x == 0 
                                            ? string.Format(Translation.T("Automatic ({0})"), CoreEngine.NumberOfProcessorCores) 
                                            : (x == 1 
                                                ? Translation.T("1 - disable multi-core support") 
                                                : (x == CoreEngine.NumberOfProcessorCores 
                                                    ? string.Format(Translation.T("{0} - system CPU core count"), x) 
                                                    : (x == CoreEngine.NumberOfVirtualProcessors 
                                                        ? string.Format(Translation.T("{0} - system virtual CPU count"), x) 
                                                        : x.ToString()
                                                        )
                                                    )
                                                ),
                        }),
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.CenterV,
                        Height = Layout.WrapContent,
                        Spacing = 5,
                        new Label(Translation.T("&Multi-processor Mode:")) { Width = BottomLabelWidth },
                        (_multiCoreMode = new ComboBox<string>() { Width = ColumnWidth + 10, LoadItems = new string[] 
                        { 
                            Translation.T("Compatible"), 
                            Translation.T("Aggressive") 
                        }}),
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.CenterV,
                        Height = Layout.WrapContent,
                        Spacing = 5,
                        new Label(Translation.T("Thread A&ffinity Mode:")) { Width = BottomLabelWidth },
                        (_threadAffinityMode = new ComboBox<ThreadAffinityMode>() { 
                            Width = ColumnWidth + 10, 
                            FormatItem = x => x switch
                            {
                                ThreadAffinityMode.Disabled => Translation.T("Disable (System Controlled)"),
                                ThreadAffinityMode.Preferred => Translation.T("Preferred"),
                                ThreadAffinityMode.Forced => Translation.T("Forced"),
                                _ => "NA"
                            },
                            LoadItems = new ThreadAffinityMode[]
                            {
                                ThreadAffinityMode.Disabled,
                                ThreadAffinityMode.Preferred,
                                ThreadAffinityMode.Forced
                            }}),
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.CenterV,
                        Height = Layout.WrapContent,
                        Spacing = 5,
                        new Label(Translation.T("&Prevent Memory Paging:")) { Width = BottomLabelWidth },
                        (_pagingThreadMode = new ComboBox<PagingThreadMode>() { 
                            Width = ColumnWidth + 10, 
                            FormatItem = x => x switch
                            {
                                PagingThreadMode.Normal => Translation.T("Normal"),
                                PagingThreadMode.Aggressive => Translation.T("Aggressive"),
                                _ => Translation.T("Disabled")
                            }, 
                            LoadItems = new PagingThreadMode[] 
                            { 
                                PagingThreadMode.Disabled, 
                                PagingThreadMode.Normal, 
                                PagingThreadMode.Aggressive 
                            }}),
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gone = !Edition.Has(Feature.Resampling),
                        Gravity = Gravity.CenterV,
                        Height = Layout.WrapContent,
                        Spacing = 5,
                        new Label(Translation.T("Sample Rate Conversion &Quality:")) { Width = BottomLabelWidth },
                        (_srcQuality = new ComboBox<string>() { Width = ColumnWidth + 10, LoadItems = new string[] 
                        { 
                            Translation.T("Fast"), 
                            Translation.T("Good"), 
                            Translation.T("High") 
                        }}),
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.CenterV,
                        Height = Layout.WrapContent,
                        Spacing = 5,
                        new Label(Translation.T("S&witch to Power Plan:")) { Width = BottomLabelWidth },
                        (_powerPlan = new ComboBox<PowerPlanEntry>()
                        { 
                            Width = ColumnWidth + 10, 
                            FormatItem = x => x.Format(), 
                            LoadItems = GetPowerPlans(),
                        }),
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.CenterV,
                        Height = Layout.WrapContent,
                        Spacing = 5,
                        (_enableOutputLimiter = new CheckBox(Translation.T("En&able Output Limiter, threshold:")) { Width = BottomLabelWidth }),
                        (_outputLimiterThreshold = new TextField() { Margins = new EdgeInsets(0), Width = 80, HasSpinner = true, SpinnerFunction = TextField.CreateSpinnerFunction(1, 80, 1, 99) }),
                        new TextView("%"),
                    },

                    new LinearLayout(Orientation.Vertical)
                    {
                        Gone = !Edition.Has(Feature.DoublePrecisionAudio),
                        Height = Layout.WrapContent,
                        Spacing = 4,
                        (_doublePrecisionAudio = new CheckBox(Translation.T("Double precision (&64-bit) audio")))
                    },
                },

                new WizardTipLabel(Translation.T("Please choose the audio driver, sample rate and buffer size to use.\n\nIn most cases a sample rate of 44,100Hz and a buffer size of 256 provides\na good balance between quality, performance and stability.")) { Gone = !OptionsDialog.WizardMode },
            };

            // The single tree returned here holds every control on the page, including sections
            // hidden in wizard mode.
            return fullLayout;
        }

        /// <summary>
        /// Builds the power plan choices: a null entry shown as "(None)", followed by the engine's
        /// plans in sorted order. An empty saved plan name counts as none, so the null entry is
        /// selected in that case.
        /// </summary>
        List<PowerPlanEntry> GetPowerPlans()
        {
            var powerPlans = CantabileApp.Instance.Environment.Engine.GetPowerPlans().OrderBy(x => x);
            string selectedPlan = CantabileApp.Instance.Environment.Engine.PowerPlan;
            if (string.IsNullOrEmpty(selectedPlan))
                selectedPlan = null;

            // Comparing each name with selectedPlan also selects the null entry when no plan is
            // saved, because null equals null.
            var allEntries = Enumerable.Repeat<string>(null, 1).Concat(powerPlans).Select(x => new PowerPlanEntry
            { 
                Name = x, 
                Exists = true,
                Selected = x == selectedPlan,
            }).ToList();

            // A saved plan that no longer exists is inserted at index 1, just after "(None)", and
            // marked as missing so it stays selected. For example, plans Balanced and Power saver
            // with a saved plan of Turbo give (None), Turbo (Missing), Balanced, Power saver.
            if (!allEntries.Any(x => x.Selected) && !string.IsNullOrEmpty(selectedPlan))
            {
                allEntries.Insert(1, new PowerPlanEntry
                { 
                    Name = selectedPlan, 
                    Exists = false, 
                    Selected = true 
                });
            }

            return allEntries;
        }

        /// <summary>
        /// One power plan choice. A null Name stands for the option of switching to no plan, and
        /// ApplyChanges saves that null name.
        /// </summary>
        class PowerPlanEntry
        {
            public string Name;
            public bool Exists;
            public bool Selected;

            /// <summary>
            /// Formats the entry for the combo: "(None)" for the null entry, the name with "
            /// (Missing)" for a saved plan not found on the system, and the plain name otherwise.
            /// </summary>
            public string Format()
            {
                if (Name == null)
                    return Translation.T("(None)");

                if (!Exists)
                    return Name + " (Missing)";

                return Name;
            }
        }

        const float LabelWidth = 120;
        const float ColumnWidth = 190;
        /// <summary>
        /// Spans two columns plus the 5-unit row spacing: 190 × 2 + 5 = 385.
        /// </summary>
        const float DoubleColumnWidth = (ColumnWidth * 2) + 5;
        /// <summary>
        /// Gives the engine section's labels room for longer text: 120 + 100 = 220.
        /// </summary>
        const float BottomLabelWidth = LabelWidth + 100;

        /// <summary>
        /// The live driver for the selected spec. It is null when nothing is selected, creation
        /// failed or it was disposed. The control and selection handlers check it before pushing
        /// values.
        /// </summary>
        AudioDriver _driver;
        /// <summary>
        /// Set when the driver's control panel is opened, and consumed by OnWillDisappear.
        /// </summary>
        bool _controlPanelWasShown;

        Button _driverButton;    
        CheckBox _sharedMode;
        Button _controlPanel;
        Button _notesLink;
        /// <summary>
        /// True while the sample rate or buffer size list is being refilled, so their
        /// SelectionChanged handlers do nothing.
        /// </summary>
        bool _populating;
        ComboBox<int> _sampleRate;
        ComboBox<int> _bufferSize;
        CheckBox _doubleBuffered;
        ComboBox<int> _threadCount;
        ComboBox<string> _multiCoreMode;
        ComboBox<ThreadAffinityMode> _threadAffinityMode;
        ComboBox<PagingThreadMode> _pagingThreadMode;
        ComboBox<string> _srcQuality;
        ComboBox<PowerPlanEntry> _powerPlan;
        CheckBox _enableOutputLimiter;
        CheckBox _doublePrecisionAudio;
        TextField _outputLimiterThreshold;
        TextView _latency;
        /// <summary>
        /// The user's menu choice, or the entry matching the environment's spec after OnDidLoad.
        /// Null means SelectedAudioDriver reads the environment instead.
        /// </summary>
        AudioDriverSpec _selectedAudioDriver;
        AudioDriverSpec _failedAudioDriverSpec;
        /// <summary>
        /// Kept after OnDidLoad so that onDriverSelected can move the check mark to the new choice.
        /// </summary>
        Menu _driverMenu;
    }
}
