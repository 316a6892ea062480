/// <summary>
/// Small helpers for describing a toggle mode and for checking parameter values, with errors
/// created through ParameterChecks.
/// </summary>
internal static class ValueHelpers2
{
	public static string DescribeToggleMode(NativeCallback mode)
	{
		// Any non-default mode yields the first string; the default value yields the second.
		if (mode != default(NativeCallback))
			return StringDecoder.GetString(1409892800);

		return StringDecoder.GetString(1409892795);
	}

	public static string RequireNonEmptyString(string name, object value)
	{
		string text = value as string;
		// Non-string values also fail here, because as gives null for them. Whitespace-only
		// strings are rejected as well.
		if (text == null || string.IsNullOrWhiteSpace(text))
		{
			throw ParameterChecks.CreateError(name, StringDecoder.GetString(1409892555) + ParameterChecks.DescribeValue(value) + StringDecoder.GetString(1410061852));
		}
		return text;
	}

	internal static int? ParseOptionalInt(string name, string key, object value)
	{
		// A null value means omitted and gives null. Otherwise the value is parsed and checked
		// against the bounds 1 and 8.
		if (value != null)
			return ParameterChecks.ParseIntInRange(name, key, value, 1, 8);

		return null;
	}
}
