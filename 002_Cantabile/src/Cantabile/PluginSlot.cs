/*
 * Shows one plugin as a table row, with controls for run mode, audio bypass, solo, name, preset,
 * MIDI filters, gain, wet/dry, pan and fade, plus level and MIDI activity meters and user notes.
 * The constructor builds the view tree, and Init then binds it to a Plugin. Init hands the plugin
 * to the shared PluginCommandDispatcher, connects the meters to the plugin's readers and
 * subscribes UpdateDisplay to the plugin's change events. UpdateDisplay copies plugin state into
 * the controls, while the control callbacks write changes back to the plugin or route them through
 * the dispatcher. OnRetireView undoes the binding, and because the callbacks dereference _plugin,
 * the controls are only usable between Init and retirement.
 */
using System;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;
using static Topten.GuiKit.Platform;
using Cantabile.Core;
using Cantabile.Racks;

namespace Cantabile
{
	/// <summary>
	/// Exposes the dispatcher as its command target, the bound plugin as its active object, and the
	/// plugin's name as its binding target.
	/// </summary>
	public class PluginSlot : TableRow, IProvideCommandTarget, IViewWithActiveObject, IViewWithBindingTarget
	{
		/// <summary>
		/// The dispatcher starts with no plugin and receives one in Init, so commands issued before
		/// binding have no plugin to act on.
		/// </summary>
		public PluginSlot() : base("TableRow_TopLevelItem")
		{
			// This must run before InitSubViews, because the preset-name button's initializer
			// reads _commandDispatcher.GetContextMenu while the tree is being built; with a null
			// dispatcher that read would throw.
			_commandDispatcher = new PluginCommandDispatcher(null);
			
			this.InitSubViews = new View[]
			{
				new LinearLayout(Orientation.Horizontal)
				{
					Gravity = Gravity.Top | Gravity.Left, 
					InitSubViews = new View[]
					{
						new Gripper(),
						_expandButton = new ExpandButton(),
						_audioBypassButton = new SymbolButton("SlotBypassButton")
						{
							Id = "buttonAudioBypass",
							InternalId = 2,
							Click = () => _plugin.AudioBypass = !_plugin.AudioBypass, 
							TooltipInfo = new CantabileTooltipInfo(	Translation.T("Audio Bypass"),
																	Translation.T("Bypasses the audio signal around this plugin.")),
							Tag = new BindingPoints(1), 
							PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this
						},
						_runningButton = new RunModeButton()
						{
							Id = "buttonRunMode",
							Click = (m)=> OnRunningButton(), 
							InternalId = 3,
							TooltipInfo = new CantabileTooltipInfo(Translation.T("Running"),
																	Translation.T("Starts the plugin processing audio and MIDI.")),
							Tag = new BindingPoints(0),
							PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this
						},
						_soloButton = new SoloModeButton()
						{
							Id = "buttonSoloMode",
							Click = OnSoloButton, 
							InternalId = 5,
							TooltipInfo = new CantabileTooltipInfo(Translation.T("Solo"),
																	Translation.T("Solo this object")),
							Tag = new BindingPoints(2, 3),
							MarginLeft = (22), 
							PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this
						},
					}
				},
				_pluginName = new SlotButton(Translation.T("Plugin Name"))
				{
					Id = "buttonName",
					InternalId = 6,
					ActsLikeMoveHandle = true,
					GetContextMenu = _commandDispatcher.GetContextMenu,
					KeyClick = ()=> {
						// Focus is taken first so the row is focused when the dispatcher's primary
						// action runs.
						TakeFocus(true);
						_commandDispatcher.InvokePrimaryAction();
					},
					DoubleClick = ()=> {
						// Double-click calls the KeyClick handler, so keyboard activation and
						// double-click run exactly the same path.
						_pluginName.KeyClick();
					},
					TooltipInfo = new CantabileTooltipInfo(	Translation.T("Plugin Name"),
															Translation.T("The name of this plugin.\n\nDouble click to open the plugin's editor or Alt+Double click to edit its parameters.")),
				}, 
				_presetName = new SlotButtonWithRename(Translation.T("None"))
				{
					Id = "buttonPreset",
					InternalId = 7,
					TrackPopup = OnPresetPopup,
					QuickEntry = OnPresetQuickEntry,
					TooltipInfo = new CantabileTooltipInfo(	Translation.T("Preset Name"),
															Translation.T("The name of the currently selected preset for this plugin.")),
					Tag = new BindingPoints(6, 5, 9, 10),
					OnRename = OnRenamePreset,
					PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this
				},
				new LinearLayout(Orientation.Horizontal)
				{
					Gravity = Gravity.Top | Gravity.Left, 
					Spacing = (5), 
					ShouldClip = true,
					InitSubViews = new View[]
					{
						_midiFilterButton = new SymbolButton("SlotMidiFiltersButton")
						{
							Id = "buttonMidiFilters", 
							InternalId = 8,
							Click = ()=> MainWindow.Instance.BubbleTarget.ExecuteCommand("edit.midiFilters"),
							TakesFocus = true, 
							TakesFocusOnClick = true, 
							TooltipInfo = new CantabileTooltipInfo(	Translation.T("MIDI Filters"),
																	Translation.T("Manipulate MIDI events being send to the plugin.")),
							Visible = Edition.Has(Feature.MidiFilters),
							PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this

						}, 
						_gainSlider = new Slider()
						{
							Id = "sliderGain",
							Title = Translation.T("Plugin Gain"),
							InternalId = 9,
							ValueChanged = ()=> { _plugin.Gain = (float)_gainSlider.Value; },
							TooltipInfo = new CantabileTooltipInfo(	Translation.T("Plugin Gain"),
																	Translation.T("Adjust the output gain of this plugin.\n\n${value}")),
							Tag = new BindingPoints(11),
							PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this
						}, 
						_wetDryKnob = new Knob()
						{
							Id = "knobWetDry",
							Value = (1), 
							HomeValue = (1), 
							Title = (null), 
							InternalId = 10,
							ValueChanged = (val) => _plugin.WetDryBalance = (float)val,
							SizePopupToFitString = Translation.T("50% Wet, 50% Dry"),
							FormatValue = (val)=>
							{
								// The exact endpoints get fixed labels; any other value is split
								// into percentages, for example 0.25 gives "25% Wet, 75% Dry".
								if (val == (0))
									return Translation.T("100% Dry");
								
								if (val==(1))
									return Translation.T("100% Wet");

								return string.Format(Translation.T("{0:0}% Wet, {1:0}% Dry"), val * 100, (1-val) * 100);
							},
							ParseValue = (str) =>
							{			
								// Typed text is read as a percentage, so "40" becomes 0.4;
								// double.Parse throws on text that is not a number.
								return double.Parse(str) / 100;
							},
							TooltipInfo = new CantabileTooltipInfo(	Translation.T("Wet/Dry Mix"),
																	Translation.T("Adjusts the wet/dry mix of this plugin.  By turning down this setting you can reduce the amount of effect applied to an audio signal.\n\n${value}")),
							Tag = new BindingPoints(12),
							PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this
						}, 
						_panKnob = new Knob()
						{
							Id = "knobPan",
							Title = Translation.T("Pan:"),
							InternalId = 11,
							FormatValue = PanAndFade.FormatPan,
							ParseValue = PanAndFade.ParsePan,
							SizePopupToFitString = Translation.T("100% Right"),
							SmallIncrement = (0.02f), 
							PositionToValue = (val) => 
							{
								// Maps knob position 0..1 to pan -1..1, so 0.75 gives 0.5. Results
								// strictly inside ±0.02 snap to centre: position 0.505 gives 0.01,
								// which becomes 0. ValueToPosition below is the inverse mapping.
								val = val * 2 - 1;
								if (val > -(0.02f) && val < (0.02f))
								{
									val = 0;
								}

								return val;
							},
							ValueToPosition = (val) => (val + 1) / 2,
							Value = (0), 
							HomeValue = (0), 
							ValueChanged = (val) => _plugin.PanPosition = (float)val,
							TooltipInfo = new CantabileTooltipInfo(	Translation.T("Pan"),
																	Translation.T("Pans the audio signal from left to right.\n\n${value}")),
							Tag = new BindingPoints(13),
							PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this
						}, 
						_faderKnob = new Knob()
						{
							Id = "knobFader",
							Title = Translation.T("Fade:"),
							InternalId = 12,
							FormatValue = PanAndFade.FormatFade,
							ParseValue = PanAndFade.ParseFade,
							SmallIncrement = (0.02f), 
							SizePopupToFitString = Translation.T("100% Front"),
							PositionToValue = (val) =>
							{
								// Same mapping as pan, but here both ends of the ±0.02 band are
								// inclusive, so exactly 0.02 also snaps to 0.
								val = val * 2 - 1;
								if (val >= -(0.02) && val<=(0.02))
								{
									val = 0;
								}

								return val;
							}, 
							ValueToPosition = (val) => (val + 1) / 2,
							Value = (0), 
							HomeValue = (1), 
							ValueChanged = (val) => _plugin.FadePosition = (float)val,
							TooltipInfo = new CantabileTooltipInfo(	Translation.T("Fade"),
																	Translation.T("Fades the audio signal from front to back.\n\n${value}")),
							Tag = new BindingPoints(14),
							PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this
						}, 
					}
				}, 
				new LinearLayout(Orientation.Horizontal)
				{
					Gravity = Gravity.Top | Gravity.Left, 
					InitSubViews = new View[]
					{
						_levelMeter = new LevelMeter()
						{
							Id = "levelMeter",
							MarginRight = (2), 
							MarginLeft = (2), 
							Width = (100), 
							MaxChannels = (4), 
							TooltipInfo = new CantabileTooltipInfo(	Translation.T("Audio Level Meter"),
																	Translation.T("Shows the level of audio signal coming from the plugin.")),
						}, 
						_midiInIndicator = new MidiActivityIndicator()
						{
							Id = "indicatorMidiIn",
							Width = (-2),
							Height = (-2),
							TooltipInfo = new CantabileTooltipInfo(	Translation.T("MIDI Input Indicator"),
																	Translation.T("Lights up when MIDI events arrive at the plugin.")),
						}, 
						_midiOutIndicator = new MidiActivityIndicator()
						{
							Id = "indicatorMidiOut",
							Width = (-2),
							Height = (-2),
							TooltipInfo = new CantabileTooltipInfo(	Translation.T("MIDI Output Indicator"),
																	Translation.T("Lights up when the plugin sends MIDI events.")),
						}, 
					}
				},
				_userNotes = new SlotButton("")
				{
					Id = "buttonUserNotes",
					InternalId = 13,
					Click = ()=>
					{													
						// The dialog is seeded with the current notes, and the plugin is only
						// updated when DoModal returns true, so cancelling leaves the notes
						// unchanged.
						var dlg = new Cantabile.Dialogs.UserNotesDialog(_plugin.UserNotes);
						if (dlg.DoModal())
						{
							_plugin.UserNotes = dlg.UserNotes;
						}
					},
					TooltipInfo = new CantabileTooltipInfo(	Translation.T("Comments"),
															Translation.T("Click to enter your own notes and reminders.")),
					PointerLock = MainWindow.Instance.IsPointerLocked,	// When dragging knobs, mouse can go out side window when maximized, so need this
				}, 
			};

			// Set after the initializer, when _gainSlider has been assigned inside the
			// InitSubViews array.
			_gainSlider.Kind = SliderKind.CenterDetent;
		}

