/*
 * Maps a source parameter's range onto a target's range through a native processor, with optional
 * curve shaping, jump prevention and an out-of-range rule. Behavioural settings write into a
 * config and call Complete. OnSinkAttached reads the host and target value types and full ranges,
 * then OnConnected converts the chosen range ends to internal units, adds gain tables and pushes
 * the config to the processor. GetParent builds the reverse mapping. The lookup interface exposes
 * host, target and two option adapters that list and label the curve kinds and out-of-range modes.
 */
using System;
using Cantabile.Core;
using Topten.JsonKit;

[DualName("valueToValue", "Range")]
internal sealed partial class RangeMapping : BindingPointBase, IValueLookup, FilterHost
{
    private ParameterValueType sourceValueType;
    private ParameterValueType targetValueType;
    private Range2 sourceRange;
    /// <summary>
    /// Remembers the source's full route range as last read; comparing against it lets a
    /// user-narrowed sourceRange survive reattaching to the same source.
    /// </summary>
    private Range2 sourceRangeFull;
    private Range2 targetRange;
    private Range2 targetRangeFull;
    /// <summary>
    /// Holds the settings and the converted range ends; the processor only receives changes when
    /// OnConnected passes the config to SetValue.
    /// </summary>
    private DeviceHandle.DeviceConfig config;
    private DeviceHandle processor;
    public RangeMapping()
    {
        // Built from the config as it stands at construction; later settings reach it only through
        // SetValue in OnConnected.
        this.processor = new DeviceHandle(this.config);
    }
    [JsonAttribute("jumpPrevention")]
    [SourceLine("Prevent Jumps", 172, Scope = ParameterEditorKind.Boolean)]
    public bool JumpPrevention
    {
        get
        {
            return this.config.JumpPrevention;
        }
        set
        {
            this.config.JumpPrevention = value;
            this.Complete();
        }
    }
    [JsonAttribute("sourceRange")]
    [SourceLine("Source Range", 187, Scope = ParameterEditorKind.NumericRange)]
    public Range2 SourceRange
    {
        get
        {
            return this.sourceRange;
        }
        set
        {
            this.sourceRange = value;
            this.Complete();
        }
    }
    /// <summary>
    /// Unlike SourceRange, setting this does not call Complete.
    /// </summary>
    [JsonAttribute("sourceRangeFull")]
    public Range2 SourceRangeFull
    {
        get
        {
            return this.sourceRangeFull;
        }
        set
        {
            this.sourceRangeFull = value;
        }
    }
    [JsonAttribute("targetRange")]
    [SourceLine("Target Range", 209, Scope = ParameterEditorKind.NumericRange)]
    public Range2 TargetRange
    {
        get
        {
            return this.targetRange;
        }
        set
        {
            this.targetRange = value;
            this.Complete();
        }
    }
    [JsonAttribute("targetRangeFull")]
    public Range2 TargetRangeFull
    {
        get
        {
            return this.targetRangeFull;
        }
        set
        {
            this.targetRangeFull = value;
        }
    }
    [JsonAttribute("outOfRangeMode")]
    [SourceLine("Out of Range", 231, Scope = ParameterEditorKind.Popup)]
    public OutOfRangeMode OutOfRangeMode
    {
        get
        {
            return this.config.OutOfRangeMode;
        }
        set
        {
            this.config.OutOfRangeMode = value;
            this.Complete();
        }
    }
    [JsonAttribute("curveKind")]
    [SourceLine("Curve Kind", 246, Scope = ParameterEditorKind.Popup)]
    public CurveKind CurveKind
    {
        get
        {
            return this.config.CurveKind;
        }
        set
        {
            this.config.CurveKind = value;
            this.Complete();
        }
    }
    [JsonAttribute("curveAmount")]
    public double CurveAmount
    {
        get
        {
            return this.config.CurveAmount;
        }
        set
        {
            this.config.CurveAmount = value;
            this.Complete();
        }
    }
    /// <summary>
    /// Combines CurveKind and CurveAmount for one curve-shape editor; it carries no JsonAttribute,
    /// since both parts it combines are stored on their own.
    /// </summary>
    [SourceLine("Curve", 271, Scope = ParameterEditorKind.CurveShape, Hint = "curve")]
    public CurveSetting Curve
    {
        get
        {
            return new CurveSetting(this.config.CurveKind, this.config.CurveAmount);
        }
        set
        {
            this.config.CurveKind = value.Kind;
            this.config.CurveAmount = value.Value;
            this.Complete();
        }
    }
    /// <summary>
    /// Returns false when the out-of-range mode is Slide or the curve kind is Select or
    /// InverseSelect, and true for every other combination.
    /// </summary>
    public override bool IsOpen()
    {
        if (this.OutOfRangeMode == Cantabile.Core.OutOfRangeMode.Slide)
        {
            return false;
        }
        if (this.CurveKind == CurveKind.InverseSelect)
        {
            return false;
        }
        if (this.CurveKind == CurveKind.Select)
        {
            return false;
        }
        return true;
    }
    public override string GetName()
    {
        // With no sink or no target, the default value type is used to format both ends.
        var targetModule = GetSink()?.GetTarget();
        var valueType = targetModule == null ? default(ParameterValueType) : targetModule.GetValueType();
        // Only the target range appears in the summary, as in the relative encoder.
        return string.Format(Localizer.Translate(StringDecoder.GetString(1410065011), null),
            ParameterValueConverter.FormatValue(this.targetRange.Min, valueType),
            ParameterValueConverter.FormatValue(this.targetRange.Max, valueType));
    }

