/*
 * Binds the menu commands for one plugin host to handler methods through Command, CommandState and
 * CommandText attributes. The constructor adds the instance itself as a command target. Every
 * handler reads the shared _session field, which may be null after construction and can be swapped
 * with SetPlugin, so a host must be set before any command or state query runs. CreateMenu builds
 * a context menu chosen by the type of args. RefreshMenu runs the editor or parameters command
 * depending on the Control key. The key-range and transpose commands act on the first enabled
 * RouteConfig among the wires the document enumerates from the plugin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;

internal sealed class PluginCommandHandler : MenuCommandDispatcher
{
	/// <summary>
	/// Windows virtual-key code for the Control key, tested in RefreshMenu.
	/// </summary>
	const int VK_CONTROL = 17;

	/// <summary>
	/// The host may be left null here, but the handlers dereference _session directly, so SetPlugin
	/// must supply one before commands are dispatched.
	/// </summary>
	public PluginCommandHandler(PluginHost session = null)
	{
		_session = session;
		AddTarget(this);
	}

	PluginHost _session;
	public PluginHost GetPlugin()
	{
		return _session;
	}
	public void SetPlugin(PluginHost val)
	{
		_session = val;
	}

	/// <summary>
	/// Returns a localization key, not translated text. It is the same key CreateMenu translates
	/// for the editor item.
	/// </summary>
	[CommandText("edit.showEditor")]
	string _cmd_ShowEditor()
	{
		return "MenuCommands.showPluginEditor";
	}
	/// <summary>
	/// One state method serves three commands. Each is disabled while the host has no plugin
	/// instance; otherwise None is returned.
	/// </summary>
	[CommandState("edit.showEditor")]
	[CommandState("edit.parameters")]
	[CommandState("edit.audioPorts")]
	CommandState _cmd_Parameter_RequireAuxPlugin()
	{
		if (_session.GetPluginInstance() == null)
		{
			return CommandState.Disabled;
		}
		return CommandState.None;
	}

	/// <summary>
	/// Checked only when the host is in this run mode and has no load error. A host with a load
	/// error shows none of the three run-mode entries as checked.
	/// </summary>
	[CommandState("edit.runModeRunning")]
	CommandState _cmd_Parameter_RunModeCommandRunning()
	{
		if ((_session.GetCurrentRunMode() != RunMode.Running) || _session.HasLoadError())
		{
			return CommandState.None;
		}

		return CommandState.Checked;
	}
	[CommandState("edit.runModeSuspended")]
	CommandState _cmd_Parameter_RunModeCommandSuspended()
	{
		if ((_session.GetCurrentRunMode() != RunMode.Suspended) || _session.HasLoadError())
		{
			return CommandState.None;
		}

		return CommandState.Checked;
	}
	[CommandState("edit.runModeUnloaded")]
	CommandState _cmd_Parameter_RunModeCommandUnloaded()
	{
		if ((_session.GetCurrentRunMode() != RunMode.Unloaded) || _session.HasLoadError())
		{
			return CommandState.None;
		}

		return CommandState.Checked;
	}

	[Command("edit.showEditor")]
	void _cmd_showPlugin()
	{
		// The second argument is false here and true for the parameters command; that flag is the
		// only difference between the two.
		AppHost.GetInstance().OpenPluginEditor(_session, false, null, true);
	}

	[Command("edit.parameters")]
	void _cmd_showParameters()
	{
		AppHost.GetInstance().OpenPluginEditor(_session, true, null, true);
	}

	/// <summary>
	/// The mode is applied first and the load error is read afterwards, so a failure raised while
	/// switching modes is shown at once as an error box.
	/// </summary>
	public void SetRunMode(RunMode NewMode)
	{
		_session.SetRunMode(NewMode);

		if (_session.HasLoadError())
		{
			MessageBox.Error(_session.GetLoadError());
		}
	}

	[Command("edit.runModeRunning")]
	void _cmd_ModuleRunModeCommandRunning()
	{
		SetRunMode(RunMode.Running);
	}
	[Command("edit.runModeSuspended")]
	void _cmd_ModuleRunModeCommandSuspended()
	{
		SetRunMode(RunMode.Suspended);
	}
	[Command("edit.runModeUnloaded")]
	void _cmd_ModuleRunModeCommandUnloaded()
	{
		SetRunMode(RunMode.Unloaded);
	}

	[Command("edit.replace")]
	void _cmd_showReplacePluginDialog()
	{
		try
		{
			// The dialog opens with the current plugin id as its pending selection.
			var dlg = new PluginSelectorDialog(AppHost.GetInstance().GetPluginCache());
			dlg.SetPendingSelectionId(_session.PluginId);
			// Cancelling returns before anything is read or imported, so the plugin is left as it
			// was.
			if (!dlg.DoModal())
				return;

			// Channel counts are captured before the import so that a changed input or output
			// layout can be reported afterwards. For example, 2 in and 2 out becoming 2 in and 4
			// out gives the layout warning.
			int channelGuideLines = _session.GetInputChannelCount();
			int channelHighlight = _session.GetOutputChannelCount();

			_session.ImportFile(dlg.GetSelectedFilePath());

			// A load error takes precedence: when one is present, the layout comparison is
			// skipped.
			if (_session.HasLoadError())
			{
				MessageBox.Warning(_session.GetLoadError());
			}
			else if (channelGuideLines != _session.GetInputChannelCount() || channelHighlight != _session.GetOutputChannelCount())
			{
				MessageBox.Warning(Localizer.Translate("SessionCommands.chanelLayoutChanged", null));
			}

			// Setting null first means the second call is a change of selection, even though the
			// host is the same object.
			MainWindow2.Instance.SetSelection(null);
			MainWindow2.Instance.SetSelection(_session);
		}
		catch (Exception x)
		{
			// Any exception from the dialog, the import or the checks is shown here and does not
			// propagate.
			MessageBox.Error(Localizer.Translate("SessionCommands.replaceChildPluginErrorFormat", null), x);
		}
	}

	[CommandState("edit.upgrade")]
	CommandState _cmd_upgradeSessionPluginState()
	{
		// Enabled only when a plugin instance exists and the cache finds a plugin for the string
		// it reports. The command method repeats this same lookup.
		if (_session.GetPluginInstance() == null)
			return CommandState.Disabled;

		string pluginId = _session.GetPluginInstance().GetSubCategories();
		var newPlugin = AppHost.GetInstance().GetPluginCache().FindPlugin(pluginId, null);
		if (newPlugin == null)
			return CommandState.Disabled;

		return CommandState.Enabled;
	}

	[Command("edit.upgrade")]
	void _cmd_upgradeSessionPlugin()
	{
		try
		{
			// Look up
			string pluginId = _session.GetPluginInstance().GetSubCategories();
			var newPlugin = AppHost.GetInstance().GetPluginCache().FindPlugin(pluginId, null);
			if (newPlugin == null)
			{
				MessageBox.Information("SessionCommands.noNewVersion");
				return;
			}

			int channelGuideLines = _session.GetInputChannelCount();
			int channelHighlighted = _session.GetOutputChannelCount();

			// The host is switched to the id of the plugin the cache found. It then goes through
			// the same load-error, layout and reselect steps as the replace command.
			_session.ReplacePlugin(newPlugin.Id);


			if (_session.HasLoadError())
			{
				MessageBox.Warning(_session.GetLoadError());
			}
			else if (channelGuideLines != _session.GetInputChannelCount() || channelHighlighted != _session.GetOutputChannelCount())
			{
				MessageBox.Warning(Localizer.Translate("SessionCommands.chanelLayoutChanged", null));
			}

			MainWindow2.Instance.SetSelection(null);
			MainWindow2.Instance.SetSelection(_session);
		}
		catch (Exception x)
		{
			MessageBox.Error(Localizer.Translate("SessionCommands.replaceChildPluginErrorFormat", null), x);
		}
	}

	[Command("view.information")]
	public void ShowInformation()
	{
		// The null-conditional passes null to the message box when the host has no descriptor.
		MessageBox.Information(_session.GetPluginDescriptor()?.BuildDisplayText());
	}

	[CommandState("edit.SoloControl")]
	public CommandState GetSoloControlState()
	{
		// The checked state follows IsEnabled, the same value the toggle below inverts when
		// calling SetSoloControlOn.
		if (_session.IsEnabled() == false)
			return CommandState.Enabled;
		else
			return CommandState.Checked;
	}

	[Command("edit.SoloControl")]
	public void ToggleSoloControl()
	{
		_session.SetSoloControlOn(!_session.IsEnabled());
	}


	[CommandState("edit.Solo")]
	public CommandState GetSoloState()
	{
		// Solo is shown as checked exactly when the host is selected; toggling flips that
		// selection.
		if (_session.IsSelected() == false)
			return CommandState.Enabled;
		else
			return CommandState.Checked;
	}

	[Command("edit.Solo")]
	public void ToggleSolo()
	{
		_session.SetSelected(!_session.IsSelected());
	}


	/// <summary>
	/// The type of args selects the menu. An INodeTree gets a single replace item; an
	/// IAliasedChannel gets a strip item; anything else, including null, gets the full plugin menu.
	/// </summary>
	public override Menu CreateMenu(bool secondary, object args = null)
	{
		if (args is INodeTree)
		{
			return new Menu(null)
			{
				InitItems =
				[
					new MenuItem(
						Localizer.Translate("RackCommands.replaceWith", null),
						StringDecoder.GetString2(1410057984))
					{ Param = args }
				]
			};
		}

		if (args is IAliasedChannel)
		{
			return new Menu(null)
			{
				InitItems =
				[
					new MenuItem(Localizer.Translate("SessionSelectorMenu.strip", null))
					{
						Clicked = (x) =>
						{
							// args passed the IAliasedChannel test, but it is passed on as
							// ISearchable; the as cast gives null if it does not also implement
							// that interface.
							ApplicationView.ShowForSource(args as ISearchable);
						}
					}
				]
			};
		}


		// Items built with a command id are dispatched to the attributed methods above. The
		// enabled item instead toggles audio bypass in its own lambda and is checked while audio
		// is not bypassed. Items hidden by feature flags stay in the list but are hidden.
		return new Menu(null)
		{
			InitItems =
			[
				new MenuItem(Localizer.Translate("MenuCommands.showPluginEditor", null), Cantabile.EditCommands.ShowEditor),
				new MenuItem(Localizer.Translate("MenuCommands.showPluginParameters", null), Cantabile.EditCommands.Parameters),

				new MenuSeparator(),

				new MenuItem(Localizer.Translate("RackCommands.enabled", null))
				{
					Checked = !_session.IsAudioBypassed(),
					Clicked = (x) => _session.SetAudioBypass(!_session.IsAudioBypassed())
				},

				new Menu(StringDecoder.GetString2(1409952655))
				{
					InitItems =
					[
						new MenuItem(Localizer.Translate(StringDecoder.GetString2(1409952667), null), StringDecoder.GetString2(1410056112)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.Bindings) },

						new ListMenu<ISearchable>(Localizer.Translate("RackCommands.strip", null), Localizer.Translate(StringDecoder.GetString2(1409974978), null), _session)
						{
							// Picking an entry opens the view for that source, the same call the
							// IAliasedChannel menu makes.
							ItemSelected = (item) => ApplicationView.ShowForSource(item),
							KeepEvenIfEmpty = true,
							PreferText = true,
						},

						new MenuSeparator() { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.ExtendedSelectors) },

						new MenuItem(Localizer.Translate("RackCommands.selectors", null), StringDecoder.GetString2(1410056154)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.ExtendedSelectors) },
						new MenuItem(Localizer.Translate("SessionSelectorMenu.direct", null), StringDecoder.GetString2(1410056179)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.ExtendedSelectors) },
						new MenuItem(Localizer.Translate("SessionSelectorMenu.control", null), StringDecoder.GetString2(1410055690)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.ExtendedSelectors) },

						new MenuSeparator() { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.ExtendedSelectors) },

						new MenuItem(Localizer.Translate(StringDecoder.GetString2(1409952746), null), StringDecoder.GetString2(1410055713)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.ExtendedSelectors) },
						new MenuItem(Localizer.Translate(StringDecoder.GetString2(1409992620), null), StringDecoder.GetString2(1410055743)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.ExtendedSelectors) },
					]
				},

				new MenuSeparator(),

				new MenuItem(Localizer.Translate(StringDecoder.GetString2(1409992692), null), StringDecoder.GetString2(1409992675)),

				new MenuSeparator(),

				new MenuItem(Localizer.Translate(StringDecoder.GetString2(1409952257), null), StringDecoder.GetString2(1409990735)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString2(1409952274), null), StringDecoder.GetString2(1409990782)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString2(1409952289), null), StringDecoder.GetString2(1409990833)),

				new MenuSeparator(),

				new MenuItem(Localizer.Translate(StringDecoder.GetString2(1410057334), null), StringDecoder.GetString2(1410057347)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString2(1410057356), null), StringDecoder.GetString2(1410057368)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString2(1410059389), null), StringDecoder.GetString2(1410059400)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString2(1410057384), null), StringDecoder.GetString2(1410057402)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString2(1410057416), null), StringDecoder.GetString2(1410057439)),

				new MenuSeparator(),

				new MenuItem(Localizer.Translate("RackCommands.replaceWith", null), Cantabile.EditCommands.Replace),
				new MenuItem(Localizer.Translate("RackCommands.upgrade", null), Cantabile.EditCommands.Upgrade),

				new MenuSeparator(),

				new ColorMenu(_session, null, false, null),

				new MenuItem(Localizer.Translate("RackCommands.information", null), StringDecoder.GetString2(1410057984)),
			]
		};
	}


	/// <summary>
	/// Holding Control runs the parameters command instead of the editor command. Both open the
	/// plugin editor and differ only in the flag they pass.
	/// </summary>
	public override void RefreshMenu()
	{
		if (Keyboard.IsKeyPressed(VK_CONTROL))
			ExecuteCommand(Cantabile.EditCommands.Parameters, null);
		else
			ExecuteCommand(Cantabile.EditCommands.ShowEditor, null);
	}

	[Command("edit.changePresetModel")]
	void _cmd_changePresetModel()
	{
		// Without a plugin instance nothing happens; the matching state method disables the
		// command in that case.
		if (_session.GetPluginInstance() == null)
			return;

		var dlg = new MetronomeDialog(_session);
		dlg.DoModal();
	}

	[CommandState("edit.changePresetModel")]
	CommandState _cmd_changePresetModel_state()
	{
		if (_session.GetPluginInstance() == null)
			return CommandState.Disabled;

		return CommandState.Enabled;
	}

	/// <summary>
	/// Returns the routes that feed this plugin; the key range and transpose commands act only on
	/// the enabled RouteConfig entries among them.
	/// </summary>
	IEnumerable<RoutableObject2> getSelectedChildModules()
	{
		return _session.GetDocument().EnumerateWiresFrom(_session);
	}

	/// <summary>
	/// The enabled RouteConfig wires are listed in the order EnumerateWiresFrom yields them, and
	/// the first is taken. The result is null when there are none.
	/// </summary>
	RouteConfig getFirstSelectedChildModule()
	{
		return getSelectedChildModules().OfType<RouteConfig>().Where(x => x.IsEnabled()).ToList().FirstOrDefault();
	}

	[Command("edit.SetKeyRange")]
	void _cmd_SetKeyRange()
	{
		// No null check here; the command relies on its state method, which disables it when no
		// enabled RouteConfig exists.
		var sel = getFirstSelectedChildModule();
		sel.SetKeyRangeVisible(true);
		// If the range is still the full-range default (0 to 127), it is set to a starting
		// window of 48 to 72, which spans two octaves.
		if (sel.KeyRangeMin == 0 && sel.KeyRangeMax == 127)
		{
			sel.KeyRangeMin = 48;
			sel.KeyRangeMax = 72;
		}
		// The panel is shown after the range is adjusted, so it opens on the new window.
		MainWindow2.Instance.GetKeyboardPanel().ShowForKeyRange(sel);
	}

	[CommandState("edit.SetKeyRange")]
	CommandState _cmd_SetKeyRangeState()
	{
		if (!getSelectedChildModules().OfType<RouteConfig>().Any(x => x.IsEnabled()))
			return CommandState.Disabled;

		return CommandState.Enabled;
	}

	[Command("edit.ClearKeyRange")]
	void _cmd_ClearKeyRange()
	{
		var sel = getFirstSelectedChildModule();

		if (sel == null)
			return;

		// Restores the full 0 to 127 range and hides it. That is exactly the state the
		// ClearKeyRange state method treats as nothing to clear.
		sel.KeyRangeMin = 0;
		sel.KeyRangeMax = 127;
		sel.SetKeyRangeVisible(false);
	}

	[CommandState("edit.learnKeyRange")]
	[CommandState("edit.learnTranspose")]
	CommandState _cmd_LearnState()
	{
		// Uses the same test as the SetKeyRange state: at least one enabled RouteConfig must
		// exist.
		if (getSelectedChildModules().OfType<RouteConfig>().Any(x => x.IsEnabled()))
			return CommandState.Enabled;
		else
			return CommandState.Disabled;
	}

	[Command("edit.learnKeyRange")]
	void _cmd_learnKeyRange()
	{
		var sel = getFirstSelectedChildModule();
		if (sel != null)
			new KeyRangeController(sel);
	}

	[CommandState("edit.ClearKeyRange")]
	CommandState _cmd_ClearKeyRangeState()
	{
		var mods = getSelectedChildModules().OfType<RouteConfig>().Where(x => x.IsEnabled()).ToList();
		if (mods.Count == 0)
			return CommandState.Disabled;

		// Disabled only when every enabled route is at 0 to 127 and hidden. One route at 0 to 127
		// that is still visible keeps Clear enabled, because clearing would hide it.
		if (mods.All(x => x.KeyRangeMin == 0 && x.KeyRangeMax == 127 && !x.IsKeyRangeVisible()))
			return CommandState.Disabled;

		return CommandState.Enabled;
	}

	[Command("edit.learnTranspose")]
	void _cmd_learnTranspose()
	{
		var sel = getFirstSelectedChildModule();
		if (sel != null)
			new TransposeDialog2(sel);
	}

	[CommandState("edit.ClearTranspose")]
	CommandState _cmd_ClearTransposeState()
	{
		var mods = getSelectedChildModules().OfType<RouteConfig>().Where(x => x.IsEnabled()).ToList();
		if (mods.Count == 0)
			return CommandState.Disabled;

		// Disabled when every enabled route already has Transpose 0. Routes at 0 and 5, for
		// example, leave it enabled.
		if (mods.All(x => x.Transpose == 0))
			return CommandState.Disabled;

		return CommandState.Enabled;
	}

	[Command("edit.ClearTranspose")]
	void _cmd_ClearTranspose()
	{
		var sel = getFirstSelectedChildModule();
		if (sel != null)
			sel.Transpose = 0;
	}


	[Command("edit.trimPluginOfUnusedPorts")]
	void OnTrimPorts()
	{
		// Unused-port detection is limited to this plugin by the predicate, and it looks
		// within the rack that owns the plugin.
		var unused = RouteCollector.CollectFilteredRoutes(_session.GetDocument(), o => o == _session);
		// When nothing was collected, an information message is shown and no dialog opens.
		if (unused.Count == 0)
		{
			MessageBox.Show(Translation.T("No unused plugins ports"), MessageBox.Button.Ok, MessageBox.Icon.Information);
			return;
		}

		// The dialog gets the document together with the collected routes.
		var dlg = new ItemSelectionDialog(_session.GetDocument(), unused);
		dlg.DoModal();
	}

	// The plugin's audio ports are a page of its properties dialog.
	[Command("edit.properties")]
	[Command("edit.rename")]
	[Command("edit.audioPorts")]
	void _cmd_EditElementProperties()
	{
		// Properties and rename share this handler too, so all three commands open the same dialog
		// with null as its second argument.
		PropertiesDialog dlg = new PropertiesDialog(_session, null);
		dlg.DoModal();
	}
}
