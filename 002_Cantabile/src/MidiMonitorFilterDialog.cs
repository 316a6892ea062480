/*
 * A modal dialog that edits a MidiMonitorFilter preset. It shows a channel picker, FlagCheckBoxes
 * each tied to one MidiMonitorFlags bit, and text fields for included or excluded controller
 * lists. The constructor builds the layout, checks each box from preset.Flags, and then runs
 * OnEnableFiltering. GetFlags rebuilds a flag value by scanning the boxes, and OnEnableFiltering
 * uses it to enable or disable the fields and lower-valued boxes. The include and exclude pairs
 * are kept exclusive through OnIncludeControllers. The preset is changed only in OnOK. The
 * show-filtered-events choice is kept apart from the preset and read through IsOptionChecked.
 */
using System;
using System.Linq;
using Cantabile;
using Topten.GuiKit;

sealed class MidiMonitorFilterDialog : Dialog
{
	/// <summary>
	/// A checkbox carrying the flag it controls; the code finds these boxes by scanning Content's
	/// subviews, not through fields.
	/// </summary>
	sealed class FlagCheckBox : CheckBox
	{
		public FlagCheckBox(string label, MidiMonitorFlags flag) : base(label)
		{
			this.Flag = flag;
		}

		public MidiMonitorFlags Flag;
	}

	/// <summary>
	/// Edited in place, and only when OK is pressed; cancelling leaves it untouched.
	/// </summary>
	MidiMonitorFilter m_Preset;
	TextField m_IncludeControllers;
	TextField m_ExcludeControllers;
	TextField m_IncludeFineControllers;
	TextField m_ExcludeFineControllers;
	CheckBox m_ShowFilteredEvents;
	ChannelMaskPicker m_ChannelFilter;

