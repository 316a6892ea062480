/// <summary>
/// Supplies a fixed lookup name from StringDecoder to the LookupNameAttribute base.
/// </summary>
internal sealed class PlaylistLabel : LookupNameAttribute
{
    public PlaylistLabel()
        : base(StringDecoder.GetString(1409972054))
    {
    }
}
