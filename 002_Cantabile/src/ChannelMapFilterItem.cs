/*
 * Stores a MIDI filter item with a source and a target channel bitmask, both starting at 0, and
 * builds its one-line UI text from them. Each setter stores its mask and reports it through
 * SetAndNotify with its own id.
 */
using Cantabile.Core;
using Topten.JsonKit;

sealed class ChannelMapFilterItem : FilterItemBase
{
    private uint _sourceChannels;
    private uint _targetChannels;

    public ChannelMapFilterItem()
    : base(MidiFilterItemType.ChannelMap)
    {
        SourceChannels = 0;
        TargetChannels = 0;
    }

    [Json("sourceChannels")]
    public uint SourceChannels
    {
        get { return _sourceChannels; }
        set { SetAndNotify(28, _sourceChannels = value); }
    }

    [Json("targetChannels")]
    public uint TargetChannels
    {
        get { return _targetChannels; }
        set { SetAndNotify(29, _targetChannels = value); }
    }

    /// <summary>
    /// Picks one of three localized formats: a fixed text while the source mask is 0, the source
    /// mask alone while the target mask is 0, and both masks otherwise. Each mask is written out by
    /// FilterItemBase.FormatUnits.
    /// </summary>
    public override string UIText()
    {
        if (_sourceChannels == 0)
            return Localizer.Translate(StringDecoder.GetString(1410038591), null);
        else if (_targetChannels == 0)
            return string.Format(Localizer.Translate(StringDecoder.GetString(1410038623), null), FilterItemBase.FormatUnits(_sourceChannels));
        else
            return string.Format(Localizer.Translate(StringDecoder.GetString(1410038636), null), FilterItemBase.FormatUnits(_sourceChannels), FilterItemBase.FormatUnits(_targetChannels));
    }
}
