/*
 * Wraps a native audio engine object. Each setter stores its value in a field and forwards it
 * through InvokeNative, and each getter returns that stored field without asking native code. Open
 * asks native code to start the engine and records the buffer duration that ToPercent divides by;
 * Close undoes both. Native code reports play and stop requests through a registered callback,
 * which OnNotify routes to the IEngineListener given to the constructor. Items added to or removed
 * from the observable list are passed on to native code, and static helpers read system time and
 * run an external tool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Topten.GuiKit;

public sealed class Clock : NativeHandleObject
{
    public interface IEngineListener
    {
        void OnPlayRequested();
        void OnStopRequested();
    }

    enum Notification
    {
        PlayRequested,
        StopRequested,
    }

    delegate void NotificationCallback(int type);

    IEngineListener _listener;
    /// <summary>
    /// Kept in a field so the delegate handed to native code stays reachable while native code may
    /// call it; Dispose passes null in its place.
    /// </summary>
    NotificationCallback _callback;
    NativeProxy _source;
    AudioDevice _target;
    bool _enabled;
    Cantabile.Core.SrcQuality _quality;
    int _bufferSize;
    IIndexedHandle _format;
    bool _isOpen;
    /// <summary>
    /// Seconds of audio in one device buffer, set by Open and reset to 0 by Close.
    /// </summary>
    double _bufferDuration;

    [DllImport("CantabileCore", EntryPoint = "SystemTimeMS")]
    public static extern uint GetTickCount();

    [DllImport("CantabileCore", EntryPoint = "SystemTimeUS")]
    public static extern long SystemTimeUS();

    ObservableList<RegisteredListItem> _items = new ObservableList<RegisteredListItem>();

    /// <summary>
    /// A null listener is rejected because OnNotify calls it without a check.
    /// </summary>
    public Clock(IEngineListener listener) : base(NativeInterop.Interop_Construct(NativeFunction.Clock, 0))
    {
        if (listener == null)
            throw new InvalidOperationException();
        _listener = listener;
        _callback = new NotificationCallback(OnNotify);
        InvokeNative(0, _callback);
        _items.onItemAdded = OnItemAdded;
        _items.onItemRemoved = OnItemRemoved;
    }

    /// <summary>
    /// Tick count captured once, when the type is first initialized.
    /// </summary>
    public static uint startTimeMs = GetTickCount();

    /// <summary>
    /// Starts at 0, so the first Mark logs the whole SystemTimeUS value rather than a gap.
    /// </summary>
    static long lastMarkUS;

    /// <summary>
    /// Marks a point in a timed run (a state load, say): logs the time since the last mark.
    /// </summary>
    public static void Mark()
    {
        long now = SystemTimeUS();
        AppLogger.LogVerbose("{0} us", now - lastMarkUS);
        lastMarkUS = now;
    }

    /// <summary>
    /// Close runs first so an open engine is shut down before the callback is cleared and the base
    /// releases the handle; the registry is cleared only if it points at this instance.
    /// </summary>
    public override void Dispose()
    {
        Close();
        if (ReferenceEquals(RegisteredListItem.DefaultRegistry, this))
            RegisteredListItem.DefaultRegistry = null;
        if (GetHandle3() != IntPtr.Zero)
            InvokeNative(0, (Delegate)null);
        base.Dispose();
    }

    /// <summary>
    /// Called by native code with a Notification value; any other value is ignored.
    /// </summary>
    void OnNotify(int type)
    {
        switch ((Notification)type)
        {
            case Notification.PlayRequested:
                _listener.OnPlayRequested();
                break;
            case Notification.StopRequested:
                _listener.OnStopRequested();
                break;
        }
    }

    public string GetTextInfo()
    {
        return GetStringValue(19, 0);
    }

    public NativeProxy GetProxy()
    {
        return _source;
    }

    public void SetProxy(NativeProxy source)
    {
        InvokeNative(1, _source = source);
    }

    public void ThrowIfOpen()
    {
        if (_isOpen)
            throw new InvalidOperationException(StringDecoder.GetString(1410031526));
    }

    public AudioDevice GetAudioDevice()
    {
        return _target;
    }

    public void SetAudioDevice(AudioDevice target)
    {
        // The audio device, double precision and quality can only change while closed. Proxy, buffer size and output node
        // have no such check.
        ThrowIfOpen();
        InvokeNative(2, _target = target);
    }

    public bool GetDoublePrecision()
    {
        return _enabled;
    }

    public void SetDoublePrecision(bool enabled)
    {
        ThrowIfOpen();
        InvokeNative(3, _enabled = enabled);
    }

    public Cantabile.Core.SrcQuality GetSrcQuality()
    {
        return _quality;
    }

    public void SetSrcQuality(Cantabile.Core.SrcQuality quality)
    {
        ThrowIfOpen();
        InvokeNative(4, (int)(_quality = quality));
    }

    public int GetBufferSize()
    {
        return _bufferSize;
    }

    public void SetBufferSize(int bufferSize)
    {
        InvokeNative(5, _bufferSize = bufferSize);
    }

    public IIndexedHandle GetOutputNode()
    {
        return _format;
    }

    public void SetOutputNode(IIndexedHandle format)
    {
        InvokeNative(6, NativeHandleExtensions2.ToNativeHandle(_format = format));
    }

    /// <summary>
    /// Opening twice throws. A zero result from native call 7 leaves _isOpen false and throws with
    /// the host status. The cast to double avoids integer division: 512 samples at 48000 Hz gives
    /// 512 / 48000 ≈ 0.01067 s, where integer division would give 0.
    /// </summary>
    public void Open()
    {
        if (_isOpen)
            throw new InvalidOperationException(StringDecoder.GetString(1410031574));

        using (AppLogger.Scope(StringDecoder.GetString(1410031592)))
        {
            _isOpen = InvokeNative(7) != IntPtr.Zero;
            if (!_isOpen)
                throw new ProgramException(NativeHost.Current.GetStatus());
            _bufferDuration = GetAudioDevice().GetBufferSize() / (double)GetAudioDevice().GetSampleRate();
        }
    }

    /// <summary>
    /// Does nothing when not open, so Dispose can call it unconditionally.
    /// </summary>
    public void Close()
    {
        if (!_isOpen)
            return;

        using (AppLogger.Scope(StringDecoder.GetString(1410031613)))
        {
            InvokeNative(8);
            _isOpen = false;
            _bufferDuration = 0;
        }
    }

    public void Start()
    {
        InvokeNative(9);
    }

    /// <summary>
    /// Runs the processing the engine asked for, on the caller's thread.
    /// </summary>
    public void Process()
    {
        InvokeNative(11);
    }

    public double GetPercent()
    {
        return ToPercent(GetDoubleValue(10, 0));
    }

    /// <summary>
    /// Expresses a time in seconds as a percentage of one buffer: with a 0.01067 s buffer, 0.005
    /// gives 0.005 * 100 / 0.01067 ≈ 46.9. Returns 0 while closed instead of dividing by zero.
    /// </summary>
    public double ToPercent(double value)
    {
        if (_bufferDuration == 0)
            return 0;
        return value * 100 / _bufferDuration;
    }

    public ObservableList<RegisteredListItem> GetItems()
    {
        return _items;
    }

    public string GetLabelText()
    {
        return GetStringValue(13, 0);
    }

    public void SetSuspended(bool paused)
    {
        InvokeNative(14, paused);
    }

    public void SetMuted(bool muted)
    {
        InvokeNative(15, muted);
    }

    public bool IsActive()
    {
        return InvokeNative(16) != IntPtr.Zero;
    }

    public void Stop()
    {
        InvokeNative(17);
    }

    /// <summary>
    /// Native code fills this zero-initialized stack local through its address, and the struct is
    /// returned by value.
    /// </summary>
    public unsafe SongPosition GetPosition()
    {
        SongPosition position = default(SongPosition);
        InvokeNative(18, (nint)(&position));
        return position;
    }

    /// <summary>
    /// Runs one tool with inputFile and outputFile (the input path with its extension changed) in
    /// its arguments, then starts a second program on outputFile without waiting for it.
    /// </summary>
    public static void RunExternalTool(string inputFile)
    {
        string outputFile = Path.ChangeExtension(inputFile, StringDecoder.GetString(1410031123));
        var psi = new ProcessStartInfo() { FileName = StringDecoder.GetString(1410031128) };
        psi.Arguments = StringDecoder.GetString(1410031167) + inputFile + StringDecoder.GetString(1410031197) + outputFile + StringDecoder.GetString(1410066290);
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;

        using (var process = System.Diagnostics.Process.Start(psi))
        {
            // Standard error is read asynchronously while standard output is read to the end on
            // this thread, so neither redirected pipe can fill and stall the child process.
            var errorTask = process.StandardError.ReadToEndAsync();
            process.StandardOutput.ReadToEnd();
            string error = errorTask.Result;
            process.WaitForExit();
            // A nonzero exit code prints the captured error text and returns before the second
            // program is started.
            if (process.ExitCode != 0)
            {
                Console.WriteLine(StringDecoder.GetString(1410031211) + error);
                return;
            }
        }

        System.Diagnostics.Process.Start(new ProcessStartInfo()
        {
            FileName = StringDecoder.GetString(1410031225),
            Arguments = StringDecoder.GetString(1410066290) + outputFile + StringDecoder.GetString(1410066290),
            UseShellExecute = false,
        });
    }

    /// <summary>
    /// These list hooks pass each added or removed item to native code, keeping its view in step
    /// with _items.
    /// </summary>
    void OnItemAdded(int index, RegisteredListItem item)
    {
        InvokeNative(11, item);
    }

    void OnItemRemoved(int index, RegisteredListItem item)
    {
        InvokeNative(12, item);
    }
}
