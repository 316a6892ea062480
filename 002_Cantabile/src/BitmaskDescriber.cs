/*
 * Turns ChannelArrangement bitmasks into display text and placement categories. Single bits are
 * named through a per-bit table of string ids. Whole masks go through an exact-value switch that
 * falls back to counting set bits. Every id is passed through StringDecoder.GetString, and
 * Localizer.Translate is applied to names and to most formats. DescribeBitPosition builds on
 * GetSingleBitName, ToPanPlacement and ToFadePlacement sort single-bit values into two groups
 * each, and NthSetBit works on raw ulongs without touching either table.
 */
using System;
using System.Numerics;
using Cantabile;

internal static class BitmaskDescriber
{
    // Name string for each single channel bit, indexed by bit position
    static readonly int[] _bitNameIds =
    {
        1410034759, 1410034768, 1410034784, 1410034807, 1410034827, 1410034850, 1410034872, 1410034902,
        1410034931, 1410035456, 1410035483, 1410035501, 1410035533, 1410035562, 1410035589, 1410035617,
        1410035650, 1410035681, 1410035201, 1410035226, 1410032116, 1410031630, 1410031648, 1410031674,
        1410035243, 1410035265, 1410035294, 1410035330, 1410035365, 1410035399, 1410035431, 1410031872,
        1410031902, 1410031931, 1410031958, 1410031984, 1410032019, 1410032044, 1410031692, 1410031718,
        1410031736, 1410031762, 1410031780, 1410031806, 1410031824, 1410031849, 1410032386, 1410032411,
        1410032428, 1410032453, 1410032478, 1410032503, 1410032520, 1410032545, 1410032570, 1410032595,
        1410032612, 1410032637, 1410032150, 1410032078, 1410032097,
    };

    /// <summary>
    /// Raw mask values handed out by GetKnownFlagValues, one element per entry in this order;
    /// nothing else in the class reads this table.
    /// </summary>
    static readonly ulong[] _knownFlagValues =
    {
        0, 524288, 3, 48, 192, 1536, 12, 20480, 50331648, 163840, 1342177280, 199, 7, 15, 259, 267,
        263, 271, 51, 59, 55, 63, 311, 319, 1587, 1595, 247, 255, 255, 1591, 1599, 201326655,
        1599, 6442451007, 503, 511, 1847, 1855, 1783, 1791, 2039, 2047, 15728640, 8521230843904, 1125625044664320, 184371,
        2367, 8511, 20543, 20543, 50331711, 536899643, 184375, 184375, 184383, 184383, 50333239, 50333247, 50333247, 185911,
        185919, 185919, 50517559, 50517567, 186103, 186111, 50517751, 50517759, 186423, 186431, 186431, 454719,
        194615, 194623, 454911, 196151, 196159, 173141055027, 1929641975, 1929904127,
    };

    /// <summary>
    /// Formats the position of the lowest set bit, adding the bit's name only when the value has
    /// exactly one bit. For 32 the position is 5 and the two-argument format gets the bit-5 name;
    /// for 48 (bits 4 and 5) the name is null, so only position 4 is shown. Zero yields position
    /// 64, because TrailingZeroCount of 0ul returns the full bit width.
    /// </summary>
    public static string DescribeBitPosition(ChannelArrangement arrangement)
    {
        int ch = BitOperations.TrailingZeroCount((ulong)arrangement);
        var str = GetSingleBitName(arrangement);
        if (str == null)
        {
            return string.Format(StringDecoder.GetString(1410034721), ch);
        }
        else
        {
            return string.Format(StringDecoder.GetString(1410034739), ch, str);
        }
    }

    /// <summary>
    /// Returns null when zero or several bits are set, or when the bit has no entry in _bitNameIds;
    /// otherwise returns the translated name.
    /// </summary>
    public static string? GetSingleBitName(ChannelArrangement arrangement)
    {
        ulong value = (ulong)arrangement;
        if (BitOperations.PopCount(value) != 1)
            return null;

        int bit = BitOperations.TrailingZeroCount(value);
        // The table has 61 entries covering bits 0 through 60, so a lone bit 61, 62 or 63 has no
        // name.
        if (bit >= _bitNameIds.Length)
            return null;

        return Localizer.Translate(StringDecoder.GetString(_bitNameIds[bit]), null);
    }

