/// <summary>
/// Mutable record tying a label, color and untyped tag to a position.
/// </summary>
internal sealed class TimeMarker {
    public long Position;
    public string Label;
    public Cantabile.BasicColor Color;
    public object Tag;
}
