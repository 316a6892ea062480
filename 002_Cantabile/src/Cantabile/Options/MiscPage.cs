/*
 * Binds miscellaneous application settings to a page of options controls: power and suspend flags,
 * port visibility, the default for solo control, the delay before the engine restarts after a
 * power resume, the network server, and buttons that add or remove file type associations.
 * CreateLayout builds the controls and stores them in the fields. OnDidLoad then copies the
 * current settings into them, and ApplyChanges writes them back. The network server rows are
 * hidden, and their values ignored, unless the edition has network control and the engine supports
 * networking.
 */
using System;
using System.Diagnostics;
using System.IO;
using Topten.GuiKit;
using Topten.GuiKit.Input;
using Cantabile.Core;
using Cantabile.Services;


namespace Cantabile.Options
{

    class MiscPage : OptionsPage
    {
        public MiscPage()
            : base(Translation.T("Miscellaneous"))
        {
        }

        /// <summary>
        /// Loads the current values into the controls built by CreateLayout, so that method must
        /// have run first. The network server box and prefix field are filled in CreateLayout
        /// rather than here.
        /// </summary>
        public override void OnDidLoad()
        {
            var mw = MainWindow.Instance;
            _preventMonitorSuspend.Checked = mw.PreventMonitorSuspend;
            _preventPowerSuspend.Checked = mw.PreventPowerSuspend;
            _showPortsInRacks.Checked = CantabileApp.Instance.ShowEnvironmentPortsInRacks;
            _showLoopBackPorts.Checked = CantabileApp.Instance.ShowLoopBackPorts;
            _defaultSoloControlOn.Checked = CantabileApp.Instance.DefaultSoloControlOn;

            // The setting is held in milliseconds but edited in seconds, so a stored 1500 shows as
            // 1.5.
            _delayOnResume.Value = ((double)CantabileApp.Instance.DelayOnResume / 1000);
        }

        public override void ApplyChanges()
        {
            var mw = MainWindow.Instance;
            mw.PreventMonitorSuspend = _preventMonitorSuspend.Checked;
            mw.PreventPowerSuspend = _preventPowerSuspend.Checked;
            CantabileApp.Instance.ShowEnvironmentPortsInRacks = _showPortsInRacks.Checked;
            CantabileApp.Instance.ShowLoopBackPorts = _showLoopBackPorts.Checked;
            CantabileApp.Instance.DefaultSoloControlOn = _defaultSoloControlOn.Checked;
            // Converts seconds back to milliseconds, and the int cast truncates: 1.2345 becomes
            // 1234.
            CantabileApp.Instance.DelayOnResume = (int)(_delayOnResume.Value * 1000);

            // Network server
            if (Edition.Has(Feature.NetworkControl) && CoreEngine.IsNetworkSupported)
            {
                // The server is touched only when the prefix text or the enabled flag differs from
                // its current state. A null prefix list compares as an empty string, matching how
                // the field was filled.
                if (string.Join(";", CantabileApp.Instance.NetworkServer.Prefixes ?? new string[] { }) != _urlPrefixes.Text || _enableNetworkServer.Checked != CantabileApp.Instance.NetworkServer.Enabled)
                {
                    CantabileApp.Instance.NetworkServer.Enabled = _enableNetworkServer.Checked;
                    // Enabled is assigned before the prefixes are replaced. The text is split on
                    // semicolons, the same separator used to join it for display.
                    CantabileApp.Instance.NetworkServer.Prefixes = _urlPrefixes.Text.Split(';');
                }
            }
        }

        /// <summary>
        /// Each control needed later is stored in its field inline during construction. The Gone
        /// flags hide environment port and network rows for editions or engines that lack them,
        /// using the same test that ApplyChanges uses.
        /// </summary>
        public override View CreateLayout()
        {
            bool isNetworkSupported = Edition.Has(Feature.NetworkControl) && CoreEngine.IsNetworkSupported;
            return new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                InitSubViews = new View[]
                {
                    new OutsetTitleLabel(Translation.T("Advanced")),
                    _showPortsInRacks = new CheckBox(Translation.T("Show &Environment Audio and MIDI Ports in Racks")) { Gone = !Edition.Has(Feature.EnvironmentPorts) },
                    _showLoopBackPorts = new CheckBox(Translation.T("Show &Loopback Ports")),
                    _defaultSoloControlOn = new CheckBox(Translation.T("Enable Solo Control for new objects")),
                    new OutsetTitleLabel(Translation.T("Power and Suspend")),
                    _preventPowerSuspend = new CheckBox(Translation.T("Prevent po&wer suspend")),
                    _preventMonitorSuspend = new CheckBox(Translation.T("Prevent &monitor power suspend")),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.TopLeft,
                        Height = Dim.WrapContent,
                        Spacing = 5,
                        MarginTop = 10,
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("On power resume, delay before starting audio engine:")),
                            _delayOnResume = new DoubleField() { DefaultValue = 1.5 },
                            new TextView(Translation.T("seconds")),
                        }
                    },

