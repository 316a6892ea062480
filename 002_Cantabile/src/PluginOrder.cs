/// <summary>
/// Where a rack's processing stands in the host's order: before the songs, the main window's
/// song and racks, the metronome, after the songs, last.
/// </summary>
public enum PluginOrder
{
    Pre,
    MainWindow,
    Metronome,
    Post,
    Last,
}
