/*
 * Holds either a duration number or a CellPosition reference, with IsNumber telling which field
 * applies. The static constructor registers JSON handling: the value is read from a string through
 * Parse and written as the string from FormatText. EnsureInitialized is empty, but calling it
 * touches the type, which runs the static constructor and so the registration.
 */
using Topten.JsonKit;

struct ObjectOrNumber
{
    public CellPosition Reference;
    public double Number;
    public bool IsNumber;

    public ObjectOrNumber(CellPosition reference)
    {
        Reference = reference;
        Number = 0;
        IsNumber = false;
    }

    public ObjectOrNumber(double number)
    {
        Reference = default;
        Number = number;
        IsNumber = true;
    }

    static ObjectOrNumber()
    {
        // Register as a custom JSON type
        Json.RegisterParser<ObjectOrNumber>(o =>
        {
            if (o is string s)
                return Parse(s);
            // JSON values that are not strings are rejected.
            throw new System.IO.InvalidDataException("Expected a JSON string");
        });
        Json.RegisterFormatter<ObjectOrNumber>((w, v) => w.WriteStringLiteral(v.FormatText()));
    }

    public override string ToString()
    {
        return FormatText();
    }

    public string FormatText()
    {
        if (IsNumber)
            return DurationText.ToDurationString(Number);
        else
            return Reference.ToDisplayString();
    }

    public static bool TryParse(string str, out ObjectOrNumber value)
    {
        if (string.IsNullOrWhiteSpace(str))
        {
            value = default;
            return false;
        }

        // Only the text before the first '-' is parsed; for example, "abc-def" becomes "abc".
        str = str.Split('-')[0];

        // Duration is tried first, so text that parses as both a duration and a cell reference
        // becomes a number.
        if (DurationText.TryParseDuration(str, out var number))
        {
            value = new ObjectOrNumber(number);
            return true;
        }


        if (CellPosition.TryParse(str, out CellPosition reference))
        {
            value = new ObjectOrNumber(reference);
            return true;
        }

        value = default;
        return false;
    }

    public static ObjectOrNumber Parse(string str)
    {
        // Failure is ignored here. Invalid text yields the default value: a default reference with
        // IsNumber false.
        TryParse(str, out ObjectOrNumber value);
        return value;
    }

    public static void EnsureInitialized()
    {
    }
}
