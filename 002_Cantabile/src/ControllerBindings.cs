/*
 * Exposes controller-bar buttons, layouts and picker menus as named binding points that other
 * bindings can read, write or trigger. Each Create method builds one point: button points are
 * ButtonControl instances configured with getter/setter lambdas and OnAttach/OnDetach hooks, and
 * the rest are plain BindingPoint, LayoutSelector or LayoutControl objects. A ButtonControl
 * resolves its button by name through the main window's controller bar and re-resolves it whenever
 * the bar or the name changes. It hooks the button's notifier only between RaiseIndexChanged and
 * RaiseReset. Getters fall back to defaults when no button matches, while setters throw.
 */
using System;
using System.Collections.Generic;
using Cantabile;
using Cantabile.Bindings;
using Topten.JsonKit;

internal sealed class ControllerBindings : ValueBinding
{
    /// <summary>
    /// Registers this group under the key "controllerBar" with a translated display title.
    /// </summary>
    public ControllerBindings()
        : base("controllerBar", Localizer.Translate("controllerBarTitle", null))
    {
    }

    [ActionAttribute("color", "Button Color")]
    BindingHandle CreateColorBinding()
    {
        // Value point with an integer parameter. The getter returns BasicColor.Default as an int
        // when no button has the configured name.
        var binding = new ButtonControl();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        binding.RangeProvider = () => new Range2(0, 14);
        binding.ValueGetter = () => (int)(binding.FindBinding()?.Color ?? BasicColor.Default);
        // Values outside 0 to 15 are ignored rather than thrown. In range, the double is truncated
        // to int and cast to BasicColor.
        binding.ValueSetter = color =>
        {
            if (color < 0 || color > 15)
                return;

            binding.RequireBinding().Color = (BasicColor)((int)color);
        };
        // Republishes only when the color notifier fires and the getter result differs from the
        // last published value.
        binding.OnAttach = (button, priority) => button.colorNotifier.AddAction(binding.PublishIfChanged, priority);
        binding.OnDetach = button => button.colorNotifier.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("tipText", "Button Tip")]
    BindingHandle CreateTipTextBinding()
    {
        var binding = new ButtonControl();
        binding.SetPointKind(BindingPointKind.Object);
        // Object point: a missing button reads as an empty string, and a null written object is
        // stored as an empty string rather than null.
        binding.ObjectGetter = () => binding.FindBinding()?.TipText ?? string.Empty;
        binding.ObjectSetter = o => binding.RequireBinding().TipText = o == null ? string.Empty : o.ToString();
        // The tip text is republished on the button's color notifier.
        binding.OnAttach = (button, priority) => button.colorNotifier.AddAction(binding.PublishObjectIfChanged, priority);
        binding.OnDetach = button => button.colorNotifier.RemoveAction(binding.PublishObjectIfChanged);
        return binding;
    }

    [ActionAttribute("captionText", "Button Caption")]
    BindingHandle CreateCaptionTextBinding()
    {
        var binding = new ButtonControl();
        binding.SetPointKind(BindingPointKind.Object);
        binding.ObjectGetter = () => binding.FindBinding()?.CaptionText ?? string.Empty;
        binding.ObjectSetter = o => binding.RequireBinding().CaptionText = o == null ? string.Empty : o.ToString();
        // The caption is republished on the button's color notifier.
        binding.OnAttach = (button, priority) => button.colorNotifier.AddAction(binding.PublishObjectIfChanged, priority);
        binding.OnDetach = button => button.colorNotifier.RemoveAction(binding.PublishObjectIfChanged);
        return binding;
    }

    [ActionAttribute("pressed", "On Pressed")]
    IBindingSource CreatePressedSource()
    {
        // Command source that publishes once on each firing of the button's ClickedNotifier. It
        // has no getter, so a button swap publishes nothing.
        var binding = new ButtonControl();
        binding.SetPointKind(BindingPointKind.Command);
        binding.OnAttach = (button, priority) => button.ClickedNotifier.AddAction(binding.PublishOne, priority);
        binding.OnDetach = button => button.ClickedNotifier.RemoveAction(binding.PublishOne);
        return binding;
    }

    [ActionAttribute("released", "On Released")]
    IBindingSource CreateReleasedSource()
    {
        // Same shape as the pressed source, but driven by ReleasedNotifier.
        var binding = new ButtonControl();
        binding.SetPointKind(BindingPointKind.Command);
        binding.OnAttach = (button, priority) => button.ReleasedNotifier.AddAction(binding.PublishOne, priority);
        binding.OnDetach = button => button.ReleasedNotifier.RemoveAction(binding.PublishOne);
        return binding;
    }

    [ActionAttribute("clicked", "On Clicked")]
    IBindingSource CreateClickedSource()
    {
        // Same shape as the pressed source, but driven by CommandNotifier.
        var binding = new ButtonControl();
        binding.SetPointKind(BindingPointKind.Command);
        binding.OnAttach = (button, priority) => button.CommandNotifier.AddAction(binding.PublishOne, priority);
        binding.OnDetach = button => button.CommandNotifier.RemoveAction(binding.PublishOne);
        return binding;
    }

