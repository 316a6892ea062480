using System;
using System.Linq;
using Topten.JsonKit;

[DualName("commandToValue", "Command to Value")]
internal sealed partial class CommandToValueMapping : BindingPointBase, IValueLookup
{
    public CommandToValueMapping()
    {
        // The handle wraps m_varValues, so changes to Values reach it without replacing the
        // handle.
        m_vars = new ParameterHandle(m_varValues);
    }

    protected override void OnConnected()
    {
        m_vars.SetValue(m_varValues);
        base.OnConnected();
    }

    /// <summary>
    /// Returns the same handle each time rather than creating a new one.
    /// </summary>
    protected override NativeValueControl CreateHandle()
    {
        return m_vars;
    }


    [Json( "values") ]
    [SourceLine("Value(s)", 39, Hint = "values")]
    public double[] Values
    {
        get { return m_varValues.Values; }
        // Complete() runs after every assignment, including null.
        set
        {
            m_varValues.Values = value;
            Complete();
        }
    }

    public override string GetName()
    {
        if (Values == null || Values.Length == 0)
            return null;

        // With one value the parameter is passed as a text source for formatting; several values
        // are formatted without it.
        var style = GetSink()?.GetHost()?.GetValueType() ?? default(ParameterValueType);
        var unit = (Values.Length == 1 ? (GetSink()?.GetHost() as ITextProperty) : null);

        return string.Join(", ", Values.Select(x => ParameterValueConverter.FormatValueWithBank(x, style, unit)));
    }

    // IValueLookup
    object IValueLookup.LookupValue(string name)
    {
        switch (name)
        {
            case "value":
                return GetSink()?.GetHost();
        }

        // Any name other than "value" throws.
        throw new NotImplementedException();
    }
}
