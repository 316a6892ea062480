/*
 * Keeps stream content in memory. OpenWrite or CaptureFrom starts a fresh write buffer, and
 * OpenRead then hands out a separate read stream over a snapshot of it. EnsureWritable passes
 * writable streams through and replaces the others with an in-memory copy.
 */
using System.IO;
internal sealed class MemoryStreamBuffer : StreamProviderBase
{
    private MemoryStream writeStream;
    private MemoryStream readStream;
    public MemoryStreamBuffer() : base(StreamMode.yl)
    {
    }
    public MemoryStreamBuffer(StreamMode mode) : base(mode)
    {
    }
    public MemoryStream GetReadStream()
    {
        return this.readStream;
    }
    public override Stream OpenWrite()
    {
        this.writeStream = new MemoryStream();
        return this.writeStream;
    }
    public override Stream OpenRead()
    {
        if (this.writeStream == null)
        {
            // OpenRead throws until OpenWrite or CaptureFrom has run at least once.
            throw new StreamStateException(StringTable.cud(-695684874));
        }
        // ToArray copies the bytes written so far, so writes made later do not appear in this read
        // stream.
        this.readStream = new MemoryStream(this.writeStream.ToArray());
        return this.readStream;
    }
    public override Stream CaptureFrom(Stream source)
    {
        this.writeStream = new MemoryStream();
        // Rewinds the source, so it must be seekable, and copies all of it.
        source.Position = 0L;
        StreamUtilities.CopyStream(source, this.writeStream, new byte[4096]);
        return this.writeStream;
    }
    public override Stream EnsureWritable(Stream stream)
    {
        Stream result;
        if (stream == null || !stream.CanWrite)
        {
            result = new MemoryStream();
            if (stream != null)
            {
                stream.Position = 0L;
                StreamUtilities.CopyStream(stream, result, new byte[4096]);
                // The input is closed after copying, so the caller must use the returned stream.
                stream.Close();
            }
        }
        else
        {
            result = stream;
        }
        return result;
    }
    public override void CloseWrite()
    {
        if (this.writeStream != null)
        {
            this.writeStream.Close();
        }
    }
}