		/// <summary>
		/// Shared by the context menu, the name button, the run-mode handlers and the
		/// command-target lookup.
		/// </summary>
		PluginCommandDispatcher _commandDispatcher;
		/// <summary>
		/// This field and the control fields below it are assigned inside the constructor's
		/// InitSubViews initializers, not in a separate step.
		/// </summary>
		ExpandButton _expandButton;
		RunModeButton _runningButton;
		SymbolButton _audioBypassButton;
		SoloModeButton _soloButton;
		SlotButton _pluginName;
		SlotButton _presetName;
		SymbolButton _midiFilterButton;
		Slider _gainSlider;
		Knob _wetDryKnob;
		Knob _panKnob;
		Knob _faderKnob;

		/// <summary>
		/// Null until Init and again after OnRetireView; UpdateDisplay and every control callback
		/// dereference it.
		/// </summary>
		Plugin _plugin;
		LevelMeter _levelMeter;
		MidiActivityIndicator _midiOutIndicator;
		MidiActivityIndicator _midiInIndicator;
		SlotButton _userNotes;

		public override string OnGetClassName()
		{
			return "PluginSlot";
		}

		/// <summary>
		/// When changed between TableHosted and floating
		/// </summary>
		protected override void OnTableHostedChanged()
		{
			// Show gripper and expand button?
			_expandButton.Gone = !TableHosted;
			(AllSubViews(false).OfType<Gripper>().First()).Gone = !TableHosted;

			// Standard
			base.OnTableHostedChanged();
		}