    [ActionAttribute("value", "Value")]
    BindingHandle CreateValueBinding()
    {
        var binding = new ButtonControl();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        // Reads as 0 when no button matches. Writing with no matching button throws via
        // RequireBinding.
        binding.ValueGetter = () => binding.FindBinding()?.GetSlotIndex() ?? 0;
        // Value is a slot index; the true argument sends it as MIDI.
        binding.ValueSetter = value => binding.RequireBinding().SetControlValue((int)value, true);
        binding.OnAttach = (button, priority) => button.valueNotifier.AddAction(binding.PublishIfChanged, priority);
        binding.OnDetach = button => button.valueNotifier.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("click", "Click")]
    IBindingTarget CreateClickTarget()
    {
        var binding = new ButtonControl();
        binding.SetPointKind(BindingPointKind.Command);
        // The incoming velocity is ignored; any trigger performs one click on the resolved button.
        binding.ValueSetter = velocity => binding.RequireBinding().HandleClick();
        return binding;
    }

    [ActionAttribute("layout", "Layout")]
    BindingHandle CreateLayoutBinding()
    {
        return new LayoutControl();
    }

    [ActionAttribute("loadLayout", "Load Layout")]
    IBindingTarget CreateLoadLayoutTarget()
    {
        return new LayoutSelector();
    }

