/*
 * Configures a slider for one of several kinds (volume, balance, tempo, mix, pan) by installing
 * tick marks, a formatter, value-to-position converters, a title and a home value. Volume sliders
 * take their mapping and ticks from a static scale configuration shared by all instances. The
 * constructor registers each slider in a static list, so SetScaleConfig can reapply a new
 * configuration to every live volume slider. Typed text is checked through IPathChecker:
 * InlineEditValueToPosition parses it, ValueToPosition range-checks it, and then it is applied.
 */
using System;
using System.Linq;
using Topten.GuiKit;

internal sealed class GainSlider : Slider, IPathChecker
{
    /// <summary>
    /// Scale configuration shared by every volume slider. It stays null until SetScaleConfig is
    /// called, and while it is null DefaultForVolume installs no converters or ticks.
    /// </summary>
    static UiScaleConfig _parameter;

    /// <summary>
    /// Turns inline-edited text into a slider value, not a position: IsValidPath passes its result
    /// to ValueToPosition for the range check and then to SetValue. SetKind resets it to a plain
    /// number parse before the kind-specific setup replaces it.
    /// </summary>
    public System.Func<string, double> InlineEditValueToPosition;

    // Constructor
    public GainSlider()
    {
        ThemeClass = StringDecoder.GetString(1409921453);
        // Every instance is registered so that SetScaleConfig can later find the volume sliders
        // among them.
        _slideControls.Add(this);
        this.Height = 20;
        this.TakesFocus = true;
        this.PageSize = 10;
        this.TrackInPopup = true;
        this.ShowValueOnChange = true;
    }

    // Slide controls list
    static WeakReferenceList<GainSlider> _slideControls = new WeakReferenceList<GainSlider>();

    // Apply a scale configuration
    public void SetAutomationParameter(UiScaleConfig parameter)
    {
        // Remember existing value
        var v = Value;

        // Install new converters
        FormatValue = x => DecibelConverter.FormatDecibels(DecibelConverter.GainToDb(x), StringDecoder.GetString(1410065903));
        // The current Value is read before these converters change and written back at the end, so
        // the slider keeps the same value under the new mapping. Typed text is read as decibels
        // and turned into gain, the same unit that FormatValue shows in decibels.
        InlineEditValueToPosition = x => DecibelConverter.DbToGain(double.Parse(x));
        // Both mappings come from the configuration passed in and capture that object. A later
        // configuration only takes effect when this method runs again, which SetScaleConfig
        // arranges.
        ValueToPosition = x => parameter.ScaleMin(x);
        PositionToValue = x => parameter.ScaleMax(x);

        // Setup ticks
        base.InplaceTicks.Clear();
        UiScaleConfig.TickGroup ticks;
        // Only major and minor ticks from this group are kept, and only those whose position lands
        // within 0 to 1 under the mapping just installed, so the converters must be set before
        // this loop. When the group is missing, the in-place ticks stay empty because they were
        // cleared above.
        if (parameter.UiKinds.TryGetValue(StringDecoder.GetString(1409921479), out ticks))
        { 
            foreach (var tick in ticks.Ticks.Where(x => (x.Kind == UiScaleConfig.UITickKind.major) || (x.Kind == UiScaleConfig.UITickKind.minor)))
            {
                var position = ValueToPosition(tick.rawValue);
                if (position >= 0 && position <= 1)
                {
                    base.InplaceTicks.Add(new Slider.Tick
                    {
                        Value = tick.rawValue,
                        Title = tick.Label,
                        Major = tick.Kind == UiScaleConfig.UITickKind.major,
                        Snap = tick.snap,
                    });
                }
            }
        }
        // Popup ticks are rebuilt the same way from a second tick group, with the same kind and
        // range filters.
        base.PopupTicks.Clear();

        // Popup ticks
        if (parameter.UiKinds.TryGetValue(StringDecoder.GetString(1409921496), out ticks))
        {
            foreach (var tick in ticks.Ticks.Where(x => (x.Kind == UiScaleConfig.UITickKind.major) || (x.Kind == UiScaleConfig.UITickKind.minor)))
            {
                var position = ValueToPosition(tick.rawValue);
                if (position >= 0 && position <= 1)
                {
                    base.PopupTicks.Add(new Slider.Tick
                    {
                        Value = tick.rawValue,
                        Title = tick.Label,
                        Major = tick.Kind == UiScaleConfig.UITickKind.major,
                        Snap = tick.snap,
                    });
                }
            }
        }

        // Restore existing value
        Value = v;
    }

