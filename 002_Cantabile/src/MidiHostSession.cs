/*
 * Runs a console loop that hosts one NativeHost and one Clock, acting as listener for both and
 * funnelling their requests onto the loop. The constructor creates the host, configures a
 * NativeProxy and hands it to the clock. Start picks an audio device if none is set, then opens
 * host, proxy and clock in that order. Stop2 closes them in reverse order.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Cantabile.Core;

internal sealed class MidiHostSession : ConsoleLoop, IDisposable, NativeHost.INativeListener, Clock.IEngineListener
{
    private Clock _clock;
    private NativeHost _host;
    private NativeProxy _proxy = new NativeProxy();

    public MidiHostSession([CallerFilePath] string filePath = null) : base(filePath)
    {
        // The host belongs to the constructing thread, because Current is per-thread and the
        // host's constructor throws if one already exists there.
        NativeHost.Current = new NativeHost(this, 1024);
        _host = NativeHost.Current;
        _proxy.SetState(NativeProxy.ExecutionState.Default);
        _proxy.SetMode(NativeProxy.ExecutionMode.Realtime);
        _proxy.SetAffinityMode(ThreadAffinityMode.Preferred);
        _proxy.SetThreadSlot(4);
        _clock = new Clock(this);
        _clock.SetProxy(_proxy);
    }

    public Clock GetEngine()
    {
        return _clock;
    }

    public void Start()
    {
        if (_clock.GetAudioDevice() == null)
        {
            // Only a WASAPI output device whose name contains the decoded text qualifies, and the
            // first match wins; with no match Start throws before anything is opened.
            DeviceInfo device = AudioDevice.GetDevices().FirstOrDefault(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut && d.GetName().Contains(StringDecoder.GetString(1410013650)));
            if (device != null)
            {
                _clock.SetAudioDevice(new AudioDevice(0, device));
                _clock.GetAudioDevice().SetEnabled(true);
            }
            else
            {
                throw new InvalidOperationException(StringDecoder.GetString(1410013667));
            }
        }
        NativeHost.Current.Open();
        _proxy.Start();
        _clock.Start();
    }

    public void Stop2()
    {
        _clock.Stop();
        _proxy.Stop();
        NativeHost.Current.Close();
    }

    public void Dispose()
    {
        Stop2();
        _proxy.Dispose();
        _clock.Dispose();
        NativeHost.Current.Dispose();
    }

    public void Restart()
    {
        Start();
        // Run comes from ConsoleLoop, and Stop2 follows once it returns.
        Run();
        Stop2();
    }

    protected override void OnKeyPressed(ConsoleKeyInfo key)
    {
        if (key.Key == ConsoleKey.G)
        {
            string report = _clock.GenerateReport();
            // The report is written beside the caller file path with only its extension swapped,
            // so a .cs path keeps its name and folder.
            string path = Path.ChangeExtension(GetFilePath(), StringDecoder.GetString(1410013205));
            File.WriteAllText(path, report);
            AppLogger.Log(StringDecoder.GetString(1410013219) + path);
            Clock.ShowReport(path);
            return;
        }
        KeyPressed?.Invoke(key);
    }

    void Clock.IEngineListener.OnProcessRequested()
    {
        // The clock's Process is posted to the loop rather than run inside the callback; the
        // host's Activate below is handled the same way.
        Post(_clock.Process);
    }

    void Clock.IEngineListener.OnEngineWarning()
    {
        AppLogger.Log(StringDecoder.GetString(1410013243));
    }

    void NativeHost.INativeListener.OnActivateRequested()
    {
        Post(_host.Activate);
    }

    void NativeHost.INativeListener.OnTickRequested()
    {
        Tick(false);
    }
}
