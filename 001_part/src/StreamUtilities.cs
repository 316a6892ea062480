/*
 * Helpers for reading an exact byte count and for copying one stream into another until the input
 * ends. The progress-reporting copy sends an initial report, throttled reports while copying and a
 * final one, and lets the callback stop the copy. All of them check their arguments first and
 * reject a null stream or buffer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

static class StreamUtilities
{
    public static void FillBuffer(Stream stream, byte[] buffer)
    {
        StreamUtilities.ReadExactly(stream, buffer, 0, buffer.Length);
    }

    /// <summary>
    /// Loops because Stream.Read may return fewer bytes than asked; throws EndOfStreamException if
    /// the stream ends first, with the bytes read so far already written into buffer.
    /// </summary>
    public static void ReadExactly(Stream stream, byte[] buffer, int offset, int length)
    {
        if (stream == null)
        {
            throw new ArgumentNullException("stream");
        }
        if (buffer == null)
        {
            throw new ArgumentNullException("buffer");
        }
        // Offset may equal buffer.Length when length is 0, which reads nothing.
        if (offset < 0 || offset > buffer.Length)
        {
            throw new ArgumentOutOfRangeException("offset");
        }
        if (length < 0 || offset + length > buffer.Length)
        {
            throw new ArgumentOutOfRangeException("length");
        }
        while (length > 0)
        {
            int bytesRead = stream.Read(buffer, offset, length);
            if (bytesRead <= 0)
            {
                throw new EndOfStreamException();
            }
            offset += bytesRead;
            length -= bytesRead;
        }
    }

    /// <summary>
    /// Copies until Read returns 0, then flushes outStream; neither stream is closed.
    /// </summary>
    public static void CopyStream(Stream inStream, Stream outStream, byte[] buffer)
    {
        if (inStream == null)
        {
            throw new ArgumentNullException("inStream");
        }
        if (outStream == null)
        {
            throw new ArgumentNullException("outStream");
        }
        if (buffer == null)
        {
            throw new ArgumentNullException("buffer");
        }
        if (buffer.Length < 128)
        {
            throw new ArgumentException("Buffer must be at least 128 bytes.", "buffer");
        }
        bool moreData = true;
        while (moreData)
        {
            int bytesRead = inStream.Read(buffer, 0, buffer.Length);
            if (bytesRead > 0)
            {
                outStream.Write(buffer, 0, bytesRead);
            }
            else
            {
                outStream.Flush();
                moreData = false;
            }
        }
    }

    public static void CopyStreamWithProgress(Stream inStream, Stream outStream, byte[] buffer, ProgressHandler callback, TimeSpan minSleepGap, object obj, string operation)
    {
        // Passing -1 means no known total, so the overload below works it out itself.
        StreamUtilities.CopyStreamWithProgress(inStream, outStream, buffer, callback, minSleepGap, obj, operation, -1L);
    }

    public static void CopyStreamWithProgress(Stream inStream, Stream outStream, byte[] buffer, ProgressHandler callback, TimeSpan minSleepGap, object obj, string operation, long stdBytesTotal)
    {
        if (inStream == null)
        {
            throw new ArgumentNullException("inStream");
        }
        if (outStream == null)
        {
            throw new ArgumentNullException("outStream");
        }
        if (buffer == null)
        {
            throw new ArgumentNullException("buffer");
        }
        if (buffer.Length < 128)
        {
            throw new ArgumentException("Buffer must be at least 128 bytes.", "buffer");
        }
        if (callback == null)
        {
            throw new ArgumentNullException("callback");
        }
        bool moreData = true;
        DateTime start = DateTime.Now;
        long totalBytesCopied = 0L;
        long totalBytes = 0L;
        // Total comes from the caller's value if given, else the bytes left in a seekable stream,
        // else stays 0.
        if (stdBytesTotal >= 0L)
        {
            totalBytes = stdBytesTotal;
        }
        else if (inStream.CanSeek)
        {
            totalBytes = inStream.Length - inStream.Position;
        }
        ProgressEventArgs progressReportInfo = new ProgressEventArgs(operation, totalBytesCopied, totalBytes);
        // An initial report with 0 bytes copied is sent before any read.
        callback(obj, progressReportInfo);
        // Tracks whether the latest byte count has already reached the callback.
        bool countReported = true;
        while (moreData)
        {
            int bytesRead = inStream.Read(buffer, 0, buffer.Length);
            if (bytesRead > 0)
            {
                totalBytesCopied += bytesRead;
                countReported = false;
                outStream.Write(buffer, 0, bytesRead);
            }
            else
            {
                outStream.Flush();
                moreData = false;
            }
            // Reports are throttled: with minSleepGap of 1 second, reads in between only add to
            // totalBytesCopied, and the first read after the second has passed sends one report.
            // The final zero-byte read also passes through this check.
            if (DateTime.Now - start > minSleepGap)
            {
                countReported = true;
                start = DateTime.Now;
                progressReportInfo = new ProgressEventArgs(operation, totalBytesCopied, totalBytes);
                callback(obj, progressReportInfo);
                // If IsEnabled() on the args passed to the callback returns false, copying stops
                // after the current chunk.
                moreData = moreData && progressReportInfo.IsEnabled();
            }
        }
        // Makes sure the final count is reported when the last data chunk fell inside a throttle
        // gap.
        if (!countReported)
        {
            progressReportInfo = new ProgressEventArgs(operation, totalBytesCopied, totalBytes);
            callback(obj, progressReportInfo);
        }
    }
}
