using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Defines a named node with child nodes and attributes.
/// </summary>
sealed class ConfigNode
{
    public string Name;
    public List<ConfigNode> Children;
    public Dictionary<string, string> Attributes;

    ///<summary>Constructor</summary>
    public ConfigNode(string name)
    {
        Name = name;
        Children = new List<ConfigNode>();
        Attributes = new Dictionary<string, string>();
    }

    /// <summary>
    /// Gets a child item. Used as helper method.
    /// </summary>
    public ConfigNode FindChild(string name, bool createIfAbsent)
    {
        // Name matching here is case-sensitive, unlike FindDescendants. With duplicate names the
        // first child wins.
        var item = Children.FirstOrDefault(c => c.Name == name);
        if (item == null && createIfAbsent)
        {
            item = new ConfigNode(name);
            Children.Add(item);
        }
        return item;
    }

    /// <summary>
    /// Gets children.
    /// </summary>
    public IEnumerable<ConfigNode> FindDescendants(string name, int childLevelToStartSearch)
    {
        // Matches only at exactly one depth. Level 0 yields direct children named name, and level
        // 1 yields only grandchildren.
        foreach (var item in this.Children)
        {
            if (childLevelToStartSearch <= 0)
            {
                if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    yield return item;
                }
            }
            else
            {
                foreach (var grandChild in item.FindDescendants(name, childLevelToStartSearch - 1))
                {
                    yield return grandChild;
                }
            }                
        }
    }

    /// <summary>Gets value of the item identified by the key given.</summary>        
    public object GetAttributeValue(Type type, string key, object defaultValue)
    {
        string valueString;
        if (!this.Attributes.TryGetValue(key, out valueString))
        {
            return defaultValue;
        }

        // handle bool specifically since bool.TryParse accepts just either of "true" or "false" but not 0 or 1
        if (type == typeof(bool))
        {
            // For example "1" or "-5" give true. "0" and "true" give false, because "true" is not
            // an integer.
            int x;
            return Int32.TryParse(valueString, out x) && x != 0;
        }

        // Invariant culture makes "1.5" parse the same on every locale. Unparseable text throws
        // here instead of returning defaultValue.
        return Convert.ChangeType(valueString, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Gets value of the item identified by the key given.</summary>        
    public T GetAttribute<T>(string key, T defaultValue)
    {
        return (T)this.GetAttributeValue(typeof(T), key, defaultValue);
    }

    /// <inheritdoc />
    public override string ToString()
    {
        if (!string.IsNullOrEmpty(this.Name))
        {
            return string.Format("<{0}>", this.Name);
        }
        return base.ToString();
    }
}
