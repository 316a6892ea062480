/// <summary>
/// Holds a name and formats it through a fixed pattern in ToString, while GetName returns it
/// unformatted.
/// </summary>
internal sealed class NamedValue
{
    private string _name;

    public NamedValue(string name)
    {
        _name = name;
    }

    public override string ToString()
    {
        return string.Format(StringDecoder.GetString(1409882488), _name);
    }

    public string GetName()
    {
        return _name;
    }
}
