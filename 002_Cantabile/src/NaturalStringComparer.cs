using System;
using System.Collections.Generic;

/// <summary>
/// Digit runs are compared by numeric value, so "a2" sorts before "a10".
/// </summary>
internal sealed class NaturalStringComparer : IComparer<string>
{
	bool isAscending;
	public NaturalStringComparer(bool inAscendingOrder)
	{
		isAscending = inAscendingOrder;
	}

	public static NaturalStringComparer CaseSensitive = new NaturalStringComparer(false);
	public static NaturalStringComparer CaseInsensitive = new NaturalStringComparer(true);

	// Returns the starting position of next number that exists in string, if no int found -1
	private int GetNextNumberStartPosition(string input, int fromPosition)
	{
		for (int i = fromPosition; i < input.Length; i++)
		{
			if (char.IsDigit(input[i]))
				return i;
		}
		return -1;
	}

	// Returns int at the index of 'position' variable which will be set to the END of the int or length of input string
	private int GetNumberAtPosition(string input, ref int position)
	{
		int begins = position;
		while ((position < input.Length) && char.IsDigit(input[position]))
		{
			position++;
		}
		String @int = input.Substring(begins, position - begins);
		// A digit run too large for Int32 is reported as Int32.MaxValue.
		int val;
		if (!Int32.TryParse(@int, out val))
			val = Int32.MaxValue;
		return val;
	}

	// Compares two digit runs by numeric value without converting them to a number
	private static int CompareDigitRuns(string a, string b)
	{
		a = a.TrimStart('0');
		b = b.TrimStart('0');
		if (a.Length != b.Length)
			return a.Length < b.Length ? -1 : 1;
		return Math.Sign(string.CompareOrdinal(a, b));
	}

	public int Compare(string x, string y)
	{
		// Used as a length that covers the whole remainder of either string.
		int max = Math.Max(x.Length, y.Length);
		int xMarker = 0, yMarker = 0;

		while (xMarker < x.Length && yMarker < y.Length)
		{
			// Get location of next int in each string
			int xIntStart = GetNextNumberStartPosition(x, xMarker);
			int yIntStart = GetNextNumberStartPosition(y, yMarker);

			// In this mode, when the text before the next digits matches, the string whose number
			// starts earlier sorts after the other.
			if (isAscending)
			{
				if (xIntStart < 0 && yIntStart < 0)
					return string.Compare(x, xMarker, y, yMarker, max, true); // no more numbers in both strings, do simple string comparison 
				if (xIntStart != yIntStart)
				{
					// if string marker starts at different positions compare up until the starting point of first int
					int length;
					if (xIntStart >= 0 && yIntStart >= 0)
					{
						length = Math.Min(xIntStart - xMarker, yIntStart - yMarker);
					}
					else if (xIntStart >= 0)
					{
						length = xIntStart - xMarker;
					}
					else
					{
						length = yIntStart - yMarker;
					}

					int r = string.Compare(x, xMarker, y, yMarker, length, true);
					if (r != 0)
					{
						return r;
					}
					else
					{
						// numbers are at different positions
						if (xIntStart >= 0 && yIntStart >= 0)
						{
							return xIntStart < yIntStart ? 1 : -1;
						}
						else if (xIntStart >= 0)
						{
							return 1;
						}
						else
						{
							return -1;
						}
					}
				}
			}
			else
			{
				// Once either string has no more digits, the rest of both is compared as
				// case-insensitive text.
				if (xIntStart < 0 || yIntStart < 0)
					return string.Compare(x, xMarker, y, yMarker, max, true); // non existing number will be always first 
			}

			// Compare beginning of strings up to int
			if (xIntStart > 0)
			{
				var r = string.Compare(x, xMarker, y, yMarker, xIntStart - xMarker, true);
				if (r != 0)
					return r;
			}

			// We know that int exists at this point of string, set the position to start of given int
			xMarker = xIntStart;
			yMarker = yIntStart;
			// When the numbers are equal, both markers have moved past their digits and the loop
			// compares what follows.
			int xInt = GetNumberAtPosition(x, ref xMarker); // Get the int at our current position, this advances the marker to position after the int
			int yInt = GetNumberAtPosition(y, ref yMarker);
			if (xInt > yInt)
				return 1;
			else if (yInt > xInt)
				return -1;
			else if (xInt == Int32.MaxValue)
			{
				int d = CompareDigitRuns(x.Substring(xIntStart, xMarker - xIntStart), y.Substring(yIntStart, yMarker - yIntStart));
				if (d != 0)
					return d;
				continue;
			}
			else
				continue;
		}

		// If we get this far then one of the strings is at the end, nothing left to split
		if (xMarker == x.Length && yMarker == y.Length)
			return 0;
		else if (xMarker == x.Length)
			return -1;
		else
			return 1;
	}
}
