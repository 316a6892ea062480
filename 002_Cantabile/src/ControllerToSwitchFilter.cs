/*
 * Holds the settings of a controller-to-switch MIDI filter item and describes them in localized
 * text. Each property setter stores its field and then reports the new value to SetAndNotify with
 * a fixed code. The Json attributes name the keys used when the item is serialized. UIText reads
 * the fields to build a one-line summary of source controller, channels, target controller,
 * threshold and off and on values.
 */
using System.Text;
using Cantabile;
using Topten.JsonKit;

internal sealed class ControllerToSwitchFilter : FilterItemBase
{
    private uint _channelMask;
    private ControllerKind _sourceControllerKind;
    private int _sourceController;
    private ControllerKind _targetControllerKind;
    private int _targetController;
    private int _newChannel;
    private bool _duplicate;
    private int _threshold;
    private int _onValue;
    private int _offValue;

    public ControllerToSwitchFilter() : base(Cantabile.Core.MidiFilterItemType.ControllerToSwitch)
    {
        // 65535 sets bits 0 to 15 of the mask; each bit stands for one channel, as the 1 <<
        // NewChannel comparison in UIText shows.
        ChannelMask = 65535u;
        SourceControllerKind = ControllerKind.CCCoarse;
        SourceController = 0;
        TargetControllerKind = ControllerKind.CCCoarse;
        // Negative values mean reuse the source controller number here and keep the channel for
        // NewChannel, which is how UIText reads them.
        TargetController = -1;
        NewChannel = -1;
        Duplicate = false;
        Threshold = 64;
        OnValue = 127;
        OffValue = 0;
    }

    public override string UIText()
    {
        {
            // A zero mask or no source controller kind gives a fixed text; no target kind gives a
            // text naming only the source controller and its channels.
            if (_channelMask == 0u || _sourceControllerKind == ControllerKind.None)
                return Localizer.Translate(StringDecoder.GetString(1410038718), null);

            if (_targetControllerKind == ControllerKind.None)
                return string.Format(Localizer.Translate(StringDecoder.GetString(1410038204), null), ChannelControllerMapFilterItem.FormatControllerName(_sourceControllerKind, _sourceController), FormatUnits(_channelMask));

            var sb = new StringBuilder();
            sb.Append(_duplicate ? Localizer.Translate(StringDecoder.GetString(1410038780), null) : Localizer.Translate(StringDecoder.GetString(1410038757), null));
            sb.Append(ChannelControllerMapFilterItem.FormatControllerName(_sourceControllerKind, _sourceController));
            sb.Append(' ');

            // The channel counts as changed only when NewChannel is set and its single-bit mask
            // differs from the mask. Mask 4 with NewChannel 2 gives 1 << 2 = 4, so no change; mask
            // 65535 with NewChannel 0 gives 1, a change.
            bool changesChannel = _newChannel >= 0 && !((1 << _newChannel) == _channelMask);
            if (changesChannel)
            {
                sb.Append(Localizer.Translate(StringDecoder.GetString(1410038262), null));
                sb.Append(FormatUnits(_channelMask));
                sb.Append(' ');
            }

            sb.Append(Localizer.Translate(StringDecoder.GetString(1410038268), null));
            // A negative target controller prints the source controller number.
            sb.Append(ChannelControllerMapFilterItem.FormatControllerName(_targetControllerKind, _targetController < 0 ? _sourceController : _targetController));
            sb.Append(Localizer.Translate(StringDecoder.GetString(1410037770), null));

            if (changesChannel)
                sb.Append(FormatUnits(1u << NewChannel));
            else
                sb.Append(FormatUnits(_channelMask));

            // The format string receives the threshold, the off value and the on value, in that
            // order.
            sb.AppendFormat(Localizer.Translate(StringDecoder.GetString(1410038293), null), Threshold, OffValue, OnValue);
            return sb.ToString();
        }
    }

    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return _channelMask; }
        // The assignment inside the argument stores the field before SetAndNotify runs with the
        // new value.
        set { SetAndNotify(2, _channelMask = value); }
    }

    [Json("sourceControllerKind")]
    public ControllerKind SourceControllerKind
    {
        get { return _sourceControllerKind; }
        // Enum kinds are passed to SetAndNotify as their int values.
        set { SetAndNotify(71, (int)(_sourceControllerKind = value)); }
    }

    [Json("sourceController")]
    public int SourceController
    {
        get { return _sourceController; }
        set { SetAndNotify(3, _sourceController = value); }
    }

    [Json("TargetControllerKind")]
    public ControllerKind TargetControllerKind
    {
        get { return _targetControllerKind; }
        set { SetAndNotify(72, (int)(_targetControllerKind = value)); }
    }

    [Json("targetController")]
    public int TargetController
    {
        get { return _targetController; }
        set { SetAndNotify(4, _targetController = value); }
    }

    [Json("newChannel")]
    public int NewChannel
    {
        get { return _newChannel; }
        set { SetAndNotify(5, _newChannel = value); }
    }

    [Json("duplicate")]
    public bool Duplicate
    {
        get { return _duplicate; }
        set { SetAndNotify(6, _duplicate = value); }
    }

    [Json("threshold")]
    public int Threshold
    {
        get { return _threshold; }
        set { SetAndNotify(97, _threshold = value); }
    }

    [Json("onValue")]
    public int OnValue
    {
        get { return _onValue; }
        set { SetAndNotify(98, _onValue = value); }
    }

    [Json("offValue")]
    public int OffValue
    {
        get { return _offValue; }
        set { SetAndNotify(99, _offValue = value); }
    }
}
