/*
 * Passes path settings between processes through a named 4096-byte memory-mapped block. Publish
 * serializes CreateSettings to UTF-8 JSON and writes it after a 4-byte length header. Receive
 * polls for the block and parses the payload once a valid length appears. Report sends a message
 * to stderr, a callback or a message box. Dispose releases the published mapping.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Topten.JsonKit;

internal sealed class SharedSettingsChannel : IDisposable
{
    const uint MB_ICONERROR = 0x00000010;
    const uint MB_SETFOREGROUND = 0x00010000;

    public static PathSettings CreateSettings()
    {
        return new PathSettings()
        {
            Root = DataDirectory.GetDataRoot(),
            SettingsFolder = CommandLineOptions.Instance.GetRootDirectory(),
        };
    }

    static string GetName(string name)
    {
        // Publisher and receiver must pass the same name so that both open the same mapping.
        return "CantabileOSMB-" + name + StringDecoder.GetString(1409999516);
    }

    /// <summary>
    /// Kept open until Dispose, so the published block stays available to readers.
    /// </summary>
    MemoryMappedFile _pipe;

    public void Publish(string name)
    {
        try
        {
            var settingsBytes = Encoding.UTF8.GetBytes(Json.Format(CreateSettings()));
            // 4092 is 4096 minus the 4-byte length header. A payload that is too large is silently
            // not published.
            if (settingsBytes.Length > 4092)
                return;

            _pipe = MemoryMappedFile.CreateOrOpen(GetName(name), 4096);

            using (var acc = _pipe.CreateViewAccessor(0, 4096))
            {
                // The length is zeroed first and set only after the payload and a memory barrier.
                // A reader that sees a nonzero length therefore sees the whole payload.
                acc.Write(0, 0);
                acc.WriteArray(4, settingsBytes, 0, settingsBytes.Length);
                Thread.MemoryBarrier();
                acc.Write(0, settingsBytes.Length);
                acc.Flush();
            }
        }
        catch
        {
        }
    }

    public static PathSettings Receive(string name)
    {
        // Try to open...
        var sw = System.Diagnostics.Stopwatch.StartNew();
        while (true)
        {
            try
            {
                using (var pipe = MemoryMappedFile.OpenExisting(GetName(name), MemoryMappedFileRights.Read))
                {
                    using (var acc = pipe.CreateViewAccessor(0, 4096, MemoryMappedFileAccess.Read))
                    {
                        var len = acc.ReadInt32(0);
                        // A length of 0 means nothing has been published yet, so the loop keeps
                        // polling.
                        if (len > 0 && len <= 4096 - 4)
                        {
                            var buf = new byte[len];
                            acc.ReadArray(4, buf, 0, len);
                            return Json.Parse<PathSettings>(Encoding.UTF8.GetString(buf));
                        }
                    }
                }
            }
            catch
            {
            }

            // Polls every 50 ms and returns null after 5000 ms. Failures such as the mapping not
            // existing yet are swallowed and retried.
            if (sw.ElapsedMilliseconds >= 5000)
                return null;
            Thread.Sleep(50);
        }
    }


    [DllImport("user32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
    static extern int MessageBox(nint hWnd, string text, string caption, uint type);


    /// <summary>
    /// When tracing is on, the message goes to stderr. Otherwise it goes to the callback. With no
    /// callback, a native message box with an error icon is shown in the foreground.
    /// </summary>
    public static void Report(string msg, System.Action<string> stdErrFallback)
    {
        if (CommandLineOptions.Instance.HasAnyTrace())
        {
            System.Console.Error.WriteLine(msg);
        }
        else if (stdErrFallback != null)
        {
            stdErrFallback.Invoke(msg);
        }
        else
        {
            MessageBox(nint.Zero, msg, AppEnvironment.documentsFolderName, MB_ICONERROR | MB_SETFOREGROUND);
        }
    }

    public void Dispose()
    {
        // Releases the mapping held since Publish. The field is nulled so a second call does
        // nothing.
        _pipe?.Dispose();
        _pipe = null;
    }
}
