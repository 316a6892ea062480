namespace Cantabile.Core;

/// <summary>
/// The sample format the recorder writes audio in.
/// </summary>
public enum SampleType
{
    Int16LSB,
    Int24LSB,
    Int32LSB,
    Float32LSB,
    Float64LSB,
}
