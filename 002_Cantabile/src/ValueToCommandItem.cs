/*
 * A condition item that copies its comparison and its switch-mode settings into a config and
 * pushes that config to a native FileHandle, which also serves as its handle. OnConnected copies
 * the condition's operators and operands, then calls SetValue. During JSON loading a guard skips
 * OnConnected, and OnJsonLoaded runs it once after all properties are read. The Mode and delay
 * properties write into the config, and DisplayProperty and LookupValue decide which of them the
 * editor shows and how.
 */
using Cantabile.Core;
using Topten.JsonKit;

[DualName("valueToCommand", "Value to Command")]
internal sealed class ValueToCommandItem : ComparisonConditionBase, ISwitchModeHolder, IJsonLoading, IJsonLoaded
{
    /// <summary>
    /// True between OnJsonLoading and OnJsonLoaded; while it is set, OnConnected returns at once.
    /// </summary>
    private bool __guard__;

    FileHandle.FileConfig button;
    FileHandle _cmdSwitch;

    public ValueToCommandItem()
    {
        // The handle is built from the config's initial state, and later changes reach it through
        // SetValue in OnConnected.
        _cmdSwitch = new FileHandle(button);
    }

    protected override void OnConnected()
    {
        // The early return also skips base.OnConnected during loading.
        if (__guard__) return;
        // With no first comparison yet, the mode defaults to IfTrue so a newly chosen comparison
        // fires when true.
        if (GetCondition().FirstOperator == ComparisonOperator.None)
        {
            button.mode = SwitchToCommandMode.IfTrue;
        }

        button.firstOperator = GetCondition().FirstOperator;
        button.firstOperand = GetCondition().FirstOperand;
        button.secondOperator = GetCondition().SecondOperator;
        button.secondOperand = GetCondition().SecondOperand;

        // Pushes the updated settings into the native handle after every field has been copied, so
        // it never sees them half-filled.
        _cmdSwitch.SetValue(button);

        base.OnConnected();
    }

    protected override NativeValueControl CreateHandle()
    {
        return _cmdSwitch;
    }

    public override bool DisplayProperty(string name)
    {
        if (name == nameof(Mode))
        {
            // Mode is offered only once a first comparison operator is set.
            return button.firstOperator != ComparisonOperator.None;
        }
        // Repeat delays are only editable for the two repeat modes, and only once a comparison
        // is set.
        if (name == nameof(RepeatTimeA) || name == nameof(RepeatTimeB))
        {
            if (button.firstOperator != ComparisonOperator.None)
            {
                return Mode == SwitchToCommandMode.RepeatWhileFalse || Mode == SwitchToCommandMode.RepeatWhileTrue;
            }
            return false;
        }
        return base.DisplayProperty(name);
    }

    public override object LookupValue(string name)
    {
        // Mode gets a provider bound to this item, and both delays get the integer range of 10 to
        // 60000.
        if (name == nameof(Mode))
            return new SwitchToCommandSettings.SwitchModeProvider(this);

        if (name == nameof(RepeatTimeA) || name == nameof(RepeatTimeB))
            return new DelayValueRange();

        return base.LookupValue(name);
    }

    void IJsonLoading.OnJsonLoading(IJsonReader reader)
    {
        __guard__ = true;
    }

    void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
    {
        // The guard is cleared first so that the OnConnected call below is not skipped.
        __guard__ = false;
        OnConnected();
    }

    [Json("mode")]
    [SourceLine("Invoke", 105, Scope = ParameterEditorKind.Popup)]
    public SwitchToCommandMode Mode
    {
        get { return button.mode; }
        set { button.mode = value; Complete(); }
    }

    [Json("repeatTimeA")]
    [SourceLine("Initial Delay (ms)", 117, Scope = ParameterEditorKind.Numeric)]
    public double RepeatTimeA
    {
        get { return button.delay1; }
        // The value is truncated to an int, so 250.9 becomes 250.
        set { button.delay1 = (int)value; Complete(); }
    }

    [Json("repeatTimeB")]
    [SourceLine("Repeat Delay (ms)", 129, Scope = ParameterEditorKind.Numeric)]
    public double RepeatTimeB
    {
        get { return button.delay2; }
        set { button.delay2 = (int)value; Complete(); }
    }

    public override string GetName()
    {
        // Without a comparison the name is a fixed translated text; otherwise it is the mode
        // description, then the display text, joined by two decoded strings.
        if (GetCondition().FirstOperator == ComparisonOperator.None)
            return Localizer.Translate(StringDecoder.GetString(1410064892), null);

        return string.Concat(
            CommandHandle.GetModeDescription(Mode),
            StringDecoder.GetString(1410057319),
            GetDisplayText(),
            StringDecoder.GetString(1410061852));
    }

    /// <summary>
    /// A comparison cannot be run backwards, so there is no reverse mapping.
    /// </summary>
    public override IPluginSlot GetParent()
    {
        return null;
    }

    /// <summary>
    /// The current value is the target's.
    /// </summary>
    public override double GetVolume()
    {
        // A missing preset yields 0.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    /// <summary>
    /// Reports integer values from 10 to 60000, which serve as the limits in the delay editors.
    /// </summary>
    private sealed class DelayValueRange : IAudioHost
    {
        public DelayValueRange()
        {
        }

        ParameterValueType IAudioHost.GetValueType()
        {
            return ParameterValueType.Integer;
        }

        Range2 IAudioHost.GetRoute()
        {
            return new Range2(10, 60000);
        }
    }
}
