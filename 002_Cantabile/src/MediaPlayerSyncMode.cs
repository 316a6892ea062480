/// <summary>
/// How a media player's transport follows the host: its own transport (Normal), none, or the
/// master transport as master or slave.
/// </summary>
public enum MediaPlayerSyncMode
{
    Normal,
    None,
    Master,
    SlaveRealtime,
    SlaveMusicalTime,
}
