/*
 * Turns loosely typed request arguments into binding objects. Malformed arguments throw through
 * ParameterChecks, and unusable or missing lookup results throw HttpException with status 409 or
 * 404. Query-based lookups parse the query with ConfigNode2, filter the plugin descriptors and
 * take the first match, then wrap the resulting PathLink in an ItemHolder or ConnectionInfo.
 * TriggerSpec pairs an optional callback kind with a port and compares by value over both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal static class BindingParsers
{
    public static readonly string[] ParameterNames = { StringDecoder.GetString(1410012039), StringDecoder.GetString(1409907619) };
    /// <summary>
    /// A null argument gives Default, and a string equal to one of three names, ignoring case,
    /// gives Default, Toggle or Momentary.
    /// </summary>
    static OptionKind ParseOptionKind(object type)
    {
        if (type is not null)
        {
            if (type is string str)
            {
                if (str.Equals(StringDecoder.GetString(1409907300), StringComparison.OrdinalIgnoreCase))
                    return OptionKind.Default;
                else if (str.Equals(StringDecoder.GetString(1409907318), StringComparison.OrdinalIgnoreCase))
                    return OptionKind.Toggle;
                else if (str.Equals(StringDecoder.GetString(1410014245), StringComparison.OrdinalIgnoreCase))
                    return OptionKind.Momentary;
            }
            // Reached for any non-null value that is not one of the three strings, including
            // non-string values such as numbers.
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409907632), StringDecoder.GetString(1409907329) + ParameterChecks.DescribeValue(type) + StringDecoder.GetString(1410061852));
        }
        return OptionKind.Default;
    }
    /// <summary>
    /// Returns the first PathLink the node's filter yields over the descriptors, so callers never
    /// get null from here; an empty result throws the query error built from the node.
    /// </summary>
    static PathLink FindParameter(IReadOnlyList<IPluginDescriptor> objectScripts, ConfigNode2 node)
    {
        var matches = node.Filter(objectScripts);
        if (matches.Count <= 0)
            throw QueryFunctions.CreateError(node);
        return matches[0];
    }
    static HttpException CreateParameterError(PathLink link, string message)
    {
        return CreateBindingError(StringDecoder.GetString(1409907390), link, message);
    }
    /// <summary>
    /// Every binding error uses status 409, with a message built from the context text, the
    /// DescribeLink summary of the control and the specific reason.
    /// </summary>
    static HttpException CreateBindingError(string context, PathLink link, string message)
    {
        return new HttpException(409, $"{StringDecoder.GetString(1409907402)}{context}{StringDecoder.GetString(1410068699)}{DescribeLink(link)}{StringDecoder.GetString(1410055928)}{message}");
    }
    public static ItemHolder CreateActionBinding(IReadOnlyList<IPluginDescriptor> descriptors, object query, object variantIndex)
    {
        // The query is parsed before the variant argument is checked, so a malformed query is
        // reported ahead of a bad variant.
        var node = ConfigNode2.Parse(StringDecoder.GetString(1409907413), query);
        var variantIndexStr = variantIndex as string;
        // Any string passes, empty included; null or a non-string value throws.
        if (variantIndexStr == null)
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409907413), StringDecoder.GetString(1409907428) + ParameterChecks.DescribeValue(variantIndex) + StringDecoder.GetString(1410061852));

        var ctrl = FindParameter(descriptors, node);
        string errMsg = null;
        // The checks run in order and only the first failure is kept, so a control failing several
        // reports only the earliest reason; when all pass, errMsg stays null and the holder is
        // built.
        if (!ctrl.GetSymbol().GetTypeChain().Contains(StringDecoder.GetString(1409907977)))
            errMsg = StringDecoder.GetString(1409907992);
        else if (!ctrl.GetFiltered())
            errMsg = StringDecoder.GetString(1409907203);
        else if (!ctrl.GetScope().IsMultiOutput())
            errMsg = StringDecoder.GetString(1409907251);
        else if (!ctrl.IsBoundary())
            errMsg = StringDecoder.GetString(1409908055);
        else if (ctrl.GetSymbol().GetControlStates().Contains(StringDecoder.GetString(1409908075)))
            errMsg = StringDecoder.GetString(1409908084);

        if (errMsg is not null)
            throw CreateBindingError(StringDecoder.GetString(1409908111), ctrl, errMsg);

        var holder = new ItemHolder();
        holder.SetLinkedItem(ctrl);
        holder.SetLabel(variantIndexStr);
        return holder;
    }
    /// <summary>
    /// A null how argument gives OptionKind.Default, and the first control matched by the query
    /// becomes the connection source.
    /// </summary>
    public static ConnectionInfo FindConnection(IReadOnlyList<IPluginDescriptor> descriptors, object query, object how)
    {
        var node = ConfigNode2.Parse(StringDecoder.GetString(1409907413), query);
        // The kind is read before the lookup, so a bad kind fails without searching.
        var kind = ParseOptionKind(how);
        var connection = new ConnectionInfo();
        connection.SetSource(FindParameter(descriptors, node));
        connection.SetTarget(kind);
        return connection;
    }
    static string DescribeLink(PathLink ctrl)
    {
        // Takes the first entry of the symbol's type chain as the identifier; a null title adds
        // nothing, otherwise a separator and the title follow, then the scope's version and the
        // link's path.
        var identifier = ctrl.GetSymbol().GetTypeChain()[0];
        var genGroup = ctrl.GetSymbol().GetTitle() == null ? string.Empty : StringDecoder.GetString(1410071968) + ctrl.GetSymbol().GetTitle();
        return identifier + genGroup + $"{StringDecoder.GetString(1409908129)}{ctrl.GetScope().GetVersion()}{StringDecoder.GetString(1409908151)}{ctrl.BuildPath()}";
    }
    public static NamedEntry ResolveOption(object value, ICollection<string> list, Func<string, string> nameXlate)
    {
        // Checks run in a fixed order: a missing, non-string or empty value is an argument error,
        // a null list gives 409, and a name not in the list gives 404.
        if (value is not string name || name.Length == 0)
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409908156), StringDecoder.GetString(1409908179) + ParameterChecks.DescribeValue(value) + StringDecoder.GetString(1410061852));
        if (list is null)
            throw new HttpException(409, StringDecoder.GetString(1409907726));
        if (!list.Contains(name))
            throw new HttpException(404, StringDecoder.GetString(1409907793) + name + StringDecoder.GetString(1409907819));

        // Id keeps the raw name and Name is the nameXlate result; nameXlate is called only after
        // the name is confirmed present in the list.
        return new NamedEntry()
        {
            Id = name,
            Name = nameXlate(name),
        };
    }
    public static IPluginDescriptor FindParameterByName(IReadOnlyList<IPluginDescriptor> descriptors, object value)
    {
        if (value is not string name || name.Length == 0)
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409907875), StringDecoder.GetString(1409907884) + ParameterChecks.DescribeValue(value) + StringDecoder.GetString(1410061852));

        // Returns the first descriptor in list order that ConfigNode2.IsMatchFor accepts for the
        // name; no match throws a 404 quoting the name.
        return descriptors.FirstOrDefault(p => ConfigNode2.IsMatchFor(name, p)) ??
            throw new HttpException(404, StringDecoder.GetString(1409908487) + ConfigNode2.Quote(name));
    }
}
/// <summary>
/// Two specs are equal when both the kind and the payload are equal under their default comparers.
/// </summary>
internal sealed class TriggerSpec : IEquatable<TriggerSpec>
{
	private Nullable<NativeCallback> kind;

	private PortInfo2 payload;

	private Type EqualityContract => typeof(TriggerSpec);

	public TriggerSpec(Nullable<NativeCallback> callbackKind, PortInfo2 port)
	{
		kind = callbackKind;
		payload = port;
	}

	private TriggerSpec(TriggerSpec other)
	{
		kind = other.kind;
		payload = other.payload;
	}

	public Nullable<NativeCallback> GetKind()
	{
		return kind;
	}

	public void SetKind(Nullable<NativeCallback> value)
	{
		kind = value;
	}

	public PortInfo2 GetPayload()
	{
		return payload;
	}

	public void SetPayload(PortInfo2 value)
	{
		payload = value;
	}

	/// <summary>
	/// All four arguments null yields an empty spec with no kind and no port; once any argument is
	/// given, kindName becomes required.
	/// </summary>
	public static TriggerSpec Create(object kindName, object flags, object inputs, object outputs)
	{
		if (kindName == null && flags == null && inputs == null && outputs == null)
		{
			return new TriggerSpec(default(Nullable<NativeCallback>), null);
		}

		if (kindName == null)
		{
			throw ParameterChecks.CreateError(StringDecoder.GetString(1409892666), StringDecoder.GetString(1409892695));
		}

		PortInfo2 port;
		NativeCallback callbackKind;

		// A non-string kindName becomes null here, matches neither name and falls through to the
		// error.
		var str = kindName as string;
		if (string.Equals(str, StringDecoder.GetString(1409892795), StringComparison.OrdinalIgnoreCase))
		{
			callbackKind = NativeCallback.Input;
		}
		else if (string.Equals(str, StringDecoder.GetString(1409892800), StringComparison.OrdinalIgnoreCase))
		{
			callbackKind = NativeCallback.Output;
		}
		else
		{
			throw ParameterChecks.CreateError(StringDecoder.GetString(1409892666), StringDecoder.GetString(1409892813) + ParameterChecks.DescribeValue(kindName) + StringDecoder.GetString(1410061852));
		}

		// Flags may be absent or a string; any other type is rejected before the port is built.
		if (flags != null && !(flags is string))
		{
			throw ParameterChecks.CreateError(StringDecoder.GetString(1409892666), StringDecoder.GetString(1409892857) + ParameterChecks.DescribeValue(flags) + StringDecoder.GetString(1410061852));
		}

		port = PortInfo2.Create(callbackKind);
		var value = flags as string;
		if (value != null)
		{
			port.Flags = value;
		}

		// A null parse result keeps the count PortInfo2.Create chose for the kind, so passing only
		// inputs leaves outputs at its default.
		port.Inputs = ValueHelpers2.ParseOptionalInt(StringDecoder.GetString(1409892666), StringDecoder.GetString(1409892405), inputs) ?? port.Inputs;
		port.Outputs = ValueHelpers2.ParseOptionalInt(StringDecoder.GetString(1409892666), StringDecoder.GetString(1409892416), outputs) ?? port.Outputs;
		return new TriggerSpec(new Nullable<NativeCallback>(callbackKind), port);
	}

	/// <summary>
	/// PrintMembers always returns true, so a space is always written before the closing brace.
	/// </summary>
	public override string ToString()
	{
		var sb = new StringBuilder(StringDecoder.GetString(1409892434));
		sb.Append(StringDecoder.GetString(1410030241));
		if (PrintMembers(sb))
		{
			sb.Append(' ');
		}

		sb.Append('}');
		return sb.ToString();
	}

	private bool PrintMembers(StringBuilder builder)
	{
		// Throws InsufficientExecutionStackException when the stack is nearly exhausted, so deeply
		// nested formatting through the payload fails with an exception instead of overflowing the
		// stack.
		System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

		builder.Append(StringDecoder.GetString(1409898446));
		builder.Append(GetKind().ToString());
		builder.Append(StringDecoder.GetString(1409892470));
		builder.Append(GetPayload());
		return true;
	}

	public static bool operator !=(TriggerSpec left, TriggerSpec right)
	{
		return !(left == right);
	}

	public static bool operator ==(TriggerSpec left, TriggerSpec right)
	{
		// ReferenceEquals covers both-null and the same instance; a null left with a non-null
		// right gives false without calling Equals.
		return object.ReferenceEquals(left, right) || ((object)left != null && left.Equals(right));
	}

	public override int GetHashCode()
	{
		// Combines the same parts Equals compares, so equal specs hash alike; a null kind or
		// payload hashes as 0 through the default comparer.
		return ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<Nullable<NativeCallback>>.Default.GetHashCode(kind)) * -1521134295) + EqualityComparer<PortInfo2>.Default.GetHashCode(payload);
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as TriggerSpec);
	}

	public bool Equals(TriggerSpec other)
	{
		return object.ReferenceEquals(this, other) || ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<Nullable<NativeCallback>>.Default.Equals(kind, other.kind) && EqualityComparer<PortInfo2>.Default.Equals(payload, other.payload));
	}

	/// <summary>
	/// The copy shares the same PortInfo2 instance, but a later SetPayload or SetKind on either
	/// object does not change the other.
	/// </summary>
	public TriggerSpec Clone()
	{
		return new TriggerSpec(this);
	}

	public void Deconstruct(out Nullable<NativeCallback> callbackKind, out PortInfo2 port)
	{
		callbackKind = GetKind();
		port = GetPayload();
	}
}
