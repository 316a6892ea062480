/*
 * Parses text as an int within optional inclusive bounds, throwing FormatException with a message
 * that names whichever bounds are set.
 */
using System;

static class RangeParser
{
	public static int ParseIntInRange(string text, int? min, int? max)
	{
		int value;
		// Unparsable and out-of-range input take the same path, e.g. min 1, max 16 and "17" gives
		// the two-bound message.
		if (!int.TryParse(text, out value) || (min.HasValue && value < min.Value) || (max.HasValue && value > max.Value))
		{
			if (min.HasValue && max.HasValue)
				throw new FormatException(string.Format(Localizer.Translate(StringDecoder.GetString(1409902235), null), min.Value, max.Value));

			if (min.HasValue)
				throw new FormatException(string.Format(Localizer.Translate(StringDecoder.GetString(1409902283), null), min.Value));

			if (max.HasValue)
				throw new FormatException(string.Format(Localizer.Translate(StringDecoder.GetString(1409902317), null), max.Value));

			throw new FormatException(Localizer.Translate(StringDecoder.GetString(1409882390), null));
		}
		return value;
	}
}
