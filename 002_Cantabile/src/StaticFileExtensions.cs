/*
 * Serves files or streams over an HttpExchange, optionally as conditional responses keyed by an
 * MD5 entity tag, and also holds loop state data and a volume control that throttles forwarded
 * changes. WriteFileAsync opens the file and passes it to WriteStreamAsync. That method hashes the
 * stream, answers 304 when the request's If-None-Match matches, and otherwise copies the body with
 * status 200. ThrottledDispatcher lets one pending call at a time through a tick-based scheduled
 * callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using App;
using Cantabile.Core;
using Topten.GuiKit;

static class StaticFileExtensions
{
    public static async Task WriteFileAsync(this HttpExchange context, string filename, bool conditional)
    {
        // The stream is disposed after the write finishes, on both the 304 path and the 200 path.
        using (FileStream stream = File.OpenRead(filename))
            await context.WriteStreamAsync(stream, File.GetLastWriteTime(filename), MimeTypes.GetMimeType(filename), conditional);
    }

    /// <summary>
    /// The content stream must be seekable, because hashing resets Position and Length is read for
    /// ContentLength64.
    /// </summary>
    public static async Task WriteStreamAsync(this HttpExchange context, Stream content, DateTime lastWrite, string mimeType, bool conditional)
    {
        // Fingerprint
        if (conditional)
        {
            // Get etag
            string etag = string.Format("\"{0}\"", GetMd5Sum(content));

            // Set etag
            context.GetResponse().Headers["ETag"] = etag;

            // Set last modified
            context.GetResponse().Headers["Last-Modified"] = "Wed, 03 Oct 2012 22:09:46 GMT";
            context.GetResponse().Headers["Expires"] = lastWrite.ToString("R");

            // Already fetched?
            if (context.GetRequest().Headers.Get("If-None-Match") == etag)
            {
                // The match is an exact string comparison with the quoted hash. A request that
                // sends a list of tags or a weak tag therefore gets the full body. No body is
                // written on this path.
                context.GetResponse().StatusCode = 304;
                context.GetResponse().StatusDescription = "Not Modified";
                context.Close2();
                return;
            }
        }

        // Send
        context.GetResponse().ContentType = mimeType;
        context.GetResponse().ContentLength64 = content.Length;
        context.GetResponse().StatusCode = 200;
        context.GetResponse().StatusDescription = "OK";
        // Copies from the current position. After hashing that position is 0; for unconditional
        // calls it is wherever the caller left it.
        await content.CopyToAsync(context.GetResponse().OutputStream);
        await context.GetResponse().OutputStream.FlushAsync();
        context.Close2();
    }

    /// <summary>
    /// Hashes the whole stream from the start, then rewinds it again so the caller can send it. The
    /// 16-byte hash becomes 32 lowercase hex characters; for example, a byte 0x0A becomes "0a".
    /// </summary>
    static string GetMd5Sum(Stream stream)
    {
        // Reset
        stream.Position = 0;

        using (var md5 = MD5.Create())
        {
            // Calculate MD5
            byte[] hash = md5.ComputeHash(stream);

            // Reset
            stream.Position = 0;

            // Convert to hex
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));
            return sb.ToString();
        }
    }
}

public struct LoopStateInfo
{
    public TransportClip.Segment Segment;
    public LoopRegion Item;
    public int Index;
    /// <summary>
    /// Stored as a byte, and IsActive treats any non-zero value as active.
    /// </summary>
    byte active;

    public bool IsActive() => active != 0;

    /// <summary>
    /// Maps the five known modes to localized labels. Any other value throws InvalidDataException.
    /// </summary>
    public static string GetLoopModeLabel(LoopMode mode) => mode switch
    {
        LoopMode.None => Localizer.Localize(StringDecoder.GetString2(1410071402), null),
        LoopMode.Auto => Localizer.Localize(StringDecoder.GetString2(1410027640), null),
        LoopMode.Loop => Localizer.Localize(StringDecoder.GetString2(1410027653), null),
        LoopMode.LoopOnce => Localizer.Localize(StringDecoder.GetString2(1410027666), null),
        LoopMode.Break => Localizer.Localize(StringDecoder.GetString2(1410027682), null),
        _ => throw new InvalidDataException(),
    };
}

class ThrottledDispatcher : IVolumeControl
{
    TickAllocator allocator;
    int tickOffset;
    int tickCount;
    bool holdClock;
    /// <summary>
    /// Set while a callback is pending. Schedule ignores calls until the action, or the second
    /// callback given to ScheduleCallback, clears it.
    /// </summary>
    bool scheduled;
    bool cancelled;
    IVolumeControl target;

    public ThrottledDispatcher(TickAllocator allocator, int tickOffset, int tickCount, bool holdClock, IVolumeControl target)
    {
        this.allocator = allocator;
        this.tickOffset = tickOffset;
        this.tickCount = tickCount;
        this.holdClock = holdClock;
        this.target = target;
        cancelled = false;
    }

    public void Cancel()
    {
        cancelled = true;
    }

    /// <summary>
    /// Only the first call in a pending window is kept, so a later change made before the callback
    /// runs is dropped rather than replacing the earlier value. Ticks are reserved from the shared
    /// allocator using this dispatcher's offset and count.
    /// </summary>
    protected virtual void Schedule(Action action)
    {
        if (scheduled)
            return;

        scheduled = true;
        uint ticks = allocator.ReserveTicks(tickOffset, tickCount);
        AppHost.GetInstance().ScheduleCallback(holdClock, ticks, action, () =>
        {
            scheduled = false;
        });
    }

    /// <summary>
    /// Reads pass straight through to the target with no throttling.
    /// </summary>
    double IVolumeControl.GetVolume() => target.GetVolume();

    void IVolumeControl.SetVolume(bool flag, double value)
    {
        Schedule(() =>
        {
            // Cancel stops the forward, but the flag is still cleared, so later calls keep
            // scheduling.
            if (!cancelled)
                target.SetVolume(flag, value);
            scheduled = false;
        });
    }

    void IVolumeControl.SetValue(bool flag, object value)
    {
        Schedule(() =>
        {
            if (!cancelled)
                target.SetValue(flag, value);
            scheduled = false;
        });
    }
}
