/*
 * Turns relative encoder steps into moves of a target parameter by filling a
 * WindowHandle.WindowArgs configuration and handing it to the WindowHandle converter, which
 * CreateHandle exposes as the native control. OnSinkAttached reads the value types and full ranges
 * of the sink's host and target, then calls OnConnected, which turns the target range and types
 * into _cfg settings and pushes them with SetValue. Persisted properties write into fields or _cfg
 * and call Complete; IValueLookup and FilterHost supply editor choices and decide which properties
 * are shown. GetParent builds a RangeMapping that runs the opposite way.
 */
using Cantabile.Core;
using System;
using System.Collections.Generic;
using Topten.JsonKit;

[DualName("valueRelativeToValue", "Relative Value Encoder")]
sealed partial class RelativeValueEncoder : BindingPointBase, IValueLookup, FilterHost
{
    ParameterValueType _sourceValueType;
    ParameterValueType _targetValueType;
    Range2 _sourceRange;
    Range2 _sourceRangeFull;
    Range2 _targetRange;
    Range2 _targetRangeFull;
    Cantabile.Core.CurveKind _curveKind;
    double _curveAmount;
    /// <summary>
    /// _cfg collects encoding mode, scaling, target bounds and flags, and OnConnected passes the
    /// whole set to _converter with SetValue.
    /// </summary>
    WindowHandle.WindowArgs _cfg;
    WindowHandle _converter;

    /// <summary>
    /// Scaling starts at 1.0 (100 %) and the curve at None before the converter is built from _cfg.
    /// </summary>
    public RelativeValueEncoder()
    {
        _curveKind = Cantabile.Core.CurveKind.None;
        _cfg.RelativeScaling = 1.0;
        _converter = new WindowHandle(_cfg);
    }

    protected override void OnConnected()
    {
        // Without a sink there are no ranges or types to read, so the converter keeps its previous
        // configuration.
        if (GetSink() == null)
            return;

        bool targetSignedInteger = false;
        var sourceModule = GetSink().GetHost();
        if (sourceModule != null)
        {
            // SignedInteger is set only when the source host's route tops out at 16383, the
            // largest 14-bit value.
            targetSignedInteger = sourceModule.GetRoute().Max == 16383;
        }

        var sourceRange = SourceRange;
        var targetRange = TargetRange;

        // For gain levels an end equal to float.MaxValue is replaced by Engine.ScaleMax(1.0)
        // before the ScaleMin conversion below; other types keep their ends as they are.
        if (_sourceValueType == ParameterValueType.GainLevel)
        {
            if (sourceRange.Min == float.MaxValue)
                sourceRange.Min = (float)Engine.ScaleMax(1.0);
            if (sourceRange.Max == float.MaxValue)
                sourceRange.Max = (float)Engine.ScaleMax(1.0);
        }

        if (_targetValueType == ParameterValueType.GainLevel)
        {
            if (targetRange.Min == float.MaxValue)
                targetRange.Min = (float)Engine.ScaleMax(1.0);
            if (targetRange.Max == float.MaxValue)
                targetRange.Max = (float)Engine.ScaleMax(1.0);
        }


        sourceRange.Min = ConvertSource(sourceRange.Min);
        sourceRange.Max = ConvertSource(sourceRange.Max);

        targetRange.Min = ConvertTarget(targetRange.Min);
        targetRange.Max = ConvertTarget(targetRange.Max);

        _cfg.MinimumValue = targetRange.Min;
        _cfg.MaximumValue = targetRange.Max;
        _cfg.SignedInteger = targetSignedInteger;

        // Integer-like targets such as program numbers and pitch bend get ConvertToRelative; every
        // other type has it cleared.
        switch (_targetValueType)
        {
            case ParameterValueType.Integer:
            case ParameterValueType.Index:
            case ParameterValueType.ProgramNumber:
            case ParameterValueType.BankedProgramNumber:
            case ParameterValueType.PitchBend:
                _cfg.ConvertToRelative = true;
                break;

            default:
                _cfg.ConvertToRelative = false;
                break;
        }
        _cfg.ValueType = ReadGainPointer(_targetValueType);

        // SetValue has to run after every _cfg field above is set, because the converter reads the
        // whole configuration at once.
        _converter.SetValue(_cfg);
        base.OnConnected();
    }

