/*
 * Holds the settings of a MIDI filter item: three controller numbers, a channel mask, a target
 * channel and a duplicate flag. Each setting is saved under a JSON key and reported through
 * SetAndNotify when it is set. UIText builds a one-line summary from these settings and lists only
 * the controller numbers that are set.
 */
using Cantabile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.JsonKit;

sealed class CcToProgramMapFilter : FilterItemBase
{
    /// <summary>
    /// The defaults go through the property setters, so each one also raises its change
    /// notification. A value of -1 marks a controller or channel as unset, and 0xffff sets the low
    /// 16 mask bits.
    /// </summary>
    public CcToProgramMapFilter() : base(MidiFilterItemType.CCToProgramMap)
    {
        // Set defaults
        ChannelMask = 0xffff;
        SelectProgramCC = -1;
        NextProgramCC = -1;
        PreviousProgramCC = -1;
        NewChannel = -1;
        Duplicate = false;
    }

    [Json("channelMask")]
    public uint ChannelMask
    {
        get => field;
        // The assignment inside the argument runs before SetAndNotify is called, so the field
        // already holds the new value when the change is reported.
        set => SetAndNotify(PropertyIdentifier.ChannelMask, field = value);
    }

    [Json("selectProgramCC")]
    public int SelectProgramCC
    {
        get => field;
        set => SetAndNotify(PropertyIdentifier.SelectProgramCC, field = value);
    }

    [Json("nextProgramCC")]
    public int NextProgramCC
    {
        get => field;
        set => SetAndNotify(PropertyIdentifier.NextProgramCC, field = value);
    }

    [Json("previousProgramCC")]
    public int PreviousProgramCC
    {
        get => field;
        set => SetAndNotify(PropertyIdentifier.PreviousProgramCC, field = value);
    }

    [Json("newChannel")]
    public int NewChannel
    {
        get => field;
        set => SetAndNotify(PropertyIdentifier.NewChannel, field = value);
    }

    [Json("duplicate")]
    public bool Duplicate
    {
        get => field;
        set => SetAndNotify(PropertyIdentifier.Duplicate, field = value);
    }

    /// <summary>
    /// Lazily yields the non-negative controller numbers in select, next, previous order, and is
    /// run again each time UIText enumerates it.
    /// </summary>
    IEnumerable<int> CCs
    {
        get
        {
            if (SelectProgramCC >= 0)
                yield return SelectProgramCC;

            if (NextProgramCC >= 0)
                yield return NextProgramCC;

            if (PreviousProgramCC >= 0)
                yield return PreviousProgramCC;
        }
    }

    public override string UIText()
    {
        {
            if (!CCs.Any())
                return Localizer.Translate("*no CC's set*", null);

            var sb = new StringBuilder();
            sb.Append(Localizer.Translate("CC ", null));
            if (CCs.Count() > 1)
                sb.Append(Localizer.Translate("'s ", null));
            sb.Append(' ');
            sb.Append(string.Join(", ", CCs));

            // A new channel counts only when its single bit differs from the whole mask. For
            // example, NewChannel 2 gives 1 << 2 = 4, so with a mask of exactly 4 the summary
            // shows the mask instead of a remap.
            bool hasNewChannel = NewChannel >= 0 && (1 << NewChannel) != ChannelMask;
            if (hasNewChannel)
            {
                sb.Append(Localizer.Translate(" from channels ", null));
                sb.Append(FilterItemBase.FormatUnits(ChannelMask));
            }
            sb.Append(Localizer.Translate(" to ", null));

            if (hasNewChannel)
            {
                // The channel is shown one-based, so NewChannel 2 is printed as 3.
                sb.AppendFormat(Localizer.Translate("channel {0} ", null), NewChannel + 1);
            }
            else
            {
                sb.Append(FilterItemBase.FormatUnits(ChannelMask));
            }

            return sb.ToString();
        }
    }
}
