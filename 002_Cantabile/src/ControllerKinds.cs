/*
 * Supplies per-kind data for ControllerKind values: value ranges, display names and value labels,
 * each as a switch over the kind. GetValueRange and GetMaxValue are separate tables that do not
 * call each other. GetName passes its strings through Localizer.Translate, while FormatValue
 * returns its strings untranslated.
 */
using Cantabile;

internal static class ControllerKinds
{
    public static void GetValueRange(ControllerKind kind, out int min, out int max)
    {
        // These defaults hold for every kind the switch does not list, so CCCoarse, for example,
        // gets 0 to 127.
        min = 0;
        max = 127;
        switch (kind)
        {
            case ControllerKind.PitchBend:
                // A signed range of 16384 steps centred on zero, so 0 is the middle position.
                min = -8192;
                max = 8191;
                break;

            case ControllerKind.CCFine:
            case ControllerKind.NRPNFine:
            case ControllerKind.RPNFine:
                // 16383 is 2^14 - 1, the largest value two 7-bit data bytes can carry; min stays
                // 0.
                max = 16383;
                break;
        }
    }

    public static string GetName(ControllerKind kind)
    {
        switch (kind)
        {
            case ControllerKind.CCCoarse:
                return Localizer.Translate(StringDecoder.GetString(1410049776), null);
            case ControllerKind.CCFine:
                return Localizer.Translate(StringDecoder.GetString(1410029824), null);
            case ControllerKind.NRPNCoarse:
                return Localizer.Translate(StringDecoder.GetString(1410029842), null);
            case ControllerKind.NRPNFine:
                return Localizer.Translate(StringDecoder.GetString(1410029856), null);
            case ControllerKind.RPNCoarse:
                return Localizer.Translate(StringDecoder.GetString(1410029872), null);
            case ControllerKind.RPNFine:
                return Localizer.Translate(StringDecoder.GetString(1410029895), null);
            case ControllerKind.SongSelect:
                return Localizer.Translate(StringDecoder.GetString(1410029904), null);
            case ControllerKind.ChannelPressure:
                return Localizer.Translate(StringDecoder.GetString(1410029926), null);
            case ControllerKind.PitchBend:
                return Localizer.Translate(StringDecoder.GetString(1410029951), null);
            case ControllerKind.ProgramNumber:
                return Localizer.Translate(StringDecoder.GetString(1410065634), null);
            case ControllerKind.None:
                return Localizer.Translate(StringDecoder.GetString(1410071402), null);
            default:
                // Unknown kinds get a fixed string that is not passed through Localizer.Translate.
                return StringDecoder.GetString(1410056892);
        }
    }

    public static string FormatValue(ControllerKind kind, int value)
    {
        switch (kind)
        {
            case ControllerKind.CCCoarse:
                // Kinds that carry a number put value into their format string; the kinds further
                // down return a fixed string and ignore value.
                return string.Format(StringDecoder.GetString(1410029966), value);
            case ControllerKind.CCFine:
                return string.Format(StringDecoder.GetString(1410029986), value);
            case ControllerKind.NRPNCoarse:
                return string.Format(StringDecoder.GetString(1410030000), value);
            case ControllerKind.NRPNFine:
                return string.Format(StringDecoder.GetString(1410030026), value);
            case ControllerKind.RPNCoarse:
                return string.Format(StringDecoder.GetString(1410030046), value);
            case ControllerKind.RPNFine:
                return string.Format(StringDecoder.GetString(1410030065), value);
            case ControllerKind.SongSelect:
                // These use the same string IDs that GetName uses for the same kinds, but return
                // them untranslated.
                return StringDecoder.GetString(1410029904);
            case ControllerKind.ChannelPressure:
                return StringDecoder.GetString(1410029926);
            case ControllerKind.PitchBend:
                return StringDecoder.GetString(1410029951);
            case ControllerKind.ProgramNumber:
                return StringDecoder.GetString(1410065634);
            case ControllerKind.None:
                return StringDecoder.GetString(1410071402);
            default:
                // Unknown kinds format to an empty string.
                return string.Empty;
        }
    }

    public static int GetMaxValue(ControllerKind kind)
    {
        switch (kind)
        {
            // This table is separate from GetValueRange, so the two can give different maxima for
            // the same kind.
            case ControllerKind.CCFine:
                return 31;

            case ControllerKind.NRPNCoarse:
            case ControllerKind.NRPNFine:
            case ControllerKind.RPNCoarse:
            case ControllerKind.RPNFine:
                return 16383;

            case ControllerKind.SongSelect:
            case ControllerKind.ChannelPressure:
            case ControllerKind.PitchBend:
            case ControllerKind.ProgramNumber:
            case ControllerKind.None:
                // Kinds that carry no number report 0 as their maximum.
                return 0;

            default:
                // Unlisted kinds, CCCoarse among them, fall through to 127.
                return 127;
        }
    }
}
