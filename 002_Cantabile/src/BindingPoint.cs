/*
 * Exposes one bindable value through several binding interfaces, with behaviour supplied by the
 * public delegate fields and a default for each delegate left null. Values flow out through the
 * Publish methods to a single sink attached by Bind. They flow in through SetValue and
 * SetObjectValue, which the IVolumeControl implementations wrap so that a ConfigurationException2
 * becomes an editor status message instead of propagating. The last published or read value and
 * object are cached so the IfChanged methods send only differences. LoadPreset supplies the
 * target, name and enabled flag, and SetEditor supplies the editor used for change and status
 * notices.
 */
using System;
using Cantabile.Bindings;
using Topten.JsonKit;

[JsonAttribute(ExplicitMembersOnly = true)]
class BindingPoint : BindingHandle, IBindingSource, IBindingPoint, IAudioHost, IBindingTarget, IVolumeControl, IEditorHost
{
    /// <summary>
    /// Optional behaviour hooks: each getter or setter left null falls back to the point kind or
    /// parameter kind, as GetRange, GetCurrentKind, GetValue, GetObjectValue and the setters show.
    /// </summary>
    public Func<Range2> RangeProvider;
    public Func<ParameterValueType> KindProvider;
    public Func<double> ValueGetter;
    public Func<object> ObjectGetter;
    public Action<double> ValueSetter;
    public Action<object> ObjectSetter;
    /// <summary>
    /// IndexSetter and ResetHandler are invoked by Bind, through RaiseIndexChanged and RaiseReset,
    /// when a sink is attached or removed.
    /// </summary>
    public Action<int> IndexSetter;
    public Action ResetHandler;

    bool _enabled;
    IAliasable _target;
    string _name;
    BindingPointKind _bindingPointKind;
    ParameterValueType _parameterKind;
    IPluginEditor _editor;
    IVolumeControl _sink;
    /// <summary>
    /// Starts null, and object.Equals(null, null) is true, so PublishObjectIfChanged does not send
    /// a first object value of null.
    /// </summary>
    object _lastObject;
    /// <summary>
    /// Starts as NaN so the first PublishIfChanged always publishes. NaN compares unequal to every
    /// double, including NaN itself, so a getter that returns NaN is published on every call.
    /// </summary>
    double _lastValue = double.NaN;

    public bool IsReady()
    {
        return _enabled;
    }

    public void SetEnabled(bool enabled)
    {
        _enabled = enabled;
    }

    public bool IsDisabled()
    {
        return !IsReady();
    }

    public IPluginEditor GetEditor()
    {
        return _editor;
    }

    /// <summary>
    /// Stores the target and name that IBindingPoint.GetTarget and GetName return, and sets the
    /// flag that IsReady reports.
    /// </summary>
    void IEditorHost.LoadPreset(IAliasable target, string name, bool enabled)
    {
        _target = target;
        _name = name;
        SetEnabled(enabled);
    }

    void IEditorHost.SetEditor(IPluginEditor editor)
    {
        _editor = editor;
    }

    void IEditorHost.Initialize()
    {
        // Drops the editor, so NotifyChanged and the status reports in the setters do nothing
        // until SetEditor is called again.
        _editor = null;
    }

    public virtual void NotifyChanged()
    {
        _editor?.SetValue(this, true);
    }

    public virtual void Refresh()
    {
    }

    public BindingPointKind GetPointKind()
    {
        return _bindingPointKind;
    }

    public void SetPointKind(BindingPointKind value)
    {
        _bindingPointKind = value;
    }

    public ParameterValueType GetParameterKind()
    {
        return _parameterKind;
    }

    public void SetParameterKind(ParameterValueType value)
    {
        _parameterKind = value;
    }

    IAliasable IBindingPoint.GetTarget()
    {
        return _target;
    }

    string IBindingPoint.GetName()
    {
        return _name;
    }

    public virtual bool CanWrite()
    {
        return false;
    }

    public virtual bool IsCalculated()
    {
        return false;
    }

    // Helper for comparing for changes, ignoring obscure
    // errors if either are disposed.
    protected static bool IsReferenceChanged<T>(T a, Func<T> b) where T : class
    {
        try
        {
            // With T constrained to class, != compares references, so equal but distinct objects
            // count as changed; a null b compares a against null.
            return a != (b?.Invoke());
        }
        catch (Exception)
        {
            return false;
        }
    }

    // Contract for type

    public virtual BindingPointKind GetKind()
    {
        return GetPointKind();
    }