    /// <summary>
    /// Returns the same _converter each time, so the handle reflects every later SetValue.
    /// </summary>
    protected override NativeValueControl CreateHandle()
    {
        return _converter;
    }

    protected override void OnSinkAttached()
    {
        // Both types reset to None so a missing host or target leaves that side untyped.
        _sourceValueType = ParameterValueType.None;
        _targetValueType = ParameterValueType.None;
        var sourceModule = GetSink().GetHost();
        if (sourceModule != null)
        {
            var full = sourceModule.GetRoute();
            // The stored range is reset to the full route only when the full range changed, so a
            // narrower range already stored survives reattaching to the same parameter; this side
            // writes the field without Complete, while the target side uses the TargetRange
            // property, which calls Complete.
            if (full != SourceRangeFull)
            {
                SourceRangeFull = full;
                _sourceRange = full;
            }
            _sourceValueType = sourceModule.GetValueType();
        }
        var targetModule = GetSink().GetTarget();
        if (targetModule != null)
        {
            var full = targetModule.GetRoute();
            if (full != TargetRangeFull)
            {
                TargetRangeFull = full;
                TargetRange = full;
            }
            _targetValueType = targetModule.GetValueType();
        }
        // OnConnected rebuilds the converter settings from the freshly read types and ranges
        // before the base handler runs.
        OnConnected();
        base.OnSinkAttached();
    }

