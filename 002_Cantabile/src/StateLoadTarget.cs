/// <summary>
/// Whose state a queued state load is for: the song's or a rack's.
/// </summary>
public enum StateLoadTarget
{
    Song,
    Rack,
}
