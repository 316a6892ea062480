/*
 * Holds the settings of a MIDI velocity-curve filter item: channel mask, input and output ranges,
 * curve, mode, event kind and controller number. Each setting is a Json-named property whose
 * setter passes a numeric slot id and the new value to SetAndNotify. ApplyCurve hands values to
 * the base class's TransformDouble under slot 27. Static helpers give, for each event kind, the
 * number of controllers and the value resolution. EventKindNames holds display names.
 */
using Topten.GuiKit.StringPointerParseExt;
using Cantabile.Core;
using Topten.JsonKit;

sealed class VelocityCurveFilter : FilterItemBase
{
	/// <summary>
	/// Defaults are all 16 channel bits set and an identity 0–127 to 0–127 mapping.
	/// </summary>
	public VelocityCurveFilter() : base(MidiFilterItemType.VelocityCurve)
	{
		ChannelMask = 0xffff;
		InputMin = 0;
		InputMax = 127;
		OutputMin = 0;
		OutputMax = 127;
		Mode = 0;
	}

    [Json("channelMask")]
    public uint ChannelMask
	{
        get { return _channelMask; }
        set { SetAndNotify(2, _channelMask = value); }
    }

	[Json("inputMin")]
	public int InputMin
	{
		get { return _inMin; }
		set { SetAndNotify(21, _inMin = value); }
	}

	[Json("inputMax")]
	public int InputMax
	{
		get { return _inMax; }
		set { SetAndNotify(22, _inMax = value); }
	}

	[Json("outputMin")]
	public int OutputMin
	{
		get { return _outMin; }
		set { SetAndNotify(23, _outMin = value); }
	}

	[Json("outputMax")]
	public int OutputMax
	{
		get { return _outMax; }
		set { SetAndNotify(24, _outMax = value); }
	}

	// Horrible backward compatibility fix
	[Json("curve")]
	public float CurveWrong
	{
		get { return -_curve; }
		set { if (!_gotCurve2) SetAndNotify(25, _curve = -value); }
	}

	[Json("curve2")]
	public float Curve
	{
		get { return _curve; }
		set { SetAndNotify(25, _curve = value); _gotCurve2 = true; }
	}

	[Json("mode")]
	public int Mode
	{
		get { return _mode; }
		set { SetAndNotify(26, _mode = value); }
	}

	public double ApplyCurve(double value)
	{
		return TransformDouble(27, value);
	}

	public enum EventKinds
	{
		NotesAndAftertouch,
		Notes,
		Aftertouch,
		ChannelPressure,
		PitchBend,
		Controller,
		FineController,
		RPNCoarse,
		RPNFine,
		NRPNCoarse,
		NRPNFine,
		BlackNotesAndAftertouch,
        BlackNotes,
        WhiteNotesAndAftertouch,
        WhiteNotes,
    }

	/// <summary>
	/// Controller kinds report 128 controllers and fine controllers 32. RPN and NRPN kinds report
	/// 16384, which is 128 * 128 parameter numbers. Every other kind reports 0.
	/// </summary>
	public static int GetControllerCount(EventKinds ek)
	{
		switch (ek)
		{
			case EventKinds.Controller:
				return 128;

			case EventKinds.FineController:
				return 32;

			case EventKinds.RPNCoarse:
			case EventKinds.RPNFine:
			case EventKinds.NRPNCoarse:
			case EventKinds.NRPNFine:
				return 16384;

			default:
				return 0;
		}
	}

	/// <summary>
	/// Pitch bend and the fine kinds carry 14-bit values (16384 steps); every other kind carries
	/// 7-bit values (128 steps).
	/// </summary>
	public static int GetValueResolution(EventKinds ek)
	{
		switch (ek)
		{
			case EventKinds.PitchBend:
			case EventKinds.FineController:
			case EventKinds.RPNFine:
			case EventKinds.NRPNFine:
				return 16384;
			default:
				return 128;
		}
	}

	[Json("eventKind")]
	public EventKinds EventKind
	{
		get { return _eventKind; }
		set { SetAndNotify(75, (int)(_eventKind = value)); }
	}

	[Json("eventController")]
	public int EventController
	{
		get { return _eventController; }
		set { SetAndNotify(76, (_eventController = value)); }
	}

	/// <summary>
	/// Both this array and EventKinds have 15 entries, listed in the same order.
	/// </summary>
	public static string[] EventKindNames = new string[] { 
		Localizer.Translate("Notes and Aftertouch", null),
		Localizer.Translate("Only Notes", null),
		Localizer.Translate("Only Aftertouch", null),
		Localizer.Translate("Channel Pressure", null),
		Localizer.Translate("Pitch Wheel", null),
		Localizer.Translate("Controller", null),
		Localizer.Translate("Fine Controller", null),
		Localizer.Translate("RPN (Coarse)", null),
		Localizer.Translate("RPN (Fine)", null),
		Localizer.Translate("NRPN (Coarse)", null),
		Localizer.Translate("NRPN (Fine)", null),
		Localizer.Translate("Only Black Notes and Aftertouch", null),
		Localizer.Translate("Only Black Notes", null),
		Localizer.Translate("Only White Notes and Aftertouch", null),
		Localizer.Translate("Only White Notes", null),
    };

	uint _channelMask;
	float _curve;
	int _inMin;
	int _inMax;
	int _outMin;
	int _outMax;
	/// <summary>
	/// Set once curve2 has been assigned, after which the legacy "curve" setter is ignored.
	/// </summary>
	bool _gotCurve2;
	int _mode;
	EventKinds _eventKind;
	int _eventController;
}
