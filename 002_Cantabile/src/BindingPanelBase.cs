/*
 * Exposes a rack's MIDI ports and a few rack-level controls as named binding sources and targets.
 * SetHost follows the current host document and moves the gain-changed and button-pressed event
 * links from the old AudioMidiRack to the new one. Gain points and the nested popup-button binding
 * subscribe to those two shared events with a priority. GetChildren lists ports under prefixed
 * names, and Translate, FindBinding and FindTarget parse the same prefixes back into ports,
 * passing anything else to the base class. When the host is not an AudioMidiRack, the
 * rack-specific paths are skipped and GetRack throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cantabile.Bindings;
using Topten.JsonKit;

internal abstract class BindingPanelBase : RackStateBinder
{
    /// <summary>
    /// Relays the current rack's GainChanged event to the priority-ordered actions registered by
    /// ExternalGain points. Those registrations sit on this object rather than on the rack, so they
    /// survive a change of host.
    /// </summary>
    PrioritizedEvent _gainChanged = new PrioritizedEvent();
    /// <summary>
    /// Holds the current rack's ButtonPressed event as a child and dispatches button indexes to
    /// PopupButtonBinding handlers. Those handlers are registered for publishing with the binding's
    /// priority, and for popup selection with priority 0.
    /// </summary>
    PriorityEvent<int> _buttonPressed = new PriorityEvent<int>();

    public BindingPanelBase(string name, string displayName) : base(name, displayName)
    {
    }

    protected override void SetHost(RackDocument document)
    {
        // Returning early for the same document avoids unlinking and relinking the same rack and
        // firing an extra gain change.
        if (ReferenceEquals(_host, document))
            return;

        // The old rack's events must be unlinked before the base swaps _host, because
        // afterwards only the new one can be reached.
        if (_host is AudioMidiRack oldRack)
        {
            _gainChanged.Unlink(oldRack.GainChanged);
            _buttonPressed.RemoveChild(oldRack.ButtonPressed);
        }

        base.SetHost(document);

        if (_host is AudioMidiRack newRack)
        {
            _gainChanged.Link(newRack.GainChanged);
            _buttonPressed.AddChild(newRack.ButtonPressed);
        }

        // Fires after every host change, so subscribed gain points re-read the value, now from the
        // new rack; this also happens when neither host is a rack.
        _gainChanged.Invoke();
    }

    AudioMidiRack GetRack()
    {
        if (_host is AudioMidiRack rack)
            return rack;
        // Gain and save handlers call this when they run, so they throw ConfigurationException2
        // only if invoked while the host is not an AudioMidiRack.
        throw new ConfigurationException2();
    }

    public override IEnumerable<ResourceEntry> GetChildren()
    {
        // With the RackBindings feature off, nothing is listed, not even the base class's
        // children.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.RackBindings))
            yield break;

        foreach (var child in base.GetChildren())
            yield return child;

        // Base children are yielded before this check, so a non-rack host still lists them.
        var rack = _host as AudioMidiRack;
        if (rack == null)
            yield break;

        // Each loop calls GetMidiPorts again. Input ports are listed under the same name prefix
        // that Translate, FindBinding and FindTarget test for.
        foreach (var port in rack.GetMidiPorts().Where(x => x.IsInput))
        {
            yield return new ResourceEntry
            {
                name = StringDecoder.GetString(1410070343) + port.Name,
                path = StringDecoder.GetString(1410047854) + port.Name,
                data = ItemKind.MidiInputPort,
            };
        }

        // Output ports use their own prefix, which the lookups strip as nine characters.
        foreach (var port in rack.GetMidiPorts().Where(x => !x.IsInput))
        {
            yield return new ResourceEntry
            {
                name = StringDecoder.GetString(1410070352) + port.Name,
                path = StringDecoder.GetString(1410047870) + port.Name,
                data = ItemKind.MidiOutputPort,
            };
        }

        // The host setting only hides loopback entries from the list; FindTarget still resolves a
        // loopback name without checking it.
        if (!AppHost.GetInstance().GetShowLoopbackPorts())
            yield break;

        // Loopback entries come from input ports with EnableLoopback set, yet they are tagged
        // MidiOutputPort.
        foreach (var port in rack.GetMidiPorts().Where(x => x.IsInput && x.EnableLoopback))
        {
            yield return new ResourceEntry
            {
                name = StringDecoder.GetString(1410047885) + port.Name,
                path = StringDecoder.GetString(1410047904) + port.Name,
                data = ItemKind.MidiOutputPort,
            };
        }
    }

    public override string Translate(string name)
    {
        // Null or empty names are returned unchanged without reaching the base class.
        if (string.IsNullOrEmpty(name))
            return name;

        if (_host is AudioMidiRack rack)
        {
            // The text after the first 8 characters is resolved against the input ports only and
            // re-prefixed. Loopback names are not handled here and go to the base.
            if (name.StartsWith(StringDecoder.GetString(1410070343)))
                return StringDecoder.GetString(1410070343) + IndicatorDefinition.ResolveName(rack.GetMidiPorts().Where(x => x.IsInput), name.Substring(8));

            if (name.StartsWith(StringDecoder.GetString(1410070352)))
                return StringDecoder.GetString(1410070352) + IndicatorDefinition.ResolveName(rack.GetMidiPorts().Where(x => !x.IsInput), name.Substring(9));
        }

        return base.Translate(name);
    }

    public override string Format(string text)
    {
        // Only text starting with one fixed prefix goes through token replacement, using a
        // case-insensitive pattern that is compiled on every call.
        if (text.StartsWith(StringDecoder.GetString(1410072405)))
        {
            var regex = new Regex(StringDecoder.GetString(1410047945), RegexOptions.IgnoreCase);
            return regex.Replace(text, ReplaceToken);
        }
        return base.Format(text);
    }

    static string ReplaceToken(Match match)
    {
        // The comparisons below are exact and case-sensitive while the regex ignores case, so a
        // match differing in case from every listed token reaches the final return and is kept as
        // is.
        string value = match.Value;
        if (value == StringDecoder.GetString(1410047746))
            return StringDecoder.GetString(1410047787);
        if (value == StringDecoder.GetString(1410047753))
            return StringDecoder.GetString(1410047793);
        if (value == StringDecoder.GetString(1410047760))
            return StringDecoder.GetString(1410047807);
        if (value == StringDecoder.GetString(1410064721))
            return StringDecoder.GetString(1410047813);
        if (value == StringDecoder.GetString(1410057523))
            return StringDecoder.GetString(1410047824);
        if (value == StringDecoder.GetString(1410047775))
            return StringDecoder.GetString(1410047843);
        return match.Value;
    }

    public override IBindingSource FindBinding(string name)
    {
        // A null name returns null directly instead of being passed to the base.
        if (name == null)
            return null;

        if (_host is AudioMidiRack rack)
        {
            if (name.StartsWith(StringDecoder.GetString(1410070343)))
            {
                // Matches the exact name after the first 8 characters. If no input port has it,
                // the lookup falls through to base.FindBinding rather than returning null. The
                // returned lambda reads the port state on each call, so it yields null while the
                // port has no state.
                var port = rack.GetMidiPorts().FirstOrDefault(x => x.IsInput && x.Name == name.Substring(8));
                if (port != null)
                    return new MidiHookBinding(() => port.GetState()?.GetProcessorNode());
            }

            if (name.StartsWith(StringDecoder.GetString(1410070352)))
            {
                var port = rack.GetMidiPorts().FirstOrDefault(x => !x.IsInput && x.Name == name.Substring(9));
                if (port != null)
                    return new MidiHookBinding(() => port.GetState()?.GetProcessorNode());
            }
        }

        return base.FindBinding(name);
    }

    public override IBindingTarget FindTarget(string name)
    {
        if (name == null)
            return null;

        if (_host is AudioMidiRack rack)
        {
            if (name.StartsWith(StringDecoder.GetString(1410070343)))
            {
                // Targets fetch the port's input chain lazily on each call, and the output-port
                // case below builds the same kind of trigger.
                var port = rack.GetMidiPorts().FirstOrDefault(x => x.IsInput && x.Name == name.Substring(8));
                if (port != null)
                    return new MidiEventTrigger(null, () => port.GetState()?.GetInputChain());
            }

            if (name.StartsWith(StringDecoder.GetString(1410070352)))
            {
                var port = rack.GetMidiPorts().FirstOrDefault(x => !x.IsInput && x.Name == name.Substring(9));
                if (port != null)
                    return new MidiEventTrigger(null, () => port.GetState()?.GetInputChain());
            }

            if (name.StartsWith(StringDecoder.GetString(1410047885)))
            {
                // Loopback names take the input port after the first 14 characters.
                var port = rack.GetMidiPorts().FirstOrDefault(x => x.IsInput && x.Name == name.Substring(14));
                // A matching port whose loopback is off falls through to the base instead of
                // producing a target.
                if (port != null && port.EnableLoopback)
                    return new MidiEventTrigger(null, () => port.GetState()?.GetLoopbackChain());
            }
        }

        return base.FindTarget(name);
    }

    [ActionAttribute("externalGain", "Output Gain (outer)")]
    BindingHandle ExternalGain()
    {
        // Getter and setter resolve the rack when called, and the setter narrows the value to
        // float. Receiving a priority registers PublishIfChanged on _gainChanged, and reset
        // removes it, so gain changes and host switches both publish to this point.
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.GainLevel);
        point.ValueGetter = () => GetRack().GetGain();
        point.ValueSetter = (value) => GetRack().SetGain((float)value);
        point.IndexSetter = (priority) => _gainChanged.AddAction(point.PublishIfChanged, priority);
        point.ResetHandler = () => _gainChanged.RemoveAction(point.PublishIfChanged);
        return point;
    }

    [ActionAttribute("customButton", "On Custom Button")]
    IBindingSource CustomButton()
    {
        // Each call creates a separate binding over this panel's _buttonPressed event.
        return new PopupButtonBinding(this);
    }

    [ActionAttribute("save", "Save")]
    IBindingTarget Save()
    {
        // A command point: the received value is ignored and any trigger runs OnSave.
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Command);
        point.ValueSetter = OnSave;
        return point;
    }

    void OnSave(double value)
    {
        // Exceptions from the save are logged with the rack's display name instead of propagating
        // into binding dispatch.
        try
        {
            GetRack().SaveIfUnparented();
        }
        catch (Exception ex)
        {
            AppLogger.LogError(StringDecoder.GetString(1410047964) + GetRack().GetDisplayName(), ex);
        }
    }

    /// <summary>
    /// Command source that fires when the rack reports a press of one chosen custom button. While
    /// bound, OnButtonPressed publishes on a matching index. While a session subscriber is
    /// attached, OnButtonSelected records the pressed index as the choice and notifies that
    /// subscriber.
    /// </summary>
    private sealed class PopupButtonBinding : BindingPoint, IValueLookup, INameHolder, ISessionService, IBindingSource, IBindingPoint, IAudioHost
    {
        /// <summary>
        /// Zero-based index. The name and popup keys show it plus one, and the popup offers 0 to 2.
        /// </summary>
        int _button;
        /// <summary>
        /// Set only between Subscribe and Refresh3; OnButtonSelected invokes it without a null
        /// check, so selection handling depends on that pairing.
        /// </summary>
        Action _changed;
        BindingPanelBase _owner;

        public PopupButtonBinding(BindingPanelBase owner)
        {
            _owner = owner;
            SetPointKind(BindingPointKind.Command);
        }

        [Json("button")]
        [SourceLine("Button", 249, Scope = ParameterEditorKind.Popup)]
        public int Button
        {
            get
            {
                return _button;
            }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                _button = value;
                NotifyChanged();
            }
        }

        string INameHolder.GetName()
        {
            // For example, _button 0 shows as the prefix followed by 1.
            return StringDecoder.GetString(1410066117) + (_button + 1);
        }

        void OnButtonPressed(int index)
        {
            // For example, with _button 1 a press of index 1 publishes, and presses of 0 or 2 are
            // ignored.
            if (index == _button)
                PublishOne();
        }

        void OnButtonSelected(int index)
        {
            // Pressing index 2 in this mode sets _button to 2 directly, bypassing the Button
            // setter, so NotifyChanged does not run and only the session callback hears of it.
            _button = index;
            _changed();
        }

        public override void RaiseIndexChanged(int priority)
        {
            // Registered with the binding's own priority and removed again in RaiseReset.
            _owner._buttonPressed.AddHandler(OnButtonPressed, priority);
            base.RaiseIndexChanged(priority);
        }

        public override void RaiseReset()
        {
            _owner._buttonPressed.RemoveHandler(OnButtonPressed);
            base.RaiseReset();
        }

        object IValueLookup.LookupValue(string key)
        {
            // Only one key is supported; any other key throws NotImplementedException.
            if (key == StringDecoder.GetString(1410066565))
                return new PopupButtonOptions(this);
            throw new NotImplementedException();
        }

        void ISessionService.Subscribe(Action callback)
        {
            _changed = callback;
            // Selection uses priority 0, independent of the priority used for publishing.
            _owner._buttonPressed.AddHandler(OnButtonSelected, 0);
        }

        void ISessionService.Refresh3()
        {
            _changed = null;
            _owner._buttonPressed.RemoveHandler(OnButtonSelected);
        }

        internal sealed class PopupButtonOptions : IKeyedItems
        {
            PopupButtonBinding _binding;

            public PopupButtonOptions(PopupButtonBinding binding)
            {
                _binding = binding;
            }

            public object GetValue()
            {
                return _binding.Button;
            }

            public void SetValue(object value)
            {
                _binding.Button = (int)value;
            }

            public IEnumerable<object> GetItems()
            {
                // Offers three buttons, indexes 0 to 2.
                return Enumerable.Range(0, 3).Select(x => (object)x);
            }

            public string GetItemKey(object item)
            {
                // Keys are one-based: item 0 is formatted as 1 in the localized template.
                return string.Format(Localizer.Translate(StringDecoder.GetString(1410047930), null), (int)item + 1);
            }
        }
    }
}
