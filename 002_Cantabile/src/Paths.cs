/// <summary>
/// Names of the data files the program looks up among its resource files.
/// </summary>
internal static class Paths
{
    // The note map presets: a JSON list of named interval sets (ScaleDefinition).
    public const string NoteMapFile = "noteMaps.json";
}