    /// <summary>
    /// Holds the kind last passed to SetKind and stays at the enum's default until then.
    /// SetScaleConfig reads it to pick out the volume sliders.
    /// </summary>
    ActivationMode2 _kind;

    public ActivationMode2 GetKind()
    {
        return _kind;
    }
    
    /// <summary>
    /// Set the kind of this slider
    /// </summary>
    public void SetKind(ActivationMode2 kind)
    {
        _kind=kind;
        // Plain number parsing is the fallback: tempo and any kind outside the switch keep it, and
        // volume keeps it when no scale configuration is set.
        InlineEditValueToPosition = x => double.Parse(x);

        switch (_kind)
        {
            case ActivationMode2.Volume:
                DefaultForVolume();
                break;

            case ActivationMode2.Balance:
                DefaultForBalance();
                break;

            case ActivationMode2.Tempo:
                DefaultForTempo();
                break;

            case ActivationMode2.Mix:
                DefaultForMix();
                break;

            case ActivationMode2.Pan:
                DefaultForPan();
                break;
        }
    }

    private void DefaultForPan()
    {
        // Setup Ticks
        base.InplaceTicks.Clear();
        base.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = -1, Title = Localizer.Translate(StringDecoder.GetString(1409921029), null), Major = true });
        base.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = 0, Title = Localizer.Translate(StringDecoder.GetString(1409952033), null), Major = true });
        base.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = 1, Title = Localizer.Translate(StringDecoder.GetString(1409921042), null), Major = true });

        // Parameter<->Unit value converters
        FormatValue = PanFadeFormatting.FormatPanPercent;
        InlineEditValueToPosition = PanFadeFormatting.ParsePercentValue;

        // Set value<->position converters
        ValueToPosition = (v) => (v + 1) / 2;
        // Maps position 0 to 1 onto -1 to 1 and snaps values within 0.02 of zero to exactly zero,
        // so positions between 0.49 and 0.51 land on centre. For example, position 0.505 gives
        // 0.01, which returns 0.
        PositionToValue = (v) => { v = v * 2 - 1; if (v > -0.02f && v < 0.02f) { return 0; } else { return v; } };

        // Set title, homeValue and grip size
        Title = Title ?? StringDecoder.GetString(1409963055);
        HomeValue = 0;
    }

    private void DefaultForMix()
    {
        // Setup Ticks
        base.InplaceTicks.Clear();
        // Eleven ticks at 0, 0.1 and so on up to 1.0, labelled 0 to 100, with only the two ends
        // marked major.
        for (int i = 0; i <= 100; i+=10)
        {
            base.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = i / 100.0, Title = i.ToString(), Major = i== 0 || i==100 });
        }

        // Parameter<->Unit value converters
        FormatValue = x => string.Format(StringDecoder.GetString(1409929071), x * 100);
        // Typed percentages are divided by 100 to match the 0 to 1 value, so entering 50 gives
        // 0.5. Values and positions are the same for this kind.
        InlineEditValueToPosition = x => double.Parse(x) / 100;

        // Set value<->position converters
        ValueToPosition = (v) => v;
        PositionToValue = (v) => v;

        // Set title, homeValue and grip size
        Title = Title ?? Localizer.Translate(StringDecoder.GetString(1409921524), null);
        HomeValue = 1;
    }

    private void DefaultForBalance()
    {
        // Setup Ticks
        base.InplaceTicks.Clear();
        base.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = -1, Title = Localizer.Translate(StringDecoder.GetString(1410069597), null), Major = true });
        base.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = 0, Title = Localizer.Translate(StringDecoder.GetString(1409993096), null), Major = true });
        base.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = 1, Title = Localizer.Translate(StringDecoder.GetString(1410069638), null), Major = true });

        // Parameter<->Unit value converters
        FormatValue = PanFadeFormatting.FormatBalancePercent;
        InlineEditValueToPosition = PanFadeFormatting.ParsePercent;

        // Set value<->position converters
        ValueToPosition = (v) => (v + 1) / 2;
        // Same centre snapping as pan: values strictly between -0.02 and 0.02 become zero.
        PositionToValue = (v) => { v = v * 2 - 1; if (v > -0.02f && v < 0.02f) { return 0; } else { return v; } };

        // Set title, homeValue and grip size
        Title = Title ?? Localizer.Translate(StringDecoder.GetString(1409963457), null);
        HomeValue = 0;
    }

    public static UiScaleConfig GetScaleConfig()
    {
        return _parameter;
    }

    public static void SetScaleConfig(UiScaleConfig config)
    {
        _parameter = config;
        // Installing a new shared configuration reapplies it to each registered slider whose kind
        // is volume. Sliders of other kinds are left as they are.
        foreach (var slider in _slideControls.Enumerate().Where(x => x.GetKind() == ActivationMode2.Volume))
        {
            slider.DefaultForVolume();
        }
    }

    public void DefaultForVolume()
    {
        if (Title == null)
        {
            Title = Localizer.Translate(StringDecoder.GetString(1410012140), null);
        }
        HomeValue = 1;

        // Without a shared configuration, the slider keeps whatever converters and ticks it
        // already had.
        if (GetScaleConfig() != null)
        {
            SetAutomationParameter(GetScaleConfig());
        }

        PageToTicks = true;
    }

    public void DefaultForTempo()
    {
        // Setup Ticks
        base.InplaceTicks.Clear();
        // Ten major ticks at 30, 60 and so on up to 300.
        for (int i = 1; i * 30 <= 300; i++)
        {
            base.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = i * 30, Title = (i * 30).ToString(), Major = true });
        }

        // Parameter<->Unit value converters
        FormatValue = x => string.Format(Localizer.Translate(StringDecoder.GetString(1409963721), null), (int)x);
        // Linear mapping of 5 to 300 onto 0 to 1: 120 gives 115 / 295, about 0.39, and position 1
        // gives back 300. No inline parser is set here, so typed text goes through the plain
        // number parse from SetKind.
        ValueToPosition = x => (x - 5) / 295;
        PositionToValue = x => x * 295 + 5;

        // Set title, homeValue and grip size
        Title = Localizer.Translate(StringDecoder.GetString(1409921054), null);
        HomeValue = 120;

        // Ensure small BPM matches bottom of range
        if (Value < 5)
        {
            Value = 5;
        }
    }
    

   /// <summary>
   /// Accepts typed text only if it parses and its position falls within 0 to 1; it then applies
   /// the value and returns true. Every failure throws InvalidOperationException instead of
   /// returning false, and any parse exception is replaced by one with its own message. For a mix
   /// slider, 150 parses to 1.5, whose position 1.5 is out of range, so it throws.
   /// </summary>
   bool IPathChecker.IsValidPath(string s)
    {
        double pos;

        // Convert string to position
        try
        {
            pos = InlineEditValueToPosition(s);
        }
        catch
        {
            throw new System.InvalidOperationException(StringDecoder.GetString(1410000660));
        }
        var unit = ValueToPosition(pos);
        if (unit <0 || unit >1)
        { 
            throw new System.InvalidOperationException(StringDecoder.GetString(1410000680));
        }

        // Apply value
        SetValue(pos, true, false);

        return true;
    }
}
