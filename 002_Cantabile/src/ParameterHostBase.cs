/*
 * Exposes a plugin host's controls to a binding system as named points: switches, values, commands
 * and text objects, each built by a method tagged with an Action attribute. SetTarget installs the
 * host. It moves the shared change event's links from the old host's signals to the new host's,
 * then fires the change event and the target-changed event. While attached, each point binding
 * listens on the shared change event and republishes its getter's value when the event fires.
 * Parameter bindings also subscribe to the host's parameter-change notifier and re-subscribe when
 * the target changes. Binding names that parse as a parameter number resolve to a per-parameter
 * binding, and GetChildren lists those parameters when the node is expanded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Bindings;
using Topten.JsonKit;

/// <summary>
/// Most bindings reach the host through RequireTarget, so they throw until SetTarget has supplied a
/// non-null host.
/// </summary>
internal abstract class ParameterHostBase : PrefixedLookupProvider
{
    public ParameterHostBase(string pluginId, string friendlyName) : base(pluginId, friendlyName)
    {
        // A null id is accepted and passed to the base class. An id containing '.' throws before
        // the gain binding is created.
        if (pluginId != null && pluginId.Contains('.'))
            throw new InvalidOperationException();

        // The gain binding gets a delegate rather than a buffer, so it reads Target lazily through
        // GetAudioBuffer and sees null until a target is set.
        _gainBinding = new GainLevelBinding(GetAudioBuffer);
    }

    // The plugin host the bindings refer to
    protected PluginHost Target;
    /// <summary>
    /// Gates the per-parameter entries in GetChildren. Changing it raises no event, so callers must
    /// re-enumerate to see the effect.
    /// </summary>
    private bool _expanded;
    private readonly GainLevelBinding _gainBinding;
    /// <summary>
    /// Shared refresh event. Every attached PointBinding adds its OnChanged handler here, and
    /// SetTarget links it to the target's icon, randomize and morph-position signals, so any of
    /// those firing refreshes all point bindings.
    /// </summary>
    private PrioritizedEvent _changed = new PrioritizedEvent();
    /// <summary>
    /// Fired after a new target is installed. The index and id parameter bindings hook Rebind here
    /// so their notifier subscription follows the host.
    /// </summary>
    private PrioritizedEvent _targetChanged = new PrioritizedEvent();

    // Set the host these bindings are bound to
    protected void SetTarget(PluginHost target)
    {
        // Setting the same host again, including null to null, returns early. No events fire and
        // no signal is linked twice.
        if (ReferenceEquals(Target, target))
            return;

        // Unbind from current target
        if (Target != null)
        {
            // Unlinking must happen before Target is overwritten, or the old host's signals would
            // keep triggering refreshes through _changed.
            _changed.Unlink(Target.GetIcon());
            _changed.Unlink(Target.RandomizeSignal);
            _changed.Unlink(Target.MorphPositionSignal);
        }

        // Set target
        Target = target;
        // These run after the assignment because GetAudioBuffer and the source both read the
        // Target field.
        UpdateGainBinding();
        SetSource(Target);

        // Rebind to new target
        if (Target != null)
        {
            _changed.Link(Target.GetIcon());
            _changed.Link(Target.RandomizeSignal);
            _changed.Link(Target.MorphPositionSignal);
        }

        // _changed fires first so point bindings publish values from the new host. _targetChanged
        // then lets parameter bindings move their notifier subscription. With a null target, point
        // getters hit RequireTarget and throw.
        _changed.Invoke();
        _targetChanged.Invoke();
    }

    protected bool GetExpanded()
    {
        return _expanded;
    }

    protected void SetExpanded(bool expanded)
    {
        _expanded = expanded;
    }

    internal GainLevelBinding GetSubscriptions()
    {
        return _gainBinding;
    }

    private void UpdateGainBinding()
    {
        GetSubscriptions().UpdateTarget();
    }

    /// <summary>
    /// Throws ConfigurationException2 when no host is set. The index and id parameter bindings
    /// catch this and treat it as a missing parameter; the point binding delegates do not catch it.
    /// </summary>
    private PluginHost RequireTarget()
    {
        if (Target == null)
            throw new ConfigurationException2();
        return Target;
    }

    private IAudioBuffer GetAudioBuffer()
    {
        // Yields null when there is no target or the host returns none.
        return Target?.GetOwnerBinding();
    }

    [Action("solo", "Solo")]
    private BindingHandle CreateSoloBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        // Switch setters turn the continuous input into on/off with ValueBinding.IsAboveHalf, and
        // the getter reports 1 or 0 so a controller reads back a normalized value.
        binding.ValueSetter = value => RequireTarget().SetSelected(ValueBinding.IsAboveHalf(value));
        binding.ValueGetter = () => RequireTarget().IsSelected() ? 1 : 0;
        return binding;
    }

    [Action("soloExclusive", "Solo Exclusive")]
    private IBindingTarget CreateSoloExclusiveBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        binding.ValueSetter = value => RequireTarget().GetDocument().SetSoloExclusive(RequireTarget(), ValueBinding.IsAboveHalf(value));
        binding.ValueGetter = () => RequireTarget().IsSelected() ? 1 : 0;
        return binding;
    }

    [Action("soloControl", "Solo Control")]
    private BindingHandle CreateSoloControlBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        binding.ValueSetter = value => RequireTarget().SetSoloControlOn(ValueBinding.IsAboveHalf(value));
        binding.ValueGetter = () => RequireTarget().IsEnabled() ? 1 : 0;
        return binding;
    }

    [Action("gain", "Gain")]
    private BindingHandle CreateGainBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        // The gain point is tagged GainLevel and has no RangeProvider, unlike the float points
        // below. The incoming double is narrowed to float.
        binding.SetParameterKind(ParameterValueType.GainLevel);
        binding.ValueSetter = value => RequireTarget().SetGain((float)value);
        binding.ValueGetter = () => RequireTarget().GetGain();
        return binding;
    }

    [Action("sendBalance", "Send Balance")]
    private BindingHandle CreateSendBalanceBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Float);
        // RangeProvider declares the expected 0..1 span. The setter passes the value through as
        // float without clamping it here.
        binding.RangeProvider = () => new Range2(0.0, 1.0);
        binding.ValueSetter = value => RequireTarget().SetSendBalance((float)value);
        binding.ValueGetter = () => RequireTarget().GetSendBalance();
        return binding;
    }

    [Action("wetDry", "Wet/Dry")]
    private BindingHandle CreateWetDryBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Float);
        binding.RangeProvider = () => new Range2(0.0, 1.0);
        binding.ValueSetter = value => RequireTarget().SetMinGain((float)value);
        binding.ValueGetter = () => RequireTarget().GetMinGain();
        return binding;
    }

    [Action("pan", "Pan")]
    private BindingHandle CreatePanBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Float);
        // Pan and fade declare a bipolar -1..1 span; the other float points use 0..1.
        binding.RangeProvider = () => new Range2(-1.0, 1.0);
        binding.ValueSetter = value => RequireTarget().SetMaxGain((float)value);
        binding.ValueGetter = () => RequireTarget().GetMaxGain();
        return binding;
    }

    [Action("fade", "Fade")]
    private BindingHandle CreateFadeBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Float);
        binding.RangeProvider = () => new Range2(-1.0, 1.0);
        binding.ValueSetter = value => RequireTarget().SetDefaultGain((float)value);
        binding.ValueGetter = () => RequireTarget().GetDefaultGain2();
        return binding;
    }

    [Action("morphPosition", "Morph Position")]
    private BindingHandle CreateMorphPositionBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Float);
        binding.RangeProvider = () => new Range2(0, 1.0);
        binding.ValueSetter = value => RequireTarget().SetMorphPosition((float)value);
        binding.ValueGetter = () => RequireTarget().GetMorphPosition();
        return binding;
    }

    [Action("randomizeAmount", "Randomize Limit")]
    private BindingHandle CreateRandomizeAmountBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Float);
        binding.RangeProvider = () => new Range2(0.0, 1.0);
        binding.ValueSetter = value => RequireTarget().SetRandomizeAmount((float)value);
        binding.ValueGetter = () => RequireTarget().GetRandomizeAmount();
        return binding;
    }

    [Action("randomizeConstrain", "Constrained Randomization")]
    private BindingHandle CreateRandomizeConstrainBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        binding.ValueSetter = value => RequireTarget().SetRandomizeConstrained(ValueBinding.IsAboveHalf(value));
        binding.ValueGetter = () => RequireTarget().IsRandomizeConstrained() ? 1 : 0;
        return binding;
    }

    [Action("randomize", "Randomize")]
    private IBindingTarget CreateRandomizeBinding()
    {
        var binding = new PointBinding(this);
        // Command points ignore the incoming value: each set triggers one randomize. No getter is
        // assigned, so OnChanged publishes nothing for them.
        binding.SetPointKind(BindingPointKind.Command);
        binding.ValueSetter = _ => RequireTarget().Randomize();
        return binding;
    }

    // Additional preset selection triggers
    [Action("nextPreset", "Next Preset")]
    private IBindingTarget CreateNextPresetBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Command);
        // Next and previous differ only in the offset, +1 or -1. What happens at either end of the
        // list is left to OffsetProgram.
        binding.ValueSetter = _ => RequireTarget().OffsetProgram(1);
        return binding;
    }

    [Action("previousPreset", "Previous Preset")]
    private IBindingTarget CreatePreviousPresetBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Command);
        binding.ValueSetter = _ => RequireTarget().OffsetProgram(-1);
        return binding;
    }

    [Action("selectSpecificPreset", "Select Specific Preset")]
    private IBindingTarget CreateSelectSpecificPresetBinding()
    {
        // Selects a fixed, user-configured preset index stored on the binding itself. See
        // PresetSelectBinding.
        return new PresetSelectBinding(this);
    }

    [Action("selectedPresetScaled", "Selected Preset Scaled")]
    private BindingHandle CreateSelectedPresetScaledBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Float);
        binding.RangeProvider = () => new Range2(0, 1);
        binding.ValueGetter = () =>
        {
            IIndexedList p = RequireTarget();
            return p != null ? ValueBinding.ComputeFraction(p.GetItemCount(), p.GetCurrentIndex()) : 0;
        };
        binding.ValueSetter = (value) =>
        {
            IIndexedList p = RequireTarget();
            if (p != null)
                p.SetCurrentIndex((int)((p.GetCurrentIndex() - 1) * value + 0.49));
        };
        return binding;
    }

    [Action("selectedPresetIndex", "Selected Preset Index")]
    private BindingHandle CreateSelectedPresetIndexBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        // Tagged BankedProgramNumber so editors can show the value as a program number rather than
        // a plain float.
        binding.SetParameterKind(ParameterValueType.BankedProgramNumber);
        binding.ValueGetter = () =>
        {
            IIndexedList p = RequireTarget();
            return p != null ? p.GetItemCount() : 0;
        };
        binding.ValueSetter = (value) =>
        {
            IIndexedList p = RequireTarget();
            if (p != null)
                p.SetCurrentIndex((int)value);
        };
        return binding;
    }

    // Additional triggers common to all plugin types...
    [Action("showGuiEditor", "Show GUI Editor")]
    private BindingHandle CreateShowGuiEditorBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        binding.ValueSetter = v => RequireTarget().SetGuiEditorOpen(ValueBinding.IsAboveHalf(v));
        binding.ValueGetter = () => RequireTarget().HasGuiEditor() ? 1 : 0;
        return binding;
    }

    [Action("showParametersEditor", "Show Parameters Editor")]
    private BindingHandle CreateShowParametersEditorBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        binding.ValueSetter = v => RequireTarget().SetParameterEditorOpen(ValueBinding.IsAboveHalf(v));
        binding.ValueGetter = () => RequireTarget().HasParameterEditor() ? 1 : 0;
        return binding;
    }

    // Shared mapping features
    [Action("learnKeyRange", "Learn Key Range")]
    private IBindingTarget CreateLearnKeyRangeBinding()
    {
        // Route commands act on the route chosen by the binding's RouteNumber. applyAction
        // receives that route and the incoming value.
        var binding = new RouteBinding(this);
        binding.SetPointKind(BindingPointKind.Command);
        binding.applyAction = (route, value) => RouteConfig.InstanceAdded(route);
        return binding;
    }

    [Action("clearKeyRange", "Clear Key Range")]
    private IBindingTarget CreateClearKeyRangeBinding()
    {
        var binding = new RouteBinding(this);
        binding.SetPointKind(BindingPointKind.Command);
        binding.applyAction = (route, value) =>
        {
            // Resets the key range to the full 0..127 span of MIDI note numbers.
            route.KeyRangeMin = 0;
            route.KeyRangeMax = 127;
        };
        return binding;
    }

    [Action("learnTranspose", "Learn Transpose")]
    private IBindingTarget CreateLearnTransposeBinding()
    {
        var binding = new RouteBinding(this);
        binding.SetPointKind(BindingPointKind.Command);
        binding.applyAction = (route, value) => RouteConfig.InstanceRemoved(route);
        return binding;
    }

    [Action("clearTranspose", "Clear Transpose")]
    private IBindingTarget CreateClearTransposeBinding()
    {
        var binding = new RouteBinding(this);
        binding.SetPointKind(BindingPointKind.Command);
        binding.applyAction = (route, value) =>
        {
            // Clearing sets the route's transpose back to zero.
            route.Transpose = 0;
        };
        return binding;
    }

    [Action("selectedPresetName", "Selected Preset Name")]
    private IBindingSource CreateSelectedPresetNameBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Object);
        binding.ObjectGetter = () => RequireTarget().GetPluginInstance()?.GetLastErrorMessage() ?? string.Empty;
        return binding;
    }

    [Action("running", "Running")]
    private BindingHandle CreateRunningBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        // On selects Running. Off returns to Running in the Suspended and Unloaded switches below
        // as well; for example, value 0.2 on the Unloaded point sets Running.
        binding.ValueSetter = value => RequireTarget().SetRunMode(ValueBinding.IsAboveHalf(value) ? RunMode.Running : RunMode.Suspended);
        binding.ValueGetter = () => RequireTarget().GetCurrentRunMode() == RunMode.Running ? 1 : 0;
        return binding;
    }

    [Action("suspended", "Suspended")]
    private BindingHandle CreateSuspendedBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        binding.ValueSetter = value => RequireTarget().SetRunMode(ValueBinding.IsAboveHalf(value) ? RunMode.Suspended : RunMode.Running);
        binding.ValueGetter = () => RequireTarget().GetCurrentRunMode() == RunMode.Suspended ? 1 : 0;
        return binding;
    }

    [Action("unloaded", "Unloaded")]
    private BindingHandle CreateUnloadedBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        binding.ValueSetter = value => RequireTarget().SetRunMode(ValueBinding.IsAboveHalf(value) ? RunMode.Unloaded : RunMode.Running);
        binding.ValueGetter = () => RequireTarget().GetCurrentRunMode() == RunMode.Unloaded ? 1 : 0;
        return binding;
    }

    [Action("runMode", "Run Mode")]
    private IBindingSource CreateRunModeBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        binding.RangeProvider = () => new Range2(0, 2);
        // Read-only: no setter is assigned. It reports the run mode cast to int, with a declared
        // span of 0..2.
        binding.ValueGetter = () => (int)RequireTarget().GetCurrentRunMode();
        return binding;
    }

    [Action("bypass", "Bypassed")]
    private BindingHandle CreateBypassBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Switch);
        binding.ValueSetter = value => RequireTarget().SetAudioBypass(ValueBinding.IsAboveHalf(value));
        binding.ValueGetter = () => RequireTarget().IsAudioBypassed() ? 1 : 0;
        return binding;
    }

    [Action("audioLevel", "Audio Level", ShowInMenu = false)]
    private IBindingSource CreateAudioLevelBinding()
    {
        // Delegates to the shared gain binding instead of building a PointBinding, and ShowInMenu
        // = false keeps it out of menus.
        return GetSubscriptions().CreateControl();
    }

    [Action("name", "Name")]
    private IBindingSource CreateNameBinding()
    {
        var binding = new PointBinding(this);
        // Object points publish through ObjectGetter and PublishObjectIfChanged rather than a
        // numeric getter.
        binding.SetPointKind(BindingPointKind.Object);
        binding.ObjectGetter = () => RequireTarget().GetName();
        return binding;
    }

    [Action("notes", "Comments")]
    private IBindingSource CreateNotesBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Object);
        binding.ObjectGetter = () => RequireTarget().GetUserNotes();
        return binding;
    }

    [Action("color", "Color")]
    private BindingHandle CreateColorBinding()
    {
        var binding = new PointBinding(this);
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        binding.RangeProvider = () => new Range2(0, 14);
        // Reads the color enum as its integer value.
        binding.ValueGetter = () => (int)RequireTarget().Color;
        binding.ValueSetter = (v) =>
        {
            // The setter ignores out-of-range input and truncates fractions through the int cast;
            // for example, 3.7 becomes color 3.
            if (v >= 0 && v <= 15)
                RequireTarget().Color = (BasicColor)(int)v;
        };
        return binding;
    }

    // Indexed parameter assessors
    [Action("parameterByIndex", "Parameter By Index")]
    private BindingHandle CreateParameterByIndexBinding()
    {
        // By-index resolves a position in the plugin instance's parameter list. By-id looks a
        // parameter up with FindParameter.
        return new ParameterByIndexBinding(this);
    }

    [Action("parameterById", "Parameter By Id")]
    private BindingHandle CreateParameterByIdBinding()
    {
        return new ParameterByIdBinding(this);
    }

    [Action("select", "Select")]
    private IBindingTarget CreateSelectBinding()
    {
        // Built from a plain BindingPoint, not PointBinding, so it never subscribes to _changed.
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Command);
        // Invokes SourceRegistered with the current Target, which may be null if no host is bound;
        // nothing happens when there are no subscribers.
        binding.ValueSetter = value => SourceRegistered?.Invoke(Target);
        return binding;
    }

    public override IEnumerable<ResourceEntry> GetChildren()
    {
        // With the feature flag off, nothing is yielded, not even the base children.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.ParameterBindings))
            yield break;

        foreach (var entry in base.GetChildren())
            yield return entry;

        // Base entries come first. Per-parameter entries follow only when expanded and a plugin
        // instance exists.
        if (!GetExpanded())
            yield break;

        var instance = Target?.GetPluginInstance();
        if (instance == null)
            yield break;

        // The iterator runs lazily, so parameters are read from the instance while the caller
        // enumerates, and the count is re-checked on each pass.
        for (int i = 0; i < instance.GetParameterCount(); i++)
        {
            var parameter = instance.GetParameterAt(i);
            yield return new ResourceEntry
            {
                name = string.Format(StringDecoder.GetString(1410047055), parameter.RowIndex()),
                path = string.Format(StringDecoder.GetString(1410046516), parameter.RowIndex(), parameter.GetText()),
                data = ItemKind.Parameter,
            };
        }
    }

    private int? ParseParameterIndex(string bindingName)
    {
        if (bindingName == null)
            return null;
        int index;
        // A name matches only if it starts with the decoded prefix and the characters from index 5
        // onward parse as an int. Anything else returns null and lookup falls through to the base
        // provider.
        if (bindingName.StartsWith(StringDecoder.GetString(1410047131)) && int.TryParse(bindingName.Substring(5), out index))
            return index;
        return null;
    }

    public override IBindingSource FindBinding(string bindingName)
    {
        int? index = ParseParameterIndex(bindingName);
        // The binding captures the Target present at lookup time. NamedParameterBinding stores
        // that host and never subscribes to _targetChanged, so it keeps pointing there after a
        // later SetTarget.
        if (index.HasValue)
            return new NamedParameterBinding(Target, index.Value);
        return base.FindBinding(bindingName);
    }

    public override IBindingTarget FindTarget(string bindingName)
    {
        int? index = ParseParameterIndex(bindingName);
        if (index.HasValue)
            return new NamedParameterBinding(Target, index.Value);
        return base.FindTarget(bindingName);
    }

    /// <summary>
    /// Attaching adds OnChanged to the owner's _changed at the given priority, and RaiseReset
    /// removes it, so only attached bindings refresh.
    /// </summary>
    private class PointBinding : BindingPoint
    {
        protected ParameterHostBase owner;

        public PointBinding(ParameterHostBase owner)
        {
            this.owner = owner;
        }

        public override void RaiseIndexChanged(int priority)
        {
            owner._changed.AddAction(OnChanged, priority);
        }

        public override void RaiseReset()
        {
            owner._changed.RemoveAction(OnChanged);
        }

        private void OnChanged()
        {
            // Only the getters actually assigned are republished. A command point with neither
            // does nothing on refresh.
            if (ValueGetter != null)
                PublishIfChanged();
            if (ObjectGetter != null)
                PublishObjectIfChanged();
        }
    }

    private sealed class RouteBinding : PointBinding, IValueLookup, INameHolder
    {
        private int _routeNumber;
        public Action<RouteConfig, double> applyAction;

        public RouteBinding(ParameterHostBase owner) : base(owner)
        {
        }

        [Json("routeNumber")]
        [SourceLine("MIDI Route", 593, Scope = ParameterEditorKind.Popup)]
        public int RouteNumber
        {
            get => _routeNumber;
            // NotifyChanged runs after the field is stored, so listeners see the new route number.
            set { _routeNumber = value; NotifyChanged(); }
        }

        string INameHolder.GetName()
        {
            // The label shows the route 1-based: RouteNumber 0 displays as 1.
            return $"{StringDecoder.GetString(1410066117)}{_routeNumber + 1}";
        }

        public override void SetValue(double value)
        {
            var route = FindRoute();
            if (route != null)
                applyAction(route, value);
        }

        /// <summary>
        /// Picks the RouteNumber-th RouteConfig from the host's routes. For example, with 2 routes
        /// and RouteNumber 3 it returns null, so SetValue does nothing. A disabled route is skipped
        /// the same way. With no target, RequireTarget throws here uncaught.
        /// </summary>
        private RouteConfig FindRoute()
        {
            var host = owner.RequireTarget();
            if (host == null)
                return null;
            var routes = host.GetRoutes().OfType<RouteConfig>().ToList();
            if (RouteNumber < 0 || RouteNumber >= routes.Count)
                return null;
            var route = routes[RouteNumber];
            if (!route.IsEnabled())
                return null;
            return route;
        }

        public object LookupValue(string key)
        {
            // Only one key is supported. Any other key throws NotSupportedException.
            if (key == StringDecoder.GetString(1410066662))
                return new RouteNumberOptions(this);
            throw new NotSupportedException();
        }

        internal sealed class RouteNumberOptions : IKeyedItems
        {
            private RouteBinding _binding;

            public RouteNumberOptions(RouteBinding binding)
            {
                _binding = binding;
            }

            public object GetRouteNumber()
            {
                return _binding.RouteNumber;
            }

            public void SetRouteNumber(object value)
            {
                // The unboxing cast requires a boxed int. Any other type throws
                // InvalidCastException.
                _binding.RouteNumber = (int)value;
            }

            public string GetItemKey(object item)
            {
                return string.Format(Localizer.Translate(StringDecoder.GetString(1410047064), null), (int)item + 1);
            }

            public IEnumerable<object> GetItems()
            {
                // Offers route numbers 0 to 3, which GetItemKey shows as 1 to 4.
                return Enumerable.Range(0, 4).Select(x => (object)x);
            }
        }
    }

    /// <summary>
    /// Shared logic for single-parameter bindings. Subclasses say which parameter to read, which
    /// host to watch and how to recognize change notifications for it.
    /// </summary>
    private abstract class ParameterBindingBase : BindingPoint
    {
        private PluginHost _host;
        private int _priority;
        private bool _attached;

        protected abstract ValueCell GetParameterValue();
        protected abstract PluginHost GetTargetInstance();
        protected abstract bool MatchesValue(ValueCell parameter);

        public ParameterBindingBase()
        {
            SetPointKind(BindingPointKind.Value);
            SetParameterKind(ParameterValueType.Float);
        }

        public override double GetValue()
        {
            // A missing parameter reads as 0.
            return GetParameterValue()?.GetDouble() ?? 0;
        }

        public override void SetValue(double value)
        {
            var parameter = GetParameterValue();
            // When the parameter can't be found, the set is dropped silently.
            if (parameter != null)
            {
                parameter.SetDouble(value);
                parameter.GetDouble();
                parameter.GetNameOfRow();
                parameter.Reset();
            }
        }

        public override Range2 GetRange()
        {
            // Every parameter binding reports a fixed 0..1 span.
            return new Range2(0, 1);
        }

        public override void RaiseIndexChanged(int priority)
        {
            // The host and priority are remembered so RaiseReset removes the handler from the same
            // host it was added to, and Rebind can re-attach with the same priority.
            _attached = true;
            _host = GetTargetInstance();
            _priority = priority;
            if (_host != null)
                _host.ParameterChangeNotifier.AddHandler(OnParameterChanged, priority);
            base.RaiseIndexChanged(priority);
        }

        public override void RaiseReset()
        {
            _attached = false;
            if (_host != null)
                _host.ParameterChangeNotifier.RemoveHandler(OnParameterChanged);
            base.RaiseReset();
        }

        private void OnParameterChanged(ValueCell parameter)
        {
            // Change notifications for other parameters are filtered out by the subclass's
            // MatchesValue.
            if (MatchesValue(parameter))
                PublishValue(parameter.GetDouble());
        }

        /// <summary>
        /// Does nothing unless attached. Otherwise it detaches, attaches again and publishes the
        /// current value. For example, when the target moves from host A to host B, the handler
        /// leaves A's notifier and joins B's.
        /// </summary>
        protected void Rebind()
        {
            if (_attached)
            {
                RaiseReset();
                RaiseIndexChanged(_priority);
                PublishValue(GetValue());
            }
        }
    }

    private sealed class ParameterByIndexBinding : ParameterBindingBase, IValueLookup
    {
        private int _arrayIndex;
        private ParameterHostBase _owner;

        public ParameterByIndexBinding(ParameterHostBase owner)
        {
            SetPointKind(BindingPointKind.Value);
            SetParameterKind(ParameterValueType.Float);
            _owner = owner;
        }

        protected override ValueCell GetParameterValue()
        {
            try
            {
                // When no target is set, RequireTarget throws rather than returning null, and the
                // catch below turns that into a missing parameter.
                if (_owner.RequireTarget() == null)
                    return null;
                if (_owner.RequireTarget().GetPluginInstance() == null)
                    return null;
                // Out-of-range positions give null. With 8 parameters, index 8 or -1 reads as 0
                // and ignores sets.
                if (_arrayIndex < 0 || _arrayIndex >= _owner.RequireTarget().GetPluginInstance().GetParameterCount())
                    return null;
                return _owner.RequireTarget().GetPluginInstance().GetParameterAt(_arrayIndex);
            }
            catch (ConfigurationException2)
            {
                return null;
            }
        }

        protected override PluginHost GetTargetInstance()
        {
            try
            {
                // A missing target becomes null, so attaching skips the notifier subscription
                // instead of throwing.
                return _owner.RequireTarget();
            }
            catch (ConfigurationException2)
            {
                return null;
            }
        }

        protected override bool MatchesValue(ValueCell parameter)
        {
            // Notifications are matched by ColumnIndex against the stored index.
            return parameter.ColumnIndex() == _arrayIndex;
        }

        public object LookupValue(string key)
        {
            if (key == StringDecoder.GetString(1410047104))
                return new IndexDescriptor();
            throw new NotSupportedException();
        }

        public override void RaiseIndexChanged(int priority)
        {
            // Rebind is hooked at priority 0 before the base attaches. Rebind calls these
            // overrides, so it removes and re-adds itself during each target change.
            _owner._targetChanged.AddAction(Rebind, 0);
            base.RaiseIndexChanged(priority);
        }

        public override void RaiseReset()
        {
            _owner._targetChanged.RemoveAction(Rebind);
            base.RaiseReset();
        }

        [Json("parameterIndex")]
        [SourceLine("Parameter", 929, Scope = ParameterEditorKind.IndexOrProgramNumber)]
        public int ParameterIndex
        {
            get => _arrayIndex;
            // Changing the index does not rebind. The subscription stays on the same host, and
            // MatchesValue and GetParameterValue pick up the new index on their next call.
            set { _arrayIndex = value; NotifyChanged(); }
        }

        /// <summary>
        /// Describes the parameterIndex setting to the editor as an Index value. GetRoute is not
        /// supported.
        /// </summary>
        internal sealed class IndexDescriptor : IAudioHost
        {
            public ParameterValueType GetValueType()
            {
                return ParameterValueType.Index;
            }

            public Range2 GetRoute()
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// Created by FindBinding and FindTarget with its host fixed at construction. With a null host
    /// it reads 0, ignores sets and adds no subscription.
    /// </summary>
    private sealed class NamedParameterBinding : ParameterBindingBase
    {
        private PluginHost _host;
        private int _parameterId;

        public NamedParameterBinding(PluginHost host, int parameterId)
        {
            SetPointKind(BindingPointKind.Value);
            SetParameterKind(ParameterValueType.Float);
            _host = host;
            _parameterId = parameterId;
        }

        protected override ValueCell GetParameterValue()
        {
            return _host?.GetPluginInstance()?.FindParameter(_parameterId);
        }

        protected override PluginHost GetTargetInstance()
        {
            return _host;
        }

        protected override bool MatchesValue(ValueCell parameter)
        {
            // Notifications are matched by RowIndex against the stored id.
            return parameter.RowIndex() == _parameterId;
        }
    }

    /// <summary>
    /// Like the by-index binding, but it finds the parameter with FindParameter and matches
    /// notifications by RowIndex. It follows target changes through Rebind on _targetChanged.
    /// </summary>
    private sealed class ParameterByIdBinding : ParameterBindingBase, IValueLookup
    {
        private int _parameterId;
        private ParameterHostBase _owner;

        public ParameterByIdBinding(ParameterHostBase owner)
        {
            SetPointKind(BindingPointKind.Value);
            SetParameterKind(ParameterValueType.Float);
            _owner = owner;
        }

        protected override ValueCell GetParameterValue()
        {
            try
            {
                return _owner.RequireTarget()?.GetPluginInstance()?.FindParameter(_parameterId);
            }
            catch (ConfigurationException2)
            {
                return null;
            }
        }

        protected override PluginHost GetTargetInstance()
        {
            try
            {
                return _owner.RequireTarget();
            }
            catch (ConfigurationException2)
            {
                return null;
            }
        }

        protected override bool MatchesValue(ValueCell parameter)
        {
            return parameter.RowIndex() == _parameterId;
        }

        public object LookupValue(string key)
        {
            // Describes the parameterId setting to the editor as an Integer value.
            if (key == StringDecoder.GetString(1410047090))
                return new IntegerDescriptor();
            throw new NotSupportedException();
        }

        public override void RaiseIndexChanged(int priority)
        {
            _owner._targetChanged.AddAction(Rebind, 0);
            base.RaiseIndexChanged(priority);
        }

        public override void RaiseReset()
        {
            _owner._targetChanged.RemoveAction(Rebind);
            base.RaiseReset();
        }

        [Json("parameterId")]
        [SourceLine("Parameter", 837, Scope = ParameterEditorKind.IndexOrProgramNumber)]
        public int ParameterIndex
        {
            get => _parameterId;
            // As with the index binding, changing the id takes effect on the next read or
            // notification without rebinding.
            set { _parameterId = value; NotifyChanged(); }
        }

        internal sealed class IntegerDescriptor : IAudioHost
        {
            public ParameterValueType GetValueType()
            {
                return ParameterValueType.Integer;
            }

            public Range2 GetRoute()
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// A command that, when triggered, selects the preset number stored in Preset. The incoming
    /// value is ignored.
    /// </summary>
    private sealed class PresetSelectBinding : PointBinding, IValueLookup, INameHolder
    {
        private int _presetIndex;

        public PresetSelectBinding(ParameterHostBase owner) : base(owner)
        {
            SetPointKind(BindingPointKind.Command);
        }

        [Json("preset")]
        [SourceLine("Preset", 509, Scope = ParameterEditorKind.IndexOrProgramNumber)]
        public int Preset
        {
            get => _presetIndex;
            set { _presetIndex = value; NotifyChanged(); }
        }

        string INameHolder.GetName()
        {
            // The label adds OneBasedValueFormatter.DisplayOffset to the stored index.
            return $"{StringDecoder.GetString(1410066117)}{Preset + OneBasedValueFormatter.DisplayOffset}";
        }

        object IValueLookup.LookupValue(string key)
        {
            if (key == StringDecoder.GetString(1410070235))
                return new PresetOptions(this);
            throw new NotSupportedException();
        }

        public override void SetValue(double value)
        {
            var instance = owner.RequireTarget()?.GetPluginInstance();
            // With no instance or a width below 1 nothing happens. RequireTarget itself still
            // throws when no host is set.
            if (instance == null || instance.GetEditorWidth() < 1)
                return;

            // Presets outside 0..width-1 are ignored. With a width of 4, Preset 4 does nothing.
            if (Preset >= 0 && Preset < instance.GetEditorWidth())
                instance.SetCurrentProgram(Preset);
        }

        internal sealed class PresetOptions : ChoiceItemBase, IAudioHost
        {
            private PresetSelectBinding _binding;

            public PresetOptions(PresetSelectBinding binding)
            {
                _binding = binding;
            }

            public override object GetSelectedValue()
            {
                return _binding.Preset;
            }

            public void SetPreset(object value)
            {
                // The unboxing cast requires a boxed int; NotifyChanged then runs through the
                // Preset setter.
                _binding.Preset = (int)value;
            }

            public override IEnumerable<(object, string)> GetChoices()
            {
                // Because this iterator runs lazily, a missing target makes RequireTarget throw
                // when enumeration starts, not when GetChoices is called.
                var instance = _binding.owner.RequireTarget()?.GetPluginInstance();
                if (instance == null)
                    yield break;

                for (int i = 0; i < instance.GetEditorWidth(); i++)
                {
                    // Yields one choice per index from 0 to GetEditorWidth()-1, labelled with the
                    // offset number and GetChannelLayout(i).
                    yield return (i, string.Format(StringDecoder.GetString(1410071865), i + OneBasedValueFormatter.DisplayOffset, instance.GetChannelLayout(i)));
                }
            }

            ParameterValueType IAudioHost.GetValueType()
            {
                return ParameterValueType.Index;
            }

            Range2 IAudioHost.GetRoute()
            {
                throw new NotSupportedException();
            }
        }
    }
}