		/// <summary>
		/// Every command id resolves to the same dispatcher, which acts on whichever plugin is
		/// currently bound.
		/// </summary>
		ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
		{
			return _commandDispatcher;
		}

		/// <summary>
		/// Runs once from Init and then whenever the plugin raises UpdateDisplay or
		/// IsMidiFilterActiveChanged, pushing the plugin's current state into every control.
		/// </summary>
		void UpdateDisplay()
		{
			// Display as faded if suspended (or soloed away)
			Faded = _plugin.RunMode != RunMode.Running || _plugin.SoloState==SoloState.PartOfSoloNobodySoloed;

			// Set colors
			SlotColor = _plugin.Color;

			// Set buttons
			_runningButton.RunMode = _plugin.RunMode;
			// The solo state is shown as a three-way SoloState value rather than the plugin's
			// boolean Solo flag.
			_soloButton.SoloState = _plugin.SoloState;
			_runningButton.Failed = _plugin.IsFailed;
			_audioBypassButton.StateChecked = _plugin.AudioBypass;
			_expandButton.StateChecked = _plugin.DisplayExpanded;

			// Setup name and preset name
			_pluginName.Text = _plugin.Name;
			// A failed plugin always shows "(Failed)". With no host the text is "-". Otherwise the
			// program number is offset by BaseProgram, so with a base of 1, program 0 named
			// "Piano" shows "1: Piano".
			if (_plugin.IsFailed)
			{
				_presetName.Text = Translation.T("(Failed)");
			}
			else
			{
				_presetName.Text = _plugin.PluginHost==null ? "-" : string.Format("{0}: {1}", (_plugin.PluginHost.SelectedProgram + ProgramNumber.BaseProgram), _plugin.PluginHost.SelectedProgramName);
			}

			// Setup controls
			_gainSlider.Value = _plugin.Gain;
			_wetDryKnob.Value = _plugin.WetDryBalance;
			_panKnob.Value = _plugin.PanPosition;
			_faderKnob.Value = _plugin.FadePosition;

			// User notes
			_userNotes.Text = string.IsNullOrEmpty(_plugin.UserNotes) ? "-" : _plugin.UserNotes;

			// MIDI Filter
			_midiFilterButton.StateChecked = _plugin.AllMidiFilters.Any(x => x.IsActive);
		}

