/*
 * Edits one controller-bar custom button: its tip text, caption, binding name, and what it does,
 * which is a named command, a chosen MIDI event, or a default "MIDI mapped to action" entry. The
 * constructor builds the action list and the grid of editors, selects the button's current action
 * and style, and lets interactionStyleChanged set up the fields before filling them with stored
 * values. Each EventChoice subclass decides which fields are enabled, with what limits, labels and
 * defaults. interactionStyleChanged applies those rules whenever the action or style changes. OnOK
 * writes everything back, turning one-based display numbers into stored numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Core;
using CustomButtonStyle = ControllerBarView.CustomButtonStyle;

public sealed class ButtonEditDialog : Dialog
{
	/// <summary>
	/// Order matters here: interactionStyleChanged loads default min/max values into the fields, so
	/// the button's stored values are written only after it runs, or they would be overwritten.
	/// </summary>
	public ButtonEditDialog(ControllerBarView.CustomButton ctrl)
	{
		Title = Localizer.Translate("Control Editing", null);

		_ctrl = ctrl;

		// Get commands
		var commandNames = CommandNames.GetInstance();

		// Work out choices
		List<EventChoice> choices = new List<EventChoice>();
		// The default entry goes first; it is also the fallback selection when the stored command
		// has no match or the button has neither a command nor a MIDI kind.
		choices.Add(new DefaultChoice());
		choices.AddRange(MidiCompositeEventKindNames.Select(x => new MidiEventChoice(x)));
		// Each command key becomes a NamedChoice showing its display name, in the order
		// GetOrderedKeys returns.
		choices.AddRange(commandNames.GetOrderedKeys().Select(x => new NamedChoice(x, commandNames.GetDisplayName(x))));

		// Setup the controls
		Content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10),
			Spacing = 8,
			InitSubViews = new View[]
			{
				new GridLayout()
				{
					// Two auto-sized columns, so consecutive children pair up as label and editor
					// in each row.
					Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
					ColumnSpacing = 5,
					RowSpacing = 5,
					Height = AutoSize.WrapContent,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate("Tip Text", null)),
						new LinearLayout(Orientation.Horizontal)
						{
							Spacing = 5,
							InitSubViews = new View[]
							{
								_tipTextEditor = new TextField() { Text = _ctrl.TipText, Width = 260 },
								new Button("Choose") { GravityOverride = Gravity.Left, PopupMenu = EditorMenu2.CreateTitledMenu(() => _tipTextEditor, null), PopupMenuAlignment = Gravity.Right },
							}
						},
						new Label(Localizer.Translate("Caption", null)),
						new LinearLayout(Orientation.Horizontal)
						{
							Spacing = 5,
							InitSubViews = new View[]
							{
								_captionEditor = new TextField() { Text = _ctrl.CaptionText, Width = 260 },
								new Button("Choose") { GravityOverride = Gravity.Left, PopupMenu = EditorMenu2.CreateTitledMenu(() => _captionEditor, null), PopupMenuAlignment = Gravity.Right },
							}
						},
						new Label(Localizer.Translate("Binding Name", null)),
						_nameEditor = new TextField() { Text = _ctrl.BindingName, Width = 260 },

						new Label(Localizer.Translate("Action", null)),
						_actionCombo = new ComboBox<EventChoice>()
						{
							FormatItem = (x) => x == null ? Localizer.Translate("(Choose Action)", null) : x.Name,
							Width = 260,
							LoadItems = choices,
							SelectionChanged = commandChanged,
						},
						new Label(Localizer.Translate("Interaction Style", null)),
						_interactionCombo = new ComboBox<CustomButtonStyle>()
						{
							FormatItem = (x) => InteractionStyleName(x),
							Width = 260,
							LoadItems = new[]
							{
								CustomButtonStyle.Button,
								CustomButtonStyle.MomentaryButton,
								CustomButtonStyle.ToggleButton,
								CustomButtonStyle.Slider,
							},
							SelectionChanged = interactionStyleChanged,
						},
						_lblChannel = new Label(Localizer.Translate("MIDI Channel", null)),
						_editChannel = new IntegerField() { Value = 1, MinValue = 1, MaxValue = 16, HideValueWhenDisabled = true },
						_lblNumber = new Label(Localizer.Translate("MIDI Note / Controller Number / Song Number", null)) { MinWidth = 160 },
						_editNumber = new IntegerField() { HideValueWhenDisabled = true },
						_editBank = new PathEditor() { Gone = true, Width = _editNumber.Width },
						_lblMinValue = new Label(Localizer.Translate("MIDI Min Value", null)) { MinWidth = 160 },
						_editMinValue = new IntegerField() { HideValueWhenDisabled = true },
						_lblMaxValue = new Label(Localizer.Translate("MIDI Max Value", null)) { MinWidth = 160 },
						_editMaxValue = new IntegerField() { HideValueWhenDisabled = true },
						_chkAutoHome = new CheckBox(Localizer.Translate("Auto Home Slider Value", null)) { MinWidth = 160 },
						_editAutoHome = new IntegerField() { HideValueWhenDisabled = true }
					}
				},

				new OKCancelButtons(Orientation.Horizontal)
			}
		};
		// The bank editor gets 0 before any stored values are loaded, so it holds a value even
		// when the selected action never uses it.
		_editBank.WriteValue(0);


		// Setup initial values of things
		if (_ctrl.Command != null)
		{
			// Commands are matched by CommandId; a stored command with no matching choice falls
			// back to the default entry.
			_actionCombo.SelectedItem = _actionCombo.Items.FirstOrDefault(x => x != null && x.CommandId == _ctrl.Command)
				?? _actionCombo.Items.OfType<DefaultChoice>().First();
			_interactionCombo.SelectedItem = CustomButtonStyle.Button;		// Don't care this will be ignored
		}
		else if (_ctrl.MidiEventKind != MidiCompositeEventKind.None)
		{
			_actionCombo.SelectedItem = _actionCombo.Items.OfType<MidiEventChoice>().FirstOrDefault(me => me.Kind == _ctrl.MidiEventKind);
			_interactionCombo.SelectedItem = _ctrl.InteractionStyle;
		}
		else
		{
			_actionCombo.SelectedItem = _actionCombo.Items.OfType<DefaultChoice>().First();
			_interactionCombo.SelectedItem = _ctrl.InteractionStyle;
		}

		// Configure UI
		interactionStyleChanged();


		// Setup fields
		var choice = _actionCombo.SelectedItem;

		// The channel is stored zero-based but shown as 1 to 16, so a stored 0 displays as 1.
		_editChannel.Value = _ctrl.MidiChannel + 1;

		// Banked program change picks its number in the bank editor; every other kind uses the
		// plain number field.
		if (choice.UsesControllerSelector)
		{
			_editBank.WriteValue(_ctrl.MidiController);
		}
		else
		{
			if (_ctrl.MidiEventKind == MidiCompositeEventKind.ProgramChange)
			{
				// Program change numbers are shown shifted by DisplayOffset, matching the limits
				// GetControllerRange gives that kind; OnOK subtracts the offset again.
				_editNumber.Value = _ctrl.MidiController + OneBasedValueFormatter.DisplayOffset;
			}
			else
			{
				_editNumber.Value = _ctrl.MidiController;
			}
		}

		// These replace the defaults that interactionStyleChanged just loaded from the choice's
		// value ranges.
		_editMaxValue.Value = _ctrl.MidiValueMax;
		_editMinValue.Value = _ctrl.MidiValueMin;
		_chkAutoHome.Checked = _ctrl.AutoHomeValue != null;
		// A null auto-home value shows as an unchecked box with 0 in the field.
		_editAutoHome.Value = _ctrl.AutoHomeValue ?? 0;

	}

	/// <summary>
	/// The button being edited; its properties are written only in OnOK.
	/// </summary>
	ControllerBarView.CustomButton _ctrl;
	/// <summary>
	/// MIDI kinds offered in the action list, in this order, after the default entry.
	/// </summary>
	static MidiCompositeEventKind[] MidiCompositeEventKindNames = new MidiCompositeEventKind[]
			{
				MidiCompositeEventKind.Note,
				MidiCompositeEventKind.Controller,
				MidiCompositeEventKind.FineController,
				MidiCompositeEventKind.ProgramChange,
				MidiCompositeEventKind.BankedProgramChange,
				MidiCompositeEventKind.PitchBend,
				MidiCompositeEventKind.ChannelPressure,
				MidiCompositeEventKind.RpnCoarse,
				MidiCompositeEventKind.RpnFine,
				MidiCompositeEventKind.NRpnCoarse,
				MidiCompositeEventKind.NRpnFine,
				MidiCompositeEventKind.MasterVolume,
				MidiCompositeEventKind.MasterBalance,
				MidiCompositeEventKind.MmcStop,
				MidiCompositeEventKind.MmcPlay,
				MidiCompositeEventKind.MmcDeferredPlay,
				MidiCompositeEventKind.MmcFastForward,
				MidiCompositeEventKind.MmcRewind,
				MidiCompositeEventKind.MmcRecordPunchIn,
				MidiCompositeEventKind.MmcRecordPunchOut,
				MidiCompositeEventKind.MmcRecordReady,
				MidiCompositeEventKind.MmcPause,
				MidiCompositeEventKind.MmcEject,
				MidiCompositeEventKind.MmcChase,
				MidiCompositeEventKind.MmcReset,
				MidiCompositeEventKind.SongSelect,
				MidiCompositeEventKind.ClockStart,
				MidiCompositeEventKind.ClockContinue,
				MidiCompositeEventKind.ClockStop,
			};

	/// <summary>
	/// Every button field is rewritten from the dialog. Fields the current choice disables are
	/// stored as 0, or Button for the style, so values typed under an earlier action do not carry
	/// over.
	/// </summary>
	protected override void OnOK()
	{
		base.OnOK();

		EventChoice ci = _actionCombo.SelectedItem;
		_ctrl.TipText = _tipTextEditor.Text;
		_ctrl.CaptionText = _captionEditor.Text;
		_ctrl.BindingName = _nameEditor.Text;
		// Only a NamedChoice yields a command id; MIDI and default choices store null here.
		_ctrl.Command = ci.CommandId;
		_ctrl.MidiEventKind = ci.Kind;
		// Converts the displayed channel back to zero-based, so 10 is stored as 9; choices without
		// a channel store 0.
		_ctrl.MidiChannel = ci.UsesMidiChannel ? _editChannel.Value - 1: 0;
		_ctrl.MidiController = ci.UsesControllerSelector ? _editBank.ReadValue() : _editNumber.Value;
		_ctrl.MidiValueMin = _editMinValue.Enabled ? _editMinValue.Value : 0;
		_ctrl.MidiValueMax = _editMaxValue.Enabled ? _editMaxValue.Value : 0;
		_ctrl.InteractionStyle = _interactionCombo.Enabled ? _interactionCombo.SelectedItem : CustomButtonStyle.Button;
		// This runs after MidiController was copied from the displayed number, so for program
		// change a shown value of DisplayOffset is stored as 0.
		if (_ctrl.MidiEventKind == MidiCompositeEventKind.ProgramChange)
		{
			_ctrl.MidiController -= OneBasedValueFormatter.DisplayOffset;
		}
		// An auto-home value survives only when the style is Slider (which enables the field) and
		// the box is checked; otherwise it is cleared to null.
		_ctrl.AutoHomeValue = _editAutoHome.Enabled && _chkAutoHome.Checked ? _editAutoHome.Value : null;
		// Invoked only when a notifier is attached.
		_ctrl.colorNotifier?.Invoke();

	}


	/// <summary>
	/// Runs when the action changes. It resets the interaction style to the new choice's default
	/// and locks the style combo when the choice does not allow a choice of style, then rebuilds
	/// the field states for that pairing.
	/// </summary>
	private void commandChanged()
	{
		var ci = _actionCombo.SelectedItem;
		_interactionCombo.Enabled = ci.CanChooseStyle;
		_interactionCombo.SelectedItem = ci.GetDefaultStyle();
		interactionStyleChanged();
		_editNumber.Value = _editNumber.Value;
	}

	/// <summary>
	/// Applies the selected action and style to every MIDI field. It runs from the constructor,
	/// from commandChanged and when the style combo changes. A null range from the choice disables
	/// the matching field and label, zeroes the value and restores the generic label.
	/// </summary>
	void interactionStyleChanged()
	{
		var me = _actionCombo.SelectedItem;
		var editStyle = _interactionCombo.SelectedItem;

		_lblChannel.Enabled = _editChannel.Enabled = me.UsesMidiChannel;
		// The number field and the bank editor swap visibility, so only one is shown at a time.
		_editNumber.Gone = me.UsesControllerSelector;
		_editBank.Gone = !me.UsesControllerSelector;

		// For Controller with a range size of 128, the field takes 0 to 127 under the "{0} Number"
		// label; program change instead takes DisplayOffset to DisplayOffset+127.
		var numberRange = me.GetControllerRange();
		if (numberRange != null)
		{
			_editNumber.Enabled = true;
			_lblNumber.Enabled = true;
			_editNumber.MinValue = numberRange.MinValue;
			_editNumber.MaxValue = numberRange.MaxValue;
			_lblNumber.Text = numberRange.Label;
		}
		else
		{
			_editNumber.Enabled = false;
			_lblNumber.Enabled = false;
			_editNumber.Value = 0;
			_lblNumber.Text = Localizer.Translate("MIDI Note / Controller Number / Song Number", null);
		}

		var valueMaxRange = me.GetMaxValueRange(editStyle);
		if (valueMaxRange != null)
		{
			_editMaxValue.Enabled = true;
			_lblMaxValue.Enabled = true;
			_editMaxValue.MinValue = valueMaxRange.MinValue;
			_editMaxValue.MaxValue = valueMaxRange.MaxValue;
			// Loading the range's default Value means every style or action change discards what
			// was typed in this field.
			_editMaxValue.Value = valueMaxRange.Value;
			_lblMaxValue.Text = valueMaxRange.Label;
		}
		else
		{
			_editMaxValue.Enabled = false;
			_lblMaxValue.Enabled = false;
			_editMaxValue.Value = 0;
			_lblMaxValue.Text = Localizer.Translate("MIDI Max Value", null);
		}


		var valueMinRange = me.GetMinValueRange(editStyle);
		if (valueMinRange != null)
		{
			_editMinValue.Enabled = true;
			_lblMinValue.Enabled = true;
			_editMinValue.MinValue = valueMinRange.MinValue;
			_editMinValue.MaxValue = valueMinRange.MaxValue;
			_editMinValue.Value = valueMinRange.Value;
			_lblMinValue.Text = valueMinRange.Label;
		}
		else
		{
			_editMinValue.Enabled = false;
			_lblMinValue.Enabled = false;
			_editMinValue.MaxValue = 0;
			_editMinValue.Value = 0;
			_lblMinValue.Text = Localizer.Translate("MIDI Min Value", null);
		}

		// Auto home applies only to sliders; for other styles both controls are disabled, and OnOK
		// then stores null.
		_chkAutoHome.Enabled = editStyle == CustomButtonStyle.Slider;
		_editAutoHome.Enabled = editStyle == CustomButtonStyle.Slider;
	}

	/// <summary>
	/// Styles not listed below display as an empty string.
	/// </summary>
	private static string InteractionStyleName(CustomButtonStyle style)
	{
		switch (style)
		{
			case CustomButtonStyle.Button:
				return Localizer.Translate("Button", null);

			case CustomButtonStyle.MomentaryButton:
				return Localizer.Translate("Momentary Button", null);

			case CustomButtonStyle.ToggleButton:
				return Localizer.Translate("Toggle Button", null);

			case CustomButtonStyle.Slider:
				return Localizer.Translate("Slider", null);
		}
		return "";
	}


	/// <summary>
	/// One choice per MIDI event kind; names, channel use and ranges come from the
	/// MidiCompositeEvent2 helpers for that kind.
	/// </summary>
	class MidiEventChoice : EventChoice
	{
		public MidiEventChoice(MidiCompositeEventKind kind)
		{
			_kind = kind;
		}

		public override MidiCompositeEventKind Kind
		{
			get { return _kind; }
		}

		public override string Name
		{
			get
			{
				string str = MidiCompositeEvent2.GetDisplayName(_kind);
				// Display names that already begin with the translated "MIDI" are used as they
				// are, so the prefix is not doubled.
				if (str.StartsWith(Localizer.Translate("MIDI", null)))
					return str;
				return Localizer.Translate("MIDI ", null) + str;
			}
		}

		public override string CommandId
		{
			get { return null; }
		}

		public override bool UsesMidiChannel
		{
			get
			{
				// A channel is used only when HasUnitSuffix reports one for this kind.
				return MidiCompositeEvent2.HasUnitSuffix(_kind);
			}
		}

		public override bool UsesControllerSelector
		{
			get
			{
				return _kind == MidiCompositeEventKind.BankedProgramChange;
			}
		}

		public override bool CanChooseStyle
		{
			get
			{
				// Only fine-valued kinds and notes let the user pick a style; other kinds keep the
				// style from GetDefaultStyle, and because the combo is disabled OnOK stores
				// Button.
				return MidiCompositeEvent2.IsFineValued(_kind) || _kind == MidiCompositeEventKind.Note;
			}
		}


		public override ValueRange GetControllerRange()
		{
			// A range size of 0 means the kind takes no number, so the number field is disabled.
			int nMax = MidiCompositeEvent2.GetRangeSize(_kind);
			if (nMax == 0)
			{
				return null;
			}

			return new ValueRange()
			{
				MinValue = _kind == MidiCompositeEventKind.ProgramChange ? OneBasedValueFormatter.DisplayOffset : 0,
				MaxValue = _kind == MidiCompositeEventKind.ProgramChange ? OneBasedValueFormatter.DisplayOffset+127 : nMax - 1,
				Label = string.Format(Localizer.Translate("{0} Number", null), MidiCompositeEvent2.GetCategoryName(_kind))
			};
		}

		public override ValueRange GetMaxValueRange(CustomButtonStyle interactionStyle)
		{
			// With a value count of 128 this gives limits 0 to 127 and a default of 127; a count
			// of 0 disables the field.
			int nMax = MidiCompositeEvent2.GetValueCount(_kind, -1);
			if (nMax == 0)
			{
				return null;
			}

			var ret = new ValueRange()
			{
				MinValue = 0,
				MaxValue = nMax - 1,
				Value = nMax - 1,
			};

			// For program change both limits move up by one; the default Value is left as
			// computed.
			if (_kind == MidiCompositeEventKind.ProgramChange)
			{
				ret.MinValue++;
				ret.MaxValue++;
			}

			// The slider label takes precedence; otherwise a note's value is its velocity and any
			// other kind's value is the one sent on press.
			if (interactionStyle == CustomButtonStyle.Slider)
			{
				ret.Label = Localizer.Translate("Slider Maximum Value", null);
			}
			else if (_kind == MidiCompositeEventKind.Note)
			{
				ret.Label = Localizer.Translate("Note Velocity", null);
			}
			else
			{
				ret.Label = Localizer.Translate("Controller Value When Button Pressed", null);
			}

			return ret;

		}

		public override ValueRange GetMinValueRange(CustomButtonStyle interactionStyle)
		{
			// Same limits as the maximum range, but the default is 0 and the labels describe the
			// minimum or release value.
			int nMax = MidiCompositeEvent2.GetValueCount(_kind, -1);
			if (nMax == 0)
			{
				return null;
			}

			var ret = new ValueRange()
			{
				MinValue = 0,
				MaxValue = nMax - 1,
				Value = 0,
			};

			if (_kind == MidiCompositeEventKind.ProgramChange)
			{
				ret.MinValue++;
				ret.MaxValue++;
			}

			if (interactionStyle == CustomButtonStyle.Slider)
			{
				ret.Label = Localizer.Translate("Slider Minimum Value", null);
			}
			else if (_kind == MidiCompositeEventKind.Note)
			{
				ret.Label = Localizer.Translate("Note Velocity", null);
			}
			else
			{
				ret.Label = Localizer.Translate("Controller Value When Button Released", null);
			}

			return ret;
		}

		/// <summary>
		/// Notes default to momentary, continuous-valued kinds to slider, and every other kind to a
		/// plain button.
		/// </summary>
		public override CustomButtonStyle GetDefaultStyle()
		{
			switch (_kind)
			{
				case MidiCompositeEventKind.Note:
					return CustomButtonStyle.MomentaryButton;

				case MidiCompositeEventKind.PitchBend:
				case MidiCompositeEventKind.ChannelPressure:
				case MidiCompositeEventKind.FineController:
				case MidiCompositeEventKind.RpnCoarse:
				case MidiCompositeEventKind.RpnFine:
				case MidiCompositeEventKind.NRpnCoarse:
				case MidiCompositeEventKind.NRpnFine:
				case MidiCompositeEventKind.MasterVolume:
				case MidiCompositeEventKind.MasterBalance:
					return CustomButtonStyle.Slider;
			}

			return CustomButtonStyle.Button;
		}

		private MidiCompositeEventKind _kind;

	}


	/// <summary>
	/// An action chosen by command id; it has no MIDI channel, number or values, so every MIDI
	/// field is disabled and the style is fixed.
	/// </summary>
	class NamedChoice : EventChoice
	{
		public NamedChoice(string commandId, string name)
		{
			_commandId = commandId;
			_name = name;
		}
		public override string Name
		{
			get
			{
				return _name;
			}
		}
		public override string CommandId
		{
			get
			{
				return _commandId;
			}
		}

		public override bool CanChooseStyle
		{
			get
			{
				return false;
			}
		}

		public override bool UsesMidiChannel
		{
			get
			{
				return false;
			}
		}

		public override bool UsesControllerSelector
		{
			get
			{
				return false;
			}
		}


		public override ValueRange GetControllerRange()
		{
			return null;
		}

		public override ValueRange GetMaxValueRange(CustomButtonStyle interactionStyle)
		{
			return null;
		}

		public override ValueRange GetMinValueRange(CustomButtonStyle interactionStyle)
		{
			return null;
		}

		string _commandId;
		string _name;
	}

	/// <summary>
	/// The entry for a button with no command and MIDI kind None. The style can be chosen, the
	/// number field stays disabled, and min/max are always enabled with defaults of 127 and 0.
	/// </summary>
	class DefaultChoice : EventChoice
	{
		public override string Name
		{
			get { return "(MIDI Mapped to Action)"; }
		}
		public override string CommandId
		{
			get { return null; }
		}

		public override bool CanChooseStyle
		{
			get
			{
				return true;
			}
		}

		public override bool UsesMidiChannel
		{
			get
			{
				return false;
			}
		}

		public override bool UsesControllerSelector
		{
			get
			{
				return false;
			}
		}


		public override ValueRange GetControllerRange()
		{
			return null;
		}

		/// <summary>
		/// These ranges leave MinValue and MaxValue null, and interactionStyleChanged passes those
		/// straight on as the field's limits.
		/// </summary>
		public override ValueRange GetMaxValueRange(CustomButtonStyle interactionStyle)
		{
			if (interactionStyle == CustomButtonStyle.Slider)
			{
				ValueRange ret = new ValueRange();
				ret.Label = "Slider Maximum Value";
				ret.Value = 127;
				return ret;
			}

			ValueRange pressed = new ValueRange();
			pressed.Label = "Controller Value When Button Pressed";
			pressed.Value = 127;
			return pressed;
		}

		public override ValueRange GetMinValueRange(CustomButtonStyle interactionStyle)
		{
			if (interactionStyle == CustomButtonStyle.Slider)
			{
				ValueRange ret = new ValueRange();
				ret.Label = "Slider Minimum Value";
				ret.Value = 0;
				return ret;
			}

			ValueRange released = new ValueRange();
			released.Label = "Controller Value When Button Released";
			released.Value = 0;
			return released;
		}

	}

	/// <summary>
	/// The rules interactionStyleChanged and OnOK query to decide which fields are used, their
	/// limits and labels, and what gets stored; Kind defaults to None for non-MIDI choices.
	/// </summary>
	abstract class EventChoice
	{
		public virtual MidiCompositeEventKind Kind
		{
			get { return MidiCompositeEventKind.None; }
		}

		public abstract string Name { get; }
		public abstract string CommandId { get; }

		public abstract bool CanChooseStyle { get; }
		public abstract bool UsesMidiChannel { get; }
		public abstract bool UsesControllerSelector { get; }

		public abstract ValueRange GetControllerRange();

		public abstract ValueRange GetMaxValueRange(CustomButtonStyle interactionStyle);
		public abstract ValueRange GetMinValueRange(CustomButtonStyle interactionStyle);

		public virtual CustomButtonStyle GetDefaultStyle()
		{
			return CustomButtonStyle.Button;
		}
	}

	/// <summary>
	/// Limits, default value and label for one integer field; a choice returns null in place of a
	/// range when the field does not apply.
	/// </summary>
	class ValueRange
	{
		public string Label;
		public int? MinValue;
		public int? MaxValue;
		public int Value;
	}

	ComboBox<EventChoice> _actionCombo;
	ComboBox<CustomButtonStyle> _interactionCombo;
	Label _lblChannel;
	IntegerField _editChannel;
	Label _lblNumber;
	IntegerField _editNumber;
	/// <summary>
	/// Shown in place of _editNumber only for banked program change; OnOK then reads the controller
	/// number from it.
	/// </summary>
	PathEditor _editBank;
	Label _lblMaxValue;
	IntegerField _editMaxValue;
	Label _lblMinValue;
	IntegerField _editMinValue;
	CheckBox _chkAutoHome;
	IntegerField _editAutoHome;
	TextField _tipTextEditor;
	TextField _captionEditor;
	TextField _nameEditor;

}
