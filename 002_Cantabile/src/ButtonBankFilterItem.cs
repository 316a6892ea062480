/*
 * A MIDI filter item that holds the settings for bank selection from two independent controller
 * banks, called A and B, plus the kind of outgoing event and which channels it listens on. Each
 * setter stores its value and passes it to SetAndNotify under a fixed numeric id. The two
 * controller strings are read through GetStringValue rather than a field. UIText checks the stored
 * settings and builds a one-line summary for display from localized fragments.
 */
using System;
using System.Text;
using Cantabile.Core;

internal sealed class ButtonBankFilterItem : FilterItemBase
{
	/// <summary>
	/// Defaults: the mask 65535 sets all of the low 16 bits, each multiplier is 1 so it adds
	/// nothing to the summary, and EventController -1 means no controller number has been chosen
	/// yet.
	/// </summary>
	public ButtonBankFilterItem() : base(MidiFilterItemType.ButtonBank)
	{
		ChannelMask = 65535;
		BankABase = 0;
		BankAMultiplier = 1;
		BankBBase = 0;
		BankBMultiplier = 1;
		EventType = MidiEventType.BankSelectProgramChange;
		EventController = -1;
	}

	uint _channelMask;
	[Topten.JsonKit.Json("channelMask")]
	public uint ChannelMask
	{
		get { return _channelMask; }
		set { SetAndNotify(2, _channelMask = value); }
	}

	[Topten.JsonKit.Json("bankAControllers")]
	public string BankAControllers
	{
		get { return GetStringValue(60, 0); }
		set { SetAndNotify(59, value); }
	}

	int _bankABase;
	[Topten.JsonKit.Json("bankABase")]
	public int BankABase
	{
		get { return _bankABase; }
		set { SetAndNotify(61, _bankABase = value); }
	}

	int _bankAMultiplier;
	[Topten.JsonKit.Json("bankAMultiplier")]
	public int BankAMultiplier
	{
		get { return _bankAMultiplier; }
		set { SetAndNotify(62, _bankAMultiplier = value); }
	}

	[Topten.JsonKit.Json("bankBControllers")]
	public string BankBControllers
	{
		get { return GetStringValue(64, 0); }
		set { SetAndNotify(63, value); }
	}

	int _bankBBase;
	[Topten.JsonKit.Json("bankBBase")]
	public int BankBBase
	{
		get { return _bankBBase; }
		set { SetAndNotify(65, _bankBBase = value); }
	}

	int _bankBMultiplier;
	[Topten.JsonKit.Json("bankBMultiplier")]
	public int BankBMultiplier
	{
		get { return _bankBMultiplier; }
		set { SetAndNotify(66, _bankBMultiplier = value); }
	}

	/// <summary>
	/// The first three members are program or bank messages. The other five carry a controller
	/// number, which IsControllerEventType reports.
	/// </summary>
	public enum MidiEventType
	{
		BankSelectProgramChange,
		ProgramChange,
		BankSelect,
		Controller,
		RPNCoarse,
		RPNFine,
		NRPNCoarse,
		NRPNFine
	}

	MidiEventType _eventType;
	[Topten.JsonKit.Json("eventType")]
	public MidiEventType EventType
	{
		get { return _eventType; }
		set { SetAndNotify(67, (int)(_eventType = value)); }
	}

	/// <summary>
	/// Maps each event type to its localized label. An int cast to this enum that matches no member
	/// reaches the throw.
	/// </summary>
	public static string DescribeEventType(MidiEventType ev)
	{
		switch (ev)
		{
			case MidiEventType.BankSelectProgramChange:	return Localizer.Translate("midi.misc.editor.source.message_option.bank_select_program_change", null);
			case MidiEventType.ProgramChange:			return Localizer.Translate("midi.misc.editor.source.message_option.program_change", null);
			case MidiEventType.BankSelect:				return Localizer.Translate("midi.misc.editor.source.message_option.bank_select", null);
			case MidiEventType.Controller:				return Localizer.Translate("midi.misc.editor.source.message_option.controller", null);
			case MidiEventType.RPNCoarse:				return Localizer.Translate("midi.misc.editor.source.message_option.rpn_coarse", null);
			case MidiEventType.RPNFine:					return Localizer.Translate("midi.misc.editor.source.message_option.rpn_fine", null);
			case MidiEventType.NRPNCoarse:				return Localizer.Translate("midi.misc.editor.source.message_option.nrpn_coarse", null);
			case MidiEventType.NRPNFine:				return Localizer.Translate("midi.misc.editor.source.message_option.nrpn_fine", null);
		}
		throw new ArgumentException();
	}

