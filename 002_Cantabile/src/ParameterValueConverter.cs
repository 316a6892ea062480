/*
 * Converts plugin parameter values between doubles and display text according to their
 * ParameterValueType, and gives localized names for binding point kinds. FormatValue and
 * TryParseValue mirror each other: each offset, centring or sentinel applied on one side is undone
 * on the other, so integer-like types round-trip. FormatValueWithBank adds program and bank titles
 * from a resource index for banked program numbers and otherwise defers to FormatValue.
 */
using Cantabile.Bindings;
using Cantabile.Core;
using System;
using System.Diagnostics;
using System.Linq;

static class ParameterValueConverter
{
    /// <summary>
    /// The richer form is used only when conversionInfo has text, that text loads as a resource
    /// index, and the rounded value finds both a bank and a program. Every other path falls through
    /// to FormatValue.
    /// </summary>
    public static string FormatValueWithBank(double value, ParameterValueType dataType, ITextProperty conversionInfo)
    {
        if (conversionInfo != null && dataType == ParameterValueType.BankedProgramNumber)
        {
            string strOptions = conversionInfo.GetText();
            if (strOptions != null)
            {
                // Get the resource index
                var bankInfo = ResourceIndex.TryLoad(strOptions);
                if (bankInfo != null)
                {
                    // Get program information for given index
                    int index = (int)Math.Round(value);
                    var (bank, prog) = bankInfo.FindEntry(index);
                    if (bank != null && prog != null)
                    {
                        return string.Format("{0} ({1}: {2})", ProgramNumbers.Format(index), prog.Text, bank.Title);
                    }
                }
            }
        }

        return FormatValue(value, dataType);
    }

    public static string FormatValue(double value, ParameterValueType dataType)
    {
        switch (dataType)
        {
            case ParameterValueType.Integer:
                return ((int)Math.Round(value)).ToString();

            case ParameterValueType.Index:
            case ParameterValueType.ProgramNumber:
                // Index and program numbers are shown shifted by DisplayOffset, and TryParseValue
                // subtracts the same offset again.
                return ((int)Math.Round(value) + OneBasedValueFormatter.DisplayOffset).ToString();

            case ParameterValueType.BankedProgramNumber:
                return ProgramNumbers.Format((int)Math.Round(value));

            case ParameterValueType.GainLevel:
                // The float.MaxValue sentinel, which TryParseValue stores for text containing
                // "infin", is shown as localized text instead of a decibel figure.
                if (value >= 3.4028234663852886e+038)
                    return Localizer.Translate("value_neg_inf", null);
                return DecibelConverter.FormatDecibels(DecibelConverter.GainToDb(value), "dB");

            case ParameterValueType.PitchBend:
                // Pitch bend is centred on 8192: a raw 8192 shows as 0, and a raw 0 shows as
                // -8192.
                return ((int)Math.Round(value) - 8192).ToString();

            case ParameterValueType.Float:
                // This uses the current culture, as does the double.TryParse below.
                return string.Format("{0}", value);
        }

        // Unhandled types format as an empty string.
        return string.Empty;
    }

    public static bool TryParseValue(string str, ParameterValueType dataType, out double value)
    {
        value = 0;

        switch (dataType)
        {
            case ParameterValueType.Integer:
                int i;
                if (int.TryParse(str, out i))
                {
                    value = i;
                    return true;
                }
                return false;

            case ParameterValueType.Index:
            case ParameterValueType.ProgramNumber:
                int oneBasedIndex;
                if (int.TryParse(str, out oneBasedIndex))
                {
                    value = oneBasedIndex - OneBasedValueFormatter.DisplayOffset;
                    return true;
                }
                return false;

            case ParameterValueType.BankedProgramNumber:
                int bankedProgram;
                if (ProgramNumbers.TryParse(str, out bankedProgram))
                {
                    value = bankedProgram;
                    return true;
                }
                return false;

            case ParameterValueType.GainLevel:
                // These checks ignore case and run before dB parsing. Text containing "-db" maps
                // to zero gain.
                if (str.ToLowerInvariant().Contains("infin"))
                {
                    value = float.MaxValue;
                    return true;
                }
                if (str.ToLowerInvariant().Contains("-db"))
                {
                    value = 0;
                    return true;
                }

                double db;
                if (DecibelConverter.TryParseGain(str, out db))
                {
                    value = DecibelConverter.DbToGain(db);
                    // Very large dB values are clamped to float.MaxValue, which FormatValue then
                    // treats as the sentinel.
                    if (value > float.MaxValue)
                        value = float.MaxValue;
                    return true;
                }
                return false;

            case ParameterValueType.PitchBend:                
                int signedBend;
                if (int.TryParse(str, out signedBend))
                {
                    // Adds back the 8192 centre, so "-100" stores 8092.
                    value = signedBend + 8192; 
                    return true;
                }
                return false;
            case ParameterValueType.Float:
                return double.TryParse(str, out value);
        }

        // Unhandled types fail and leave value at 0.
        return false;
    }

    public static string GetBindingPointKindName(BindingPointKind kind)
    {
        switch (kind)
        {
            case BindingPointKind.None:
                return Localizer.Translate("binding_panel_menu_unconnected", null);
            case BindingPointKind.Object:
                return Localizer.Translate("binding_panel_menu_obj", null);
            case BindingPointKind.Value:
                return Localizer.Translate("binding_panel_menu_value", null);
            case BindingPointKind.Switch:
                return Localizer.Translate("binding_panel_menu_switch", null);
            case BindingPointKind.Command:
                return Localizer.Translate("binding_panel_menu_command", null);
        }

        // Any kind outside the five handled returns a fixed, untranslated string.
        return "Unknown";
    }
}
