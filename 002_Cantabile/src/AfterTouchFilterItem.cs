/*
 * Describes a MIDI filter rule that converts aftertouch into a controller, with the source,
 * channel mask and target kept as properties serialized to JSON. Each setter first stores the
 * value in its backing field and then passes it, with a numeric property code, to SetAndNotify
 * from the base class. UIText reads the backing fields directly to build a translated one-line
 * summary of the rule for display.
 */
using System;
using System.Text;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Security.Cryptography;

internal sealed class AfterTouchFilterItem : FilterItemBase
{
	public AfterTouchFilterItem() : base(Cantabile.Core.MidiFilterItemType.AfterTouchToController)
	{
		// 0xffff sets the low sixteen bits, one bit per channel, so by default every channel from
		// 0 to 15 is matched.
		ChannelMask = 0xffff;
		SourceKind = SourceKindType.AnyNoteAverage;

		SourceNote = 60;

		TargetController = 0;
		// -1 keeps the incoming channel on the output, and UIText treats -1 as no channel to
		// report.
		TargetChannel = -1;
	}
	/// <summary>
	/// Note: zero bits could be problematic as this also disables the filter item
	/// rule
	/// </summary>
	[Topten.JsonKit.Json("channelMask")]
	public uint ChannelMask
	{
		get
		{
			return _channelMask;
		}

		set
		{
			// The assignment inside the call runs first, so the field already holds the new value
			// when SetAndNotify receives it.
			SetAndNotify(2, _channelMask = value);
		}
	}
	private uint _channelMask;

	public enum SourceKindType
	{
		AnyNoteMaximum,
		AnyNoteAverage,
		SpecificNote,
	}

	/// <summary>
	/// Type of source note
	/// </summary>
	[Topten.JsonKit.Json("sourceKind")]
	public SourceKindType SourceKind
	{
		get
		{
			return _sourceKind;
		}

		set
		{
			SetAndNotify(69, (int)(_sourceKind = value));
		}
	}
	private SourceKindType _sourceKind;

	/// <summary>
	/// Note that selects conversion
	/// </summary>
	[Topten.JsonKit.Json("sourceNote")]
	public int SourceNote
	{
		get
		{
			return _sourceNote;
		}

		set
		{
			SetAndNotify(70, _sourceNote = value);
		}
	}
	private int _sourceNote;

	/// <summary>
	/// Filtered notes are passed to this controller
	/// </summary>
	[Topten.JsonKit.Json("targetController")]
	public int TargetController
	{
		get
		{
			return _targetController;
		}

		set
		{
			SetAndNotify(4, _targetController = value);
		}
	}
	private int _targetController;

	/// <summary>
	/// Specifies the target channel to merge into, or -1 if respect incoming channel
	/// </summary>
	[Topten.JsonKit.Json("targetChannel")]
	public int TargetChannel
	{
		get
		{
			return _targetChannel;
		}

		set
		{
			SetAndNotify(53, _targetChannel = value);
		}
	}

	private int _targetChannel;

	public override string UIText()
	{
		// A zero mask or a negative controller leaves no rule to describe, so a fixed translated
		// text is returned instead of the summary.
		if (_channelMask == 0 || _targetController < 0)
			return Localizer.Translate(StringDecoder.GetString(1410025321), null);

		string sourceName = null;
		// If _sourceKind holds a value outside the three enum members, sourceName stays null and
		// is formatted as empty.
		switch (_sourceKind)
		{
			case SourceKindType.AnyNoteAverage:
			{
				sourceName = Localizer.Translate(StringDecoder.GetString(1410025376), null);
				break;
			}

			case SourceKindType.AnyNoteMaximum:
			{
				sourceName = Localizer.Translate(StringDecoder.GetString(1410025420), null);
				break;
			}

			case SourceKindType.SpecificNote:
			{
				sourceName = string.Format(Localizer.Translate(StringDecoder.GetString(1410025464), null), NoteNumbers.FormatNote(_sourceNote));
				break;
			}
		}

		StringBuilder sb = new StringBuilder();

		sb.AppendFormat(Localizer.Translate(StringDecoder.GetString(1410024983), null), sourceName, FilterItemBase.FormatUnits(_channelMask), _targetController);

		// The channel suffix is added only when a target channel is set and the mask is not
		// exactly that one channel. For example, target 2 with mask 0x4 (1 << 2) adds nothing,
		// while target 2 with mask 0xffff appends channel 3, because the text is one-based.
		if (_targetChannel != -1 && (1u << _targetChannel) != _channelMask)
			sb.AppendFormat(Localizer.Translate(StringDecoder.GetString(1410025016), null), _targetChannel + 1);

		return sb.ToString();
	}
}
