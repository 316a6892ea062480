/*
 * Holds a tree of named sections, each with string key/value pairs and an ordered list of child
 * sections. Child lookup by name returns the first exact match and can create the child on demand.
 * Typed reads convert the stored string only when a key is asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ConfigNode
{
    public string Name;
    public List<ConfigNode> Children;
    public Dictionary<string, string> Values;

    public ConfigNode(string name)
    {
        Name = name;
        Children = new List<ConfigNode>();
        Values = new Dictionary<string, string>();
    }

    /// <summary>
    /// Find a child section by name
    /// </summary>
    /// <param name="createIfNotFound">True to create a child if not found, false to fail if not found</param>
    /// <returns>The child or null</returns>
    public ConfigNode FindOrAddChild(string name, bool createIfNotFound)
    {
        // First match wins, so with duplicate child names the later ones can't be reached by name.
        var child = Children.FirstOrDefault(x => x.Name == name);
        if (child == null && createIfNotFound)
        {
            child = new ConfigNode(name);
            Children.Add(child);
        }
        return child;
    }

    /// <summary>
    /// Find child sections by name
    /// </summary>
    public IEnumerable<ConfigNode> EnumerateNumberedChildren(string format, int startIndex)
    {
        // There is no upper bound: the loop stops at the first missing index, so with format
        // "Item{0}", start 1 and children Item1, Item2, Item4, only Item1 and Item2 are yielded.
        for (int i = startIndex;; i++)
        {
            var child = FindOrAddChild(string.Format(format, i), false);
            if (child != null)
                yield return child;
            else
                break;
        }
    }

    public object GetValueAs(Type type, string key, object defaultValue)
    {
        string value;
        if (!Values.TryGetValue(key, out value))
            return defaultValue;

        if (type == typeof(bool))
        {
            // Booleans are stored as integers: "0" or text that doesn't parse gives false, and any
            // other integer such as "2" or "-1" gives true; the default is never used once the key
            // exists.
            return int.TryParse(value, out int intValue) && intValue != 0;
        }
        else
        {
            // Other types parse with the invariant culture, so "1.5" reads as 1.5 whatever the
            // user's locale; text that can't be converted throws instead of falling back to the
            // default.
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public T GetValueAs<T>(string key, T defaultValue)
    {
        return (T)GetValueAs(typeof(T), key, defaultValue);
    }

    public override string ToString()
    {
        if (!string.IsNullOrEmpty(Name))
        {
            return string.Format(StringDecoder.GetString(1410051883), Name);
        }
        else
        {
            // An unnamed node falls back to the type name.
            return base.ToString();
        }
    }
}