    public virtual bool CanRead()
    {
        return true;
    }

    public virtual Range2 GetRange()
    {
        // A RangeProvider overrides every kind-based default below.
        if (RangeProvider != null)
            return RangeProvider();

        // GetCurrentKind itself prefers KindProvider, so the range follows the provider's kind
        // when one is set. Example: Integer and Index both give 0 to 2147483647, while PitchBend
        // gives 0 to 16383.
        switch (GetCurrentKind())
        {
            case ParameterValueType.Float:
                return new Range2(-double.MaxValue, double.MaxValue);

            case ParameterValueType.GainLevel:
                return new Range2(0, 3.4028234663852886E+38);

            case ParameterValueType.Integer:
            case ParameterValueType.Index:
                return new Range2(0.0, 2147483647);

            case ParameterValueType.ProgramNumber:
                return new Range2(0.0, 127);

            case ParameterValueType.BankedProgramNumber:
                return new Range2(0.0, 2097151);

            case ParameterValueType.PitchBend:
                return new Range2(0.0, 16383);

            default:
                return new Range2(double.MinValue, double.MaxValue);
        }
    }

    public virtual ParameterValueType GetCurrentKind()
    {
        if (KindProvider != null)
            return KindProvider();

        return GetParameterKind();
    }

    // Contract for state

    public virtual double GetValue()
    {
        if (ValueGetter != null)
            return ValueGetter();

        // A command point has no stored value, so it reads as a constant 1.0. Any other kind
        // without a ValueGetter throws, which the Publish methods catch and skip.
        if (GetPointKind() == BindingPointKind.Command)
            return 1.0;

        throw new ConfigurationException2();
    }

    public virtual object GetObjectValue()
    {
        if (ObjectGetter != null)
            return ObjectGetter();

        return GetValue();
    }

    public virtual void SetValue(double value)
    {
        // Without a ValueSetter the number is passed to ObjectSetter boxed as a double; with
        // neither set, the call does nothing.
        if (ValueSetter != null)
            ValueSetter(value);
        else
            ObjectSetter?.Invoke(value);
    }

    public virtual void SetObjectValue(object value)
    {
        // An ObjectSetter receives the raw object unconverted; the conversions below apply only
        // without one.
        if (ObjectSetter != null)
        {
            ObjectSetter(value);
            return;
        }

        var kind = GetPointKind();
        switch (kind)
        {
            case BindingPointKind.Command:
                SetValue(1);
                break;

            // Switch values collapse to 0 or 1. Null and false give 0, true gives 1, and a number
            // gives 1 unless it is zero, so 0.5 gives 1.
            case BindingPointKind.Switch:
            {
                // Null
                if (value == null)
                {
                    SetValue(0);
                    return;
                }

                // Boolean
                if (value is bool)
                {
                    bool bv = (bool)value;
                    SetValue(bv ? 1 : 0);
                    return;
                }

                // Numeric
                double val = 0;
                try
                {
                    val = System.Convert.ToDouble(value);
                }
                catch (Exception)
                {
                    GetEditor()?.SetStatus(true, string.Format(StringDecoder.GetString(1410065726), value.GetType().Name));
                    break;
                }

                SetValue(val != 0 ? 1 : 0);
                return;
            }

            // Value points pass the converted number through unchanged, with null read as 0; kinds
            // other than the three handled here ignore the call.
            case BindingPointKind.Value:
            {
                // Null
                if (value == null)
                {
                    SetValue(0);
                    return;
                }

                // Numeric
                double val = 0;
                try
                {
                    val = System.Convert.ToDouble(value);
                }
                catch (Exception)
                {
                    GetEditor()?.SetStatus(true, string.Format(StringDecoder.GetString(1410065726), value.GetType().Name));
                    break;
                }

                SetValue(val);
                break;
            }
        }
    }

    public void Bind(IVolumeControl sink, int index)
    {
        // Only one sink is allowed at a time: binding a second non-null sink while one is attached
        // throws, so a caller must first pass null to detach. A null sink detaches and raises the
        // reset handler instead of the index handler.
        if (_sink != null && sink != null)
        {
            throw new InvalidOperationException(StringDecoder.GetString(1410065782));
        }

        _sink = sink;
        if (_sink != null)
        {
            RaiseIndexChanged(index);
        }
        else
        {
            RaiseReset();
        }
    }

    public virtual IWindowHandleHolder ResolveBinding(int index, out long handle)
    {
        handle = 0;
        throw new NotSupportedException();
    }

