/*
 * Edits a VelocityCurveFilter item through a channel picker, an event-kind selector with an
 * optional controller number, a mode and curve control, input and output range fields, and a plot
 * of the resulting curve. CreateView builds the controls, and every change callback calls the
 * inherited SafeApply. UpdateView copies the filter into the controls with m_updating set.
 * ApplyChanges copies every control back into the filter and redraws the plot. UpdateEventKind
 * resizes the field ranges and the plot axes to the selected kind's value resolution. UpdateView
 * and the kind selector both call it before any values are written or read.
 */
using Topten.GuiKit;

public sealed class MidiEventMapEditor : ViewUpdater
{
	/// <summary>
	/// Set only while UpdateView fills the controls, so that ApplyChanges ignores the change
	/// callbacks those writes raise and doesn't copy half-loaded values back into the filter.
	/// </summary>
	bool m_updating;
	VelocityCurveFilter m_filter;
	ChannelMaskPicker m_channelPicker;
	ValueSpinnerField m_inputMin;
	ValueSpinnerField m_inputMax;
	ValueSpinnerField m_outputMin;
	ValueSpinnerField m_outputMax;
	GainSlider m_curveSlider;
	ComboBox<int> m_mode;
	ComboBox<VelocityCurveFilter.EventKinds> m_eventKind;
	Label m_controllerLabel;
	IntegerField m_controller;
	LinePlot m_plot;
	/// <summary>
	/// The kinds index EventKindNames, so -1 matches no real kind and the first UpdateEventKind
	/// call always configures the ranges.
	/// </summary>
	VelocityCurveFilter.EventKinds m_lastEventKind = (VelocityCurveFilter.EventKinds)(-1);

	public MidiEventMapEditor(FilterItemBase item)
		: base(item)
	{
		// The item must be a VelocityCurveFilter, or this cast throws InvalidCastException.
		m_filter = (VelocityCurveFilter)item;
	}

	public override View CreateView()
	{
		return new LinearLayout(Orientation.Vertical)
		{
			Spacing = 15,
			InitSubViews = new View[]
			{
				m_channelPicker = new ChannelMaskPicker() { ChangedCallback = SafeApply },
				new LinearLayout(Orientation.Horizontal)
				{
					Spacing = 5,
					InitSubViews = new View[]
					{
						new LinearLayout(Orientation.Vertical)
						{
							Spacing = 5,
							Height = AutoSize.WrapContent,
							Width = AutoSize.WrapContent,
							InitSubViews = new View[]
							{
								new LinearLayout(Orientation.Horizontal)
								{
									Spacing = 5,
									InitSubViews = new View[]
									{
										m_eventKind = new ComboBox<VelocityCurveFilter.EventKinds>()
										{
											Width = 200,
											FormatItem = kind => VelocityCurveFilter.EventKindNames[(int)kind],
											LoadItems = new VelocityCurveFilter.EventKinds[]
											{
												VelocityCurveFilter.EventKinds.NotesAndAftertouch,
												VelocityCurveFilter.EventKinds.Notes,
												VelocityCurveFilter.EventKinds.BlackNotesAndAftertouch,
												VelocityCurveFilter.EventKinds.BlackNotes,
												VelocityCurveFilter.EventKinds.WhiteNotesAndAftertouch,
												VelocityCurveFilter.EventKinds.WhiteNotes,
												VelocityCurveFilter.EventKinds.Aftertouch,
												VelocityCurveFilter.EventKinds.Controller,
												VelocityCurveFilter.EventKinds.FineController,
												VelocityCurveFilter.EventKinds.ChannelPressure,
												VelocityCurveFilter.EventKinds.PitchBend,
												VelocityCurveFilter.EventKinds.RPNCoarse,
												VelocityCurveFilter.EventKinds.RPNFine,
												VelocityCurveFilter.EventKinds.NRPNCoarse,
												VelocityCurveFilter.EventKinds.NRPNFine,
											},
											SelectionChanged = () =>
											{
												// Ranges are resized to the new kind before
												// SafeApply, so the values are read against the new
												// bounds.
												UpdateEventKind();
												SafeApply();
											},
										},
										m_controllerLabel = new Label(StringDecoder.GetString(1410019060)),
										m_controller = new IntegerField() { Width = 60, TextChanged = SafeApply },
									}
								},
								new LinearLayout(Orientation.Horizontal)
								{
									MarginTop = 8,
									InitSubViews = new View[]
									{
										m_mode = new ComboBox<int>()
										{
											FormatItem = mode => mode != 0
												? Localizer.Translate(StringDecoder.GetString(1410031430), null)
												: Localizer.Translate(StringDecoder.GetString(1410031418), null),
											LoadItems = new int[] { 0, 1 },
											SelectedItem = m_filter.Mode,
											Width = 80,
											SelectionChanged = SafeApply,
										},
										m_curveSlider = new GainSlider()
										{
											TrackInPopup = false,
											Width = 220,
											ValueChanged = SafeApply,
											ShowValueOnChange = false,
										},
									}
								},
								new GridLayout()
								{
									Columns = GridMetrics.Repeat(4, AutoSize.WrapContent),
									ColumnSpacing = 10,
									RowSpacing = 5,
									InitSubViews = new View[]
									{
										new Label(Localizer.Translate(StringDecoder.GetString(1410015498), null)),
										m_inputMin = new ValueSpinnerField() { TextChanged = SafeApply },
										new Label(Localizer.Translate(StringDecoder.GetString(1410015519), null)),
										m_inputMax = new ValueSpinnerField() { TextChanged = SafeApply },
										new Label(Localizer.Translate(StringDecoder.GetString(1410015533), null)),
										m_outputMin = new ValueSpinnerField() { TextChanged = SafeApply },
										new Label(Localizer.Translate(StringDecoder.GetString(1410015553), null)),
										m_outputMax = new ValueSpinnerField() { TextChanged = SafeApply },
									}
								},
							}
						},
						m_plot = new LinePlot()
						{
							Width = 122,
							Height = 122,
							XRangeMin = 0,
							XRangeMax = 129,
							YRangeMin = 0,
							YRangeMax = 128,
							Function = EvaluateCurve,
						},
					}
				},
			}
		};
	}