    [ActionAttribute("showSongPicker", "Show Song Picker")]
    IBindingTarget CreateShowSongPickerTarget()
    {
        // Plain BindingPoint with no button name: the trigger goes straight to the controller bar,
        // and the velocity is ignored.
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Command);
        // Calls the controller bar's marker menu.
        binding.ValueSetter = velocity => MainWindow2.Instance.ControllerBar.ShowMarkerMenu();
        return binding;
    }

    [ActionAttribute("showStatePicker", "Show State Picker")]
    IBindingTarget CreateShowStatePickerTarget()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Command);
        // Calls the controller bar's track menu.
        binding.ValueSetter = velocity => MainWindow2.Instance.ControllerBar.ShowTrackMenu();
        return binding;
    }

    [ActionAttribute("showTransposePicker", "Show Transpose Picker")]
    IBindingTarget CreateShowTransposePickerTarget()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Command);
        binding.ValueSetter = velocity => MainWindow2.Instance.ControllerBar.ShowTransposeMenu();
        return binding;
    }

    /// <summary>
    /// Command target that switches the controller bar to a stored layout name when triggered. It
    /// exposes that name for editing through IValueLookup and for display through INameHolder.
    /// </summary>
    sealed class LayoutSelector : BindingPoint, IValueLookup, INameHolder
    {
        string _layoutName;

        public LayoutSelector()
        {
            SetPointKind(BindingPointKind.Command);
        }

        [Json("layoutName")]
        [SourceLine("Layout", 328, Scope = ParameterEditorKind.SpecialString)]
        public string LayoutName
        {
            get => _layoutName;
            set
            {
                // NotifyChanged runs only when the name actually changes, so assigning the same
                // value is silent.
                if (_layoutName != value)
                {
                    _layoutName = value;
                    NotifyChanged();
                }
            }
        }

        public override void SetValue(double velocity)
        {
            // Velocity is ignored. The current LayoutName, which may be null if never set, is
            // passed as-is to SwitchLayout.
            MainWindow2.Instance.ControllerBar.SwitchLayout(LayoutName);
        }

        object IValueLookup.LookupValue(string name)
        {
            // Only "layoutName" is supported; any other key throws.
            if (name == "layoutName")
                return new LayoutNameBinder(this);

            throw new NotImplementedException();
        }

        string INameHolder.GetName()
        {
            // With a null name, string concatenation yields "Load Layout " with a trailing space.
            return "Load Layout " + _layoutName;
        }

        /// <summary>
        /// Editor-facing adapter that reads and writes the owner's LayoutName. It offers the bar's
        /// current layout names as choices.
        /// </summary>
        internal sealed class LayoutNameBinder : IKeyValueStore
        {
            LayoutSelector _owner;

            public LayoutNameBinder(LayoutSelector owner)
            {
                _owner = owner;
            }

            public string GetKeyName()
            {
                return _owner.LayoutName;
            }

            public void SetKeyName(string value)
            {
                _owner.LayoutName = value;
            }

            public IEnumerable<(string, string)> GetEntries()
            {
                // Each layout name is both the stored key and the displayed text.
                foreach (var layoutName in MainWindow2.Instance.ControllerBar.GetLayoutNames())
                {
                    yield return (layoutName, layoutName);
                }
            }
        }
    }

    /// <summary>
    /// Binding point tied to one controller-bar custom button chosen by name. _subscribed is true
    /// only between RaiseIndexChanged and RaiseReset, and _controllerButton holds the button
    /// currently hooked through OnAttach, or null.
    /// </summary>
    sealed class ButtonControl : BindingPoint, IValueLookup
    {
        bool _subscribed;
        string _buttonName;
        /// <summary>
        /// Priority captured in RaiseIndexChanged and reused when a later name or bar change
        /// re-attaches to a new button.
        /// </summary>
        int _priority;
        public Action<ControllerBarView.CustomButton, int> OnAttach;
        public Action<ControllerBarView.CustomButton> OnDetach;
        ControllerBarView.CustomButton _controllerButton;

        [Json("buttonName")]
        [SourceLine("Button", 24, Scope = ParameterEditorKind.SpecialString)]
        public string buttonName
        {
            get => _buttonName;
            set
            {
                if (_buttonName != value)
                {
                    _buttonName = value;
                    // Renaming re-resolves the button immediately, but only while subscribed.
                    // Before that, the name is just stored.
                    _UpdateController();
                }
            }
        }

        public ControllerBarView.CustomButton RequireBinding()
        {
            // Used by setters: an unresolvable name becomes a ConfigurationException2 instead of a
            // null dereference.
            var controller = FindBinding();
            if (controller == null)
                throw new ConfigurationException2();
            return controller;
        }

        public ControllerBarView.CustomButton FindBinding() => MainWindow2.Instance.ControllerBar.FindButtonByBinding(buttonName);

        void _OnControlValueChanged()
        {
            // Each kind is published only if its getter was configured, so command-only points
            // publish nothing here.
            if (ValueGetter != null)
            {
                PublishIfChanged();
            }
            if (ObjectGetter != null)
            {
                PublishObjectIfChanged();
            }
        }

        void _SubscribeController(ControllerBarView.CustomButton controller)
        {
            // A null button leaves _controllerButton null, which the caller's prior unsubscribe
            // already ensured.
            if (controller == null)
                return;

            _controllerButton = controller;
            OnAttach?.Invoke(_controllerButton, _priority);
        }

        void _UnsubscribeController()
        {
            if (_controllerButton != null)
            {
                OnDetach?.Invoke(_controllerButton);
                _controllerButton = null;
            }
        }

        void _UpdateController()
        {
            // Ignored before RaiseIndexChanged and after RaiseReset, so renaming an inactive point
            // does not hook any notifier.
            if (!_subscribed)
                return;

            // Find the button
            var button = MainWindow2.Instance.ControllerBar.FindButtonByBinding(buttonName);

            // If it's different to the current button, unhook it, hook the new one and fire changed events
            if (button != _controllerButton)
            {
                // Unhook
                _UnsubscribeController();

                // Update 
                _SubscribeController(button);

                // Value and text have now changed
                _OnControlValueChanged();
            }
        }

        public override void RaiseIndexChanged(int priority)
        {
            // The flag is set before subscribing so that _UpdateController, fired by the bar's
            // ChangeNotifier, is live from this point on.
            _subscribed = true;
            _priority = priority;

            // Find and subscribe to the button
            MainWindow2.Instance.ControllerBar.ChangeNotifier.AddAction(_UpdateController, priority);
            // The initial attach does not publish; only later button swaps call
            // _OnControlValueChanged.
            _SubscribeController(MainWindow2.Instance.ControllerBar.FindButtonByBinding(buttonName));

            base.RaiseIndexChanged(priority);
        }

        public override void RaiseReset()
        {
            // Unsubscribe
            _subscribed = false;
            _UnsubscribeController();
            MainWindow2.Instance.ControllerBar.ChangeNotifier.RemoveAction(_UpdateController);

            base.RaiseReset();
        }

        object IValueLookup.LookupValue(string name)
        {
            // Only "buttonName" is supported; any other key throws.
            if (name == "buttonName")
                return new ButtonNameBinder(this);

            throw new NotImplementedException();
        }

        /// <summary>
        /// Editor adapter over the owner's buttonName. Writing goes through the property setter, so
        /// a live point re-resolves its button.
        /// </summary>
        internal sealed class ButtonNameBinder : IKeyValueStore
        {
            ButtonControl _owner;

            public ButtonNameBinder(ButtonControl owner)
            {
                _owner = owner;
            }

            public string GetKeyName()
            {
                return _owner.buttonName;
            }

            public void SetKeyName(string value)
            {
                _owner.buttonName = value;
            }

            public IEnumerable<(string, string)> GetEntries()
            {
                foreach (var c in MainWindow2.Instance.ControllerBar.GetCustomButtons())
                {
                    // Buttons with a null, empty or whitespace binding name are not offered, since
                    // FindButtonByBinding could not resolve them by name.
                    if (!string.IsNullOrWhiteSpace(c.BindingName))
                        yield return (c.BindingName, c.BindingName);
                }
            }
        }
    }

    /// <summary>
    /// Object point whose value is the controller bar's current layout name. Writing a value
    /// switches to the layout with that name.
    /// </summary>
    sealed class LayoutControl : BindingPoint
    {
        public LayoutControl()
        {
            SetPointKind(BindingPointKind.Object);
        }

        public override object GetObjectValue() => MainWindow2.Instance.ControllerBar.GetCurrentLayoutName();

        public override void SetObjectValue(object value)
        {
            // Any exception from converting the value or switching the layout is caught and
            // discarded, so a failed write leaves the current layout in place.
            try
            {
                MainWindow2.Instance.ControllerBar.SwitchLayout(value.ToString());
            }
            catch
            {
            }
        }
    }
}
