/*
 * Holds a set of named expressions loaded from JSON, plus tick definitions for UI scales. It
 * resolves the "input0~1" and "out0~1" definitions as the scaling curves used by ScaleMin and
 * ScaleMax. After loading, each definition is parsed and registered in a shared function table.
 * Each tick's expression is then evaluated against that table. GetHandle later compiles every
 * definition into a native curve, and is created on first use and cached. During compilation this
 * object serves as the resolver for names inside each expression.
 */
using System;
using System.Collections.Generic;
using Topten.JsonKit;

public sealed class UiScaleConfig : IJsonLoaded, Expression3.IFunctionResolver
{
    static UiScaleConfig FactoryDefault;

    [Json("definitions", KeepInstance = true)] public Dictionary<string, Expression3> Definitions = new Dictionary<string, Expression3>();

    [Json("uiKinds", KeepInstance = true)] public Dictionary<string, TickGroup> UiKinds = new Dictionary<string, TickGroup>();

    /// <summary>
    /// Shared scope for every definition and tick expression. Registering definitions here lets
    /// expressions call one another by name.
    /// </summary>
    Expression3.FunctionTable _animatorParams;
    Expression3 _unitInput;
    Expression3 _unitOutput;
    bool _debug;
    string _name;
    string _path;
    IntPtr _automationCurve = IntPtr.Zero;
    Expression3 _curveScalarBeignWritten;

    /// <summary>
    /// The factory default is never loaded from JSON. Its unit curves are the identity of one
    /// parameter (a signature needs a name: a number isn't one), and its Definitions stay empty.
    /// </summary>
    static UiScaleConfig()
    {
        FactoryDefault = new UiScaleConfig();
        FactoryDefault._unitInput = new Expression3("x");
        FactoryDefault._unitOutput = new Expression3("x");
        FactoryDefault._unitInput.ParseSignature("input(x)");
        FactoryDefault._unitOutput.ParseSignature("out(x)");
    }

    public UiScaleConfig()
    {
        var table = new Expression3.FunctionTable();
        table.SetBuiltIn(true);
        _animatorParams = table;
    }

    public static UiScaleConfig GetInstance()
    {
        return FactoryDefault;
    }

    void SetUp(Expression3 scalar)
    {
        scalar.scopes.Add(Expression3.GetStandardFunctions());
        scalar.scopes.Add(_animatorParams);
    }

    /// <summary>
    /// Definitions must all be registered before the ticks are evaluated, because tick scalars
    /// resolve their calls through _animatorParams. The dictionary key is the signature that names
    /// the function and its parameters.
    /// </summary>
    void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
    {
        foreach (var i in Definitions)
        {
            SetUp(i.Value);
            i.Value.ParseSignature(i.Key);
            _animatorParams.AddExpression(i.Value);
        }

        _unitInput = _animatorParams.TryGetFunction("input0~1",1).Owner;
        _unitOutput = _animatorParams.TryGetFunction("out0~1",1).Owner;

        foreach (var kind in UiKinds)
        {
            foreach (var tick in kind.Value.Ticks)
            {
                SetUp(tick.Scalar);
                tick.rawValue = tick.Scalar.Evaluate();
                // clampedValue is the raw value passed through ScaleMin, which first raises
                // negative inputs to 0.
                tick.clampedValue = ScaleMin(tick.rawValue);
            }
        }
    }

    public Expression3 GetMinScale()
    {
        return _unitInput;
    }

    public Expression3 GetMaxScale()
    {
        return _unitOutput;
    }

    public double ScaleMin(double input)
    {
        if (input<0)
            input = 0;
        return _unitInput.Evaluate(new double[] { input });
    }

    /// <summary>
    /// Clamps the input to 0..1 before evaluating. For example, 1.5 becomes 1 and -0.2 becomes 0.
    /// ScaleMin clamps only the lower bound.
    /// </summary>
    public double ScaleMax(double output)
    {
        if (output<0)
            output = 0;
        if (output > 1)
            output = 1;
        return _unitOutput.Evaluate(new double[] { output });
    }