		/// <summary>
		/// Detaches both event handlers so the plugin stops calling into a retired view, then
		/// clears the meter and indicator providers so they no longer poll the plugin. Doing
		/// nothing when no plugin is bound makes a second retire harmless.
		/// </summary>
		protected override void OnRetireView()
		{
			// Unbind
			if (_plugin != null)
			{
				_plugin.UpdateDisplay -= UpdateDisplay;
				_plugin.IsMidiFilterActiveChanged -= UpdateDisplay;
				_plugin = null;

				_commandDispatcher.Plugin = null;
				_levelMeter.Provider = null;
				_midiInIndicator.LevelProvider = null;
				_midiOutIndicator.LevelProvider = null;
			}
			// Standard
			base.OnRetireView();
		}

		/// <summary>
		/// Binds the slot to a plugin, and throws if a plugin is already bound. The handlers are
		/// subscribed before the first UpdateDisplay call, so the controls show current state at
		/// once and stay in step afterwards.
		/// </summary>
		public void Init(Plugin plugin)
		{
			// Setup
			if (_plugin != null)
			{
				throw new InvalidOperationException("Initializing plugin slot with null plugin reference");
			}
			_plugin = plugin;
			_commandDispatcher.Plugin = plugin;
			// DebugName is taken once here and is not refreshed if the plugin is later renamed.
			DebugName = _plugin.Name;

			// Setup audio level meter
			_levelMeter.Provider = _plugin.AudioPeaks;

			// Setup MIDI indicators
			_midiInIndicator.LevelProvider = _plugin.ReadMidiInActivity;
			// These receive method groups, so each indicator reads the plugin's activity on demand
			// rather than being pushed values.
			_midiOutIndicator.LevelProvider = _plugin.ReadMidiOutActivity;

			// Bind
			_plugin.UpdateDisplay += UpdateDisplay;
			_plugin.IsMidiFilterActiveChanged += UpdateDisplay;
			UpdateDisplay();
		}