    /// <summary>
    /// Exact matches in the switch take priority, and every other value is described by its number
    /// of set bits. Zero has its own case, so the fallback only ever sees counts of 1 or more.
    /// </summary>
    public static string DescribeFlags(ChannelArrangement arrangement)
    {
        int? id;
        switch ((ulong)arrangement)
        {
            case 0ul: id = 1410071402; break;
            case 524288ul: id = 1410032175; break;
            case 3ul: id = 1410032180; break;
            case 48ul: id = 1410032199; break;
            case 192ul: id = 1410032218; break;
            case 1536ul: id = 1410032237; break;
            case 12ul: id = 1410032256; break;
            case 20480ul: id = 1410032283; break;
            case 50331648ul: id = 1410032300; break;
            case 163840ul: id = 1410032325; break;
            case 1342177280ul: id = 1410032350; break;
            case 199ul: id = 1410032375; break;
            case 7ul: id = 1410032902; break;
            case 259ul: id = 1410032908; break;
            case 15ul: id = 1410032922; break;
            case 267ul: id = 1410032932; break;
            case 263ul: id = 1410032950; break;
            case 51ul: id = 1410032963; break;
            case 271ul: id = 1410032974; break;
            case 59ul: id = 1410032991; break;
            case 55ul: id = 1410033006; break;
            case 63ul: id = 1410033012; break;
            case 311ul: id = 1410033026; break;
            case 1587ul: id = 1410033043; break;
            case 319ul: id = 1410033059; break;
            case 1595ul: id = 1410033068; break;
            case 247ul: id = 1410033084; break;
            case 1591ul: id = 1410033101; break;
            case 255ul: id = 1410033115; break;
            case 1599ul: id = 1410033124; break;
            case 2367ul: id = 1410033138; break;
            case 8511ul: id = 1410032648; break;
            case 20543ul: id = 1410032677; break;
            case 50331711ul: id = 1410032707; break;
            case 201326655ul: id = 1410032730; break;
            case 6442451007ul: id = 1410032753; break;
            case 503ul: id = 1410032773; break;
            case 1847ul: id = 1410032790; break;
            case 184371ul: id = 1410032806; break;
            case 511ul: id = 1410032823; break;
            case 1855ul: id = 1410032832; break;
            case 1783ul: id = 1410032848; break;
            case 1791ul: id = 1410032865; break;
            case 2039ul: id = 1410032882; break;
            case 2047ul: id = 1410033410; break;
            case 454719ul: id = 1410033426; break;
            case 454911ul: id = 1410033450; break;
            case 184375ul: id = 1410033463; break;
            case 184383ul: id = 1410033475; break;
            case 50333239ul: id = 1410033487; break;
            case 50333247ul: id = 1410033499; break;
            case 185911ul: id = 1410033511; break;
            case 185919ul: id = 1410033523; break;
            case 50517559ul: id = 1410033535; break;
            case 50517567ul: id = 1410033547; break;
            case 186103ul: id = 1410033559; break;
            case 186111ul: id = 1410033571; break;
            case 50517751ul: id = 1410033583; break;
            case 50517759ul: id = 1410033595; break;
            case 186423ul: id = 1410033607; break;
            case 186431ul: id = 1410033620; break;
            case 194615ul: id = 1410033641; break;
            case 194623ul: id = 1410033662; break;
            case 196151ul: id = 1410033171; break;
            case 196159ul: id = 1410033184; break;
            case 536899643ul: id = 1410033205; break;
            case 173141055027ul: id = 1410033222; break;
            case 1929904127ul: id = 1410033235; break;
            case 1929641975ul: id = 1410033240; break;
            case 15728640ul: id = 1410033253; break;
            case 8521230843904ul: id = 1410033282; break;
            case 1125625044664320ul: id = 1410033311; break;
            default: id = null; break;
        }

        if (id != null)
            return Localizer.Translate(StringDecoder.GetString(id.Value), null);

        // Example: 4 has no case above and one set bit, so it takes the singular format; 6 (bits 1
        // and 2) takes the other format with 2.
        int count = BitOperations.PopCount((ulong)arrangement);
        if (count == 1)
        {
            return string.Format(Localizer.Translate(StringDecoder.GetString(1410033332), null), count);
        }
        return string.Format(Localizer.Translate(StringDecoder.GetString(1410033362), null), count);
    }

    /// <summary>
    /// Array.ConvertAll builds a new array, so callers can change the result without affecting the
    /// table.
    /// </summary>
    public static ChannelArrangement[] GetKnownFlagValues()
    {
        return Array.ConvertAll(_knownFlagValues, v => (ChannelArrangement)v);
    }

    /// <summary>
    /// Classifies only exact single-bit values; a combination such as 3, or an unlisted bit such as
    /// 4, returns PanPlacement.None.
    /// </summary>
    public static PanPlacement ToPanPlacement(ChannelArrangement arrangement)
    {
        switch ((ulong)arrangement)
        {
            case 1ul:
            case 16ul:
            case 64ul:
            case 512ul:
            case 4096ul:
            case 32768ul:
            case 16777216ul:
            case 67108864ul:
            case 268435456ul:
                return PanPlacement.LeftBalance;

            case 2ul:
            case 32ul:
            case 128ul:
            case 1024ul:
            case 16384ul:
            case 131072ul:
            case 33554432ul:
            case 134217728ul:
            case 1073741824ul:
                return PanPlacement.RightBalance;
        }
        return PanPlacement.None;
    }

    /// <summary>
    /// Uses the same exact-match scheme as ToPanPlacement. Here 4 and 8192 count as front, although
    /// ToPanPlacement gives them None.
    /// </summary>
    public static FadePlacement ToFadePlacement(ChannelArrangement arrangement)
    {
        switch ((ulong)arrangement)
        {
            case 1ul:
            case 2ul:
            case 4ul:
            case 64ul:
            case 128ul:
            case 4096ul:
            case 8192ul:
            case 16384ul:
                return FadePlacement.FrontBalance;

            case 16ul:
            case 32ul:
            case 256ul:
            case 32768ul:
            case 65536ul:
            case 131072ul:
            case 67108864ul:
            case 134217728ul:
                return FadePlacement.RearBalance;
        }
        return FadePlacement.None;
    }

    /// <summary>
    /// Returns the bit value, not its position, of the index-th set bit counted upward from bit 0.
    /// It returns 0 when the mask has too few set bits or index is negative. Example: mask 52 has
    /// bits 2, 4 and 5 set, so index 0 gives 4, 1 gives 16, 2 gives 32 and 3 gives 0.
    /// </summary>
    public static ulong NthSetBit(ulong mask, int index)
    {
        ulong bit = 1ul;
        // Only bits 0 through 62 are examined, so a set bit 63 is never returned.
        for (int i = 0; i < 63; i++)
        {
            if ((mask & bit) != 0)
            {
                if (index == 0)
                    return bit;
                index--;
            }
            bit <<= 1;
        }
        return 0;
    }
}
