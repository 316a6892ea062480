/*
 * A string-keyed object store. The copy constructor builds a new dictionary holding the same value
 * references. The typed Set uses the type's full name as its key. Get returns default for an
 * absent key and casts otherwise, throwing on a type mismatch.
 */
using System.Collections.Generic;
using System.Linq;

public sealed class PropertyBag
{
    private Dictionary<string, object> values;
    public PropertyBag()
    {
        values = new Dictionary<string, object>();
    }

    public PropertyBag(PropertyBag a)
    {
        values = a.values.ToDictionary(x => x.Key, x => x.Value);
    }

    public bool IsEmpty()
    {
        return values.Count == 0;
    }

    public void MergeFrom(PropertyBag a)
    {
        foreach (var entry in a.values)
        {
            // Add throws on a key that already exists here, unlike Set, which overwrites.
            values.Add(entry.Key, entry.Value);
        }
    }

    public bool HasKey(string a)
    {
        return values.ContainsKey(a);
    }

    public void Set<T>(T a)
    {
        Set(typeof(T).FullName, a);
    }

    public void Set<T>(string a, T b)
    {
        values[a] = b;
    }

    public T Get<T>(string a)
    {
        object b;
        if (!values.TryGetValue(a, out b))
        {
            return default(T);
        }
        return (T)b;
    }
}
