/// <summary>
/// An assignment of a channel with its mix level (a channel mix entry or a channel's settings).
/// </summary>
public interface AssignmentRecord
{
    string AssignedChannel { get; set; }
    float MixLevel { get; set; }
    Cantabile.PanPlacement PanPlacement { get; set; }
    Cantabile.FadePlacement FadePlacement { get; set; }
}
