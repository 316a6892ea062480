/*
 * Holds the settings of a MIDI filter item that latches values from a source controller onto a
 * target controller over a channel mask. The JSON attributes on each property give the names used
 * for serialization. Each setter stores the new value and then reports it through SetAndNotify
 * under a fixed numeric index. UIText builds the one-line summary for the filter from the same
 * fields.
 */
using Cantabile.Core;
using Topten.JsonKit;

sealed class CcLatchFilter : FilterItemBase
{
    public CcLatchFilter() : base(MidiFilterItemType.CCLatch)
    {
        // 0xFFFF sets the low 16 bits of the mask.
        ChannelMask = 0xFFFF;
        SourceController = 0;
        // -1 means there is no separate target, so UIText shows no target controller number.
        TargetController = -1;
        // The value map is given as low-high=value ranges separated by semicolons, and UIText
        // shows this text unchanged.
        TargetValues = "0-63=0;64-127=127";
    }

    [Json("channelMask")]
    public uint ChannelMask
    {
        get { return channelMask; }
        // The assignment runs inside the call, so the field is already updated when SetAndNotify
        // receives the value.
        set { SetAndNotify(2, channelMask = value); }
    }

    [Json("sourceController")]
    public int SourceController
    {
        get { return sourceController; }
        set { SetAndNotify(3, sourceController = value); }
    }

    [Json("targetController")]
    public int TargetController
    {
        get { return targetController; }
        set { SetAndNotify(4, targetController = value); }
    }

    [Json("targetValues")]
    public string TargetValues
    {
        get { return targetValues; }
        set { SetAndNotify(11, targetValues = value); }
    }

    [Json("edgeTriggered")]
    public bool EdgeTriggered
    {
        get { return edgeTriggered; }
        set { SetAndNotify(12, edgeTriggered = value); }
    }

    public override string UIText()
    {
        {
            // A zero mask or a negative source gives only the generic name, with no controller
            // details.
            if (channelMask == 0 || sourceController < 0)
                return Localizer.Translate("CC latch filter", null);

            var sb = new System.Text.StringBuilder();
            sb.AppendFormat(Localizer.Translate("CC latch: #{0} ", null), sourceController);
            // For example, source 7 and target 11 give "CC latch: #7 → #11 ".
            if (sourceController != targetController && targetController != -1)
            {
                sb.AppendFormat(Localizer.Translate("→ #{0} ", null), targetController);
            }

            // Doubled braces produce literal braces, so the defaults read "→ {0-63=0;64-127=127}"
            // followed by the formatted mask.
            sb.AppendFormat(Localizer.Translate("→ {{{0}}} {1}", null), targetValues, FormatUnits(channelMask));

            if (EdgeTriggered)
            {
                sb.Append(Localizer.Translate(" (on change)", null));
            }

            return sb.ToString();
        }
    }

    private uint channelMask;
    private int sourceController;
    private int targetController;
    private string targetValues;
    /// <summary>
    /// This field starts true, so a new filter's summary ends with the on-change note.
    /// </summary>
    private bool edgeTriggered = true;
}
