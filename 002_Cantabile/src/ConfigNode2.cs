/*
 * Builds a tree of plugin rules from a parsed dictionary and uses it to pick PathLinks from plugin
 * descriptors. Parse checks every key and value, throws errors built by
 * ParameterChecks.CreateError with the given source, and recurses into at most one child node per
 * level. Filter keeps the plugins that pass the name test, turns them into links, and keeps the
 * links that pass every set field in Matches. When a child exists, a link must also have an
 * ancestor among the child's selected symbols. ToString writes the set fields back out as key and
 * quoted-value parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

sealed class ConfigNode2
{
    string _name;
    ConfigNode2 _child;
    string _namespace;
    string _owner;
    string _attribute;
    string _prefix;
    string _suffix;
    string _tag;
    /// <summary>
    /// Zero-based position of the single link that Filter keeps; null keeps every match.
    /// </summary>
    int? _limit;
    /// <summary>
    /// Parse always sets this; Required is also the enum's default value.
    /// </summary>
    RuleMode _selection;

    public ConfigNode2()
    {
    }

    /// <summary>
    /// The keys a node dictionary may use; the same list is joined into error messages. The first
    /// is the name key, accepted only at the root, and the second holds the child node.
    /// </summary>
    static readonly string[] AllowedKeys = new string[]
    {
        StringDecoder.GetString(1409908709),
        StringDecoder.GetString(1409908720),
        StringDecoder.GetString(1409900106),
        StringDecoder.GetString(1409980660),
        StringDecoder.GetString(1410023973),
        StringDecoder.GetString(1409908227),
        StringDecoder.GetString(1409908232),
        StringDecoder.GetString(1409908253),
        StringDecoder.GetString(1410067701),
        StringDecoder.GetString(1409908271),
    };

    public string GetName() => _name;
    void SetName(string value) => _name = value;

    public ConfigNode2 GetChild() => _child;
    void SetChild(ConfigNode2 value) => _child = value;

    public string GetNamespace() => _namespace;
    void SetNamespace(string value) => _namespace = value;

    public string GetOwner() => _owner;
    void SetOwner(string value) => _owner = value;

    public string GetAttribute() => _attribute;
    void SetAttribute(string value) => _attribute = value;

    public string GetPrefix() => _prefix;
    void SetPrefix(string value) => _prefix = value;

    public string GetSuffix() => _suffix;
    void SetSuffix(string value) => _suffix = value;

    public string GetTag() => _tag;
    void SetTag(string value) => _tag = value;

    public int? GetLimit() => _limit;
    void SetLimit(int? value) => _limit = value;

    public RuleMode GetSelection() => _selection;
    void SetSelection(RuleMode value) => _selection = value;

    /// <summary>
    /// The value must be a string-keyed dictionary; otherwise the error lists the allowed keys and
    /// describes what was given. The root starts with an empty path.
    /// </summary>
    public static ConfigNode2 Parse(string source, object value)
    {
        if (!(value is IDictionary<string, object> values))
        {
            throw ParameterChecks.CreateError(source,
                $"{StringDecoder.GetString(1409908283)}{string.Join(StringDecoder.GetString(1410061829), AllowedKeys)}{StringDecoder.GetString(1409908313)}{ParameterChecks.DescribeValue(value)}{StringDecoder.GetString(1410061852)}");
        }
        return Parse(source, values, string.Empty);
    }

    static ConfigNode2 Parse(string source, IDictionary<string, object> values, string path)
    {
        // The path gains one segment per nesting level. The root gets its own label, and deeper
        // nodes show the path with its trailing dots trimmed.
        string location = path == string.Empty
            ? StringDecoder.GetString(1409908331)
            : StringDecoder.GetString(1410061592) + path.TrimEnd('.') + StringDecoder.GetString(1410061592);

        // Every key is checked by exact, case-sensitive match before any value is read, so an
        // unknown key fails even when other values are also bad.
        foreach (string key in values.Keys)
        {
            if (!AllowedKeys.Contains(key))
            {
                throw ParameterChecks.CreateError(source,
                    $"{location}{StringDecoder.GetString(1409908344)}{key}{StringDecoder.GetString(1409897953)}{string.Join(StringDecoder.GetString(1410061829), AllowedKeys)}{StringDecoder.GetString(1410061852)}");
            }
            // The name key is rejected below the root, so a child never carries its own name test.
            if (key == StringDecoder.GetString(1409908709) && path != string.Empty)
            {
                throw ParameterChecks.CreateError(source, location + StringDecoder.GetString(1409908370));
            }
        }

        ConfigNode2 child = null;
        object childValue = GetValue(StringDecoder.GetString(1409908720));
        if (childValue != null)
        {
            if (!(childValue is IDictionary<string, object> childValues))
            {
                throw ParameterChecks.CreateError(source,
                    $"{StringDecoder.GetString(1410061592)}{path}{StringDecoder.GetString(1409908439)}{ParameterChecks.DescribeValue(childValue)}{StringDecoder.GetString(1410061852)}");
            }
            // The child is parsed before this node's own fields, so errors in deeper levels are
            // reported first.
            child = Parse(source, childValues, path + StringDecoder.GetString(1409904897));
        }

        object selectionValue = GetValue(StringDecoder.GetString(1409908271));
        RuleMode selection;
        // A missing value or true gives Required, and false gives Excluded. One specific string,
        // in any letter case, gives Any; anything else, such as a number, is an error.
        if (selectionValue == null || selectionValue is true)
        {
            selection = RuleMode.Required;
        }
        else if (selectionValue is false)
        {
            selection = RuleMode.Excluded;
        }
        else if (selectionValue is string selectionText && selectionText.Equals(StringDecoder.GetString(1409904915), StringComparison.OrdinalIgnoreCase))
        {
            selection = RuleMode.Any;
        }
        else
        {
            throw ParameterChecks.CreateError(source,
                $"{StringDecoder.GetString(1410061592)}{path}{StringDecoder.GetString(1409904921)}{ParameterChecks.DescribeValue(selectionValue)}{StringDecoder.GetString(1410061852)}");
        }

        var node = new ConfigNode2();
        node.SetName(GetText(StringDecoder.GetString(1409908709), false));
        node.SetChild(child);
        node.SetNamespace(GetText(StringDecoder.GetString(1409900106), false));
        node.SetOwner(GetText(StringDecoder.GetString(1409980660), false));
        node.SetAttribute(GetText(StringDecoder.GetString(1410023973), false));
        node.SetPrefix(GetText(StringDecoder.GetString(1409908227), true));
        node.SetSuffix(GetText(StringDecoder.GetString(1409908232), true));
        node.SetTag(GetText(StringDecoder.GetString(1409908253), true));
        // The limit must be an integer from 0 to int.MaxValue, and the error names it by path plus
        // key. A missing key leaves the limit null.
        node.SetLimit(GetValue(StringDecoder.GetString(1410067701)) != null
            ? ParameterChecks.ParseIntInRange(source, path + StringDecoder.GetString(1410067701), GetValue(StringDecoder.GetString(1410067701)), 0, int.MaxValue)
            : null);
        node.SetSelection(selection);
        return node;

        // A key that is present with a null value reads the same as a missing key.
        object GetValue(string key)
        {
            if (!values.TryGetValue(key, out object result))
                return null;
            return result;
        }

        // A missing key gives null, and a non-string always fails. An empty string fails only when
        // allowEmpty is false, as for name, namespace, owner and attribute, and only then does the
        // message add its extra phrase.
        string GetText(string key, bool allowEmpty)
        {
            object raw = GetValue(key);
            if (raw == null)
                return null;
            if (!(raw is string text) || (!allowEmpty && text.Length == 0))
            {
                throw ParameterChecks.CreateError(source,
                    $"{StringDecoder.GetString(1410061592)}{path}{key}{StringDecoder.GetString(1409905080)}{(allowEmpty ? string.Empty : StringDecoder.GetString(1409905102))}{StringDecoder.GetString(1409905117)}{ParameterChecks.DescribeValue(raw)}{StringDecoder.GetString(1410061852)}");
            }
            return text;
        }
    }

    /// <summary>
    /// A node without a name matches every plugin.
    /// </summary>
    public bool IsMatch(IPluginDescriptor plugin)
    {
        return GetName() == null || IsMatchFor(GetName(), plugin);
    }

    /// <summary>
    /// Three reserved names test the plugin's loaded, sandboxed and hidden state. Any other name
    /// matches a tag in the plugin's list or a vendor that is exactly equal.
    /// </summary>
    public static bool IsMatchFor(string name, IPluginDescriptor plugin)
    {
        if (name == StringDecoder.GetString(1409982945))
            return plugin.IsLoaded();
        if (name == StringDecoder.GetString(1409904969))
            return plugin.IsSandboxed();
        if (name == StringDecoder.GetString(1409904980))
            return plugin.IsHiddenPlugin();
        return plugin.GetTags().Contains(name) || plugin.GetVendor() == name;
    }

    /// <summary>
    /// The name test runs only here, once. The child reuses this already-filtered list through the
    /// private overload, which skips IsMatch.
    /// </summary>
    public IReadOnlyList<PathLink> Filter(IEnumerable<IPluginDescriptor> plugins)
    {
        List<IPluginDescriptor> matches = plugins.Where(IsMatch).ToList();
        return Filter(matches);
    }

    List<PathLink> Filter(List<IPluginDescriptor> plugins)
    {
        HashSet<Declaration> ancestors = null;
        if (GetChild() != null)
        {
            // The child's result is reduced to the symbols of its links, and each candidate link
            // here must have an ancestor among them.
            ancestors = new HashSet<Declaration>(GetChild().Filter(plugins).Select(x => x.GetSymbol()));
        }

        var links = PathLink.FromScopes(plugins).Where(x => Matches(x) && (ancestors == null || x.HasAncestorIn(ancestors)));

        int? limit = GetLimit();
        if (limit.HasValue)
        {
            // For example, a limit of 2 returns only the third matching link, or an empty list
            // when fewer than three match.
            return links.Skip(limit.Value).Take(1).ToList();
        }

        return links.ToList();
    }

    bool Matches(PathLink link)
    {
        Declaration symbol = link.GetSymbol();

        bool selected;
        // The tests run in order and every set field must pass; the first one that fails ends the
        // check.
        switch (GetSelection())
        {
            case RuleMode.Required:
                selected = link.GetFiltered();
                break;
            case RuleMode.Excluded:
                selected = !link.GetFiltered();
                break;
            default:
                selected = true;
                break;
        }

        if (!selected)
            return false;

        // The namespace is compared with the symbol's id and the owner with its name, both by
        // exact equality.
        if (GetNamespace() != null && symbol.GetId() != GetNamespace())
            return false;

        if (GetOwner() != null && symbol.GetName() != GetOwner())
            return false;

        // The attribute must appear somewhere in the symbol's type chain.
        if (GetAttribute() != null && !symbol.GetTypeChain().Contains(GetAttribute()))
            return false;

        // The prefix value is compared with the whole text, not as a leading part.
        if (GetPrefix() != null && symbol.GetTitle() != GetPrefix())
            return false;

        // The suffix value is matched anywhere in the text, ordinally; a node with no text never
        // matches.
        if (GetSuffix() != null && (symbol.GetTitle() == null || !symbol.GetTitle().Contains(GetSuffix(), StringComparison.Ordinal)))
            return false;

        // This is the last test, so its result is returned directly. A symbol without a tooltip
        // never matches a set tag.
        if (GetTag() != null)
            return symbol.GetTooltip()?.Title == GetTag();

        return true;
    }

    public override string ToString()
    {
        var parts = new List<string>();

        // Parts follow a fixed order and only set fields appear. The child is rendered through its
        // own ToString, so nested nodes repeat the same format.
        AddPart(StringDecoder.GetString(1409908709), GetName());
        if (GetChild() != null)
        {
            parts.Add($"{StringDecoder.GetString(1409904992)}{GetChild()}");
        }
        AddPart(StringDecoder.GetString(1409900106), GetNamespace());
        AddPart(StringDecoder.GetString(1409980660), GetOwner());
        AddPart(StringDecoder.GetString(1410023973), GetAttribute());
        AddPart(StringDecoder.GetString(1409908227), GetPrefix());
        AddPart(StringDecoder.GetString(1409908232), GetSuffix());
        AddPart(StringDecoder.GetString(1409908253), GetTag());
        if (GetLimit().HasValue)
        {
            parts.Add($"{StringDecoder.GetString(1409905009)}{GetLimit()}");
        }
        // Required is left out because Parse gives that mode when the key is missing. Any is
        // written with the same text that Parse accepts for it.
        if (GetSelection() != RuleMode.Required)
        {
            parts.Add(StringDecoder.GetString(1409905027) + (GetSelection() == RuleMode.Excluded ? StringDecoder.GetString(1410028804) : StringDecoder.GetString(1409904915)));
        }

        return StringDecoder.GetString(1409964431) + string.Join(StringDecoder.GetString(1410061829), parts) + StringDecoder.GetString(1409964439);

        void AddPart(string key, string value)
        {
            if (value != null)
                parts.Add(key + StringDecoder.GetString(1410055928) + Quote(value));
        }
    }

    /// <summary>
    /// Starts with a fixed opening text and ends with a double quote. In between, each double
    /// quote, newline, carriage return, tab and backslash is replaced by a fixed escape text, and
    /// every other character is copied as is.
    /// </summary>
    public static string Quote(string text)
    {
        var sb = new StringBuilder(StringDecoder.GetString(1410066290));
        foreach (char ch in text)
        {
            switch (ch)
            {
                case '"':
                    sb.Append(StringDecoder.GetString(1409905044));
                    break;
                case '\n':
                    sb.Append(StringDecoder.GetString(1409905059));
                    break;
                case '\r':
                    sb.Append(StringDecoder.GetString(1409905066));
                    break;
                case '\t':
                    sb.Append(StringDecoder.GetString(1409905073));
                    break;
                case '\\':
                    sb.Append(StringDecoder.GetString(1409905037));
                    break;
                default:
                    sb.Append(ch);
                    break;
            }
        }
        return sb.Append('"').ToString();
    }
}

/// <summary>
/// How a rule treats a link's shown flag: Required (the default) keeps shown links only, Excluded
/// keeps the others, Any ignores the flag.
/// </summary>
enum RuleMode
{
    Required,
    Excluded,
    Any,
}
