/*
 * Wraps one composite MIDI event and its time as a TimeRangeItem; the event serves as a template
 * that other events are tested against and as the source of the label and description texts.
 */
using Cantabile.Core;

internal sealed class EventMatch : TimeRangeItem
{
	private uint _time;
	private MidiCompositeEvent2 _event;

	public EventMatch(uint time, MidiCompositeEvent2 ev)
	{
		_time = time;
		_event = ev;
	}

	public MidiCompositeEvent2 GetTemplate()
	{
		return _event;
	}

	/// <summary>
	/// Kinds must be equal; controller, fine controller, RPN and NRPN kinds must also have the same
	/// Value, while any other kind matches on kind alone.
	/// </summary>
	public override bool Accepts(MidiCompositeEvent2 ev)
	{
		if (_event.Kind != ev.Kind)
			return false;

		switch (_event.Kind)
		{
			case MidiCompositeEventKind.Controller:
			case MidiCompositeEventKind.FineController:
			case MidiCompositeEventKind.RpnCoarse:
			case MidiCompositeEventKind.RpnFine:
			case MidiCompositeEventKind.NRpnCoarse:
			case MidiCompositeEventKind.NRpnFine:
				return _event.Value == ev.Value;

			default:
				return true;
		}
	}

	public override uint GetCurrentTime()
	{
		return _time;
	}

	public override string GetLabel()
	{
		var kind = _event.Kind;
		// Relies on enum order: the 15 kinds from MasterVolume to MasterVolume + 14, plus
		// MmcReset, are labelled with Value; otherwise a negative channel gets a channel-less
		// label and other channels show one-based, so 0 displays as 1.
		if ((kind >= MidiCompositeEventKind.MasterVolume && kind <= MidiCompositeEventKind.MasterVolume + 14) || kind == MidiCompositeEventKind.MmcReset)
			return string.Format(StringDecoder.GetString(1409958582), _event.Value);

		if (_event.Channel < 0)
			return StringDecoder.GetString(1410057326);

		return string.Format(StringDecoder.GetString(1410056976), _event.Channel + 1);
	}

	public override string GetDescription()
	{
		if (_event.Kind == MidiCompositeEventKind.BankedProgramChange || _event.Kind == MidiCompositeEventKind.ProgramChange)
			return MidiCompositeEvent2.GetDisplayName(_event.Kind);

		string value = MidiCompositeEvent2.FormatValue(_event.Kind, _event.Value, true);
		if (value == StringDecoder.GetString(1410057326))
			return MidiCompositeEvent2.GetDisplayName(_event.Kind);

		return string.Format(StringDecoder.GetString(1410058243), MidiCompositeEvent2.GetDisplayName(_event.Kind), value);
	}

	public override string GetLongDescription()
	{
		return MidiCompositeEvent2.ToValueString(_event.Kind, _event.Parameter);
	}
}
