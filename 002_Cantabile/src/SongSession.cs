/// <summary>
/// Holds a preset host and an assignment record, both fixed at construction.
/// </summary>
sealed class SongSession
{
    private PresetPanel.IPresetHost _host;
    private AssignmentRecord _assignment;

    public SongSession(PresetPanel.IPresetHost host, AssignmentRecord assignment)
    {
        _host = host;
        _assignment = assignment;
    }
}
