using System;


internal static class RangeParser
{
	/// <summary>
	/// Returns the integer that <paramref name="text"/> represents, throwing exceptions if the text doesn't represent a valid integer or the integer
	/// isn't within the range specified by <paramref name="min" /> and <paramref name="max" />. Values of <paramref name="min" />/<paramref name="max" />
	/// that are <see langword="null" /> are considered to be open-ended in that direction.
	/// </summary>
	public static int ParseInRange(string text, int? min, int? max)
	{
		int value;
		// Unparsable text and an out-of-range value get the same error. The message depends only
		// on which limits are given, not on why the input failed.
		if (!int.TryParse(text, out value) || ((min.HasValue && (value < min.Value)) || (max.HasValue && (value > max.Value))))
		{
			// For example, with min 1 and max 10, both "abc" and "11" produce the "both limits"
			// message formatted with 1 and 10.
			if (min.HasValue && max.HasValue)
				throw new FormatException(string.Format(Localization.Localize("ParseIntegerErrorBoth"), min.Value, max.Value));
			else if (min.HasValue)
				throw new FormatException(string.Format(Localization.Localize("ParseIntegerErrorMin"), min.Value));
			else if (max.HasValue)
				throw new FormatException(string.Format(Localization.Localize("ParseIntegerErrorMax"), max.Value));
			else
				throw new FormatException(Localization.Localize("ParseIntegerErrorNeither"));
		}
		// Limits are inclusive, so a value equal to min or max is returned.
		return value;
	}
}