	/// <summary>
	/// Splits the enum into the three non-controller types and the five controller-based ones. Like
	/// DescribeEventType, it throws for an undefined value, so any new member must be added to both
	/// switches.
	/// </summary>
	public static bool IsControllerEventType(MidiEventType ev)
	{
		switch (ev)
		{
			case MidiEventType.BankSelectProgramChange:
			case MidiEventType.ProgramChange:
			case MidiEventType.BankSelect:
				return false;

			case MidiEventType.Controller:
			case MidiEventType.RPNCoarse:
			case MidiEventType.RPNFine:
			case MidiEventType.NRPNCoarse:
			case MidiEventType.NRPNFine:
				return true;
		}

		throw new ArgumentException();
	}


	int _eventController;
	[Topten.JsonKit.Json("eventController")]
	public int EventController
	{
		get { return _eventController; }
		set { SetAndNotify(68, _eventController = value); }
	}

	/// <summary>
	/// Builds the summary from localized pieces in a fixed order: received, then bank A, then bank
	/// B, then on channel, then the event type, then the channels. For example, with bank A
	/// controllers "0", base 0 and multiplier 1, the bank A part is "CC 0". Base 1 turns it into
	/// "CC 0 - 1", and multiplier 2 adds " (x2)".
	/// </summary>
	public override string UIText()
	{
		// Is the message valid?
		if (ChannelMask == 0 || (string.IsNullOrEmpty(BankAControllers) && string.IsNullOrEmpty(BankBControllers)))
		{
			// A zero mask or two empty controller strings leaves nothing to describe, so the
			// summary becomes a prompt to set the banks.
			return Localizer.Translate("midi.misc.editor.selector.set_banks", null);
		}

		// Let's do this ...
		StringBuilder sb = new StringBuilder();
		sb.Append(Localizer.Translate("midi.misc.editor.selector.received", null));

		if (!string.IsNullOrEmpty(BankAControllers))
		{
			sb.Append(Localizer.Translate("midi.misc.editor.selector.bank_a_select", null));
			
			if (BankABase == 0)
				sb.AppendFormat("CC {0}", BankAControllers);
			else
				sb.AppendFormat("CC {0} - {1}", BankAControllers, BankABase);

			if (BankAMultiplier != 1)
				sb.AppendFormat(" (x{0})", BankAMultiplier);
		}

		if (!string.IsNullOrEmpty(BankBControllers))
		{
			sb.Append(Localizer.Translate("midi.misc.editor.selector.bank_b_select", null));
			if (BankBBase == 0)
				sb.AppendFormat("CC {0}", BankBControllers);
			else
				sb.AppendFormat("CC {0} - {1}", BankBControllers, BankBBase);
			if (BankBMultiplier != 1)
				sb.AppendFormat(" (x{0})", BankBMultiplier);
		}

		sb.Append(Localizer.Translate("gen.on_channel", null));

		sb.Append(DescribeEventType(EventType));
		// Only the controller-based types add their controller number after the label, for example
		// " CC7".
		if (IsControllerEventType(EventType))
		{
			sb.AppendFormat(" CC{0}", EventController);
		}
			
		// The localized channels text is used as the format string, and {0} is filled with the
		// mask as formatted by FormatUnits.
		sb.AppendFormat(Localizer.Translate("gen.channels", null), FilterItemBase.FormatUnits(ChannelMask));

		return sb.ToString();
	}
}
