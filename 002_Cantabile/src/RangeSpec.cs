/// <summary>
/// Holds a start and end ObjectOrNumber parsed from text of the form "a" or "a-b", and formats them
/// back with a separator string between them. A single value gives a range whose end equals its
/// start.
/// </summary>
internal struct RangeSpec
{
    public ObjectOrNumber Start;
    public ObjectOrNumber End;

    public override string ToString()
    {
        return Format();
    }

    public string Format()
    {
        return $"{Start}{StringDecoder.GetString(1410057326)}{End}";
    }

    public static bool TryParse(string str, out RangeSpec result)
    {
        if (string.IsNullOrWhiteSpace(str))
        {
            result = default(RangeSpec);
            return false;
        }

        result = default(RangeSpec);
        // Splitting on every hyphen means text with more than one hyphen gives three or more parts
        // and is rejected.
        var parts = str.Split('-');
        if (parts.Length < 1 || parts.Length > 2)
            return false;

        if (!ObjectOrNumber.TryParse(parts[0], out result.Start))
            return false;

        // A lone value such as "5" becomes both Start and End.
        if (parts.Length > 1)
            ObjectOrNumber.TryParse(parts[1], out result.End);
        else
            result.End = result.Start;

        return true;
    }

    public static RangeSpec Parse(string str)
    {
        RangeSpec result;
        // The success flag is dropped, so on failure the caller gets whatever TryParse left in
        // result.
        TryParse(str, out result);
        return result;
    }
}
