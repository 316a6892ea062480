/*
 * Voice-allocation MIDI filter item holding two bit masks, stored in JSON, whose setters store the
 * value and report it through SetAndNotify with distinct ids.
 */
using Cantabile.Core;
using Topten.JsonKit;

internal sealed class VoiceAllocatorFilter : FilterItemBase

{
	private uint channelMask;

	private uint targetChannelMask;

	public VoiceAllocatorFilter()
		: base(MidiFilterItemType.VoiceAllocator)
	{
		// Only the lowest bit set in ChannelMask; 65535 is 0xFFFF, setting the low 16 bits.
		ChannelMask = 1u;
		TargetChannelMask = 65535u;
	}

	[JsonAttribute("channelMask")]
	public uint ChannelMask
	{
		get
		{
			return channelMask;
		}
		set
		{
			SetAndNotify(2, channelMask = value);
		}
	}

	[JsonAttribute("targetChannelMask")]
	public uint TargetChannelMask
	{
		get
		{
			return targetChannelMask;
		}
		set
		{
			SetAndNotify(53, targetChannelMask = value);
		}
	}

	public override string UIText()
	{
		// A zero ChannelMask gets its own text instead of the formatted mask pair.
		if (channelMask == 0)
		{
			return Localizer.Translate(StringDecoder.GetString(1410037380), null);
		}
		return string.Format(Localizer.Translate(StringDecoder.GetString(1410037416), null), FilterItemBase.FormatUnits(channelMask), FilterItemBase.FormatUnits(targetChannelMask));
	}
}
