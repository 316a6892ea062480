/*
 * Maps ten negative control ids, -1 down to -10, to localized labels and applies incoming control
 * values to a target PluginHost. SetTarget stores the host, and OnEvent does nothing until one is
 * set. Each id calls exactly one setter on that host. The switch-like ids count a value of 0.5 or
 * above as on, while the gain ids pass the value through, scale it, or remap it.
 */
using System.Collections.Generic;
using Cantabile;

public sealed class ControlCommandMap : DelegateHostBase, IKeyLabelMap
{
    /// <summary>
    /// Null until SetTarget is called; OnEvent checks it before every dispatch.
    /// </summary>
    PluginHost m_target;

    public ControlCommandMap()
    {
    }

    public PluginHost GetTarget2()
    {
        return m_target;
    }

    public void SetTarget(PluginHost target)
    {
        m_target = target;
    }

    /// <summary>
    /// The key is narrowed to int and cast to ControlId, so any key outside -1..-10 (positive, zero
    /// or below -10) falls through the switch and returns null.
    /// </summary>
    string IKeyLabelMap.GetLabel(long key)
    {
        switch ((ControlId)(int)key)
        {
            case ControlId.RunMode: return Localizer.Translate("runtime.mode.live", null);
            case ControlId.AudioBypass: return Localizer.Translate("runtime.mode.edit", null);
            case ControlId.Lock: return Localizer.Translate("runtime.mode.solo", null);
            case ControlId.Pin: return Localizer.Translate("runtime.song.transpose", null);
            case ControlId.SoloControl: return Localizer.Translate("runtime.song.output.mix", null);
            case ControlId.OutputGain: return Localizer.Translate("runtime.song.volume", null);
            case ControlId.Gain: return Localizer.Translate("runtime.setlist.volume", null);
            case ControlId.MinGain: return Localizer.Translate("runtime.setlist.levelTrim", null);
            case ControlId.MaxGain: return Localizer.Translate("runtime.setlist.pan", null);
            case ControlId.DefaultGain: return Localizer.Translate("runtime.setlist.maxPanHalfWidth", null);
        }
        return null;
    }

    IEnumerable<KeyValuePair<long, string>> IKeyLabelMap.GetLabels()
    {
        // Counts -1 down to -10, giving exactly ten pairs, one per ControlId member in declaration
        // order; the bounds must change with the enum.
        for (int i = -1; i>-11; i--)
        {
            yield return new KeyValuePair<long, string>(i, ((IKeyLabelMap)this).GetLabel(i));
        }
    }

    public override void OnEvent(long controlID, double value)
    {
        if (GetTarget2() == null)
            return;

        switch ((ControlId)(int)controlID)
        {
            case ControlId.RunMode:
                // Values of 0.5 and above count as on; on means running.
                GetTarget2().SetRunMode((value >= 0.5) ? RunMode.Running : RunMode.Suspended);
                break;
            case ControlId.AudioBypass:
                GetTarget2().SetAudioBypass(value >= 0.5);
                break;
            case ControlId.Lock:
                GetTarget2().SetSelected(value >= 0.5);
                break;
            case ControlId.Pin:
                // Passes the host itself to its owning document's SetSoloExclusive together with
                // the on flag.
                GetTarget2().GetDocument().SetSoloExclusive(GetTarget2(), value >= 0.5);
                break;
            case ControlId.SoloControl:
                GetTarget2().SetSoloControlOn(value >= 0.5);
                break;
            case ControlId.OutputGain:
                // Maps the control's position to a gain through the MIDI gain curve, as gain
                // bindings do, before applying it.
                GetTarget2().SetGain((float)AppHost.Instance.GetMidiGainCurve().ScaleMax(value));
                break;
            // Unlike OutputGain, the raw 0..1 value is used with no curve.
            case ControlId.Gain:
                GetTarget2().SetGain((float)value);
                break;
            case ControlId.MinGain:
                GetTarget2().SetMinGain((float)value);
                break;
            case ControlId.MaxGain:
                // Remaps 0..1 to -1..1: 0 gives -1, 0.5 gives 0, 1 gives 1.
                GetTarget2().SetMaxGain((float)(value * 2 - 1));
                break;
            case ControlId.DefaultGain:
                GetTarget2().SetDefaultGain((float)(value * 2 - 1));
                break;
        }
    }

    /// <summary>
    /// Values are negative so they sit below other control ids; GetLabels' loop range depends on
    /// this exact -1..-10 span.
    /// </summary>
    enum ControlId
    {
        RunMode = -1,
        AudioBypass = -2,
        Lock = -3,
        Pin = -4,
        SoloControl = -5,
        OutputGain = -6,
        Gain = -7,
        MinGain = -8,
        MaxGain = -9,
        DefaultGain = -10,
    }
}