	public MidiMonitorFilterDialog(MidiMonitorFilter preset)
	{
		Title = Localizer.Translate(StringDecoder.GetString(1409959034), null);
		m_Preset = preset;

		// The picker is configured before the preset mask is loaded into it.
		m_ChannelFilter = new ChannelMaskPicker();
		m_ChannelFilter.SetAllowsAll(false);
		m_ChannelFilter.SetMultiSelect(true);
		m_ChannelFilter.SetChannelMask(preset.ChannelMask);

		Content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10),
			Spacing = 3,
			InitSubViews = new View[]
			{
				new TextView(Localizer.Translate(StringDecoder.GetString(1410016262), null))
				{
					ThemeClass = "LabelChall"
				},
				m_ChannelFilter,
				new LinearLayout(Orientation.Horizontal)
				{
					Width = AutoSize.WrapContent,
					Height = AutoSize.WrapContent,
					Spacing = 15,
					InitSubViews = new View[]
					{
						new LinearLayout(Orientation.Vertical)
						{
							Width = AutoSize.WrapContent,
							Height = AutoSize.WrapContent,
							InitSubViews = new View[]
							{
								new TextView(Localizer.Translate(StringDecoder.GetString(1409959062), null))
								{
									ThemeClass = "LabelChall"
								},
								new LinearLayout(Orientation.Vertical)
								{
									MarginLeft = 10,
									InitSubViews = new View[]
									{
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959087), null), MidiMonitorFlags.IncludeControllers) { Width = 120, Click = OnIncludeNonFineControllerMessages },
										m_IncludeControllers = new TextField() { MarginLeft = 15, Width = 180, Text = preset.IncludeControllers },
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959100), null), MidiMonitorFlags.ExcludeControllers) { Width = 120, Click = OnExcludeNonFineControllerMessages },
										m_ExcludeControllers = new TextField() { MarginLeft = 15, Width = 180, Text = preset.ExcludeControllers },
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409958619), null), MidiMonitorFlags.NoteOn),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409958648), null), MidiMonitorFlags.NoteOff),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1410036978), null), MidiMonitorFlags.AfterTouch),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1410025742), null), MidiMonitorFlags.ProgramChange),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1410029926), null), MidiMonitorFlags.ChannelPressure),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1410029951), null), MidiMonitorFlags.PitchBend),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959125), null), MidiMonitorFlags.SysEx),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959343), null), MidiMonitorFlags.MidiClockEvents),
									},
								},
							},
						},
						new LinearLayout(Orientation.Vertical)
						{
							Width = AutoSize.WrapContent,
							Height = AutoSize.WrapContent,
							InitSubViews = new View[]
							{
								new TextView(Localizer.Translate(StringDecoder.GetString(1409959136), null))
								{
									ThemeClass = "LabelChall"
								},
								new LinearLayout(Orientation.Vertical)
								{
									MarginLeft = 10,
									InitSubViews = new View[]
									{
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959166), null), MidiMonitorFlags.IncludeFineControllers) { Click = OnIncludeFineControllerMessages },
										m_IncludeFineControllers = new TextField() { MarginLeft = 15, Width = 180, Text = preset.IncludeFineControllers },
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959702), null), MidiMonitorFlags.ExcludeFineControllers) { Click = OnExcludeFineControllerMessages },
										m_ExcludeFineControllers = new TextField() { MarginLeft = 15, Width = 180, Text = preset.ExcludeFineControllers },
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959730), null), MidiMonitorFlags.BankedProgramChanges),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959757), null), MidiMonitorFlags.RPNFineParameters),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959785), null), MidiMonitorFlags.RPNCoarseParameters),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959819), null), MidiMonitorFlags.NRPNFineParameters),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959846), null), MidiMonitorFlags.NRPNCoarseParameters),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959879), null), MidiMonitorFlags.MasterVolumeBalance),
										new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959908), null), MidiMonitorFlags.MMCEvents),
									}
								}
							}
						},
					},
				},
				new LinearLayout(Orientation.Vertical)
				{
					Width = AutoSize.WrapContent,
					Height = AutoSize.WrapContent,
					InitSubViews = new View[]
					{
						new TextView(Localizer.Translate(StringDecoder.GetString(1409959400), null))
						{
							ThemeClass = "LabelChall"
						},
						new LinearLayout(Orientation.Vertical)
						{
							MarginLeft = 10,
							InitSubViews = new View[]
							{
								new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959931), null), MidiMonitorFlags.EnableFiltering) { Click = OnEnableFiltering },
								new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959436), null), MidiMonitorFlags.Keyboard),
								new FlagCheckBox(Localizer.Translate(StringDecoder.GetString(1409959456), null), MidiMonitorFlags.ChannelState),
								m_ShowFilteredEvents = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409959486), null)),
							}
						},
					},
				},
				new OKCancelButtons(Orientation.Horizontal)
			}
		};


		// Initial state
		foreach (var i in ((View)Content).AllSubViews(false).OfType<FlagCheckBox>())
		{
			// Each box starts checked exactly when its flag is set in the preset.
			i.Checked = preset.Flags.HasFlag(i.Flag);
		}

		// Run after the boxes are checked, so the enabled state matches the loaded flags.
		OnEnableFiltering();
	}

	/// <summary>
	/// When the toggled box is now checked, the box for the opposite flag is unchecked, so include
	/// and exclude can't both be on. Unchecking it leaves the other box alone. Single throws unless
	/// exactly one box carries each flag.
	/// </summary>
	void OnIncludeControllers(MidiMonitorFlags toggle, MidiMonitorFlags other)
	{
		if (((View)Content).AllSubViews(false).OfType<FlagCheckBox>().Single(x => x.Flag == toggle).Checked)
		{
			((View)Content).AllSubViews(false).OfType<FlagCheckBox>().Single(x => x.Flag == other).Checked = false;
		}
		// Enabled states are refreshed whether or not the other box changed.
		OnEnableFiltering();
	}

	MidiMonitorFlags GetFlags()
	{
		// The result is this starting mask with the flag of each unchecked box cleared. A checked
		// box leaves its bit as the mask has it, and bits with no box pass through unchanged.
		var flags = MidiMonitorFlags.IncludeControllers | MidiMonitorFlags.IncludeFineControllers | MidiMonitorFlags.RPNCoarseParameters | MidiMonitorFlags.NRPNCoarseParameters | MidiMonitorFlags.Defaults;

		foreach (var i in ((View)Content).AllSubViews(false).OfType<FlagCheckBox>())
		{
			if (!i.Checked)
			{
				flags &= ~i.Flag;
			}
		}

		return flags;
	}

	void OnEnableFiltering()
	{
		var flags = GetFlags();

		// Controller edit field enabled
		m_IncludeControllers.Enabled = (flags & MidiMonitorFlags.IncludeControllers) == MidiMonitorFlags.IncludeControllers && (flags & MidiMonitorFlags.EnableFiltering) == MidiMonitorFlags.EnableFiltering;
		// The exclude field follows the same rule: it needs its own flag and EnableFiltering.
		m_ExcludeControllers.Enabled = (flags & MidiMonitorFlags.ExcludeControllers) == MidiMonitorFlags.ExcludeControllers && (flags & MidiMonitorFlags.EnableFiltering) == MidiMonitorFlags.EnableFiltering;

		// The fine-controller fields are enabled only when their own flag and EnableFiltering are
		// both set.
		m_IncludeFineControllers.Enabled = (flags & MidiMonitorFlags.IncludeFineControllers) == MidiMonitorFlags.IncludeFineControllers && (flags & MidiMonitorFlags.EnableFiltering) == MidiMonitorFlags.EnableFiltering;
		m_ExcludeFineControllers.Enabled = (flags & MidiMonitorFlags.ExcludeFineControllers) == MidiMonitorFlags.ExcludeFineControllers && (flags & MidiMonitorFlags.EnableFiltering) == MidiMonitorFlags.EnableFiltering;

		foreach (var i in ((View)Content).AllSubViews(false).OfType<FlagCheckBox>())
		{
			// Only boxes whose flag value is below 0x20000000 follow EnableFiltering; boxes with
			// higher flag values keep whatever enabled state they have.
			if ((uint)i.Flag < 0x20000000u)
			{
				i.Enabled = (flags & MidiMonitorFlags.EnableFiltering) == MidiMonitorFlags.EnableFiltering;
			}
		}
	}

	protected override void OnOK()
	{
		// The flags come from the boxes as GetFlags rebuilds them, not from the preset's earlier
		// value.
		m_Preset.Flags = GetFlags();
		// The cast keeps only the low 16 bits of the picker's mask.
		m_Preset.ChannelMask = (ushort)m_ChannelFilter.GetChannelMask();
		m_Preset.IncludeControllers = m_IncludeControllers.Text;
		m_Preset.ExcludeControllers = m_ExcludeControllers.Text;
		m_Preset.IncludeFineControllers = m_IncludeFineControllers.Text;
		m_Preset.ExcludeFineControllers = m_ExcludeFineControllers.Text;
		// The preset is fully written before the base OK handling runs.
		base.OnOK();
	}

	/// <summary>
	/// This choice is not stored in the preset, so callers read it from the dialog after it closes.
	/// </summary>
	public bool IsOptionChecked()
	{
		return m_ShowFilteredEvents.Checked;
	}

	// Event handlers
	void OnIncludeNonFineControllerMessages()
	{
		// Each handler passes its own flag as the toggle and its opposite as the one to clear,
		// e.g. include controllers clears exclude controllers.
		OnIncludeControllers(MidiMonitorFlags.IncludeControllers, MidiMonitorFlags.ExcludeControllers);
	}
	void OnExcludeNonFineControllerMessages()
	{
		OnIncludeControllers(MidiMonitorFlags.ExcludeControllers, MidiMonitorFlags.IncludeControllers);
	}
	void OnIncludeFineControllerMessages()
	{
		OnIncludeControllers(MidiMonitorFlags.IncludeFineControllers, MidiMonitorFlags.ExcludeFineControllers);
	}
	void OnExcludeFineControllerMessages()
	{
		OnIncludeControllers(MidiMonitorFlags.ExcludeFineControllers, MidiMonitorFlags.IncludeFineControllers);
	}
}
