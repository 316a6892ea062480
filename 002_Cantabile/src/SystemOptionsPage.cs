/*
 * Options page for general, system-power and extension settings. CreateLayout builds the controls
 * and is the only place the control fields are assigned, so it must run before OnDidLoad or
 * ApplyChanges use them. OnDidLoad copies values from MainWindow2.Instance and the AppHost into
 * the general controls, while the extension text fields and checkbox take their starting values
 * from the network server inside CreateLayout itself. ApplyChanges writes everything back,
 * handling extension settings only when the ExtensionsUI flag is on, which is also the flag that
 * hides the extension controls. Two advanced rows run an external tool and report its exit code in
 * a message box.
 */
using System;
using Topten.GuiKit;

internal sealed class SystemOptionsPage : OptionsPage
{
	CheckBox _switchAfterCompletedEdit;
	CheckBox _gigModeCheckBox;
	CheckBox _defaultSoloControlCheckBox;
	CheckBox _powerSuspendCheckBox;
	CheckBox _monitorSuspendCheckBox;
	CheckBox _wakeDisplayCheckBox;
	CheckBox _includePersonal;
	TextField _customEXTs;
	TextField _newEXTPath;
	DoubleField _onResumeDelay;

	public SystemOptionsPage() : base(Localizer.Localize("System", null))
	{
	}

	public override void OnDidLoad()
	{
		var appOptions = MainWindow2.Instance;
		_monitorSuspendCheckBox.Checked = appOptions.PreventMonitorSuspend;
		_powerSuspendCheckBox.Checked = appOptions.PreventPowerSuspend;
		_wakeDisplayCheckBox.Checked = appOptions.WakeDisplayOnMidiInput;
		_switchAfterCompletedEdit.Checked = AppHost.GetInstance().GetSwitchAfterCompletedEdit();
		_gigModeCheckBox.Checked = AppHost.GetInstance().GetGigModeOnStartUp();
		_defaultSoloControlCheckBox.Checked = AppHost.GetInstance().DefaultSoloControlOn;
		// The delay is held in milliseconds and shown in seconds, so 1500 displays as 1.5.
		_onResumeDelay.Value = AppHost.GetInstance().DelayOnResume / 1000.0;
	}

	public override void ApplyChanges()
	{
		var appOptions = MainWindow2.Instance;
		appOptions.PreventMonitorSuspend = _monitorSuspendCheckBox.Checked;
		appOptions.PreventPowerSuspend = _powerSuspendCheckBox.Checked;
		appOptions.WakeDisplayOnMidiInput = _wakeDisplayCheckBox.Checked;
		AppHost.GetInstance().SetSwitchAfterCompletedEdit(_switchAfterCompletedEdit.Checked);
		AppHost.GetInstance().SetGigModeOnStartUp(_gigModeCheckBox.Checked);
		AppHost.GetInstance().DefaultSoloControlOn = _defaultSoloControlCheckBox.Checked;
		// Seconds are converted back to milliseconds and the cast truncates toward zero: 1.5 gives
		// 1500, 2.0005 gives 2000.
		AppHost.GetInstance().DelayOnResume = (int)(_onResumeDelay.Value * 1000);
		if (AppEnvironment.IsFormatEnabled(FeatureFlag.ExtensionsUI))
		{
			// Asset paths are set on every apply; the text is split on ';', so "A;B" gives two
			// paths and an empty field gives one empty string.
			AppHost.GetInstance().GetNetworkServer().SetAssetPaths(_newEXTPath.Text.Split(';'));
			// This just avoids the tree being invalidated every time the options dialog is opened and
			// closed for any reason.
			if (String.Join(";", AppHost.GetInstance().GetNetworkServer().Prefixes ?? new string[0]) != _customEXTs.Text
				|| _includePersonal.Checked != AppHost.GetInstance().GetNetworkServer().Enabled)
			{
				// Enabled and Prefixes are written only when the prefixes joined with ';' (a null
				// list counts as empty) or the checkbox differ from the server's current values.
				AppHost.GetInstance().GetNetworkServer().Enabled = _includePersonal.Checked;
				AppHost.GetInstance().GetNetworkServer().Prefixes = _customEXTs.Text.Split(';');
			}
		}
	}

