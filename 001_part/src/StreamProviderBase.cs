using System.IO;

/// <summary>
/// The base of the stores that report data is written to and read back from (MemoryStreamBuffer
/// keeps it in memory).
/// </summary>
internal abstract class StreamProviderBase
{
    private readonly StreamMode mode;

    protected StreamProviderBase(StreamMode mode)
    {
        this.mode = mode;
    }

    public abstract Stream OpenWrite();

    public abstract Stream OpenRead();

    public abstract Stream CaptureFrom(Stream source);

    public abstract Stream EnsureWritable(Stream stream);

    public abstract void CloseWrite();
}

/// <summary>
/// How a StreamProviderBase store is written; yl is the mode MemoryStreamBuffer takes by default.
/// </summary>
internal enum StreamMode
{
    yl,
}