	protected override void UpdateView()
	{
		m_updating = true;
		try
		{
			// The kind is selected and UpdateEventKind run first, so the range fields have their
			// new bounds before the values below are written into them.
			m_eventKind.SelectedItem = m_filter.EventKind;
			UpdateEventKind();
			m_controller.Value = m_filter.EventController;
			m_channelPicker.SetChannelMask(m_filter.ChannelMask);
			m_inputMin.WriteValue(m_filter.InputMin);
			m_inputMax.WriteValue(m_filter.InputMax);
			m_outputMin.WriteValue(m_filter.OutputMin);
			m_outputMax.WriteValue(m_filter.OutputMax);
			// Maps a curve c to (c+1)/2, so -1 gives 0, 0 gives 0.5 and 1 gives 1; ApplyChanges
			// reverses this.
			m_curveSlider.Value = (m_filter.Curve + 1f) / 2f;
			m_mode.SelectedItem = m_filter.Mode;
			m_plot.Invalidate();
		}
		finally
		{
			m_updating = false;
		}
	}

	protected override void ApplyChanges()
	{
		// Returns while UpdateView is loading, so its own writes are never applied.
		if (m_updating)
			return;

		m_filter.ChannelMask = m_channelPicker.GetChannelMask();
		m_filter.InputMin = m_inputMin.ReadValue();
		m_filter.InputMax = m_inputMax.ReadValue();
		m_filter.OutputMin = m_outputMin.ReadValue();
		m_filter.OutputMax = m_outputMax.ReadValue();
		// Inverse of the UpdateView mapping, e.g. a slider at 0.75 gives 0.75*2-1 = 0.5.
		m_filter.Curve = (float)(m_curveSlider.Value * 2) - 1f;
		m_filter.Mode = m_mode.SelectedItem;
		m_filter.EventKind = m_eventKind.SelectedItem;
		m_filter.EventController = m_controller.Value;
		m_plot.Invalidate();
	}

	void UpdateEventKind()
	{
		var kind = m_eventKind.SelectedItem;
		// The same kind as last time returns at once, so the ranges and plot axes are left as they
		// are.
		if (m_lastEventKind == kind)
			return;

		m_lastEventKind = kind;

		int controllerCount = VelocityCurveFilter.GetControllerCount(kind);
		int resolution = VelocityCurveFilter.GetValueResolution(kind);

		// A resolution of 128 gives the X axis 0..129, the Y axis 0..128 (the axes CreateView
		// starts with) and fields limited to 0..127.
		m_plot.XRangeMax = resolution + 1;
		m_plot.YRangeMax = resolution;

		// The controller number only shows for kinds that report at least one controller.
		m_controllerLabel.Visible = controllerCount > 0;
		m_controller.Visible = controllerCount > 0;

		m_inputMin.SetRange(0, resolution - 1, false);
		m_inputMax.SetRange(0, resolution - 1, false);
		m_outputMin.SetRange(0, resolution - 1, false);
		m_outputMax.SetRange(0, resolution - 1, false);

		m_controller.MinValue = 0;
		m_controller.MaxValue = controllerCount - 1;
		m_controller.Value = m_controller.Value;
	}

	public override void ApplyViewState(View view, MidiMessage message)
	{
		// For the input range fields only, a note-on writes its second data byte (the velocity)
		// into the field before the base handling runs.
		if (view == m_inputMin || view == m_inputMax)
		{
			if (message.IsNoteOn())
			{
				((ValueSpinnerField)view).WriteValue(message.GetData2Value());
			}
		}
		base.ApplyViewState(view, message);
	}

	double EvaluateCurve(double x)
	{
		// Casting to float rounds the plotted value to single precision before it is returned as a
		// double.
		return (float)m_filter.ApplyCurve(x);
	}
}
