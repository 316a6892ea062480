using System.Collections.Generic;
using Topten.JsonKit;

// Wrapper for a collection of variables
public sealed class ValueDictionary : Dictionary<string, object>
{
    public ValueDictionary()
    {
    }

    public void SetValue(string name, object value)
    {
        this[name] = value;
    }

    /// <summary>
    /// Returns default(T) for a missing name; otherwise converts through JSON when the stored type
    /// differs.
    /// </summary>
    public T GetValueAs<T>(string name)
    {
        object value;
        if (!this.TryGetValue(name, out value))
            return default(T);

        if (value is T)
            return (T)value;

        // Reparse the value from a JSON expression
        var newval = Json.Reparse<T>(value);

        // Store the re-parsed value, so that we don't have to re-parse
        // it next time 

        this[name] = newval;

        // Return it
        return newval;
    }

    /// <summary>
    /// Stored as a plain dictionary so it serializes the same way as values loaded from JSON.
    /// </summary>
    public void SetSerialized<T>(string name, T val)
    {
        SetValue(name, Json.Reparse<Dictionary<string, object>>(val));
    }

    /// <summary>
    /// Loads the value stored under the name into the given object; does nothing when there is none.
    /// </summary>
    public void UpdateSerialized<T>(string name, T into)
    {
        object value;
        if (TryGetValue(name, out value))
            Json.ReparseInto(into, value);
    }
}
