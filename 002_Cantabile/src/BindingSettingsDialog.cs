/*
 * Shows the binding update schedule held by a BindingSlot as a modal form and writes edits back to
 * it. The constructor builds the view tree and seeds each field from the slot's getters, then
 * loads the scheduler selection. UpdateState enables or disables the event interval controls from
 * that selection; it runs once at startup and again on every selection change. Nothing reaches the
 * slot until OnOK, which copies all five values into it and then calls ReattachTypes.
 */
using Topten.GuiKit;
using Cantabile.Bindings;

sealed class BindingSettingsDialog : Dialog
{
	/// <summary>
	/// Supplies the initial values and receives the edits on OK; the dialog keeps no other copy of
	/// the settings.
	/// </summary>
	BindingSlot _engine;
	/// <summary>
	/// Edits the slot's pre delay in the range 0 to 30000. It stays enabled whatever scheduler is
	/// chosen.
	/// </summary>
	IntegerField _globalIntervalField;
	/// <summary>
	/// Edits the slot's post delay in the same 0 to 30000 range. It is disabled when the scheduler
	/// is None.
	/// </summary>
	IntegerField _eventSoftInterval;
	ComboBox<BindingSchedulerKind> _scheduler;
	CheckBox _adaptive;
	/// <summary>
	/// Holds the "Event Scheduler Interval" label above the post delay field, so UpdateState can
	/// toggle it together with that field.
	/// </summary>
	TextView _eventSoftIntervalText;
	/// <summary>
	/// Holds the "milliseconds" text beside the post delay field.
	/// </summary>
	TextView _eventHardIntervalText;
	/// <summary>
	/// Edits the slot's trigger period. The minimum is 0 and no maximum is set.
	/// </summary>
	IntegerField _maxUpdates;

	public BindingSettingsDialog(BindingSlot engine)
	{
		_engine = engine;
		Title = Localizer.Translate("Binding Update Schedule", null);
		Content = new LinearLayout(Orientation.Horizontal)
		{
			Spacing = 10,
			Padding = new EdgeInsets(10),
			InitSubViews = 
			[
				new LinearLayout(Orientation.Vertical)
				{
					Spacing = 5,
					InitSubViews =
					[
						new GroupBox(Localizer.Translate("Binding Scheduler", null))
						{
							ContentView = new LinearLayout(Orientation.Vertical)
							{
								Spacing = 10,
								InitSubViews =
								[
									new Label(Localizer.Translate("Update Scheduler", null)) { MarginBottom = -7 },
									new LinearLayout(Orientation.Horizontal)
									{
										Gravity = Gravity.LeftOrFill,
										Spacing = 10,
										InitSubViews =
										[
											_globalIntervalField = new IntegerField { MinValue = 0, MaxValue = 30000, Value = _engine.GetPreDelay() },
											new TextView(Localizer.Translate("milliseconds", null)),
										]
									},
									_eventSoftIntervalText = new Label(Localizer.Translate("Event Scheduler Interval", null)) { MarginBottom = -7 },
									new LinearLayout(Orientation.Horizontal)
									{
										Gravity = Gravity.LeftOrFill,
										Spacing = 10,
										InitSubViews =
										[
											_eventSoftInterval = new IntegerField { MinValue = 0, MaxValue = 30000, Value = _engine.GetPostDelay() },
											_eventHardIntervalText = new TextView(Localizer.Translate("milliseconds", null)),
										]
									},
									new Label(Localizer.Translate("Scheduler", null)) { MarginBottom = -7 },
									_scheduler = new ComboBox<BindingSchedulerKind>()
									{
										Width = 350,
										FormatItem = x =>
										{
											// Any kind not matched below, None included, falls
											// through to the default text.
											switch (x)
											{
												case BindingSchedulerKind.Global:
													return Localizer.Translate("Global update scheduler only", null);
												case BindingSchedulerKind.Rack:
													return Localizer.Translate("Global and Rack update scheduler", null);
												case BindingSchedulerKind.Event:
													return Localizer.Translate("Global, Rack and Event Updater scheduler", null);
												default:
													return Localizer.Translate("No update scheduler - all bindings updated immediately", null);
											}
										},
										LoadItems =
										[
											BindingSchedulerKind.None,
											BindingSchedulerKind.Global,
											BindingSchedulerKind.Rack,
											BindingSchedulerKind.Event,
										],
										SelectionChanged = () => UpdateState(),
									},
									_adaptive = new CheckBox(Localizer.Translate("Adaptive Tempo (experimental)", null)) { Checked = _engine.GetBlockingDelay() },
								]
							}
						},
						new GroupBox(Localizer.Translate("BPM Limiter", null))
						{
							ContentView = new LinearLayout(Orientation.Vertical)
							{
								Spacing = 10,
								InitSubViews =
								[
									new Label(Localizer.Translate("Maximum Update Rate", null)),
									_maxUpdates = new IntegerField
									{
										Value = _engine.GetTriggerPeriod(),
										Width = 230,
										MarginTop = -3,
										MinValue = 0,
									},
									new TextView(Localizer.Translate("binding updates per second", null)),
								]
							}
						},
					]
				},
				new OKCancelButtons(Orientation.Vertical)
			]
		};

		// Init state
		_scheduler.SelectedItem = _engine.GetScheduler();
		// Called explicitly so the event controls start out in the right enabled state for the
		// scheduler just loaded from the slot.
		UpdateState();
	}

	void UpdateState()
	{
		// Only None disables the controls; Global, Rack and Event all enable the three event
		// interval controls.
		var enable = _scheduler.SelectedItem != BindingSchedulerKind.None;

		_eventSoftInterval.Enabled = enable;
		_eventSoftIntervalText.Enabled = enable;
		_eventHardIntervalText.Enabled = enable;
	}

	protected override void OnOK()
	{
		_engine.SetScheduler(_scheduler.SelectedItem);
		_engine.SetPreDelay(_globalIntervalField.Value);
		_engine.SetPostDelay(_eventSoftInterval.Value);
		_engine.SetBlockingDelay(_adaptive.Checked);
		_engine.SetTriggerPeriod(_maxUpdates.Value);
		// Runs after all five setters, so it sees the complete set of new values.
		_engine.ReattachTypes();

		base.OnOK();
	}
}
