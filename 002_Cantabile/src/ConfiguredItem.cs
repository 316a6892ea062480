/// <summary>
/// A LoadException subtype that passes its message and LocationLabel straight to the base.
/// </summary>
internal sealed class ConfiguredItem : LoadException
{
    internal ConfiguredItem(string message, LocationLabel location) : base(message, location)
    {
    }
}
