/*
 * Relays values between a binding's source and its target and reports each result to an attached
 * editor sink. Incoming values arrive through the IVolumeControl methods. These guard against
 * re-entry, store the pending value and call the overridable Emit*Core hooks. Derived types
 * forward a value by calling EmitDouble or Emit, which call the target while raising a shared
 * dispatch counter and the linked slot's recursion counter. The static part keeps a rule table
 * that maps source and target point kinds to implementing types. It also builds, by reflection
 * when the type is initialised, a two-way map between DualName first names and types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cantabile.Bindings;
using Topten.JsonKit;

[Json(ExplicitMembersOnly = true)]
abstract class BindingPointBase : IPluginSlot, IVolumeControl, INameHolder
{
    /// <summary>
    /// Stored by SetParent and returned by GetChild; this slot is closed and refreshed around every
    /// dispatch.
    /// </summary>
    IPluginSlot _parent;
    /// <summary>
    /// EmitDouble and Emit set this; the IVolumeControl methods clear it first and test it
    /// afterwards to learn whether the value was forwarded.
    /// </summary>
    bool _emitted;
    /// <summary>
    /// Non-zero while this point is handling a value, or while a linked point dispatches through
    /// it; the IVolumeControl entry points return early in that state.
    /// </summary>
    int _recursionDepth;
    /// <summary>
    /// Holds the incoming double only for the duration of IVolumeControl.SetVolume; it is null at
    /// all other times.
    /// </summary>
    double? _pendingDouble;
    object _pendingValue;
    /// <summary>
    /// Static, so it counts dispatches by every instance together.
    /// </summary>
    static int _dispatchDepth = 0;
    IPluginEditor _sink;
    IBindingTarget _target;
    /// <summary>
    /// Must be assigned before ReadGainPointer is called with GainLevel, because that call
    /// dereferences it.
    /// </summary>
    public static UiScaleConfig Engine;

    public abstract string GetName();

    protected virtual void OnSinkAttached()
    {
    }

    protected virtual void OnSinkDetached()
    {
    }

    protected virtual void OnSourceAttached()
    {
    }

    protected virtual void OnSourceDetached()
    {
    }

    protected virtual void OnConnected()
    {
    }

    NativeValueControl IPluginSlot.GetSettings()
    {
        return CreateHandle();
    }

    /// <summary>
    /// The default returns null, so StartCore, StopCore, SetValueCore and EmitDoubleCore do nothing
    /// until a derived type supplies a control.
    /// </summary>
    protected virtual NativeValueControl CreateHandle()
    {
        return null;
    }

    void IPluginSlot.Deactivate()
    {
        StartCore();
    }

    protected virtual void StartCore()
    {
        var prop = CreateHandle();

        if (prop!=null)
        {
            var cb=new HandlerHost();

            cb.SetErrorHandler(EmitDouble);

            // The host reads the current value through this handler; a ConfigurationException2
            // from the target yields 0.0 instead of propagating.
            cb.SetCompletedHandler(() =>
            {
                try
                {
                    return _target.GetVolume();
                }
                catch (ConfigurationException2)
                {
                    return 0.0;
                }
            });
            prop.SetHost(cb);
        }
    }

    /// <summary>
    /// Closing the linked slot makes a value that echoes back through it hit that slot's recursion
    /// guard. The static counter is decremented in finally, so it stays balanced if SetVolume
    /// throws.
    /// </summary>
    protected void EmitDouble(bool enabled, double value)
    {
        _emitted = true;

        GetChild()?.Close();
        try
        {
            _dispatchDepth++;
            _target.SetVolume(enabled, value);
        }
        finally
        {
            GetChild()?.Refresh();
            _dispatchDepth--;
        }

        // Only an enabled send is reported. Inside SetVolume the pending double is set, so 0.5 in
        // and 0.8 out gives SetRange(0.5, false, 0.8). When this is called from neither entry
        // point, both pending fields are null and the object overload receives null.
        if (enabled)
        {
            if (_pendingDouble.HasValue)
            {
                _sink?.SetRange(_pendingDouble.Value, false, value);
            }
            else
            {
                _sink?.SetObjectRange(_pendingValue, false, value);
            }
        }
    }

    void IPluginSlot.Open()
    {
        StopCore();
    }

    protected virtual void StopCore()
    {
        var prop = CreateHandle();
        if (prop != null)
        {
            prop.SetHost(null);
        }
    }

    void IPluginSlot.Send(object value)
    {
        SetValueCore(value);
    }

    /// <summary>
    /// Only boxed doubles reach the control; values of any other type are ignored.
    /// </summary>
    protected virtual void SetValueCore(object value)
    {
        if (value is double)
        {
            var dValue = (double)(value);
            var prop = CreateHandle();
            if (prop != null)
            {
                prop.SetPosition(dValue);
            }
        }
    }

    public virtual bool IsOpen()
    {
        return false;
    }

    public abstract IPluginSlot GetParent();

    public IPluginEditor GetSink()
    {
        return _sink;
    }

    /// <summary>
    /// Attaching a sink runs OnSinkAttached and then OnConnected; passing null runs only
    /// OnSinkDetached, even when no sink was set before.
    /// </summary>
    public void SetEditor(IPluginEditor sink)
    {
        _sink = sink;
        if (_sink != null)
        {
            OnSinkAttached();
            OnConnected();
        }
        else
        {
            OnSinkDetached();
        }
    }

    IBindingTarget IPluginSlot.GetPreset()
    {
        return _target;
    }

    /// <summary>
    /// OnSourceDetached runs while the old target is still stored and OnSourceAttached runs after
    /// the new one is stored; neither hook runs for a null side.
    /// </summary>
    void IPluginSlot.SetPreset(IBindingTarget value)
    {
        if (_target != null)
        {
            OnSourceDetached();
        }

        _target = value;

        if (_target != null)
        {
            OnSourceAttached();
        }
    }

    void IPluginSlot.Activate()
    {
        ResetCore();
    }

    protected virtual void ResetCore()
    {
    }

    #region Properties

    public static bool IsDispatching()
    {
        return _dispatchDepth != 0;
    }

    #endregion

    #region Recursion

    /// <summary>
    /// Close and Refresh must be paired. While the count is above zero, SetVolume and SetValue
    /// ignore their input.
    /// </summary>
    public void Close()
    {
        _recursionDepth++;
    }

    public void Refresh()
    {
        _recursionDepth--;
    }
    
    // Get the parent property
    public IPluginSlot GetChild()
    {
        return _parent;
    }

    // Set the parent property
    public void SetParent(IPluginSlot value)
    {
        _parent = value;
    }

    /// <summary>
    /// This is the object counterpart of EmitDouble, but unlike it the sink is told even when
    /// enabled is false.
    /// </summary>
    protected void Emit(bool enabled, object value)
    {
        _emitted = true;

        GetChild()?.Close();
        try
        {
            _dispatchDepth++;
            _target.SetValue(enabled, value);
        }
        finally
        {
            GetChild()?.Refresh();
            _dispatchDepth--;
        }

        // Reads the pending value, so this is only meaningful while SetValue or SetVolume is
        // on the stack.
        _sink?.SetObjectRange(_pendingDouble.HasValue ? _pendingDouble.Value : _pendingValue, false, value);
    }

    protected void Complete()
    {
        OnConnected();
        _sink?.SetValue(this, true);
    }

    #endregion

    public abstract double GetVolume();

    /// <summary>
    /// The base behaviour pushes the incoming double into the control, if there is one, rather than
    /// to the target.
    /// </summary>
    protected virtual void EmitDoubleCore(bool enabled, double value)
    {
        var prop = CreateHandle();
        if (prop!=null)
        {
            prop.ReadValue(enabled, value);
        }
    }

    protected virtual void EmitObjectCore(bool enabled, object value)
    {
    }

    /// <summary>
    /// If the hook never calls EmitDouble, or throws ConfigurationException2 (which is swallowed),
    /// finally reports SetRange(value, true, 0) instead; for example, 0.5 dropped gives
    /// SetRange(0.5, true, 0). Exceptions of other types still propagate after the state is
    /// restored.
    /// </summary>
    void IVolumeControl.SetVolume(bool enabled, double value)
    {
        // Prevent recursing
        if (_recursionDepth != 0)
            return;

        _recursionDepth++;
        _emitted = false;
        _pendingDouble = value;
        try
        {
            EmitDoubleCore(enabled, value);
        }
        catch (ConfigurationException2)
        {
        }
        finally
        {
            _recursionDepth--;
            _pendingDouble = null;
            if (_emitted == false)
            {
                _sink?.SetRange(value, true, 0);
            }
        }
    }

    /// <summary>
    /// Follows the same sequence as SetVolume; when nothing was emitted it reports
    /// SetObjectRange(value, true, null).
    /// </summary>
    void IVolumeControl.SetValue(bool enabled, object value)
    {
        // Prevent recursing
        if (_recursionDepth != 0)
            return;

        _recursionDepth++;
        _emitted = false;
        _pendingValue = value;
        try
        {
            EmitObjectCore(enabled, value);
        }
        catch (ConfigurationException2)
        {
        }
        finally
        {
            _recursionDepth--;
            _pendingValue = null;
            if (_emitted == false)
            {
                GetSink()?.SetObjectRange(value, true, null);
            }
        }
    }

    /// <summary>
    /// Only GainLevel maps to a handle; every other parameter type yields IntPtr.Zero.
    /// </summary>
    protected static IntPtr ReadGainPointer(ParameterValueType value)
    {
        switch (value)
        {
            case ParameterValueType.GainLevel:
                return Engine.GetHandle();
        }
        return IntPtr.Zero;
    }

    #region JSON
    /// <summary>
    /// Each rule names the type that can join a source kind to a target kind, and Any in a field
    /// matches every value. The three-argument constructor leaves both parameter filters at Any.
    /// </summary>
    private struct BindingRule
    {
        public BindingPointKind SourceKind;
        public BindingPointKind TargetKind;
        public ParameterValueType SourceParameter;
        public ParameterValueType TargetParameter;
        public Type PointType;

        public BindingRule(BindingPointKind sourceKind, BindingPointKind destKind, Type type)
        {
            this.SourceKind = sourceKind;
            this.SourceParameter = ParameterValueType.Any;
            this.TargetKind = destKind;
            this.TargetParameter = ParameterValueType.Any;
            this.PointType = type;
        }

        public BindingRule(BindingPointKind sourceKind, ParameterValueType sourceProperty, BindingPointKind destKind, ParameterValueType destProperty, Type type)
        {
            this.SourceKind = sourceKind;
            this.SourceParameter = sourceProperty;
            this.TargetKind = destKind;
            this.TargetParameter = destProperty;
            this.PointType = type;
        }
    }

    /// <summary>
    /// Both kinds must match. Rules whose parameter filters also fit come first, the rest follow,
    /// and repeats are removed. For Value to Value with target parameter GainLevel, the list is
    /// RangeMapping, RelativeValueEncoder, ValueConditionToValue and ExpressionTrigger, with
    /// CommandToCommandBinding added once at the end from the three index and program rules. With
    /// Index as the target parameter, CommandToCommandBinding comes first.
    /// </summary>
    public static IEnumerable<Type> GetMatchingTypes(BindingPointKind sourceKind, ParameterValueType sourceProperty, BindingPointKind destKind, ParameterValueType destProperty)
    {
        var matching = from i in _rules 
              where (i.SourceKind==BindingPointKind.Any || i.SourceKind==sourceKind) 
                 && (i.TargetKind == BindingPointKind.Any || i.TargetKind == destKind) 
                 && (i.SourceParameter == ParameterValueType.Any || i.SourceParameter == sourceProperty) 
                 && (i.TargetParameter == ParameterValueType.Any || i.TargetParameter == destProperty)
              select i.PointType;

        var others = from i in _rules 
              where (i.SourceKind==BindingPointKind.Any || i.SourceKind==sourceKind) 
                 && (i.TargetKind == BindingPointKind.Any || i.TargetKind == destKind) 
                 && !((i.SourceParameter == ParameterValueType.Any || i.SourceParameter == sourceProperty) 
                   && (i.TargetParameter == ParameterValueType.Any || i.TargetParameter == destProperty))
              select i.PointType;

        return matching.Concat(others).Distinct();
    }

    /// <summary>
    /// Within each group GetMatchingTypes keeps table order, so earlier rows are offered first.
    /// </summary>
    static BindingRule[] _rules = new BindingRule[]
    {
        new BindingRule(BindingPointKind.Command, BindingPointKind.Switch, typeof(Action_CommandToSwitch)),
        new BindingRule(BindingPointKind.Command, BindingPointKind.Value, typeof(CommandToValueMapping)),
        new BindingRule(BindingPointKind.Command, BindingPointKind.Command, typeof(CommandToCommandBinding)),
        new BindingRule(BindingPointKind.Switch, BindingPointKind.Command, typeof(SwitchToCommandSettings)),
        new BindingRule(BindingPointKind.Switch, BindingPointKind.Switch, typeof(SwitchToSwitchAction)),
        new BindingRule(BindingPointKind.Switch, BindingPointKind.Value, typeof(SwitchToValueAction)),
        new BindingRule(BindingPointKind.Value, ParameterValueType.Any, BindingPointKind.Value, ParameterValueType.Index, typeof(CommandToCommandBinding)),
        new BindingRule(BindingPointKind.Value, ParameterValueType.Any, BindingPointKind.Value, ParameterValueType.ProgramNumber, typeof(CommandToCommandBinding)),
        new BindingRule(BindingPointKind.Value, ParameterValueType.Any, BindingPointKind.Value, ParameterValueType.BankedProgramNumber, typeof(CommandToCommandBinding)),
        new BindingRule(BindingPointKind.Value, BindingPointKind.Value, typeof(RangeMapping)),
        new BindingRule(BindingPointKind.Value, BindingPointKind.Value, typeof(RelativeValueEncoder)),
        new BindingRule(BindingPointKind.Value, BindingPointKind.Value, typeof(ValueConditionToValue)),
        new BindingRule(BindingPointKind.Value, BindingPointKind.Command, typeof(ValueToCommandItem)),
        new BindingRule(BindingPointKind.Value, BindingPointKind.Switch, typeof(SettingsPanel)),

        new BindingRule(BindingPointKind.Any, BindingPointKind.Object, typeof(CommandToCommandBinding)),
        new BindingRule(BindingPointKind.Any, BindingPointKind.Any, typeof(ExpressionTrigger)),
    };

    static Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();
    static Dictionary<Type, DualNameAttribute> _attributesByType = new Dictionary<Type, DualNameAttribute>();

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so first names must be unique across the assembly
    /// and a type may carry only one DualName attribute; otherwise type initialisation fails.
    /// </summary>
    static BindingPointBase()
    {
        var asm = typeof(BindingPointBase).Assembly;
        foreach (var t in asm.GetTypes())
        {
            foreach (var a in t.GetCustomAttributes<DualNameAttribute>())
            {
                _typesByName.Add(a.GetFirst(), t);
                _attributesByType.Add(t, a);
            }
        }
    }

    // Get type for name
    public static Type GetTypeByName(string name)
    {
        // A null name is answered here because TryGetValue throws on a null key; an unregistered
        // name also gives null.
        if (name == null)
            return null;

        Type type;
        if (_typesByName.TryGetValue(name, out type))
            return type;

        return null;
    }

    // Get name for type
    public static string GetNameByType(Type type)
    {
        if (type == null)
            return null;

        DualNameAttribute attribute;
        if (_attributesByType.TryGetValue(type, out attribute))
            return attribute.GetFirst();

        return null;
    }

    // Get display name for name
    public static string GetDisplayName(string name)
    {
        return GetDisplayName(GetTypeByName(name));
    }

    // Get display name for type
    public static string GetDisplayName(Type type)
    {
        DualNameAttribute attribute;
        if (type != null && _attributesByType.TryGetValue(type, out attribute))
        {
            return attribute.GetSecond();
        }
        // A null or unregistered type falls back to the translation of "Unknown".
        return Localizer.Translate("Unknown", null);
    }
    #endregion
}

/// <summary>
/// Passes what the source sends on to the target unchanged: commands to commands, index and
/// program values to values, and anything to an object target.
/// </summary>
[DualName("commandToCommand", "Command to Command")]
internal sealed class CommandToCommandBinding : BindingPointBase
{
    /// <summary>
    /// Nothing to set, so nothing to describe.
    /// </summary>
    public override string GetName()
    {
        return null;
    }

    /// <summary>
    /// The reverse of a pass-through is a pass-through.
    /// </summary>
    public override IPluginSlot GetParent()
    {
        return new CommandToCommandBinding();
    }

    /// <summary>
    /// The current value is the target's.
    /// </summary>
    public override double GetVolume()
    {
        // Without a target the value is 0.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    /// <summary>
    /// Forwards directly to the target instead of writing to the control, so SetVolume counts the
    /// value as emitted.
    /// </summary>
    protected override void EmitDoubleCore(bool enabled, double value)
    {
        EmitDouble(enabled, value);
    }

    /// <summary>
    /// Forwarding through Emit marks the value as emitted, so SetValue does not report it as
    /// dropped.
    /// </summary>
    protected override void EmitObjectCore(bool enabled, object value)
    {
        Emit(enabled, value);
    }
}