    /// <summary>
    /// The current value is the target's.
    /// </summary>
    public override double GetVolume()
    {
        // Goes through this object's own IPluginSlot view and yields 0 when GetPreset returns
        // null.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    public override IPluginSlot GetParent()
    {
        // Swaps source and target ranges and their full ranges, inverts the curve kind while
        // keeping its amount, turns jump prevention off and uses Discard. For example, source
        // 0–127 to target 0.2–0.8 becomes 0.2–0.8 to 0–127.
        return new RangeMapping() { JumpPrevention = false, SourceRange = this.TargetRange, SourceRangeFull = this.TargetRangeFull, TargetRange = this.SourceRange, TargetRangeFull = this.SourceRangeFull, OutOfRangeMode = Cantabile.Core.OutOfRangeMode.Discard, CurveKind = CurveMapping.GetInverseCurveKind(this.CurveKind), CurveAmount = this.CurveAmount, };
    }
    /// <summary>
    /// Answers four fixed keys: the sink's host, the sink's target, and a new adapter for the curve
    /// kind or for the out-of-range mode. Any other key throws NotImplementedException.
    /// </summary>
    object IValueLookup.LookupValue(string a)
    {
        if (a == StringDecoder.GetString(1410072198))
        {
            return this.GetSink()?.GetHost();
        }
        if (a == StringDecoder.GetString(1410072238))
        {
            return this.GetSink()?.GetTarget();
        }
        if (a == StringDecoder.GetString(1410072278))
        {
            return new RangeMapping.CurveKindOption(this);
        }
        if (a == StringDecoder.GetString(1410068751))
        {
            return new RangeMapping.OutOfRangeModeOption(this);
        }
        throw new NotImplementedException();
    }
    bool FilterHost.DisplayProperty(string a)
    {
        // Hides only the single property whose name matches the fixed key, and only while the
        // curve kind is None; every other name is shown.
        return !(a == StringDecoder.GetString(1410064999)) || this.config.CurveKind != CurveKind.None;
    }
    protected override void OnConnected()
    {
        var sourceRange = this.sourceRange;
        var targetRange = this.targetRange;
        if (sourceValueType == ParameterValueType.GainLevel)
        {
            // On gain-level values, a float.MaxValue end is replaced by Engine.ScaleMax(1d) before
            // conversion.
            if (sourceRange.Min == float.MaxValue)
            {
                sourceRange.Min = (float)Engine.ScaleMax(1d);
            }
            if (sourceRange.Max == float.MaxValue)
            {
                sourceRange.Max = (float)Engine.ScaleMax(1d);
            }
        }
        if (targetValueType == ParameterValueType.GainLevel)
        {
            if (targetRange.Min == float.MaxValue)
            {
                targetRange.Min = (float)Engine.ScaleMax(1d);
            }
            if (targetRange.Max == float.MaxValue)
            {
                targetRange.Max = (float)Engine.ScaleMax(1d);
            }
        }
        // Only gain-level ends go through Engine.ScaleMin; with any other value type, including
        // None, the ends pass through unchanged.
        sourceRange.Min = SourceToInternal(sourceRange.Min);
        sourceRange.Max = SourceToInternal(sourceRange.Max);
        targetRange.Min = TargetToInternal(targetRange.Min);
        targetRange.Max = TargetToInternal(targetRange.Max);
        this.config.SourceMin = sourceRange.Min;
        this.config.SourceMax = sourceRange.Max;
        this.config.TargetMin = targetRange.Min;
        this.config.TargetMax = targetRange.Max;
        // Each side's gain table comes from its own value type, so the source and target are
        // shaped independently.
        this.config.SourceGainTable = ReadGainPointer(this.sourceValueType);
        this.config.TargetGainTable = ReadGainPointer(this.targetValueType);
        // The whole config is pushed before the base connection step runs.
        this.processor.SetValue(this.config);
        base.OnConnected();
    }
    protected override NativeValueControl CreateHandle()
    {
        // Hands back the processor created in the constructor rather than a new handle.
        return this.processor;
    }
    protected override void OnSinkAttached()
    {
        // Both types are reset first, so a missing host or target leaves None and its range ends
        // are not converted.
        this.sourceValueType = ParameterValueType.None;
        this.targetValueType = ParameterValueType.None;
        var source = this.GetSink().GetHost();
        if (source != null)
        {
            var range = source.GetRoute();
            // The chosen range is reset only when the full range changes. A new target spanning
            // 0–1 replaces a chosen 0.2–0.8, while reattaching a target with the same full range
            // keeps 0.2–0.8.
            if (range != this.SourceRangeFull)
            {
                this.SourceRangeFull = range;
                // Assigns the field directly, so Complete is not called here.
                this.sourceRange = range;
            }
            this.sourceValueType = source.GetValueType();
        }
        var target = this.GetSink().GetTarget();
        if (target != null)
        {
            var range = target.GetRoute();
            if (range != this.TargetRangeFull)
            {
                this.TargetRangeFull = range;
                this.targetRange = range;
            }
            this.targetValueType = target.GetValueType();
        }
        // Calls OnConnected directly, so the config is rebuilt with the new value types and ranges
        // before the base attach logic runs.
        this.OnConnected();
        base.OnSinkAttached();
    }
    protected override void ResetCore()
    {
        // Resetting is refused with a ValidationException when jump prevention is on and the
        // target reports that it cannot be read.
        if ((this.config.JumpPrevention && !this.GetSink().GetTarget().CanRead()))
        {
            throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410065106), null));
        }
        base.ResetCore();
    }
    private double SourceToInternal(double a)
    {
        if (this.sourceValueType == ParameterValueType.GainLevel)
        {
            return Engine.ScaleMin(a);
        }
        return a;
    }
    private double TargetToInternal(double a)
    {
        if (this.targetValueType == ParameterValueType.GainLevel)
        {
            return Engine.ScaleMin(a);
        }
        return a;
    }
    private double TargetFromInternal(double a)
    {
        if (this.targetValueType == ParameterValueType.GainLevel)
        {
            return Engine.ScaleMax(a);
        }
        return a;
    }
    /// <summary>
    /// Lets a keyed-item editor read and write the owner's OutOfRangeMode; writes go through the
    /// property, so Complete runs.
    /// </summary>
    private sealed class OutOfRangeModeOption : IKeyedItems
    {
        private RangeMapping owner;
        public OutOfRangeModeOption(RangeMapping a)
        {
            this.owner = a;
        }
        public object GetMode()
        {
            return this.owner.OutOfRangeMode;
        }
        public void SetMode(object a)
        {
            this.owner.OutOfRangeMode = (Cantabile.Core.OutOfRangeMode)a;
        }
        public System.Collections.Generic.IEnumerable<object> GetItems()
        {
            yield return Cantabile.Core.OutOfRangeMode.Clamp;
            yield return Cantabile.Core.OutOfRangeMode.Discard;
            yield return Cantabile.Core.OutOfRangeMode.Slide;
        }
        public string GetItemKey(object a)
        {
            // Returns a translated label for each of the three listed modes; any other value
            // throws NotImplementedException.
            switch ((Cantabile.Core.OutOfRangeMode)a)
            {
                case Cantabile.Core.OutOfRangeMode.Clamp:
                    {
                        return Localizer.Translate(StringDecoder.GetString(1410065064), null);
                    }
                case Cantabile.Core.OutOfRangeMode.Discard:
                    {
                        return Localizer.Translate(StringDecoder.GetString(1410065076), null);
                    }
                case Cantabile.Core.OutOfRangeMode.Slide:
                    {
                        return Localizer.Translate(StringDecoder.GetString(1410065094), null);
                    }
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
        }
    }
    /// <summary>
    /// The same adapter for CurveKind, except that labels come from CurveMapping.GetDisplayName
    /// rather than the translator.
    /// </summary>
    private sealed class CurveKindOption : IKeyedItems
    {
        private RangeMapping owner;
        public CurveKindOption(RangeMapping a)
        {
            this.owner = a;
        }
        public object GetMode()
        {
            return this.owner.CurveKind;
        }
        public void SetMode(object a)
        {
            this.owner.CurveKind = (Cantabile.Core.CurveKind)a;
        }
        public System.Collections.Generic.IEnumerable<object> GetItems()
        {
            // Seven kinds are offered, including Select and InverseSelect, which make IsOpen
            // return false.
            yield return Cantabile.Core.CurveKind.None;
            yield return Cantabile.Core.CurveKind.ExpandCompress;
            yield return Cantabile.Core.CurveKind.Enhance;
            yield return Cantabile.Core.CurveKind.InverseExpandCompress;
            yield return Cantabile.Core.CurveKind.InverseEnhance;
            yield return Cantabile.Core.CurveKind.Select;
            yield return Cantabile.Core.CurveKind.InverseSelect;
        }
        public string GetItemKey(object a)
        {
            return CurveMapping.GetDisplayName((Cantabile.Core.CurveKind)a);
        }
    }
}