		/// <summary>
		/// Alt-click disables the plugin. A plain click sets Suspended back to Running, and every
		/// other mode, Running or Disabled, to Suspended.
		/// </summary>
		void OnSuspendButton()
		{
			if (Keyboard.IsKeyPressed(KeyCode.Menu))
			{
				_commandDispatcher.SetRunMode(RunMode.Disabled);
				return;
			}

			_commandDispatcher.SetRunMode(_plugin.RunMode == RunMode.Suspended ? RunMode.Running : RunMode.Suspended);
		}

		/// <summary>
		/// Alt-click disables the plugin. A plain click suspends a running plugin; any other mode,
		/// including Disabled, is set to Running.
		/// </summary>
		void OnRunningButton()
		{
			// Disable?
			if (Keyboard.IsKeyPressed(KeyCode.Menu))
			{
				// The early return keeps the toggle below from overriding the disable.
				_commandDispatcher.SetRunMode(RunMode.Disabled);
				return;
			}

			// Suspend
			_commandDispatcher.SetRunMode(_plugin.RunMode == RunMode.Running ? RunMode.Suspended : RunMode.Running);
		}

		/// <summary>
		/// Shows nothing when there is no plugin host. Items are the zero-based program indexes
		/// 0..ProgramCount-1, labelled with the BaseProgram offset, and clicking an item selects
		/// that index on the host.
		/// </summary>
		void OnPresetPopup()
		{
			if (_plugin.PluginHost==null)
				return;

			// Create popup
			var popup = new PopupMenu<int>(Translation.T("Choose Preset"));
			// The label is built from the host's name for each index, using the same format as the
			// preset button's text.
			popup.FormatItem = (index) => string.Format("{0}: {1}", (index + ProgramNumber.BaseProgram), _plugin.PluginHost.GetProgramName(index));
			popup.ClickItem = (index) => _plugin.PluginHost.SelectedProgram = index;
			popup.LoadItems = Enumerable.Range(0, _plugin.PluginHost.ProgramCount);

			// Add product info
			popup.AccessoryView = new LinearLayout(Orientation.Horizontal)
			{
				Width = GridLength.Star,
				Height = GridLength.Auto,
				Spacing = (5), 
				InitSubViews = new View[]
				{
					new TextView(string.Format(Translation.T("Preset Model: {0}"), _plugin.PluginHost.PresetModel.PresetModelDisplayName()))
					{
						Padding = new EdgeInsets(0, 2, 0, 0), 
						Width = GridLength.Star,
					},
					new Button(Translation.T("Change..."))
					{
						Id = "buttonChangePresetModel", 
						ThemeClass = "SubtleButton", 
						Click = ()=>
						{
							// Closes the open popup before the modal preset-model dialog appears.
							PopupWindow.EndTrackAll();
							new Cantabile.Dialogs.PresetModelDialog(_plugin).DoModal();
						}
					}
				}
			};

			// Setup selected item
			popup.SelectedItem = _plugin.SelectedProgram;

			// Track popup
			popup.Track(_presetName, Gravity.BottomLeft);
		}

