/*
 * Name-to-value lookup over a public dictionary, returning a caller-supplied default when the name
 * is absent.
 */
using System;
using System.Collections.Generic;

internal sealed class PropertyBag2
{
    public Dictionary<string, object> values = new Dictionary<string, object>();

    public PropertyBag2()
    {
    }

    public object GetValue(string name, object defValue)
    {
        object v;
        if (values.TryGetValue(name, out v))
            return v;
        return defValue;
    }

    public T GetValue<T>(string name, T defValue) where T : class
    {
        object v;
        if (values.TryGetValue(name, out v))
            return Convert.ChangeType(v, typeof(T)) as T;
        return defValue;
    }
}
