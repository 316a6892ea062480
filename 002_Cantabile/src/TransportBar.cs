/*
 * Builds a horizontal bar with three parts: a left pane of toggles, metronome, transport, loop and
 * song buttons; a quick control bar in the middle; and a right pane of mode, countdown, gain
 * sliders, level meters, MIDI status indicators, and status and engine buttons. The constructor
 * subscribes handlers to AppHost and MainWindow2 events. Each handler reads the current state from
 * its source and copies it into button flags or slider values, and slider moves flow back into the
 * host's master gains. A static table of control definitions maps menu labels and persistence keys
 * to view ids. That table drives both the right-click menu that hides controls and the string form
 * used to save and restore those choices. OnLayoutSubviews separately collapses meters, indicators
 * and sliders as the bar gets narrower.
 */
using Cantabile;
using Cantabile.Core;
using System;
using System.Collections.Generic;
using Topten.GuiKit;

public sealed class TransportBar: Topten.GuiKit.LinearLayout
{
	/// <summary>
	/// Shared by every instance. Each entry describes one group of views the user can hide, by
	/// label, key and view ids. Entries made with the parameterless constructor have a null Label
	/// and become menu separators. Table order is the menu order in OnContextMenu.
	/// </summary>
	private static ControlDefinition[] s_ControlDefinitions;