                    new OutsetTitleLabel(Translation.T("Network Server")) { Gone = !isNetworkSupported },
                    new LinearLayout(Orientation.Horizontal) 
                    { 
                        Gone = !isNetworkSupported,
                        Width = Dim.Stretch,
                        Height = Dim.WrapContent,
                        InitSubViews = new View[]
                        {
                            _enableNetworkServer = new CheckBox(Translation.T("Enable Network &Server")) { Checked = CantabileApp.Instance.NetworkServer.Enabled },
                            new View() { Width = Dim.Stretch},
                            new Hyperlink(Translation.T("Configuration Guide")) { Width = Dim.WrapContent, Gravity = Gravity.Right|Gravity.CenterVertical, URL = "http://www.vendor.example/guides/networkServer" }
                        }
                    },
                    new Label(Translation.T("URL &Prefixes:")) { Gone = !isNetworkSupported, Width = Dim.Stretch, MarginTop = 10, MarginBottom = 5 },
                    _urlPrefixes = new TextField() { Gone = !isNetworkSupported, Text = string.Join(";", CantabileApp.Instance.NetworkServer.Prefixes ?? new string[] { }), Width = Dim.Stretch },

                    new OutsetTitleLabel(Translation.T("File Associations")),
                    CreateButtonWithDescription(Translation.T("&Associate"), Translation.T("Create file associations for supported file types"), () =>
                    {
                        // Associate with exe 
                        var exe = Process.GetCurrentProcess().MainModule.FileName;
                        // Registration runs for the path of the running executable. A result of
                        // zero is success, and any other code is shown to the user.
                        int err = CantabileApp.Instance.ShellServer.RegisterServerAsAdmin(exe);
                        if (err == 0)
                        {
                            Topten.GuiKit.MessageBox.Information(Translation.T("File associations created"));
                        }
                        else
                        {
                            // The code is formatted as eight hex digits, so an err of -1 is shown
                            // as 0xFFFFFFFF.
                            Topten.GuiKit.MessageBox.Error(string.Format(Translation.T("Failed to create file associations (0x{0:X8})"), err));
                        }
                    }),
                    CreateButtonWithDescription(Translation.T("&Unassociate"), Translation.T("Remove file type associations"), () =>
                    {
                        // Unassociate with exe 
                        var exe = Process.GetCurrentProcess().MainModule.FileName;
                        // Mirrors the associate handler, passing the same executable path to the
                        // unregister call.
                        int err = CantabileApp.Instance.ShellServer.UnregisterServerAsAdmin(exe);
                        if (err == 0)
                        {
                            Topten.GuiKit.MessageBox.Information(Translation.T("File associations removed"));
                        }
                        else
                        {
                            Topten.GuiKit.MessageBox.Error(string.Format(Translation.T("Failed to remove file associations (0x{0:X8})"), err));
                        }
                    }),

                }
            };
        }

        /// <summary>
        /// Lays out a fixed 120-wide button to the left of its descriptive text, and runs the
        /// handler when the button is clicked.
        /// </summary>
        static View CreateButtonWithDescription(string title, string description, Action handler)
        {
            return new LinearLayout(Orientation.Horizontal)
            {
                Height = Dim.WrapContent,
                MarginTop = 5,
                MarginBottom = 5,
                Spacing = 10,
                Gravity = Gravity.Top,
                InitSubViews = new View[]
                {
                    new Button(title) { Click = handler, Width = 120 },
                    new TextView(description),
                }
            };
        }


        /// <summary>
        /// These fields are null until CreateLayout assigns them.
        /// </summary>
        CheckBox _showPortsInRacks;
        CheckBox _showLoopBackPorts;
        CheckBox _defaultSoloControlOn;
        CheckBox _preventPowerSuspend;
        CheckBox _preventMonitorSuspend;
        CheckBox _enableNetworkServer;
        TextField _urlPrefixes;
        DoubleField _delayOnResume;
    }

    /// <summary>
    /// A section title whose negative left margin pulls it out past the controls beneath it, with
    /// extra space above each section.
    /// </summary>
    class OutsetTitleLabel : TitleLabel
    {
        public OutsetTitleLabel(string text)
            : base(text)
        {
            MarginLeft = -10;
            MarginTop = 20;
        }
    }
}