    protected override void ResetCore()
    {
        // Targets that can't be read are rejected with a ValidationException before
        // the base reset runs.
        if (!GetSink().GetTarget().CanRead())
            throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410065376), null));

        base.ResetCore();
    }

    /// <summary>
    /// Only gain-level values pass through Engine.ScaleMin; every other type is returned unchanged.
    /// ConvertTarget applies the same rule to the target type, and ConvertTargetInverse uses
    /// ScaleMax instead.
    /// </summary>
    double ConvertSource(double a)
    {
        if (_sourceValueType == ParameterValueType.GainLevel)
            return Engine.ScaleMin(a);

        return a;
    }

    double ConvertTarget(double a)
    {
        if (_targetValueType == ParameterValueType.GainLevel)
            return Engine.ScaleMin(a);

        return a;
    }

    double ConvertTargetInverse(double a)
    {
        if (_targetValueType == ParameterValueType.GainLevel)
            return Engine.ScaleMax(a);

        return a;
    }

    [Json("encodingMode")]
    [SourceLine("Encoding", 183, Scope = ParameterEditorKind.Popup)]
    public RelativeEncodingMode EncodingMode
    {
        get { return _cfg.EncodingMode; }
        // Persisted setters store the value and call Complete; SourceRangeFull and TargetRangeFull
        // do not.
        set { _cfg.EncodingMode = value; Complete(); }
    }

    [Json("relativeScaling")]
    public double RelativeScaling
    {
        get { return _cfg.RelativeScaling; }
        set { _cfg.RelativeScaling = value; Complete(); }
    }

    [SourceLine("Scaling (%)", 206, Scope = ParameterEditorKind.Numeric, Hint = "relativeScaling")]
    public double ScalingPercent
    {
        // A percent view of RelativeScaling that is not persisted itself: setting 150 stores 1.5,
        // and reading then returns 150.
        get { return RelativeScaling * 100; }
        set { RelativeScaling = value / 100; }
    }

    [Json("sourceRange")]
    [SourceLine("Source Range", 218, Scope = ParameterEditorKind.NumericRange)]
    public Range2 SourceRange
    {
        get { return _sourceRange; }
        set { _sourceRange = value; Complete(); }
    }

    [Json("sourceRangeFull")]
    public Range2 SourceRangeFull
    {
        get { return _sourceRangeFull; }
        set { _sourceRangeFull = value; }
    }

    [Json("targetRange")]
    [SourceLine("Target Range", 240, Scope = ParameterEditorKind.NumericRange)]
    public Range2 TargetRange
    {
        get { return _targetRange; }
        set { _targetRange = value; Complete(); }
    }

    [Json("targetRangeFull")]
    public Range2 TargetRangeFull
    {
        get { return _targetRangeFull; }
        set { _targetRangeFull = value; }
    }

    object IValueLookup.LookupValue(string propertyName)
    {
        // Each editable property name maps to its choice list or range source; any other name
        // throws ArgumentOutOfRangeException.
        switch (propertyName)
        {
            case "encodingMode":
                return new EncodingModeChoices(this);

            case "sourceRange":
                // Ranges are edited against the host or target parameter, and both give null when
                // there is no sink.
                return GetSink()?.GetHost();

            case "targetRange":
                return GetSink()?.GetTarget();

            case "relativeScaling":
                // Scaling is offered as a Float between -1000000 and 1000000.
                return new BoundedRangeSource(ParameterValueType.Float, -1000000, 1000000);

            case "curve":
                return new CurveKindChoices(this);

            default:
                throw new ArgumentOutOfRangeException(nameof(propertyName));
        }
    }

    bool FilterHost.DisplayProperty(string propertyName)
    {
        // GetSink is not null-checked here, so a sink must be attached. Source range and curve are
        // shown only with a host, and curveAmount only when there is also a curve kind other than
        // None; every other property is shown.
        if (propertyName == "sourceRange" || propertyName == "curve")
            return GetSink().GetHost() != null;

        if (propertyName == "curveAmount")
        {
            if (GetSink().GetHost() != null)
                return CurveKind != Cantabile.Core.CurveKind.None;

            return false;
        }

        return true;
    }

    public static string GetEncodingModeName(RelativeEncodingMode a)
    {
        switch (a)
        {
            case RelativeEncodingMode.TwosComplement:
                return Localizer.Translate(StringDecoder.GetString(1410064935), null);

            case RelativeEncodingMode.Offset:
                return Localizer.Translate(StringDecoder.GetString(1410064954), null);

            case RelativeEncodingMode.SignBit:
                return Localizer.Translate(StringDecoder.GetString(1410064965), null);
        }

        // A mode outside the three known ones yields "??" instead of throwing.
        return "??";
    }

    /// <summary>
    /// Builds a decoder from a raw controller value to a signed step. signed selects the 14-bit
    /// layout (sign bit 8192, mask 8191, scale 16383), otherwise the 7-bit one (64, 63, 127);
    /// fourteenBit true returns whole steps, false divides by the scale. A mode outside the three
    /// returns null.
    /// </summary>
    static Func<int, double> GetConvertRelativeFunc(bool signed, bool fourteenBit, RelativeEncodingMode encodingMode)
    {
        switch (encodingMode)
        {
            // Two's complement sign-extends values at or above the sign bit: 7-bit 127 gives 127 |
            // ~63 = -1 and 65 gives -63, while 3 stays 3; with fourteenBit false, -1 becomes
            // -1/127.
            case RelativeEncodingMode.TwosComplement:
                if (fourteenBit)
                {
                    if (signed)
                        return (a) => (a >= 8192 ? a | ~8191 : a);
                    else
                        return (a) => (a >= 64 ? a | ~63 : a);
                }
                else
                {
                    if (signed)
                        return (a) => (a >= 8192 ? a | ~8191 : a) / 16383.0;
                    else
                        return (a) => (a >= 64 ? a | ~63 : a) / 127.0;
                }

            // Offset subtracts the centre: 7-bit 65 gives 1 and 63 gives -1; 0 is special-cased to
            // -63, so the negative end matches the positive end's 127 - 64 = 63.
            case RelativeEncodingMode.Offset:
                if (fourteenBit)
                {
                    if (signed)
                        return (a) => a == 0 ? a - 8191 : a - 8192;
                    else
                        return (a) => a == 0 ? a - 63 : a - 64;
                }
                else
                {
                    if (signed)
                        return (a) => (a == 0 ? a - 8191 : a - 8192) / 16383.0;
                    else
                        return (a) => (a == 0 ? a - 63 : a - 64) / 127.0;
                }

            // Sign-bit mode uses the flag bit for direction and the bits below it for size: 7-bit
            // 65 gives -(65 & 63) = -1, and 1 gives 1.
            case RelativeEncodingMode.SignBit:
                if (fourteenBit)
                {
                    if (signed)
                        return (a) => (a & 8192) != 0 ? -(a & 8191) : a;
                    else
                        return (a) => (a & 64) != 0 ? -(a & 63) : a;
                }
                else
                {
                    if (signed)
                        return (a) => ((a & 8192) != 0 ? -(a & 8191) : a) / 16383.0;
                    else
                        return (a) => ((a & 64) != 0 ? -(a & 63) : a) / 127.0;
                }
        }

        return null;
    }

    public override string GetName()
    {
        // Without a sink or target, default(ParameterValueType) is used to format the range ends.
        var targetModule = GetSink()?.GetTarget();
        var targetValueType = targetModule == null ? default(ParameterValueType) : targetModule.GetValueType();
        return string.Format(Localizer.Translate(StringDecoder.GetString(1410065011), null),
            ParameterValueConverter.FormatValue(_targetRange.Min, targetValueType),
            ParameterValueConverter.FormatValue(_targetRange.Max, targetValueType));
    }

    /// <summary>
    /// The current value is the target's.
    /// </summary>
    public override double GetVolume()
    {
        // Reports 0 when GetPreset returns null.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    // Curve
    [Json("curveKind")]
    [SourceLine("Curve Kind", 446, Scope = ParameterEditorKind.Popup)]
    public Cantabile.Core.CurveKind CurveKind
    {
        get { return _curveKind; }
        set { _curveKind = value; Complete(); }
    }

    [Json("curveAmount")]
    public double CurveAmount
    {
        get { return _curveAmount; }
        set { _curveAmount = value; Complete(); }
    }

    [SourceLine("Curve", 471, Scope = ParameterEditorKind.CurveShape, Hint = "curve")]
    public CurveSetting CurveShape
    {
        get
        {
            return new CurveSetting(_curveKind, _curveAmount);
        }

        // Setting the shape updates kind and amount together and calls Complete once.
        set
        {
            _curveKind = value.Kind;
            _curveAmount = value.Value;
            Complete();
        }
    }


    public override bool IsOpen()
    {
        return true;
    }

    /// <summary>
    /// Each call builds a new RangeMapping that swaps source and target ranges, inverts the curve
    /// kind, keeps the amount, turns jump prevention off and discards out-of-range values, so
    /// values flow from the target range back onto the source range.
    /// </summary>
    public override IPluginSlot GetParent()
    {
        return new RangeMapping()
        {
            JumpPrevention = false,
            SourceRange = TargetRange,
            SourceRangeFull = TargetRangeFull,
            TargetRange = SourceRange,
            TargetRangeFull = SourceRangeFull,
            OutOfRangeMode = Cantabile.Core.OutOfRangeMode.Discard,
            CurveKind = CurveMapping.GetInverseCurveKind(CurveKind),
            CurveAmount = this.CurveAmount,
        };
    }

    /// <summary>
    /// Lists the five curve kinds in a fixed order; SetOptionValue goes through the CurveKind
    /// property, so a choice also calls Complete.
    /// </summary>
    sealed class CurveKindChoices : IKeyedItems
    {
        RelativeValueEncoder _owner;

        public CurveKindChoices(RelativeValueEncoder owner)
        {
            _owner = owner;
        }

        public object GetOptionValue()
        {
            return _owner.CurveKind;
        }

        public void SetOptionValue(object a)
        {
            _owner.CurveKind = (Cantabile.Core.CurveKind)a;
        }

        public IEnumerable<object> GetItems()
        {
            yield return Cantabile.Core.CurveKind.None;
            yield return Cantabile.Core.CurveKind.ExpandCompress;
            yield return Cantabile.Core.CurveKind.Enhance;
            yield return Cantabile.Core.CurveKind.InverseExpandCompress;
            yield return Cantabile.Core.CurveKind.InverseEnhance;
        }

        public string GetItemKey(object a)
        {
            return CurveMapping.GetDisplayName((Cantabile.Core.CurveKind)a);
        }
    }

    /// <summary>
    /// Lists the three encoding modes, keyed by the names from GetEncodingModeName.
    /// </summary>
    sealed class EncodingModeChoices : IKeyedItems
    {
        RelativeValueEncoder _owner;

        public EncodingModeChoices(RelativeValueEncoder owner)
        {
            _owner = owner;
        }

        System.Collections.Generic.IEnumerable<object> IKeyedItems.GetItems()
        {
            yield return RelativeEncodingMode.TwosComplement;
            yield return RelativeEncodingMode.Offset;
            yield return RelativeEncodingMode.SignBit;
        }

        string IKeyedItems.GetItemKey(object a)
        {
            return RelativeValueEncoder.GetEncodingModeName((RelativeEncodingMode)a);
        }
    }
}