	public TransportBar()
		: base(Topten.GuiKit.Orientation.Horizontal)
	{
		Name = Localizer.Translate(StringDecoder.GetString(1409988834), null);
		ThemeClass = StringDecoder.GetString(1409988855);

		Width = AutoSize.FillParent;
		Height = AutoSize.WrapContent;
		Gravity = Topten.GuiKit.Gravity.VCenter;
		Padding = new Topten.GuiKit.EdgeInsets(0, 7, 0, 7);

		Id = StringDecoder.GetString(1409988855);

		// The whole tree is built in one initializer, with fields assigned inline so later code
		// can reach the views directly. The Ids given here are what s_ControlDefinitions looks up
		// through FindViewById, so changing an Id means changing the matching table entry. The
		// upper indicator's lambda fetches AppHost on every call, while the lower indicator's
		// method group is bound to the instance fetched at construction.
		InitSubViews = new Topten.GuiKit.View[]
		{
			m_LeftPane = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal)
			{
				RenderMode = Topten.GuiKit.RenderMode.Composited,
				MinWidth = 10,
				Height = 50,
				Gravity = Topten.GuiKit.Gravity.VCenter,
				Spacing = 2,
				Padding = new Topten.GuiKit.EdgeInsets(10, 0, 10, 0),
				InitSubViews = new Topten.GuiKit.View[]
				{
					m_LiveModeToggle = new CommandButton(StringDecoder.GetString(1409989381), StringDecoder.GetString(1410055644)) {
						Id = StringDecoder.GetString(1409989407),
						Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.LiveMode),
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409989426), null), Localizer.Translate(StringDecoder.GetString(1409989442), null)),
						Tag = new KeyedValues(StringDecoder.GetString(1409976209), new string[] { StringDecoder.GetString(1409989564) })
					},
					m_PointerLockToggle = new CommandButton(StringDecoder.GetString(1409989581), StringDecoder.GetString(1409977132)) {
						Id = StringDecoder.GetString(1409989604),
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409989628), null), Localizer.Translate(StringDecoder.GetString(1409989137), null)),
						Tag = new KeyedValues(StringDecoder.GetString(1409976209), new string[] { StringDecoder.GetString(1409989230) }),
						DoubleClick = () =>
						{
							// Reads the current pointer-lock setting from MainWindow2 and writes
							// back its inverse, then calls PointerLockOffOnce after the new
							// setting is in place.
							MainWindow2.Instance.SetPointerLockEnabled(!MainWindow2.Instance.IsPointerLockEnabled());
							MainWindow2.Instance.PointerLockOffOnce();
						}
					},
					m_ToggleSeparator = new SeparatorView(),
					m_MetronomeButton = new MetronomeMenuButton() {
						Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.Metronome),
						Tag = new KeyedValues(StringDecoder.GetString(1410047985), new string[] { StringDecoder.GetString(1409989244), StringDecoder.GetString(1409989270) })
					},
					m_PlayButton = new CommandButton(StringDecoder.GetString(1410051677), StringDecoder.GetString(1410053265)) {
						Id = StringDecoder.GetString(1409989295),
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053286), null), Localizer.Translate(StringDecoder.GetString(1410051699), null)),
						Tag = new KeyedValues(StringDecoder.GetString(1410067150), new string[] { StringDecoder.GetString(1410051741), StringDecoder.GetString(1410051754) })
					},
					m_PauseButton = new CommandButton(StringDecoder.GetString(1410051770), StringDecoder.GetString(1410053921)) {
						Id = StringDecoder.GetString(1409989310),
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053319), null), Localizer.Translate(StringDecoder.GetString(1410051791), null)),
						Tag = new KeyedValues(StringDecoder.GetString(1410067150), new string[] { StringDecoder.GetString(1410051833), StringDecoder.GetString(1410051754) })
					},
					m_StopButton = new CommandButton(StringDecoder.GetString(1410048261), StringDecoder.GetString(1410053331)) {
						Id = StringDecoder.GetString(1409989324),
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053344), null), Localizer.Translate(StringDecoder.GetString(1410048283), null)),
						Tag = new KeyedValues(StringDecoder.GetString(1410067150), new string[] { StringDecoder.GetString(1410048326), StringDecoder.GetString(1410048339) })
					},
					m_LoopButton = new CommandButton(StringDecoder.GetString(1410048348), StringDecoder.GetString(1410048374)) {
						Id = StringDecoder.GetString(1409989347),
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410048399), null), Localizer.Translate(StringDecoder.GetString(1410048415), null))
						{
							// The incoming text is ignored. The placeholder is computed from the
							// transport's loop mode each time it is asked for, not fixed when the
							// bar is built.
							GetPlaceholder = text => LoopStateInfo.GetLoopModeLabel(AppHost.GetInstance().GetTransport().GetLoopMode())
						},
						Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.SongSelection),
						Tag = new KeyedValues(StringDecoder.GetString(1410067150), new string[]
						{
							StringDecoder.GetString(1410044257),
							StringDecoder.GetString(1410048491),
							StringDecoder.GetString(1410048511),
							StringDecoder.GetString(1410048013),
							StringDecoder.GetString(1410048037),
							StringDecoder.GetString(1410048066),
							StringDecoder.GetString(1410048091),
							StringDecoder.GetString(1410048119)
						})
					},
					m_SongButton = new SingleLineButton(StringDecoder.GetString(1410057326)) {
						Id = StringDecoder.GetString(1409989366),
						Width = AutoSize.FillParent,
						TrackPopup = ShowSongMenu,
						Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.SongSelection),
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409989906), null), Localizer.Translate(StringDecoder.GetString(1409989931), null))
					},
				},
			},
			m_QuickControlBar = new QuickControlBar()
			{
				Name = Localizer.Translate(StringDecoder.GetString(1409990131), null),
				Width = AutoSize.FillParent
			},
			m_RightPane = new SecondaryRow()
			{
				RenderMode = Topten.GuiKit.RenderMode.Composited,
				MinWidth = 10,
				Height = 50,
				Tag = 1,
				Gravity = Topten.GuiKit.Gravity.VCenter,
				Spacing = 2,
				Padding = new Topten.GuiKit.EdgeInsets(10, 0, 0, 0),
				InitSubViews = new Topten.GuiKit.View[]
				{
					m_ModeButton = new ModeMenuButton() {
						Id = StringDecoder.GetString(1409989632),
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410051414), null), Localizer.Translate(StringDecoder.GetString(1410048857), null)),
						Tag = new KeyedValues(StringDecoder.GetString(1410046833), new string[] { StringDecoder.GetString(1410048961), StringDecoder.GetString(1410048980), StringDecoder.GetString(1410049005) })
					},
					new CommandButton(StringDecoder.GetString(1409989659), StringDecoder.GetString(1409989676)) {
						Id = StringDecoder.GetString(1409989705),
						TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410046849), null), Localizer.Translate(StringDecoder.GetString(1409989731), null)),
						Tag = new KeyedValues(StringDecoder.GetString(1409976209), new string[] { StringDecoder.GetString(1410046833) })
					},
					new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Vertical)
					{
						Id = StringDecoder.GetString(1409989828),
						Width = AutoSize.WrapContent,
						Height = AutoSize.FillParent,
						Spacing = -10,
						InitSubViews = new Topten.GuiKit.View[]
						{
							m_CountdownButton = new CommandButton(StringDecoder.GetString(1409989851), null) {
								Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.CountdownTimer),
								TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410065511), null), Localizer.Translate(StringDecoder.GetString(1409989864), null)),
								TrackPopup = ShowCountdownPopup
							},
							m_CountdownText = new BoundTextView(StringDecoder.GetString(1410014489)) {
								Width = AutoSize.FillParent,
								Gravity = Topten.GuiKit.Gravity.Center,
								ThemeClass = StringDecoder.GetString(1409990455),
								Hidden = true
							},
						}
					},
					new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal)
					{
						Width = AutoSize.FillParent,
						Height = AutoSize.FillParent,
						Gravity = Topten.GuiKit.Gravity.Center,
						InitSubViews = new Topten.GuiKit.View[]
						{
							m_SliderPane = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Vertical)
							{
								Id = StringDecoder.GetString(1409990468),
								Width = AutoSize.WrapContent,
								Height = AutoSize.WrapContent,
								Spacing = 4,
								InitSubViews = new Topten.GuiKit.View[]
								{
									m_UpperSlider = new GainSlider() {
										Id = StringDecoder.GetString(1410045298),
										Title = Localizer.Translate(StringDecoder.GetString(1409990490), null),
										InternalId = 8,
										TakesFocus = true,
										ValueChanged = OnUpperSliderChanged,
										TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409990513), null), Localizer.Translate(StringDecoder.GetString(1409990537), null)),
										Tag = new KeyedValues(StringDecoder.GetString(1410068161), new string[] { StringDecoder.GetString(1410068091) }),
										PointerLock = () => MainWindow2.Instance.TryReleasePointerLock()
									},
									m_LowerSlider = new GainSlider() {
										Id = StringDecoder.GetString(1410045273),
										Title = Localizer.Translate(StringDecoder.GetString(1409990605), null),
										InternalId = 7,
										TakesFocus = true,
										ValueChanged = OnLowerSliderChanged,
										TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409990635), null), Localizer.Translate(StringDecoder.GetString(1409990146), null)),
										Tag = new KeyedValues(StringDecoder.GetString(1410068161), new string[] { StringDecoder.GetString(1410068107) }),
										PointerLock = () => MainWindow2.Instance.TryReleasePointerLock()
									},
								}
							},
							m_MeterPane = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Vertical)
							{
								Id = StringDecoder.GetString(1409990213),
								Width = AutoSize.WrapContent,
								Height = AutoSize.WrapContent,
								Spacing = 5,
								InitSubViews = new Topten.GuiKit.View[]
								{
									m_UpperMeter = new MeterView() {
										Id = StringDecoder.GetString(1409990235),
										MinHeight = 15,
										MaxHeight = 24,
									},
									m_LowerMeter = new MeterView() {
										Id = StringDecoder.GetString(1409990263),
										MinHeight = 15,
										MaxHeight = 24,
									},
								}
							},
							m_IndicatorPane = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Vertical)
							{
								Id = StringDecoder.GetString(1409990290),
								Width = AutoSize.WrapContent,
								Height = AutoSize.WrapContent,
								Spacing = 1,
								MarginLeft = 3,
								InitSubViews = new Topten.GuiKit.View[]
								{
									m_UpperIndicator = new TriStateIndicatorView() {
										Id = StringDecoder.GetString(1409990317),
										StateProvider = () => AppHost.GetInstance().GetMasterMidiInputStatus()
									},
									m_LowerIndicator = new TriStateIndicatorView() {
										Id = StringDecoder.GetString(1409990350),
										StateProvider = AppHost.GetInstance().GetMasterMidiOutputStatus
									},
								}
							},
						}
					},
					m_StatusPane = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal)
					{
						Width = AutoSize.WrapContent,
						Gravity = Topten.GuiKit.Gravity.Right,
						InitSubViews = new Topten.GuiKit.View[]
						{
							m_StatusButton = new CommandButton(StringDecoder.GetString(1409990382), StringDecoder.GetString(1409974817)) {
								Id = StringDecoder.GetString(1409986819),
								TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409986842), null), Localizer.Translate(StringDecoder.GetString(1409986861), null)),
								Tag = new KeyedValues(StringDecoder.GetString(1410069306), new string[] { StringDecoder.GetString(1410068848) })
							},
							m_EngineButton = new HoldToggleButton() {
								Id = StringDecoder.GetString(1409986917),
								TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409986939), null), Localizer.Translate(StringDecoder.GetString(1409986952), null)),
								Tag = new KeyedValues(StringDecoder.GetString(1410069306), new string[] { StringDecoder.GetString(1410069365) })
							},
						}
					},
				}
			},
		};

		// The upper meter and upper slider belong to the master input, and the lower ones to the
		// master output. OnUpperSliderChanged and OnLowerSliderChanged follow the same pairing.
		m_UpperMeter.SetSource(AppHost.GetInstance().GetMasterIndicatorInputs());
		m_LowerMeter.SetSource(AppHost.GetInstance().GetMasterIndicatorOutputs());

		m_LowerSlider.SetKind(ActivationMode2.Volume);
		m_UpperSlider.SetKind(ActivationMode2.Volume);

		// Host gain changes are written back into the sliders. Together with the slider
		// ValueChanged handlers, this keeps each slider and its host gain in step in both
		// directions.
		AppHost.GetInstance().MasterOutputGainChanged.AddAction(OnLowerGainChanged, 0);
		AppHost.GetInstance().MasterInputGainChanged.AddAction(OnUpperGainChanged, 0);
		AppHost.GetInstance().RunningChanged.AddAction(OnAudioEngineStateChanged, 0);
		AppHost.GetInstance().CountdownTimer.AddStateChangedHandler(UpdateCountdownState);
		AppHost.GetInstance().AudioEngineErrorChanged.AddHandler(OnAudioEngineError, 0);
		// Item changes and state changes both go to UpdateTransportState, because both affect
		// which transport buttons are enabled and checked.
		AppHost.GetInstance().GetTransport().itemChanged.AddAction(OnTransportItemChanged, 0);
		AppHost.GetInstance().GetTransport().stateChanged.AddAction(OnTransportStateChanged, 0);
		AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(OnLoopModeChanged, 0);
		BusyIndicator.AddBusyListener(OnBusyChanged);

		// currentSong is a local captured by the lambda, so it remembers the song seen at the
		// previous callback. The handler ignores its song argument and asks AppHost for the
		// current song. It unhooks UpdateSongName from the old song's router before hooking the
		// new one, so only the current song's router can refresh the name.
		Song currentSong = null;
		AppHost.GetInstance().songChangedHandler.AddHandler(song =>
		{
			if (currentSong != null)
			{
				currentSong.GetRouter().RemoveChangeHandler(UpdateSongName);
			}
			currentSong = AppHost.GetInstance().GetCurrentSong();
			if (currentSong != null)
			{
				currentSong.GetRouter().AddChangeHandler(UpdateSongName);
			}
			UpdateSongName();
		}, 0);
		// Sets the initial text. currentSong starts as null, so no router change handler is
		// attached until the first song-change callback runs.
		UpdateSongName();

		AppHost.GetInstance().GetControlCurveHost().EnabledChanged.AddAction(OnMetronomeEnabledChanged, 0);
		MainWindow2.Instance.LiveModeChanged.AddHandler(SetFirstToggleChecked, 0);
		MainWindow2.Instance.PointerLockChanged.AddHandler(SetSecondToggleState, 0);
		// PointerLockDirty triggers the short blink on the pointer-lock toggle; see StartBlink and
		// OnBlinkTick.
		MainWindow2.Instance.PointerLockDirty.AddAction(StartBlink, 0);

		// The subscriptions above react to changes, so the starting transport, loop and gain state
		// is pulled in explicitly here.
		UpdateTransportState();
		UpdateLoopMode();

		m_LowerSlider.Value = AppHost.GetInstance().GetMasterOutputGain();
		m_UpperSlider.Value = AppHost.GetInstance().GetMasterInputGain();
	}

	/// <summary>
	/// Runs once, before the type is first used, so the labels are translated once and shared by
	/// all bars.
	/// </summary>
	static TransportBar()
	{
		// There are 18 entries, 4 of them separators. The play, pause and stop buttons form a
		// single entry, so they are hidden and shown together. For every labelled entry,
		// ViewIds[0] is the view whose state is read back. Permission gates both menu entries and
		// visibility.
		s_ControlDefinitions = new ControlDefinition[]
		{
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409989426), null), StringDecoder.GetString(1409987010), StringDecoder.GetString(1409989407)) { Permission = FeatureFlag.LiveMode },
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409989628), null), StringDecoder.GetString(1409987029), StringDecoder.GetString(1409989604)),
			new ControlDefinition(),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409989106), null), StringDecoder.GetString(1409987053), StringDecoder.GetString(1409989085)) { Permission = FeatureFlag.Metronome },
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409986562), null), StringDecoder.GetString(1409986586), new string[] { StringDecoder.GetString(1409989295), StringDecoder.GetString(1409989310), StringDecoder.GetString(1409989324) }),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1410048399), null), StringDecoder.GetString(1409986601), StringDecoder.GetString(1409989347)) { Permission = FeatureFlag.SongSelection },
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409989906), null), StringDecoder.GetString(1409986620), StringDecoder.GetString(1409989366)) { Permission = FeatureFlag.SongSelection },
			new ControlDefinition(),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1410051414), null), StringDecoder.GetString(1409986648), StringDecoder.GetString(1409989632)),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1410046849), null), StringDecoder.GetString(1409986675), StringDecoder.GetString(1409989705)),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1410065511), null), StringDecoder.GetString(1409986693), StringDecoder.GetString(1409989828)) { Permission = FeatureFlag.CountdownTimer },
			new ControlDefinition(),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409986708), null), StringDecoder.GetString(1409986730), StringDecoder.GetString(1409990468)),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409986744), null), StringDecoder.GetString(1409986774), StringDecoder.GetString(1409990213)),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409986788), null), StringDecoder.GetString(1409987333), StringDecoder.GetString(1409990290)),
			new ControlDefinition(),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409986842), null), StringDecoder.GetString(1409987360), StringDecoder.GetString(1409986819)),
			new ControlDefinition(Localizer.Translate(StringDecoder.GetString(1409986939), null), StringDecoder.GetString(1409987391), StringDecoder.GetString(1409986917)),
		};
	}

	/// <summary>
	/// Collapses panes as the bar narrows. At a width of 1000, meters and indicators are gone and
	/// the sliders stay. At 900, all three are gone. At 1300 or more, everything comes back. Each
	/// pane is written only when its Gone state differs from the computed value.
	/// </summary>
	protected override void OnLayoutSubviews()
	{
		bool gone = this.VisibleBounds.Width < 1300;
		// m_MeterPane's state serves as the test for both panes, since this method sets both
		// together.
		if (m_MeterPane.Gone != gone)
		{
			m_IndicatorPane.Gone = gone;
			m_MeterPane.Gone = gone;
		}

		gone = this.VisibleBounds.Width < 950;
		if (m_SliderPane.Gone != gone)
		{
			m_SliderPane.Gone = gone;
		}

		base.OnLayoutSubviews();
	}

	/// <summary>
	/// Collects the keys of labelled groups whose first view is flagged StateUserHidden, in table
	/// order. For example, if only the metronome and countdown groups are user-hidden, the result
	/// is those two keys joined by the separator string. Feature gating does not affect this,
	/// because only StateUserHidden is read.
	/// </summary>
	public string GetHiddenControlNames()
	{
		List<string> names = new List<string>();
		foreach (ControlDefinition definition in s_ControlDefinitions)
		{
			if (definition.Label != null && FindViewById(definition.ViewIds[0]).StateUserHidden)
			{
				names.Add(definition.Key);
			}
		}
		return string.Join(StringDecoder.GetString(1410056201), names);
	}

	public void SetHiddenControls(string value)
	{
		// value must not be null. An empty value splits into a single empty entry.
		string[] hiddenKeys = value.Split(';', StringSplitOptions.None);
		foreach (ControlDefinition definition in s_ControlDefinitions)
		{
			if (definition.Label != null)
			{
				// A group is hidden when its key appears among the split entries. Keys not listed
				// become visible again unless their feature flag is off.
				bool hidden = EnumerableExtensions2.IndexOfElement(hiddenKeys, definition.Key) >= 0;
				foreach (string viewId in definition.ViewIds)
				{
					Topten.GuiKit.View view = FindViewById(viewId);
					// Gone combines the user's choice with the feature flag. StateUserHidden
					// records only the user's choice, so GetHiddenControlNames reports just what
					// the user picked.
					view.Gone = hidden || !AppEnvironment.IsFormatEnabled(definition.Permission);
					view.StateUserHidden = hidden;
				}
			}
		}
		// The toggles may have changed visibility, so the separator next to them is recomputed.
		UpdateToggleSeparator();
	}

	/// <summary>
	/// The menu is rebuilt from the table on every right-click. Entries whose Permission is not
	/// enabled are left out completely.
	/// </summary>
	protected override void OnContextMenu(PointerKind kind, Topten.GuiKit.View view, Vector? position)
	{
		Menu menu = new Menu(null);
		foreach (ControlDefinition definition in s_ControlDefinitions)
		{
			if (!AppEnvironment.IsFormatEnabled(definition.Permission))
				continue;

			if (definition.Label == null)
			{
				menu.Items.Add(new MenuSeparator());
			}
			else
			{
				menu.Items.Add(new MenuItem(definition.Label, null)
				{
					Checked = !FindViewById(definition.ViewIds[0]).Gone,
					Clicked = item =>
					{
						// Every view in the group gets the same Gone and StateUserHidden values
						// from item.Checked, so the group changes as one and the choice shows up
						// in GetHiddenControlNames.
						foreach (string viewId in definition.ViewIds)
						{
							Topten.GuiKit.View target = FindViewById(viewId);
							target.Gone = item.Checked;
							target.StateUserHidden = item.Checked;
						}
						UpdateToggleSeparator();
					}
				});
			}
		}
		// When no position is given, the menu opens at the centre of the bar.
		TrackPopupMenu(menu, position ?? VisibleBounds.Center, kind);
	}

	private void UpdateToggleSeparator()
	{
		// The separator is hidden only when both toggles before it are gone, so it is not left
		// standing on its own.
		m_ToggleSeparator.Gone = m_PointerLockToggle.Gone && m_LiveModeToggle.Gone;
	}

	/// <summary>
	/// Up moves focus to the upper slider and Down to the lower. Tab goes to the lower slider if
	/// the upper one reports HasInactiveFocus, otherwise to the upper. Repeated Tabs therefore
	/// alternate between the two. Other keys and non-press events go to the base class.
	/// </summary>
	protected override void OnKey(Key key)
	{
		if (key.EventKind == KeyEventKind.Press)
		{
			switch (key.KeyCode)
			{
				case KeyCode.Up:
					m_UpperSlider.TakeFocus(false);
					return;

				case KeyCode.Down:
					m_LowerSlider.TakeFocus(false);
					return;

				case KeyCode.Tab:
					if (m_UpperSlider.HasInactiveFocus)
					{
						m_LowerSlider.TakeFocus(false);
						return;
					}
					m_UpperSlider.TakeFocus(false);
					return;
			}
		}
		base.OnKey(key);
	}

	/// <summary>
	/// Subscribed to MainWindow2.LiveModeChanged, so the toggle mirrors the main window's live
	/// mode.
	/// </summary>
	public void SetFirstToggleChecked(bool value)
	{
		m_LiveModeToggle.StateChecked = value;
	}

	/// <summary>
	/// Disabled leaves the toggle unchecked. DisabledOne is checked plus alternate. Any other state is
	/// checked only.
	/// </summary>
	public void SetSecondToggleState(PointerLockState state)
	{
		m_PointerLockToggle.StateChecked = state != PointerLockState.Disabled;
		m_PointerLockToggle.StateAlternate = state == PointerLockState.DisabledOne;
	}

	/// <summary>
	/// The 0.2 second repeating timer is created only if none is running. Every call moves the
	/// deadline to 2000 ticks past now, so repeated dirty signals lengthen the current blink
	/// instead of starting a second timer.
	/// </summary>
	public void StartBlink()
	{
		if (m_PointerLockBlinkTimer == null)
		{
			m_PointerLockBlinkTimer = new Topten.GuiKit.Timer(0.2, OnBlinkTick, true);
		}
		m_PointerLockBlinkUntil = Topten.GuiKit.Timer.TickCount + 2000u;
	}

	protected override void OnHostDetached()
	{
		// Disposing here stops blink ticks from reaching the toggle after the bar leaves its host.
		m_PointerLockBlinkTimer?.Dispose();
		base.OnHostDetached();
	}

	private void UpdateSongName()
	{
		// Falls back to the default button text when there is no current song, no active item, or
		// a null description.
		m_SongButton.Text = AppHost.GetInstance().GetCurrentSong()?.GetRouter().GetActiveItem()?.GetDescription() ?? StringDecoder.GetString(1410057326);
	}

	/// <summary>
	/// Play and Pause are checked from the transport state, while all three transport buttons are
	/// enabled only with a transport whose IsPlaying (an item to control) returns true.
	/// </summary>
	private void UpdateTransportState()
	{
		TransportController transport = AppHost.GetInstance().GetTransport();
		bool enabled = transport != null && transport.IsPlaying();
		m_PlayButton.StateChecked = transport != null && transport.GetTransportState() == TransportState.Playing;
		m_PauseButton.StateChecked = transport != null && transport.GetTransportState() == TransportState.Paused;
		m_PlayButton.StateDisabled = !enabled;
		m_PauseButton.StateDisabled = !enabled;
		m_StopButton.StateDisabled = !enabled;
		// The metronome button depends only on a transport existing, not on whether it is playing.
		m_MetronomeButton.StateDisabled = transport == null;
	}

	private void UpdateLoopMode()
	{
		// ButtonExtensions maps the transport's loop mode onto the loop button's state.
		ButtonExtensions.SetLoopModeState(m_LoopButton, AppHost.GetInstance().GetTransport().GetLoopMode());
	}

	/// <summary>
	/// Does nothing when no song is loaded. The list holds the song's audio nodes, shown by
	/// description, with the router's active item preselected. Picking a node sets it active on the
	/// captured song's router. This method does not set the button text itself; UpdateSongName does
	/// that through the router change handler hooked in the constructor.
	/// </summary>
	public void ShowSongMenu()
	{
		Song song = AppHost.GetInstance().GetCurrentSong();
		if (song == null)
			return;

		ListPopup<IEditableItem> popup = new ListPopup<IEditableItem>(Localizer.Translate(StringDecoder.GetString(1410050927), null));
		popup.SetFormatter(item => item.GetDescription());
		popup.SetItemChosen(item => song.GetRouter().SetActiveItem(item));
		popup.AddItems(song.EnumerateAudioNodes());
		popup.SelectItem(song.GetRouter().GetActiveItem());
		popup.Track(m_SongButton, Topten.GuiKit.Gravity.HCenter | Topten.GuiKit.Gravity.Bottom);
	}

	private void ShowCountdownPopup()
	{
		CountdownTimerPopup popup = new CountdownTimerPopup();
		popup.AnchorToView(m_CountdownButton, Topten.GuiKit.Gravity.HCenter | Topten.GuiKit.Gravity.Bottom);
		popup.Track();
		// The flag is set before UpdateCountdownState so the countdown text hides while the popup
		// is up. OnCountdownPopupClosed clears the flag and evaluates the text again.
		m_CountdownPopupOpen = true;
		UpdateCountdownState();
		popup.PopupClosed = OnCountdownPopupClosed;
	}

	/// <summary>
	/// Relies on m_CountdownPopupOpen so that a second countdown popup is not opened over one
	/// already showing.
	/// </summary>
	public void ShowPopupIfClosed()
	{
		if (!m_CountdownPopupOpen)
		{
			ShowCountdownPopup();
		}
	}

	/// <summary>
	/// Paused looks like Stopped on the button, but the countdown text stays visible. The text is
	/// hidden only when the timer is stopped or the popup is open.
	/// </summary>
	void UpdateCountdownState()
	{
		CountdownState state = AppHost.GetInstance().CountdownTimer.GetState();
		switch (state)
		{
			case CountdownState.Stopped:
				m_CountdownButton.StateChecked = false;
				m_CountdownButton.StateAlternate = false;
				break;

			case CountdownState.Running:
				m_CountdownButton.StateChecked = true;
				m_CountdownButton.StateAlternate = false;
				break;

			// Expired is the only state that sets the alternate flag, and it clears the checked
			// flag.
			case CountdownState.Expired:
				m_CountdownButton.StateChecked = false;
				m_CountdownButton.StateAlternate = true;
				break;

			case CountdownState.Paused:
				m_CountdownButton.StateChecked = false;
				m_CountdownButton.StateAlternate = false;
				break;
		}
		// For example, Running with the popup open hides the text, and Paused with the popup
		// closed shows it.
		m_CountdownText.Hidden = state == CountdownState.Stopped || m_CountdownPopupOpen;
	}

	public QuickControlBar GetNameField()
	{
		return m_QuickControlBar;
	}

	/// <summary>
	/// When the bar is asked for a view to focus, it gives the lower slider.
	/// </summary>
	protected override Topten.GuiKit.View FindViewToTakeFocus()
	{
		return m_LowerSlider;
	}

	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
		// Background comes from the theme class data after the base load, so it is applied again
		// on every theme load.
		Background = GetThemeClass<ThemeData>().Background;
	}

	private void OnUpperSliderChanged()
	{
		// The slider value is narrowed to float and passed to the host's master input gain. The
		// lower slider does the same with the output gain.
		AppHost.GetInstance().SetMasterInputGain((float)m_UpperSlider.Value);
	}

	private void OnLowerSliderChanged()
	{
		AppHost.GetInstance().SetMasterOutputGain((float)m_LowerSlider.Value);
	}

	/// <summary>
	/// The reverse direction: the host's current gain is written into the slider after a host
	/// change event.
	/// </summary>
	private void OnLowerGainChanged()
	{
		m_LowerSlider.Value = AppHost.GetInstance().GetMasterOutputGain();
	}

	private void OnUpperGainChanged()
	{
		m_UpperSlider.Value = AppHost.GetInstance().GetMasterInputGain();
	}

	private void OnAudioEngineStateChanged()
	{
		// Checked follows whether the engine is running. Indeterminate is set only when it is
		// running on the Null audio backend device type.
		m_EngineButton.StateChecked = AppHost.GetInstance().IsEngineRunning();
		m_EngineButton.StateIndeterminate = AppHost.GetInstance().IsEngineRunning() && AppHost.GetInstance().GetAudioDriver().GetDeviceType() == AudioBackendKind.Null;
	}

	private void OnAudioEngineError(string error)
	{
		// The base tooltip description is always restored, and the separator and error text are
		// appended only while an error is present.
		m_EngineButton.StateError = error != null;
		string description = Localizer.Translate(StringDecoder.GetString(1409986952), null);
		if (error != null)
		{
			description = description + StringDecoder.GetString(1409987405) + error;
		}
		m_EngineButton.TooltipInfo.Description = description;

		if (error != null)
		{
			// A repeating 0.5 second timer is created only for the first error. It captures this
			// call's blinkCount, and that count stays in use for as long as the timer lives.
			// Counts 1 and 2 set the error flag, 3 clears it, and 4 (4 % 4 = 0) sets it again, so
			// the flag is off for one tick in every four.
			int blinkCount = 0;
			if (m_ErrorBlinkTimer == null)
			{
				m_ErrorBlinkTimer = new Topten.GuiKit.Timer(0.5, () =>
				{
					blinkCount++;
					m_EngineButton.StateError = blinkCount % 4 != 3;
				}, true);
			}
		}
		else if (m_ErrorBlinkTimer != null)
		{
			// When the error clears, the timer is disposed and set to null, so the next error
			// starts a new timer with a fresh count.
			m_ErrorBlinkTimer.Dispose();
			m_ErrorBlinkTimer = null;
		}
	}

	private void OnTransportItemChanged()
	{
		UpdateTransportState();
	}

	private void OnTransportStateChanged()
	{
		UpdateTransportState();
	}

	private void OnLoopModeChanged()
	{
		UpdateLoopMode();
	}

	private void OnBusyChanged(bool busy)
	{
		// Busy is shown through the engine button's alternate state, then Update is called on the
		// bar.
		m_EngineButton.StateAlternate = busy;
		Update();
	}

	private void OnMetronomeEnabledChanged()
	{
		// The metronome button's checked state follows IsEnabled on the control curve host.
		m_MetronomeButton.StateChecked = AppHost.GetInstance().GetControlCurveHost().IsEnabled();
	}

	private void OnBlinkTick()
	{
		// Flips the error flag on each tick. Once TickCount passes the deadline set by StartBlink,
		// the timer is released and the flag is forced to false, whatever the parity of the last
		// flip.
		m_PointerLockToggle.StateError = !m_PointerLockToggle.StateError;
		if (Topten.GuiKit.Timer.TickCount > m_PointerLockBlinkUntil)
		{
			m_PointerLockBlinkTimer.Dispose();
			m_PointerLockBlinkTimer = null;
			m_PointerLockToggle.StateError = false;
		}
	}

	private void OnCountdownPopupClosed()
	{
		// Clearing the flag first lets UpdateCountdownState show the countdown text again if the
		// timer is not stopped.
		m_CountdownPopupOpen = false;
		UpdateCountdownState();
	}

	/// <summary>
	/// Non-null only while a pointer-lock blink is in progress.
	/// </summary>
	private Topten.GuiKit.Timer m_PointerLockBlinkTimer;
	/// <summary>
	/// The TickCount deadline for the current blink, set by StartBlink and checked by OnBlinkTick.
	/// </summary>
	private uint m_PointerLockBlinkUntil;
	private Topten.GuiKit.View m_ToggleSeparator;
	private CommandButton m_MetronomeButton;
	private CommandButton m_PlayButton;
	private CommandButton m_PauseButton;
	private CommandButton m_StopButton;
	private CommandButton m_LoopButton;
	private Topten.GuiKit.LinearLayout m_StatusPane;
	private CommandButton m_StatusButton;
	private CommandButton m_EngineButton;
	private CommandButton m_CountdownButton;
	/// <summary>
	/// True from ShowCountdownPopup until the popup's PopupClosed callback. Read by
	/// UpdateCountdownState and ShowPopupIfClosed.
	/// </summary>
	private bool m_CountdownPopupOpen;
	private Topten.GuiKit.View m_CountdownText;
	private CommandButton m_LiveModeToggle;
	private CommandButton m_PointerLockToggle;
	private CommandButton m_ModeButton;
	private GainSlider m_LowerSlider;
	private GainSlider m_UpperSlider;
	private MeterView m_UpperMeter;
	private MeterView m_LowerMeter;
	private TriStateIndicatorView m_UpperIndicator;
	private TriStateIndicatorView m_LowerIndicator;
	private QuickControlBar m_QuickControlBar;
	private Button m_SongButton;
	private Topten.GuiKit.LinearLayout m_LeftPane;
	private SecondaryRow m_RightPane;
	private Topten.GuiKit.LinearLayout m_SliderPane;
	private Topten.GuiKit.LinearLayout m_MeterPane;
	private Topten.GuiKit.LinearLayout m_IndicatorPane;
	/// <summary>
	/// Non-null only while an engine error is set; see OnAudioEngineError.
	/// </summary>
	private Topten.GuiKit.Timer m_ErrorBlinkTimer;

	/// <summary>
	/// Its Id matches the metronome entry in s_ControlDefinitions. StateSelected mirrors the
	/// control curve host's selection. The context menu is built on the first right-click and then
	/// reused.
	/// </summary>
	private sealed class MetronomeMenuButton : CommandButton
	{
		private Menu m_Menu;

		public MetronomeMenuButton()
			: base(StringDecoder.GetString(1409989065), StringDecoder.GetString(1410054799))
		{
			Id = StringDecoder.GetString(1409989085);
			MarginRight = 3;
			AppHost.GetInstance().GetControlCurveHost().SelectedChanged.AddAction(OnSelectedChanged, 0);
			TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409989106), null), Localizer.Translate(StringDecoder.GetString(1409989117), null));
		}

		protected override void OnContextMenu(PointerKind kind, Topten.GuiKit.View view, Vector? position)
		{
			if (m_Menu == null)
			{
				m_Menu = new Menu(null)
				{
					InitItems = new MenuBase[]
					{
						new MenuItem(Localizer.Translate(StringDecoder.GetString(1409974373), null), StringDecoder.GetString(1410054766)),
						new MenuSeparator(),
						new BindingMenuItem(),
					}
				};
				// Hidden items are filtered out and separators tidied only when the menu is first
				// built. The same filtered menu is shown on later right-clicks.
				m_Menu.FilterItems(item => !item.Hidden);
				m_Menu.RemoveUnnecessarySeparators();
			}
			TrackPopupMenu(m_Menu, position ?? VisibleBounds.Center, kind);
		}

		private void OnSelectedChanged()
		{
			StateSelected = AppHost.GetInstance().GetControlCurveHost().IsSelected();
		}
	}

	/// <summary>
	/// Mirrors the tempo indicator's flash state in the button's checked and alternate flags. A
	/// click asks the tempo indicator to sync the metronome.
	/// </summary>
	private sealed class ModeMenuButton : CommandButton
	{
		private FlashController m_FlashController;
		private Menu m_Menu;

		public ModeMenuButton()
			: base(StringDecoder.GetString(1409988740), null)
		{
			// Keeps the TempoIndicator that exists at construction for state reads. OnClick reads
			// MainWindow2.Instance.TempoIndicator again on each click.
			m_FlashController = MainWindow2.Instance.TempoIndicator;
			m_FlashController.AddStateChanged(OnFlashStateChanged);
		}

		public override void OnClick()
		{
			MainWindow2.Instance.TempoIndicator.SyncMetronome();
		}

		private void OnFlashStateChanged()
		{
			switch (m_FlashController.GetState())
			{
				// None clears the checked flag but leaves the alternate flag as the last beat set
				// it.
				case FlashController.FlashState.None:
					StateChecked = false;
					return;

				case FlashController.FlashState.Beat:
					StateAlternate = false;
					StateChecked = true;
					return;

				case FlashController.FlashState.Downbeat:
					StateAlternate = true;
					StateChecked = true;
					return;
			}
		}

		/// <summary>
		/// Built once on the first right-click, filtered and tidied the same way as the metronome
		/// menu, then reused.
		/// </summary>
		protected override void OnContextMenu(PointerKind kind, Topten.GuiKit.View view, Vector? position)
		{
			if (m_Menu == null)
			{
				m_Menu = new Menu(null)
				{
					InitItems = new MenuBase[]
					{
						new MenuItem(Localizer.Translate(StringDecoder.GetString(1409988766), null), StringDecoder.GetString(1410051430)),
						new MenuItem(Localizer.Translate(StringDecoder.GetString(1409988777), null), StringDecoder.GetString(1410051475)),
						new MenuSeparator(),
						new MenuItem(Localizer.Translate(StringDecoder.GetString(1409988807), null), StringDecoder.GetString(1410051536)),
						new MenuSeparator(),
						new BindingMenuItem(),
					}
				};
				m_Menu.FilterItems(item => !item.Hidden);
				m_Menu.RemoveUnnecessarySeparators();
			}
			TrackPopupMenu(m_Menu, position ?? VisibleBounds.Center, kind);
		}
	}

	/// <summary>
	/// A row of the hide-controls table. The parameterless constructor leaves Label, Key and
	/// ViewIds null, which marks a separator.
	/// </summary>
	private sealed class ControlDefinition
	{
		public string Label;
		public string Key;
		public string[] ViewIds;
		public FeatureFlag Permission;

		public ControlDefinition()
		{
		}

		public ControlDefinition(string label, string key, string[] viewIds)
		{
			Label = label;
			Key = key;
			ViewIds = viewIds;
		}

		/// <summary>
		/// Wraps the single id in an array, so ViewIds[0] is present for every labelled entry.
		/// </summary>
		public ControlDefinition(string label, string key, string viewId)
			: this(label, key, new string[] { viewId })
		{
		}
	}

	/// <summary>
	/// A horizontal LinearLayout type for the right pane, with no behaviour of its own beyond its
	/// base class.
	/// </summary>
	private sealed class SecondaryRow : Topten.GuiKit.LinearLayout
	{
		public SecondaryRow()
			: base(Topten.GuiKit.Orientation.Horizontal)
		{
		}
	}

	/// <summary>
	/// Theme data read through GetThemeClass in OnLoadTheme to set the bar's background.
	/// </summary>
	private class ThemeData
	{
		public IDrawable Background;
	}
}
