/*
 * A binding point whose native control is a ClockHandle, configured from settings that hold the
 * encoding mode, scaling and a high-resolution flag. Mode and scaling are serialized, and each
 * setter calls Complete. Scaling is also exposed as a percentage for editing. On connection, and
 * again when a sink is attached, the high-resolution flag is read from the sink host's route and
 * the settings are pushed to the handle. LookupValue supplies the mode list, the sink target and a
 * numeric range.
 */
using System;
using System.Collections.Generic;
using Cantabile.Core;
using Topten.JsonKit;

[DualName("valueRelativeToIndex", "Relative Index Encoder")]
internal sealed partial class RelativeIndexEncoder : BindingPointBase, IValueLookup, FilterHost
{
    ClockHandle.ClockArgs _settings;
    ClockHandle _handle;

    public RelativeIndexEncoder()
    {
        // Scaling starts at 1 before the handle is built from the settings.
        _settings.Scaling = 1d;
        _handle = new ClockHandle(_settings);
    }

    protected override void OnConnected()
    {
        // Without a sink, nothing is pushed and base.OnConnected is skipped.
        if (GetSink() == null)
            return;

        bool isHighResolution = false;
        IBindingSource host = GetSink().GetHost();
        if (host != null)
            isHighResolution = host.GetRoute().Max == 16383d;

        _settings.IsHighResolution = isHighResolution;
        _handle.SetValue(_settings);
        base.OnConnected();
    }

    protected override NativeValueControl CreateHandle()
    {
        return _handle;
    }

    protected override void OnSinkAttached()
    {
        // The settings are refreshed before the base reacts to the new sink.
        OnConnected();
        base.OnSinkAttached();
    }

    protected override void ResetCore()
    {
        // Reset is refused with a ValidationException when the sink's target can't be read.
        if (!GetSink().GetTarget().CanRead())
            throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410065376), null));

        base.ResetCore();
    }

    [Json("encodingMode")]
    [SourceLine("Encoding", 69, Scope = ParameterEditorKind.Popup)]
    public RelativeEncodingMode EncodingMode
    {
        get
        {
            return _settings.Mode;
        }
        set
        {
            _settings.Mode = value;
            Complete();
        }
    }

    [Json("relativeScaling")]
    public double RelativeScaling
    {
        get
        {
            return _settings.Scaling;
        }
        set
        {
            _settings.Scaling = value;
            Complete();
        }
    }

    [SourceLine("Scaling (%)", 92, Scope = ParameterEditorKind.Numeric, Hint = "relativeScaling")]
    public double ScalingPercent
    {
        get
        {
            // Example: a scaling of 1.5 reads as 150, and writing 25 stores 0.25. Only
            // RelativeScaling is serialized.
            return RelativeScaling * 100;
        }
        set
        {
            RelativeScaling = value / 100;
        }
    }

    object IValueLookup.LookupValue(string key)
    {
        if (key == StringDecoder.GetString(1410068399))
            return new EncodingModeSource(this);

        if (key == StringDecoder.GetString(1410072238))
            return GetSink()?.GetTarget();

        // The editor's numeric range, from -1000 to 1000 as floats.
        if (key == StringDecoder.GetString(1410068412))
            return new BoundedRangeSource(ParameterValueType.Float, -1000d, 1000d);

        throw new NotImplementedException();
    }

    bool FilterHost.DisplayProperty(string propertyName)
    {
        return true;
    }

    public static string ModeName(RelativeEncodingMode mode)
    {
        switch (mode)
        {
            case RelativeEncodingMode.TwosComplement:
                return Localizer.Translate(StringDecoder.GetString(1410064935), null);

            case RelativeEncodingMode.Offset:
                return Localizer.Translate(StringDecoder.GetString(1410064954), null);

            case RelativeEncodingMode.SignBit:
                return Localizer.Translate(StringDecoder.GetString(1410064965), null);
        }
        // Any mode outside the three listed gets one fixed fallback text.
        return StringDecoder.GetString(1410071859);
    }

    public override IPluginSlot GetParent()
    {
        return null;
    }

    /// <summary>
    /// The current value is the target's.
    /// </summary>
    public override double GetVolume()
    {
        // Volume is 0 when there is no preset.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    public override string GetName()
    {
        return string.Format(Localizer.Translate(StringDecoder.GetString(1410064982), null));
    }

    private sealed class EncodingModeSource : IKeyedItems
    {
        private RelativeIndexEncoder _owner;

        public EncodingModeSource(RelativeIndexEncoder owner)
        {
            _owner = owner;
        }

        IEnumerable<object> IKeyedItems.GetItems()
        {
            // Modes are offered in this fixed order, each keyed by its ModeName text.
            yield return RelativeEncodingMode.TwosComplement;
            yield return RelativeEncodingMode.Offset;
            yield return RelativeEncodingMode.SignBit;
        }

        string IKeyedItems.GetItemKey(object value)
        {
            return ModeName((RelativeEncodingMode)value);
        }
    }
}
