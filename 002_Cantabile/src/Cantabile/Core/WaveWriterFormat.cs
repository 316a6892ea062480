namespace Cantabile.Core;

/// <summary>
/// The file format the recorder writes audio to.
/// </summary>
public enum WaveWriterFormat
{
    Auto,
    Wave,
    Wave64,
}
