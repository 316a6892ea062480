/*
 * Shows and edits one routing object in a rack row. The constructor builds the controls: a top
 * line holding the enable button, the source-port and target buttons, a second line of monitor,
 * gain, send-balance and details controls, a third line of meter, key range and indicators, and a
 * notes button. BindTrack attaches a route and chooses which controls apply, depending on whether
 * the route is an AudioRouteObject or a RouteConfig. It then subscribes RefreshDisplay and
 * RefreshKeyRange to the route's change notifications, and OnRetireView removes those same
 * subscriptions. User edits go from popups and handlers back into the route or its document.
 * BindTrack must run before any refresh or handler, since they all dereference _route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.GuiKit;

/// <summary>
/// Exposes the bound route as its boolean-state object, _commands as its command target, and the
/// route's block as its block source.
/// </summary>
public sealed class TrackInspectorView2 : ThemedControl, IBooleanState, IProvideCommandTarget, IBlockSource
{
	public TrackInspectorView2() : base(StringDecoder.GetString(1410058185))
	{
		// FindRackView is passed as a callback, so the rack view is looked up only when a command
		// needs it. The current item is set in BindTrack and cleared in OnRetireView.
		_commands = new MidiRouteCommands(FindRackView, null);

		// Clicking the popup arrow lists source ports through ShowSourcePortMenu. The context menu
		// is rebuilt from _commands each time it opens.
		_sourceButton = new DropDownButton(Localizer.Translate(StringDecoder.GetString(1410070951), null))
		{
			InternalId = 6,
			ActsLikeMoveHandle = true,
			PopupAction = ShowSourcePortMenu,
		};
		_sourceButton.SetPopupButtonEnabled(true);
		_sourceButton.ContextMenu = BuildCommandMenu;
		_sourceButton.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409935364), null), Localizer.Translate(StringDecoder.GetString(1409910933), null));
		_sourceButton.PointerLock = MainWindow2.Instance.TryReleasePointerLock;

		// The meter is limited to seven channels at a fixed width of 100. BindTrack hides it for
		// routes that are not audio, and RefreshDisplay feeds it the active mixer.
		_meter = new MeterView();
		_meter.MarginRight = 2;
		_meter.MarginLeft = 2;
		_meter.Width = 100;
		_meter.SetChannelLimit(7);
		_meter.MaxHeight = 20;
		_meter.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963161), null), Localizer.Translate(StringDecoder.GetString(1409911347), null));

		InitSubViews = new View[]
		{
			// Top line
			new LinearLayout(Orientation.Horizontal)
			{
				// The PassThroughView at the start of this line is the one OnShowBorderChanged
				// toggles, together with the enable button's 86/68 left margin.
				Gravity = Gravity.Left | Gravity.CenterVertical,
				Spacing = 2,
				InitSubViews = new View[]
				{
					new PassThroughView(),

					// Enable button
					(_enableButton = new IconButton(StringDecoder.GetString(1410057594))
					{
						InternalId = 3,
						Click = ToggleEnabled,
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057632), null), Localizer.Translate(StringDecoder.GetString(1409910881), null)),
						Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409910923) }),
						MarginLeft = 86,
						PointerLock = MainWindow2.Instance.TryReleasePointerLock,
					}),
				}
			},

			// Source port
			_sourceButton,

			// Target
			(_targetButton = new DropDownButton(Localizer.Translate(StringDecoder.GetString(1409910983), null))
			{
				// The target button opens its list through TrackPopup (ShowTargetMenu) rather than
				// through a Click handler.
				InternalId = 7,
				TrackPopup = ShowTargetMenu,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409910997), null), Localizer.Translate(StringDecoder.GetString(1409911020), null)),
				PointerLock = MainWindow2.Instance.TryReleasePointerLock,
			}),

			// Second line
			new LinearLayout(Orientation.Horizontal)
			{
				Gravity = Gravity.Left | Gravity.CenterVertical,
				Spacing = 5,
				InitSubViews = new View[]
				{
					(_monitorButton = new IconButton(StringDecoder.GetString(1409927940))
					{
						InternalId = 8,
						Click = () =>
						{
							// Runs a main-window command instead of touching the route directly.
							// The checked state is read back from the config's monitor in
							// RefreshDisplay.
							MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(StringDecoder.GetString(1410056112), null);
						},
						TakesFocus = true,
						TakesFocusOnClick = true,
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409990657), null), Localizer.Translate(StringDecoder.GetString(1409911589), null)),
						Visible = AppEnvironment.IsFormatEnabled(FeatureFlag.RouteMonitoring),
						PointerLock = MainWindow2.Instance.TryReleasePointerLock,
					}),

					(_gainSlider = new GainSlider()
					{
						Title = Localizer.Translate(StringDecoder.GetString(1409911644), null),
						InternalId = 9,
						ValueChanged = OnGainChanged,
						Gone = true,
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963279), null), Localizer.Translate(StringDecoder.GetString(1409911667), null)),
						Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410072500) }),
						PointerLock = MainWindow2.Instance.TryReleasePointerLock,
					}),

					(_sendBalanceButton = new TriStateButton()
					{
						Id = StringDecoder.GetString(1409911717),
						StateChanged = OnSendBalanceKindChanged,
						Gone = true,
						InternalId = 9,
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409935400), null), Localizer.Translate(StringDecoder.GetString(1409911745), null)),
						PointerLock = MainWindow2.Instance.TryReleasePointerLock,
					}),

					// Detail
					(_detailsButton = new DropDownButton(Localizer.Translate(StringDecoder.GetString(1410056619), null))
					{
						// Opens the route settings through _commands. RefreshKeyRange sets its
						// caption from FormatDetails, and BindTrack hides it unless the route is a
						// RouteConfig.
						InternalId = 9,
						Width = AutoSize.FillParent,
						Click = _commands.EditMidiRouteSettings,
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409990705), null), Localizer.Translate(StringDecoder.GetString(1409911804), null)),
						PointerLock = MainWindow2.Instance.TryReleasePointerLock,
					}),
				}
			},

			// Third line
			new LinearLayout(Orientation.Horizontal)
			{
				Gravity = Gravity.Left | Gravity.CenterVertical,
				InitSubViews = new View[]
				{
					_meter,

					(_keyboardRange = new KeyboardRangeView()
					{
						MarginRight = 2,
						MarginLeft = 2,
						Width = 100,
						Visible = false,
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409911408), null), Localizer.Translate(StringDecoder.GetString(1409911438), null)),
					}),

					(_targetIndicator = new TriStateIndicatorView() { Width=AutoSize.WrapContent, Height=AutoSize.WrapContent, TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409927817), null), Localizer.Translate(StringDecoder.GetString(1409911499), null)) }),
					(_filterIndicator = new TriStateIndicatorView() { Width=AutoSize.WrapContent, Height=AutoSize.WrapContent, TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963254), null), Localizer.Translate(StringDecoder.GetString(1409911549), null)) }),
				}
			},

			(_notesButton = new DropDownButton(string.Empty)
			{
				InternalId = 13,
				Click = EditUserNotes,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057224), null), Localizer.Translate(StringDecoder.GetString(1410057241), null)),
				PointerLock = MainWindow2.Instance.TryReleasePointerLock,
			}),
		};

		// Runs after the layout is built, because the slider field is only assigned inside the
		// initializer above.
		_gainSlider.SetKind(ActivationMode2.Volume);
	}


	/// <summary>
	/// FormatDetails indexes this list with (int)config.ConditionOperator, so its seven entries
	/// must follow the order of that enum's values.
	/// </summary>
	static string[] _operatorList = new string[]
	{
		StringDecoder.GetString(1410011800),
		StringDecoder.GetString(1410014125),
		StringDecoder.GetString(1410014117),
		StringDecoder.GetString(1410029019),
		StringDecoder.GetString(1410029027),
		StringDecoder.GetString(1410029034),
		StringDecoder.GetString(1410029042),
	};

	/// <summary>
	/// Null until BindTrack and again after OnRetireView. Every refresh and handler dereferences
	/// it.
	/// </summary>
	RoutableObject2 _route;
	DropDownButton _sourceButton;
	DropDownButton _targetButton;
	IconButton _enableButton;
	IconButton _monitorButton;
	GainSlider _gainSlider;
	TriStateButton _sendBalanceButton;
	DropDownButton _detailsButton;
	MeterView _meter;
	KeyboardRangeView _keyboardRange;
	TriStateIndicatorView _targetIndicator;
	TriStateIndicatorView _filterIndicator;
	DropDownButton _notesButton;
	MidiRouteCommands _commands;

	public override string OnGetClassName()
	{
		return StringDecoder.GetString(1409912115);
	}

	protected override void OnShowBorderChanged()
	{
		// First() requires a PassThroughView among the subviews; the constructor adds exactly one,
		// on the top line.
		AllSubViews(false).OfType<PassThroughView>().First().Gone = !showBorder;
		_enableButton.MarginLeft = showBorder ? 86 : 68;
		base.OnShowBorderChanged();
	}

	/// <summary>
	/// Removes exactly the handlers BindTrack added, while _route still holds the reference needed
	/// to reach them.
	/// </summary>
	protected override void OnRetireView()
	{
		if (_route != null)
		{
			_route.Changed.RemoveAction(RefreshDisplay);
		}

		var config = _route as RouteConfig;
		if (config != null)
		{
			config.ChangeTracker.RemoveAction(RefreshKeyRange);
			config.GetMonitor().Changed.RemoveAction(RefreshDisplay);
		}

		// Clears the indicator providers and the meter source so the view keeps no callbacks into
		// the retired route.
		_targetIndicator.StateProvider = null;
		_filterIndicator.StateProvider = null;
		_meter.SetSource(null);

		_route = null;
		_commands.SetCurrentItem(null);
		base.OnRetireView();
	}

	/// <summary>
	/// Each AddAction here is paired with a RemoveAction in OnRetireView.
	/// </summary>
	public void BindTrack(RoutableObject2 route)
	{
		_route = route;
		_commands.SetCurrentItem(route);
		_route.Changed.AddAction(RefreshDisplay, 0);

		// The gain slider, send-balance button and meter apply only to audio routes, so they are
		// Gone for any other kind.
		var audio = _route as AudioRouteObject;
		_gainSlider.Gone = audio == null;
		_sendBalanceButton.Gone = audio == null;
		_meter.Gone = audio == null;

		var config = _route as RouteConfig;
		_targetIndicator.Visible = config != null;
		_filterIndicator.Visible = config != null;
		_detailsButton.Gone = config == null;
		// With MIDI filters turned off, the key range is made invisible whatever the route kind.
		// Otherwise it is Gone for routes that are not configs.
		if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MidiFilters))
		{
			_keyboardRange.Visible = false;
		}
		else
		{
			_keyboardRange.Gone = config == null;
		}

		_monitorButton.Visible = config != null && AppEnvironment.IsFormatEnabled(FeatureFlag.RouteMonitoring);

		if (config != null)
		{
			_targetIndicator.StateProvider = config.GetRouteTarget;
			_filterIndicator.StateProvider = config.GetFilterOutput;
			config.ChangeTracker.AddAction(RefreshKeyRange, 0);
			config.GetMonitor().Changed.AddAction(RefreshDisplay, 0);
			// Called directly so the key-range controls reflect the config before any change
			// notification arrives.
			RefreshKeyRange();
		}

		RefreshDisplay();
	}

	/// <summary>
	/// Builds the source caption from name, separator and port, or from the port alone when the
	/// name is empty. A marker is appended when the SourcePortChanged flag is set and the port is
	/// non-empty, and the result is wrapped in a format string.
	/// </summary>
	public void RefreshDisplay()
	{
		string text;
		if (!string.IsNullOrEmpty(_route.GetName()))
		{
			text = _route.GetName() + StringDecoder.GetString(1410055928) + _route.GetSourcePort();
		}
		else
		{
			text = _route.GetSourcePort();
		}

		if ((_route.GetState() & StateFlags2.SourcePortChanged) != 0 && !string.IsNullOrEmpty(_route.GetSourcePort()))
			text += StringDecoder.GetString(1410012352);

		_sourceButton.Text = string.Format(StringDecoder.GetString(1410056976), text);

		// Target name
		text = _route.GetRouteLabel();
		// The changed marker needs either target flag set and a non-empty target name and port. A
		// missing name or port suppresses it.
		if ((_route.GetState() & (StateFlags2.TargetObjectChanged | StateFlags2.TargetPortChanged)) != 0 && !string.IsNullOrEmpty(_route.GetTargetName()) && !string.IsNullOrEmpty(_route.GetTargetPort()))
			text += StringDecoder.GetString(1410012352);

		if ((_route.GetState() & StateFlags2.FilterActive) != 0)
		{
			text += StringDecoder.GetString(1409912131);
		}

		_targetButton.Text = text;

		// Enabled state
		_enableButton.StateChecked = _route.IsEnabled();
		// Only Active clears the highlight, and only Error sets the button's error state. A status
		// not listed here leaves both as they were.
		switch (_route.GetStatus())
		{
			case ActivationState.Inactive:
				SetHighlighted(true);
				_enableButton.StateError = false;
				break;

			case ActivationState.Error:
				SetHighlighted(true);
				_enableButton.StateError = true;
				break;

			case ActivationState.Active:
				SetHighlighted(false);
				_enableButton.StateError = false;
				break;

			case ActivationState.Disabled:
				SetHighlighted(true);
				_enableButton.StateError = false;
				break;
		}

		// The meter source is reassigned on every refresh, so a change of active mixer is picked
		// up. Routes that are not audio detach it.
		var audio = _route as AudioRouteObject;
		if (audio != null)
		{
			_gainSlider.Value = audio.GetGainLevel();
			_sendBalanceButton.SetState(audio.GetSendBalanceKind());
			_meter.SetSource(audio.GetActiveMixer());
		}
		else
		{
			_meter.SetSource(null);
		}

		var config = _route as RouteConfig;
		if (config != null)
		{
			_monitorButton.StateChecked = config.GetMonitor().IsActive();
		}

		// An empty or null note shows a fixed placeholder instead of blank text.
		_notesButton.Text = string.IsNullOrEmpty(_route.UserNotes) ? StringDecoder.GetString(1410057326) : _route.UserNotes;
		RefreshKeyRange();
	}

	/// <summary>
	/// Returns early for routes that are not configs. The details caption is still updated when
	/// MIDI filters are off; only the keyboard range is hidden then.
	/// </summary>
	public void RefreshKeyRange()
	{
		var config = _route as RouteConfig;
		if (config == null)
			return;

		_detailsButton.Text = FormatDetails(config);

		if (config != null)
		{
			if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MidiFilters))
			{
				_keyboardRange.Visible = false;
				return;
			}

			_keyboardRange.SetRangeStart(config.KeyRangeMin);
			_keyboardRange.SetRangeEnd(config.KeyRangeMax);
			_keyboardRange.SetTranspose(config.Transpose);
			// The range view is shown only while the config is enabled, so disabling a route hides
			// its key range.
			_keyboardRange.Visible = config.IsEnabled();
		}
	}

	/// <summary>
	/// The list holds MIDI port names for a RouteConfig and audio port names for an
	/// AudioRouteObject. Selection is cleared first, and then the current port is selected if it
	/// appears in the list.
	/// </summary>
	void ShowSourcePortMenu()
	{
		var popup = new ListPopup<string>(Localizer.Translate(StringDecoder.GetString(1409912145), null));
		popup.SetFormatter(port => port);
		popup.SetItemChosen(OnSourcePortChosen);
		popup.SelectIndex(-1);

		if (_route is RouteConfig)
		{
			IListExtensions.AddRange(popup.GetItems(), _route.GetRoute().GetMidiPortNames(true));
		}
		if (_route is AudioRouteObject)
		{
			IListExtensions.AddRange(popup.GetItems(), _route.GetRoute().GetAudioPortNames(true));
		}

		popup.SelectItem(_route.GetSourcePort());
		popup.Track(_sourceButton, Gravity.Bottom);
	}

	/// <summary>
	/// A null entry comes first and stands for no target; the formatter shows a translated label
	/// for it. Choosing null clears the wire source, and any other choice passes its route and port
	/// name. RefreshDisplay runs straight after.
	/// </summary>
	void ShowTargetMenu()
	{
		var popup = new ListPopup<RouteChoice>(Localizer.Translate(StringDecoder.GetString(1409912175), null));
		popup.SetFormatter(choice =>
		{
			if (choice != null)
				return choice.displayName;
			return Localizer.Translate(StringDecoder.GetString(1410012341), null);
		});
		popup.SetItemChosen(choice =>
		{
			var document = _route.GetRoute().GetDocument();
			if (choice == null)
			{
				document.ChangeWireSource(_route, null, null);
			}
			else
			{
				document.ChangeWireSource(_route, choice.route, choice.name);
			}
			RefreshDisplay();
		});
		popup.SelectIndex(-1);

		popup.GetItems().Add(null);
		// Candidates are the document's objects that IsValidTarget accepts, expanded to one choice
		// per port and sorted by display name.
		IListExtensions.AddRange(popup.GetItems(),
			_route.GetRoute().GetDocument().GetObjects()
				.Where(IsValidTarget)
				.SelectMany(GetRouteChoices)
				.OrderBy(choice => choice.displayName));

		// The null entry matches when the route has no target name. Any other entry must match the
		// target's name, object kind and port.
		popup.SelectIndex(EnumerableExtensions.FindIndex(popup.GetItems(), choice =>
		{
			if (choice == null)
				return string.IsNullOrEmpty(_route.GetTargetName());
			return choice.route.GetName() == _route.GetTargetName() && choice.route.GetObjectKind() == _route.GetTargetKind() && choice.name == _route.GetTargetPort();
		}));

		popup.Track(_targetButton, Gravity.Bottom);
	}

	/// <summary>
	/// Target channels are stored zero-based, with -1 meaning none, and are shown one-based: 9 is
	/// shown as 10.
	/// </summary>
	static string FormatDetails(RouteConfig config)
	{
		var builder = new StringBuilder();

		// Source channels
		builder.AppendFormat(StringDecoder.GetString(1410056976), ChannelMaskFormatter.Format(config.SourceChannelMask));

		// Target channels
		if (config.TargetChannel != -1)
		{
			builder.AppendFormat(StringDecoder.GetString(1409912197), config.TargetChannel + 1);
		}

		if (AppEnvironment.IsFormatEnabled(FeatureFlag.MidiFilters))
		{
			// Program number
			if (config.IsSourceProgramNumberEnabled())
			{
				builder.AppendFormat(Localizer.Translate(StringDecoder.GetString(1409912214), null), ProgramNumberText.FormatProgram(config.GetSourceProgramNumber(), false));
			}

			// A negative maximum means the top key, 127. A range is shown only when it is narrower
			// than 0–127. Min 0 and max 60 shows only the maximum. Min 36 and max -1 (treated as
			// 127) shows only the minimum. Min 36 and max 96 shows both. Min 0 with max -1 shows
			// nothing.
			int max = config.KeyRangeMax;
			if (max < 0)
				max = 127;
			if (config.KeyRangeMin > 0 || (config.KeyRangeMax >= 0 && config.KeyRangeMax < 127))
			{
				builder.AppendFormat(StringDecoder.GetString(1410061829));
				if (config.KeyRangeMin == 0)
				{
					builder.AppendFormat(Localizer.Translate(StringDecoder.GetString(1409912230), null), NoteNumbers.FormatNote(config.KeyRangeMax));
				}
				else if (max == 127)
				{
					builder.AppendFormat(Localizer.Translate(StringDecoder.GetString(1409912246), null), NoteNumbers.FormatNote(config.KeyRangeMin));
				}
				else
				{
					builder.AppendFormat(Localizer.Translate(StringDecoder.GetString(1409912266), null), NoteNumbers.FormatNote(config.KeyRangeMin), NoteNumbers.FormatNote(config.KeyRangeMax));
				}
			}

			// Transpose
			if (config.Transpose != 0)
				builder.AppendFormat(Localizer.Translate(StringDecoder.GetString(1409912281), null), IntervalFormat.FormatSignedInterval(config.Transpose, StringDecoder.GetString(1409999654)));

			// Condition
			if (config.IsConditionCcEnabled())
				builder.AppendFormat(Localizer.Translate(StringDecoder.GetString(1409912297), null), config.GetConditionCc(), _operatorList[(int)config.ConditionOperator], config.ConditionValue);
		}

		return builder.ToString();
	}

	/// <summary>
	/// Reports not ready and offers the bound route as its state object.
	/// </summary>
	bool IBooleanState.IsReady()
	{
		return false;
	}

	object IBooleanState.GetState()
	{
		return _route;
	}

	ICommandTarget IProvideCommandTarget.GetCommandTarget(string name)
	{
		// Returns the same command handler whatever name is asked for.
		return _commands;
	}

	/// <summary>
	/// A null route yields null through the conditional access.
	/// </summary>
	public IAliasable GetBlock()
	{
		return ((IBlockProvider)_route)?.GetBlock();
	}

	/// <summary>
	/// Looked up on each call, so it follows whichever rack view currently contains this view.
	/// </summary>
	SplitRackView FindRackView()
	{
		return SuperviewOfType<SplitRackView>();
	}

	void ToggleEnabled()
	{
		_route.SetEnabled(!_route.IsEnabled());
	}

	Menu BuildCommandMenu()
	{
		return _commands.CreateMenu(false, null);
	}

	/// <summary>
	/// Converts the slider value to float for the route. Routes that are not audio are ignored.
	/// </summary>
	void OnGainChanged()
	{
		var audio = _route as AudioRouteObject;
		if (audio != null)
		{
			audio.SetGainLevel((float)_gainSlider.Value);
		}
	}

	void OnSendBalanceKindChanged(int state)
	{
		(_route as AudioRouteObject).SetSendBalanceKind(state);
	}

	/// <summary>
	/// The modal dialog starts from the current notes, and only a confirmed dialog writes its text
	/// back.
	/// </summary>
	void EditUserNotes()
	{
		var dlg = new TextInputDialog(_route.UserNotes);
		if (dlg.DoModal())
		{
			_route.UserNotes = dlg.GetText();
		}
	}

	/// <summary>
	/// Rewires only when the chosen port differs from the current one, and ignores a call with no
	/// bound route.
	/// </summary>
	void OnSourcePortChosen(string port)
	{
		if (_route != null && _route.GetSourcePort() != port)
		{
			_route.GetRoute().GetDocument().ReassignWire(_route, _route.GetRoute(), port);
		}
	}

	/// <summary>
	/// Rejects any object that DependsOn reports as depending on this route's owner and route, so
	/// such objects never appear in the target list.
	/// </summary>
	bool IsValidTarget(RoutableObject target)
	{
		return !target.DependsOn(_route.GetRoute(), _route);
	}

	/// <summary>
	/// Audio routes are offered audio folder names and all others MIDI folder names. Each display
	/// name joins the target's display name, a separator and the port.
	/// </summary>
	IEnumerable<RouteChoice> GetRouteChoices(RoutableObject target)
	{
		if (_route is AudioRouteObject)
		{
			return target.GetAudioFolderNames(true).Select(port => new RouteChoice()
			{
				route = target,
				name = port,
				displayName = target.GetDisplayName() + StringDecoder.GetString(1410044274) + port,
			});
		}

		return target.GetMidiFolderNames(true).Select(port => new RouteChoice()
		{
			route = target,
			name = port,
			displayName = target.GetDisplayName() + StringDecoder.GetString(1410044274) + port,
		});
	}

	/// <summary>
	/// route and name are passed to ChangeWireSource, while displayName is used for the list text
	/// and sorting.
	/// </summary>
	sealed class RouteChoice
	{
		public string displayName;
		public RoutableObject route;
		public string name;
	}
}
