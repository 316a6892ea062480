/*
 * Stores a filter item's channel mask and target channel, saving both through JSON attributes and
 * raising change notifications when they are set, and builds a localized display label from them.
 */
using Topten.JsonKit;
using Cantabile.Core;

sealed class HuiSwitchDecoderItem : FilterItemBase
{
    public HuiSwitchDecoderItem() : base(MidiFilterItemType.HuiSwitchDecoder)
    {
        ChannelMask = 1;
        TargetChannel = 1;
    }

    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        set { SetAndNotify(2, _channelMask = value); }
    }
    uint _channelMask;

    [Json("targetChannel")]
    public int TargetChannel
    {
        get { return _targetChannel; }
        set { SetAndNotify(56, _targetChannel = value); }
    }
    int _targetChannel;

    public override string ToString()
    {
        // A zero mask gives the plain label; otherwise the label shows the formatted mask and the
        // target channel plus one, so a stored 1 displays as ch 2.
        if (_channelMask == 0)
            return Localizer.Translate("Hui Switch", null);
        else
            return string.Format(Localizer.Translate("Hui Switch ({0} → ch {1})", null), FormatUnits(_channelMask), _targetChannel + 1);
    }
}
