using System;

/// <summary>
/// The binding points a view offers, as a view's Tag: the name of the bindable they belong to
/// (null: found from the views around it) and the binding point ids, each optionally followed
/// by a JSON brace suffix with the data the point needs. A set marked modified may be replaced
/// later through SetValues, which raises Changed.
/// </summary>
public class KeyedValues
{
    public KeyedValues(string key, string[] values)
    {
        Key = key;
        Values = values;
    }

    public string Key;
    public string[] Values;
    public bool IsModified;
    public Action Changed;

    public void SetValues(string[] values)
    {
        Values = values;
        Changed?.Invoke();
    }

    /// <summary>
    /// Splits "id{json}" into the id and the brace suffix ("{json}"); a value without a brace
    /// gives the value and null.
    /// </summary>
    public static (string, string) SplitBraceSuffix(string value)
    {
        int pos = value.IndexOf('{');
        if (pos < 0)
            return (value, null);
        return (value.Substring(0, pos), value.Substring(pos));
    }
}
