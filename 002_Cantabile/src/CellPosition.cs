using System;
using System.Globalization;
using System.Linq;

// Position with both components zero based
public struct CellPosition
{
    // Constructor
    public CellPosition(int barIndex, double beatInBar)
    {
        Row = barIndex;
        Column = beatInBar;
    }

    // Zero-based
    public int Row;

    // Zero-based
    public double Column;

    // Display string representation (1-based)
    public override string ToString()
    {
        // Uses the current culture, unlike ToDisplayString, so the beat's decimal separator can
        // vary; Row 0, Column 1.5 gives "bar:1 beat:2.5".
        return string.Format("bar:{0} beat:{1}", Row + 1, Column + 1.0);            
    }

    // Display string representation (1-based)
    public string ToDisplayString()
    {
        return ToDisplayString(Row, Column);
    }        

    // Short string representation (1-based)
    // Always specify the second component as an integer
    public string ToShortString()
    {
        return ToShortString(Row, Column);
    }

    // Format a position as a display string (1-based)
    public static string ToDisplayString(int bar, double beat)
    {
        return string.Format(CultureInfo.InvariantCulture, "bar:{0} beat:{1}", bar + 1, beat + 1.0);
    }

    public static string ToShortString(int bar, double beat)
    {
        // The beat is truncated after adding one, so bar 3, beat 1.75 gives "4:2".
        return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", bar + 1, (int)(beat + 1));
    }

    /// <summary>
    /// Accepts one or two space-separated 1-based numbers, and a missing beat leaves Column at 0;
    /// "4 2.5" gives Row 3, Column 1.5.
    /// </summary>
    public static bool TryParse(string val, out CellPosition result)
    {
        result.Row = 0;
        result.Column = 0;

        // Split into components
        var components = val.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
        if (components.Length < 1 || components.Length > 2)
            return false;

        // Parse both components
        if (components.Length >= 1)
        {
            // NumberStyles.None rejects signs and decimal points, so the bar must be plain digits.
            if (!int.TryParse(components[0], NumberStyles.None, CultureInfo.InvariantCulture, out result.Row))
                return false;
            result.Row--;
            // A bar of 0 fails here, since it becomes -1.
            if (result.Row < 0)
                return false;
        }
        if (components.Length >= 2)
        {
            // Only a decimal point is allowed, with no sign, exponent or thousands separator.
            if (!double.TryParse(components[1], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result.Column))
                return false;
            result.Column--;
            if (result.Column < 0)
                return false;
        }

        return true;
    }

    private string FormatJson()
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Row + 1, Column + 1.0);
    }

    public static CellPosition ParseJson(string literal)
    {
        // Expects "bar:beat", both 1-based, as FormatJson writes it, so the beat may have a
        // fraction; any split or parse failure is reported as InvalidDataException.
        try
        {
            var p = literal.Split(':');
            return new CellPosition(int.Parse(p[0]) - 1, double.Parse(p[1], CultureInfo.InvariantCulture) - 1);
        }
        catch
        {
            throw new System.IO.InvalidDataException("Invalid musical position value");
        }
    }
}