	public override View CreateLayout()
	{
		// Every extension-related control uses this one flag for its Gone setting, matching the
		// check in ApplyChanges; the switch-after-edit checkbox is hidden by a separate flag.
		bool isExtensionsSupported = AppEnvironment.IsFormatEnabled(FeatureFlag.ExtensionsUI);
		var sv = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(20, -5, 10, 10),
			InitSubViews = [
				new OffsetLabel(Localizer.Localize("General", null)),
				_switchAfterCompletedEdit = new CheckBox(Localizer.Localize("Switch to Set-List after completing song or set edit", null))
				{
					Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.RackInSongs),
				},
				_gigModeCheckBox = new CheckBox(Localizer.Localize("Start in Preview Mode", null)),
				_defaultSoloControlCheckBox = new CheckBox(Localizer.Localize("Enable solo controls by default", null)),
				new OffsetLabel(Localizer.Localize("Windows Settings", null)),
				_powerSuspendCheckBox = new CheckBox(Localizer.Localize("in preview mode", null)),
				_monitorSuspendCheckBox = new CheckBox(Localizer.Localize("in standard mode", null)),
				_wakeDisplayCheckBox = new CheckBox(Localizer.Localize("Use MIDI input to wake display in preview mode", null)),

				new LinearLayout(Orientation.Horizontal)
				{
					Gravity = Gravity.Left | Gravity.CenterY,
					Height = AutoSize.WrapContent,
					Spacing = 5,
					MarginTop = 10,
					InitSubViews = [
						new Label(Localizer.Localize("Data recovery", null)),
						_onResumeDelay = new DoubleField() { DefaultValue = 1.5 },
						new TextView(Localizer.Localize("seconds after startup and resume", null))
					]
				},

				new OffsetLabel(Localizer.Localize("Extensions", null))
				{
					Gone = !isExtensionsSupported
				},
				new LinearLayout(Orientation.Horizontal)
				{
					Gone = !isExtensionsSupported,
					Width = AutoSize.FillParent,
					Height = AutoSize.WrapContent,
					InitSubViews = [
						_includePersonal = new CheckBox(Localizer.Localize("Include personal data in search path", null))
						{
							Checked = AppHost.GetInstance().GetNetworkServer().Enabled
						},
						new View() { Width = AutoSize.FillParent },
						new Hyperlink(Localizer.Localize("Extension API Reference", null), null)
						{
							Width = AutoSize.WrapContent,
							Gravity = Gravity.Right | Gravity.CenterY,
							URL = "https://docs.vendor.example/extension-api"
						}
					]
				},
				new Label(Localizer.Localize("Additional custom extension folders (semi-colon separated):", null))
				{
					Gone = !isExtensionsSupported,
					Width = AutoSize.FillParent,
					MarginTop = 10,
					MarginBottom = 5
				},
				_customEXTs = new TextField()
				{
					Gone = !isExtensionsSupported,
					Text = String.Join(";", AppHost.GetInstance().GetNetworkServer().Prefixes ?? new string[0]),
					Width = AutoSize.FillParent
				},
				new Label(Localizer.Localize("Add new extensions to:", null))
				{
					Gone = !isExtensionsSupported,
					Width = AutoSize.FillParent,
					MarginTop = 10,
					MarginBottom = 5
				},
				_newEXTPath = new TextField()
				{
					Gone = !isExtensionsSupported,
					Text = String.Join(";", AppHost.GetInstance().GetNetworkServer().GetAssetPaths() ?? new string[0]),
					Width = AutoSize.FillParent
				},
				new Button(Localizer.Localize("&Browse...", null))
				{
					Gone = !isExtensionsSupported,
					MarginTop = 10,
					GravityOverride = Gravity.Right | Gravity.CenterY,
					Click = ChangeNewExtensionFolder
				},

				new OffsetLabel(Localizer.Localize("Advanced", null)),
				CreateActionRow(Localizer.Localize("Resolve Plugin Bundles Now (can take several seconds)", null), Localizer.Localize("If Kontakt is not showing the correct list of instruments when creating new instances, right click and try this option.", null), ShowLicenseStatus),
				CreateActionRow(Localizer.Localize("Warn About Changed Plugin Bundles", null), Localizer.Localize("Checks if any plugin bundle files have been modified since they were last scanned", null), ShowRegistrationStatus)
				]
		};
		return sv;
	}

	static string BuildToolArguments(string command)
	{
		// The command goes first, followed by the build summary from the command line options,
		// joined by CommandLineQuoting into one argument string.
		return CommandLineQuoting.JoinArguments(new string[] { command, CommandLineOptions.Instance.BuildSummary(false) });
	}

	static View CreateActionRow(string title, string description, Action action)
	{
		return new LinearLayout(Orientation.Horizontal)
		{
			Height = AutoSize.WrapContent,
			MarginTop = 5,
			MarginBottom = 5,
			Spacing = 10,
			Gravity = Gravity.CenterY,
			InitSubViews = [
				new Button(title)
				{
					// The button calls the supplied action directly on click, and its width is
					// fixed at 120 so the rows' descriptions line up.
					Click = action,
					Width = 120
				},
				new TextView(description)
				]
		};
	}

	void ChangeNewExtensionFolder()
	{
		var dlg = new FileDialog()
		{
			Title = Localizer.Localize("Select Extensions Folder", null)
		};
		// A cancelled dialog leaves the field untouched.
		if (!DialogHelpers.PromptFolderDialog(dlg))
		{
			return;
		}
		else
		{
			var folder = _newEXTPath.Text.Trim();
			// The chosen folder is appended after a ';' when the trimmed field already holds text,
			// so "A" plus a chosen "B" becomes "A;B"; an empty field just takes the folder. The
			// trimmed text is what gets written back.
			if (folder != String.Empty)
			{
				folder = folder + ";" + dlg.Folder;
			}
			else
			{
				folder = dlg.Folder;
			}
			_newEXTPath.Text = folder;
			_newEXTPath.TakeFocus(true);
		}
	}

	static void ShowLicenseStatus()
	{
		// The tool is run and its exit code awaited; zero shows the information message, and any
		// other code is formatted into the error text as {0}.
		uint exitCode = ExternalToolLauncher.RunToolAndGetExitCode(BuildToolArguments("NI.xmldefs"), null);
		if (exitCode == 0)
		{
			MessageBox.Information(Localizer.Localize("Hmm. We couldn't find the plugin.\r\nYou may need to open a file using your audio engine before it can be found. ", null));
			return;
		}
		MessageBox.Error(string.Format(Localizer.Localize("This file was last modified on {0}. This plugin bundle may be corrupt or incompatible.\r\n\r\nTo fix this maybe try reinstalling ", null), exitCode));
	}

	static void ShowRegistrationStatus()
	{
		// Same flow as ShowLicenseStatus, differing only in the command passed to the tool.
		uint exitCode = ExternalToolLauncher.RunToolAndGetExitCode(BuildToolArguments("CacheFile"), null);
		if (exitCode == 0)
		{
			MessageBox.Information(Localizer.Localize("Hmm. We couldn't find the plugin.\r\nYou may need to open a file using your audio engine before it can be found. ", null));
			return;
		}
		MessageBox.Error(string.Format(Localizer.Localize("This file was last modified on {0}. This plugin bundle may be corrupt or incompatible.\r\n\r\nTo fix this maybe try reinstalling ", null), exitCode));
	}
}