    [Json("debug")]
    public bool Debug
    {
        get { return _debug; }
        set { _debug = value; }
    }

    [Json("name")]
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public string GetUnitLabel()
    {
        return _path;
    }

    public void SetUnitLabel(string value)
    {
        _path = value;
    }

    /// <summary>
    /// The curve is built once and cached. Later changes to Definitions do not reach an existing
    /// handle.
    /// </summary>
    public IntPtr GetHandle()
    {
        if (_automationCurve == IntPtr.Zero)
            _automationCurve = GetAutomationCurveWorker();
        return _automationCurve;
    }

    IntPtr GetAutomationCurveWorker()
    {
        IntPtr curve = NativeInterop.ExprCreateContext();

        // Define input0~1 so that it's always index 0
        _unitInput.SetSlot(0);

        // Define out0~1 so that it's always index 1
        _unitOutput.SetSlot(1);

        // Assign automation id's to all children, setting the base to 2
        int baseId = 2;
        // The unit curves are themselves entries in Definitions when loaded from JSON. Having just
        // received slots 0 and 1, they are skipped here. Other unslotted definitions get 2, 3 and
        // so on in dictionary order.
        foreach (var i in Definitions)
        {
            if (i.Value.GetSlot() < 0)
                i.Value.SetSlot(baseId++);
        }

        // Add definitions
        foreach (var i in Definitions)
        {
            // The field is set only for the duration of Compile, so that FindFunction can map
            // parameter names of this definition to their indexes.
            _curveScalarBeignWritten = i.Value;
            NativeInterop.ExprRegisterFunction(curve, i.Value.GetSlot(), i.Value.Compile(this));
            _curveScalarBeignWritten = null;
        }

        // Done
        return NativeInterop.ExprCreateCurve(curve);
    }

    /// <summary>
    /// Outside a compile it returns -1. During one it matches parameter names case-insensitively
    /// and returns the position, for example 0 for "x" in "f(x)". An unknown name throws
    /// KeyNotFoundException.
    /// </summary>
    int Expression3.IFunctionResolver.FindFunction(string name)
    {
        if (_curveScalarBeignWritten == null)
            return -1;

        // Find child constant
        for (int i = 0; i < _curveScalarBeignWritten.GetParameterCount(); i++)
        {
            if (string.Compare(_curveScalarBeignWritten.GetParameterName(i), name, true)==0)
                return i;
        }
        throw new KeyNotFoundException(name);
    }

    /// <summary>
    /// Matches a definition by name, ignoring case, and by exact parameter count, and returns its
    /// slot. It returns -1 when nothing matches.
    /// </summary>
    int Expression3.IFunctionResolver.FindFunctionByArity(string name, int defChildCount)
    {
        foreach (var i in Definitions)
        {
            if (string.Compare(i.Value.GetFunctionName() , name,true)==0 && i.Value.GetParameterCount() == defChildCount)
                return i.Value.GetSlot();
        }
        return -1;
    }

    public sealed class TickGroup
    {
        [Json("ticks", KeepInstance = true)]
        public List<TickEntry> Ticks = new List<TickEntry>();
    }

    public enum UITickKind
    {
        major,
        minor,
        hotStart,
        hotEnd,
        clipIndicator,
    }

    public sealed class TickEntry
    {
        /// <summary>
        /// Ticks snap unless the JSON sets "snap" to false.
        /// </summary>
        public TickEntry()
        {
            snap = true;
        }
        [Json("scalar")]
        public Expression3 Scalar;

        public double rawValue;
        public double clampedValue;

        [Json("kind")]
        public UITickKind Kind;

        [Json("snap")]
        public bool snap;

        [Json("label")]
        public string Label;
    }
}
