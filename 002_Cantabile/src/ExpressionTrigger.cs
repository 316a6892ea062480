/*
 * Binding point that evaluates a result expression and an optional condition for each incoming
 * value, and uses the Fire mode to decide whether to emit the result. Evaluate puts the input, the
 * previous input and a volume getter into the variable store, then runs both evaluators through
 * the resolver. EmitObjectCore compares against the input, result and condition it kept from the
 * last call. SetValueCore primes that state without emitting. Double input takes the same object
 * path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Topten.JsonKit;

[DualName("expression", "Expression")]
internal sealed class ExpressionTrigger : BindingPointBase, IValueLookup
{
    private ExpressionEvaluator _resultEvaluator;
    private ExpressionEvaluator _conditionEvaluator;
    private DebugLog _variables;
    private CompositeResolver _resolver;
    /// <summary>
    /// State from the previous evaluation, read by the change-based and transition-based fire
    /// modes.
    /// </summary>
    private object _lastInput;
    private object _lastResult;
    private bool _lastCondition;
    private string _expression;
    private string _condition;
    private ExpressionTrigger.FireCondition _fire = ExpressionTrigger.FireCondition.IfConditionTrue;

    public ExpressionTrigger()
    {
    }

    protected override void OnConnected()
    {
        base.OnConnected();
    }

    protected override void EmitDoubleCore(bool enabled, double value)
    {
        // The double is boxed and sent down the object path, so double and object input share the
        // same change-tracking state.
        this.EmitObjectCore(enabled, value);
    }

    private (object, bool) Evaluate(object input, object lastInput)
    {
        this._variables.SetVariable(StringDecoder.GetString(1410064721), input);
        this._variables.SetVariable(StringDecoder.GetString(1410064733), lastInput);
        // The third variable is stored as a delegate, not a value. It yields null when there is no
        // sink or the sink's target cannot be read.
        this._variables.SetVariable(StringDecoder.GetString(1410070561),
            new Func<object>(() =>
            {
                if (this.GetSink() == null)
                {
                    return null;
                }

                if (!this.GetSink().GetTarget().CanRead())
                {
                    return null;
                }

                return this.GetSink().GetTarget().GetVolume();
            }));
        try
        {
            bool condition = false;
            object result;
            object resultValue = null;
            // With no condition evaluator the condition counts as true, so under IfConditionTrue
            // such a trigger fires for every input.
            if (this._conditionEvaluator != null)
            {
                result = this._conditionEvaluator.Evaluate(this._resolver);
                // A non-bool condition result is converted to double and counts as true when
                // non-zero: 1 is true, 0 is false. If the conversion fails, a status message is
                // set and the condition stays false. For a TargetInvocationException the inner
                // exception's message is shown.
                if (result is bool)
                {
                    bool b = (bool)result;
                    condition = b;
                }
                else
                {
                    try
                    {
                        condition = (Convert.ToDouble(result) != 0.0);
                    }
                    catch (TargetInvocationException ex)
                    {
                        this.GetSink()?.SetStatus(true,
                            string.Format(StringDecoder.GetString(1410064753), ex.InnerException.Message));
                    }
                    catch (Exception ex)
                    {
                        this.GetSink()?.SetStatus(true,
                            string.Format(StringDecoder.GetString(1410064753), ex.Message));
                    }
                }
            }
            else
            {
                condition = true;
            }

            // If the result fails, it reports with its own message and the result stays null. The
            // condition already computed is still returned.
            if (this._resultEvaluator != null)
            {
                try
                {
                    resultValue = this._resultEvaluator.Evaluate(this._resolver);
                }
                catch (TargetInvocationException ex)
                {
                    this.GetSink()?.SetStatus(true,
                        string.Format(StringDecoder.GetString(1410064795), ex.InnerException.Message));
                }
                catch (Exception ex)
                {
                    this.GetSink()?.SetStatus(true,
                        string.Format(StringDecoder.GetString(1410064795), ex.Message));
                }
            }

            return (resultValue, condition);
        }
        catch (Exception)
        {
            return (null, false);
        }
    }

    protected override void EmitObjectCore(bool enabled, object input)
    {
        // Nothing is evaluated or emitted until a resolver exists.
        if (this._resolver == null)
        {
            return;
        }

        var (value, condition) = this.Evaluate(input, this._lastInput);
        bool shouldFire = false;
        switch (this._fire)
        {
            case ExpressionTrigger.FireCondition.Always:
                shouldFire = true;
                break;
            // Comparisons that throw count as a change, so values that cannot be compared always
            // fire.
            case ExpressionTrigger.FireCondition.WhenResultChanges:
                try
                {
                    shouldFire = ((int)DynamicOperators.Compare(value, this._lastResult) != 0);
                    break;
                }
                catch
                {
                    shouldFire = true;
                    break;
                }
            case ExpressionTrigger.FireCondition.WhenInputChanges:
                try
                {
                    shouldFire = ((int)DynamicOperators.Compare(input, this._lastInput) != 0);
                    break;
                }
                catch
                {
                    shouldFire = true;
                    break;
                }
            case ExpressionTrigger.FireCondition.IfConditionTrue:
                shouldFire = condition;
                break;
            case ExpressionTrigger.FireCondition.WhenConditionBecomesTrue:
                // Fires only on a false-to-true step: the last condition was false and this one is
                // true.
                shouldFire = (!this._lastCondition & condition);
                break;
            case ExpressionTrigger.FireCondition.WhenConditionChanges:
                shouldFire = (this._lastCondition != condition);
                break;
        }

        // The state is updated whether or not the trigger fires, so change modes compare with the
        // last input seen, not the last value emitted.
        this._lastCondition = condition;
        this._lastResult = value;
        this._lastInput = input;
        if (shouldFire)
        {
            this.Emit(enabled, value);
        }
    }

    protected override void StartCore()
    {
        base.StartCore();
    }

    protected override void StopCore()
    {
        base.StopCore();
    }

    protected override void SetValueCore(object value)
    {
        // The value is passed as both current and previous input. The stored state then starts
        // from this value, so the next change-based check compares against it.
        var (result, condition) = this.Evaluate(value, value);
        this._lastCondition = condition;
        this._lastResult = result;
        this._lastInput = value;
        base.SetValueCore(value);
    }

    object IValueLookup.LookupValue(string key)
    {
        // Only one key is answered. Any other key throws NotSupportedException.
        if (key == StringDecoder.GetString(1410064845))
        {
            return new ExpressionTrigger.FireConditionProvider(this);
        }

        throw new NotSupportedException();
    }

    [JsonAttribute("value")]
    [SourceLine("Result", 270, Scope = ParameterEditorKind.ExpressionString)]
    public string Expression
    {
        get { return this._expression; }
        set
        {
            this._expression = value;
            this.Complete();
        }
    }

    [JsonAttribute("condition")]
    [SourceLine("Condition", 283, Scope = ParameterEditorKind.ExpressionString)]
    public string Condition
    {
        get { return this._condition; }
        set
        {
            this._condition = value;
            this.Complete();
        }
    }

    [JsonAttribute("fire")]
    [SourceLine("Fire", 296, Scope = ParameterEditorKind.Popup)]
    public ExpressionTrigger.FireCondition Fire
    {
        get { return this._fire; }
        set
        {
            this._fire = value;
            this.Complete();
        }
    }

    [SpecialName]
    public override bool IsOpen()
    {
        return false;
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
        // Falls back to 0 when GetPreset returns null.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    [SpecialName]
    public override string GetName()
    {
        // Each non-empty part is formatted with its own template. The separator is added only when
        // both parts are present, and the result is empty when neither is set.
        string text = string.Empty;
        if (!string.IsNullOrEmpty(this._expression))
        {
            text += string.Format(StringDecoder.GetString(1410064858), this._expression);
        }

        if (!string.IsNullOrEmpty(this._condition))
        {
            if (text.Length > 0)
            {
                text += StringDecoder.GetString(1410068699);
            }

            text += string.Format(StringDecoder.GetString(1410064878), this._condition);
        }

        return text;
    }

    public static string GetFireConditionName(ExpressionTrigger.FireCondition condition)
    {
        string result;
        // Each mode maps to a translated label. Values outside the enum get the default label.
        switch (condition)
        {
            case ExpressionTrigger.FireCondition.Always:
                result = Localizer.Translate(StringDecoder.GetString(1410064892), null);
                break;
            case ExpressionTrigger.FireCondition.WhenResultChanges:
                result = Localizer.Translate(StringDecoder.GetString(1410064399), null);
                break;
            case ExpressionTrigger.FireCondition.WhenInputChanges:
                result = Localizer.Translate(StringDecoder.GetString(1410064421), null);
                break;
            case ExpressionTrigger.FireCondition.IfConditionTrue:
                result = Localizer.Translate(StringDecoder.GetString(1410064444), null);
                break;
            case ExpressionTrigger.FireCondition.WhenConditionBecomesTrue:
                result = Localizer.Translate(StringDecoder.GetString(1410064468), null);
                break;
            case ExpressionTrigger.FireCondition.WhenConditionChanges:
                result = Localizer.Translate(StringDecoder.GetString(1410064506), null);
                break;
            default:
                result = Localizer.Translate(StringDecoder.GetString(1410071859), null);
                break;
        }

        return result;
    }

    public enum FireCondition
    {
        Always,
        WhenResultChanges,
        WhenInputChanges,
        IfConditionTrue,
        WhenConditionBecomesTrue,
        WhenConditionChanges
    }

    private sealed class FireConditionProvider : IKeyedItems
    {
        private ExpressionTrigger _owner;

        public FireConditionProvider(ExpressionTrigger owner)
        {
            this._owner = owner;
        }

        /// <summary>
        /// The items are listed in this order, not enum order: WhenInputChanges comes before
        /// WhenResultChanges.
        /// </summary>
        System.Collections.Generic.IEnumerable<object> IKeyedItems.GetItems()
        {
            yield return ExpressionTrigger.FireCondition.Always;
            yield return ExpressionTrigger.FireCondition.WhenInputChanges;
            yield return ExpressionTrigger.FireCondition.WhenResultChanges;
            yield return ExpressionTrigger.FireCondition.IfConditionTrue;
            yield return ExpressionTrigger.FireCondition.WhenConditionBecomesTrue;
            yield return ExpressionTrigger.FireCondition.WhenConditionChanges;
            yield break;
        }

        string IKeyedItems.GetItemKey(object value)
        {
            // The key is the translated mode name, so keys follow the current translation.
            return ExpressionTrigger.GetFireConditionName((ExpressionTrigger.FireCondition)value);
        }
    }
}