		/// <summary>
		/// Returns false without a host, otherwise true after setting the program. The typed number
		/// is parsed with BaseProgram as the lower bound and ProgramCount + BaseProgram as the
		/// upper bound.
		/// </summary>
		bool OnPresetQuickEntry(string str)
		{
			if (_plugin.PluginHost==null)
				return false;

			int preset = Cantabile.Utils.IntegerText.Parse(str, (int?)((int)ProgramNumber.BaseProgram), (int?)(_plugin.PluginHost.ProgramCount + ProgramNumber.BaseProgram));
			// Converts the displayed number back to a zero-based program index by removing
			// BaseProgram; with a base of 1, typing "1" selects index 0.
			preset -= (int)ProgramNumber.BaseProgram;
			// The program is set on the host directly rather than through the command dispatcher.
			_plugin.PluginHost.SelectedProgram = preset;
			return true;
		}

		// IViewWithActiveObject
		bool IViewWithActiveObject.MonitorsActiveObject
		{
			// Returns false, so this view does not track the active object.
			get
			{
				return false;
			}
		}

		object IViewWithActiveObject.ActiveObject
		{
			get 
			{ 
				// Null whenever no plugin is bound.
				return _plugin; 
			}
		}

		public string GetBindingTargetName()
		{
			// The explicit cast makes the name come from the plugin's IBindingClass
			// implementation.
			return ((IBindingClass)_plugin).Name;
		}

		/// <summary>
		/// Ctrl-click flips only this plugin's Solo flag. A plain click asks the owner to solo it
		/// exclusively, or to turn its solo off if it is already soloed.
		/// </summary>
		void OnSoloButton()
		{
			// Ctrl+click?
			if (Keyboard.IsKeyPressed(KeyCode.Control))
			{
				_plugin.Solo = !_plugin.Solo;
				return;
			}

			_plugin.Owner.SetSoloExclusive(_plugin, !_plugin.Solo);
		}

		/// <summary>
		/// Does nothing when there is no host or the host cannot rename presets.
		/// </summary>
		void OnRenamePreset()
		{
			if (_plugin.PluginHost == null)
				return;

			if (!_plugin.PluginHost.CanSetPresetName)
				return;

			// Show dialog
			var dlg = new Cantabile.Dialogs.RenameDialog(Translation.T("Rename Program"), _plugin.PluginHost.SelectedProgramName, (newName) =>
			{ 
			});

			// Run dialog
			if (dlg.DoModal())
			{
				// If cleared do a proper unset...this restores the back/factory default name
				if (string.IsNullOrEmpty(dlg.NewName) && _plugin.PluginHost.PresetModel != PresetModel.None)
				{
					// Clearing the name under any preset model other than None passes null, which
					// restores the default name.
					_plugin.PluginHost.SetPresetName(null);
					return;
				}

				// Set preset name
				if (dlg.NewName != _plugin.PluginHost.SelectedProgramName)
				{
					// The host is only touched when the name actually changed, and the new name is
					// marked as an override.
					_plugin.PluginHost.SetPresetName(dlg.NewName, markOverride: true);
				}
			}
		}
	}
}