    public virtual bool HasBindingSource()
    {
        return false;
    }

    public virtual void Unbind(IWindowHandleHolder holder)
    {
        throw new NotSupportedException();
    }

    public virtual Action GetCompletionAction()
    {
        return null;
    }

    public virtual bool IsBindingValid()
    {
        return false;
    }

    public virtual IWindowHost GetBindingSource()
    {
        throw new NotSupportedException();
    }

    public virtual void SetBindingSource(IWindowHost host)
    {
        throw new NotSupportedException();
    }

    public virtual void RaiseIndexChanged(int index)
    {
        IndexSetter?.Invoke(index);
    }

    public virtual void RaiseReset()
    {
        ResetHandler?.Invoke();
    }

    // Is there a binding point listener?
    public bool HasSink()
    {
        return _sink != null;
    }

    public IVolumeControl GetSink()
    {
        return _sink;
    }

    /// <summary>
    /// Records the value before pushing it, so PublishIfChanged compares against what the sink last
    /// received.
    /// </summary>
    public void PublishValue(double value)
    {
        _lastValue = value;
        _sink?.SetVolume(true, value);
    }

    public void PublishObject(object value)
    {
        _lastObject = value;
        _sink?.SetValue(true, value);
    }

    /// <summary>
    /// A point that cannot be read, such as a non-command point with no ValueGetter, is skipped
    /// silently rather than throwing.
    /// </summary>
    public void PublishValue()
    {
        try
        {
            PublishValue(GetValue());
        }
        catch (ConfigurationException2)
        {
        }
    }

    public void PublishZero(bool owner)
    {
        PublishValue(0);
    }

    public void PublishOne()
    {
        PublishValue(1);
    }

    public void PublishObject()
    {
        try
        {
            PublishObject(GetObjectValue());
        }
        catch (ConfigurationException2)
        {
        }
    }

    public void PublishIfChanged()
    {
        try
        {
            var value = GetValue();
            if (value != _lastValue)
                PublishValue(value);
        }
        catch (ConfigurationException2)
        {
        }
    }

    public void PublishObjectIfChanged()
    {
        try
        {
            var value = GetObjectValue();
            if (!object.Equals(value, _lastObject))
                PublishObject(value);
        }
        catch (ConfigurationException2)
        {
        }
    }

    /// <summary>
    /// Reading through the interfaces also updates the cache, so PublishIfChanged does not publish
    /// back a value the sink has just read.
    /// </summary>
    double ReadValue()
    {
        return _lastValue = GetValue();
    }

    object ReadObject()
    {
        return _lastObject = GetObjectValue();
    }

    Range2 IAudioHost.GetRoute()
    {
        // Unlike GetRange, these kinds ignore any RangeProvider and use fixed routes.
        // BankedProgramNumber and Index both give 0 to 4194303 here, against 0 to 2097151 and 0 to
        // 2147483647 from GetRange. Other kinds fall through to GetRange.
        switch (GetCurrentKind())
        {
            case ParameterValueType.ProgramNumber:
                return new Range2(0, 127);

            case ParameterValueType.BankedProgramNumber:
                return new Range2(0, 4194303);

            case ParameterValueType.Index:
                return new Range2(0, 4194303);

            case ParameterValueType.PitchBend:
                return new Range2(0, 16383);

            case ParameterValueType.GainLevel:
                return new Range2(0, 3.4028234663852886E+38);

            default:
                return GetRange();
        }
    }

    ParameterValueType IAudioHost.GetValueType()
    {
        return GetCurrentKind();
    }

    double IBindingSource.GetVolume()
    {
        return ReadValue();
    }

    object IBindingSource.GetDefaultValue()
    {
        return ReadObject();
    }

    double IVolumeControl.GetVolume()
    {
        return ReadValue();
    }

    void IVolumeControl.SetVolume(bool owner, double value)
    {
        // Configuration failures from SetValue become an editor status message instead of reaching
        // the sink that pushed the value.
        try
        {
            SetValue(value);
        }
        catch (ConfigurationException2)
        {
            GetEditor()?.SetStatus(true, StringDecoder.GetString(1410065833));
        }
    }

    void IVolumeControl.SetValue(bool owner, object value)
    {
        try
        {
            SetObjectValue(value);
        }
        catch (ConfigurationException2)
        {
            GetEditor()?.SetStatus(true, StringDecoder.GetString(1410065833));
        }
    }
}
