/*
 * Sets up a knob whose gain value is shown and typed in decibels and is mapped nonlinearly to knob
 * travel, with a default of unity gain.
 */
using System.Text;
using Topten.GuiKit;

internal sealed class FontScaleSlider : KnobControl
{
    public FontScaleSlider()
    {
        SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1410012131), null));
        SetDefaultValue(1);
        SetLabel(Localizer.Translate(StringDecoder.GetString(1410012140), null));
        TextFormFunc = v => string.Format(StringDecoder.GetString(1410056976), DecibelConverter.FormatDecibels(DecibelConverter.GainToDb(v), StringDecoder.GetString(1410065903)));
        TextParseFunc = s => DecibelConverter.DbToGain(double.Parse(s));
        // Gains below unity fill the first three quarters of travel linearly, and unity up to the
        // +14 dB gain fills the last quarter. For example, 0.5 maps to 0.375 and 1 maps to 0.75.
        MapFromInternal = v =>
        {
            if (v < 1)
                return v * 0.75;
            else
                return 0.75 + 0.25 * (v - 1) / (DecibelConverter.DbToGain(14) - 1);
        };
        // Inverts MapFromInternal: 0.375 gives 0.5, 0.75 gives 1, and full travel gives the +14 dB
        // gain.
        MouseMapToInternal = v =>
        {
            if (v < 0.75)
                return v / 0.75;
            else
                return 1 + (v - 0.75) / 0.25 * (DecibelConverter.DbToGain(14) - 1);
        };
    }
}
