using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.Transport
{
    // The metronome and the transport as the program runs them: the application object on the
    // engine stand-in, its engine started, a new song current.
    [Collection("AppHost")]
    public class TransportTests : IDisposable
    {
        // The test thread's loop: what is posted to it runs when the engine ticks while the thread
        // waits on it (NativeHost.Run), as the window's messages do in the program.
        sealed class Loop : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));
            public void Drain()
            {
                while (_posted.TryDequeue(out var p))
                    p.Item1(p.Item2);
            }
        }

        sealed class DeviceHandle : PerformanceSession.IAudioDeviceHandle
        {
            public Loop Loop;
            public nint GetWindowHandle() => 0;
            public void OnActivateRequested() { }
            public void OnTickRequested() => Loop.Drain();
            public nint RegisterNativeCallback(int count, bool enabled, Action<nint> callback) => 0;
            public void ReleaseNativeHandle(nint handle) { }
            public void OnPlayRequested() { }
            public void OnStopRequested() { }
        }

        readonly Loop _loop = new Loop();
        readonly SynchronizationContext _previous = SynchronizationContext.Current;
        readonly AppHost _host;

        public TransportTests()
        {
            SynchronizationContext.SetSynchronizationContext(_loop);
            _host = new AppHost(new SessionOptions { DeviceHandle = new DeviceHandle { Loop = _loop } });
            AppHost.SetCurrent(_host);
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
        }

        public void Dispose()
        {
            _host.Dispose();
            AppHost.SetCurrent(null);
            SynchronizationContext.SetSynchronizationContext(_previous);
        }

        [Fact]
        public void TheSongsMetronomeDrivesTheTransportsTempoAndTheTransportPlaysAndStops()
        {
            _host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
            _host.StartEngine();
            Assert.Null(_host.GetEngineStartupException());
            _host.CreateNewSong(null);
            CommandQueue.Instance.WaitForFlush();

            // The song processes while the engine runs: its metronome is the transport's item.
            var song = _host.GetCurrentSong();
            var transport = _host.GetTransport();
            Assert.IsType<MetronomeSettings>(transport.GetCurrentItem());

            // The tempo the metronome panel sets on the song is the transport's.
            song.Metronome.SetTempo(121);
            Assert.Equal(121, transport.GetSongPosition().Tempo);

            // control.play and control.stop as the main window's commands call them
            transport.Play();
            Assert.Equal(Cantabile.Core.TransportState.Playing, transport.GetTransportState());
            transport.Next();
            Assert.Equal(Cantabile.Core.TransportState.Stopped, transport.GetTransportState());
            // Stopped, the transport commands stay enabled (their state reads IsPlaying: an item to control)
            Assert.True(transport.IsPlaying());

            // The engine stops only after the song has stopped processing and left the transport.
            _host.StopEngine();
            Assert.Null(transport.GetCurrentItem());
            Assert.False(transport.IsPlaying());
        }

        // Turning the song's transport name override off with no item of that name keeps the
        // metronome (the default item, already active) the transport's item, listed once.
        [Fact]
        public void TurningTheNameOverrideOffKeepsTheMetronomeListedOnce()
        {
            _host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
            _host.StartEngine();
            _host.CreateNewSong(null);
            CommandQueue.Instance.WaitForFlush();
            var transport = _host.GetTransport();
            var metronome = transport.GetCurrentItem();

            _host.GetCurrentSong().GetRouter().SetNameOverrideEnabled(false);

            Assert.Same(metronome, transport.GetCurrentItem());
            Assert.Single(transport.GetItems(), x => x == metronome);
            _host.StopEngine();
        }

        // A plugin slot in the song (any *.vst3 file on the engine stand-in) is started when the
        // song processes, its output joined to the song, and stopped with the engine.
        [Fact]
        public void APluginSlotInTheSongRunsWhileTheEngineRuns()
        {
            var file = Path.Combine(Path.GetTempPath(), "transport-" + Guid.NewGuid().ToString("N") + ".vst3");
            File.WriteAllBytes(file, new byte[0]);
            _host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
            _host.StartEngine();
            _host.CreateNewSong(null);
            var slot = new PluginHost();
            slot.SetPluginPath(file);
            slot.SetRunMode(Cantabile.RunMode.Running);
            slot.LoadPlugin();
            _host.GetCurrentSong().InsertObject(-1, slot);
            CommandQueue.Instance.WaitForFlush();

            Assert.NotNull(slot.GetWiringPath());
            _host.StopEngine();
            Assert.Null(slot.GetWiringPath());
            File.Delete(file);
        }

        // A song holding a rack, saved to a file and opened while the engine runs; gives the file.
        string OpenASongWithARackWhileTheEngineRuns()
        {
            var path = Path.Combine(Path.GetTempPath(), "transport-" + Guid.NewGuid().ToString("N") + ".song");
            var song = new Song();
            song.AddEmbeddedRack(new AudioMidiRack(), null);
            song.SaveFile(path, true);
            _host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
            _host.StartEngine();
            Assert.True(_host.OpenSong(path, null));
            CommandQueue.Instance.WaitForFlush();
            return path;
        }

        // A song holding a rack, with routes into and out of its host, opened while the engine
        // runs: the host runs with the song and so do the routes through it (the host gave no
        // running part: the song's start ended the program).
        [Fact]
        public void ASongWithARackOpenedWhileTheEngineRunsRunsTheRoutesThroughItsHost()
        {
            var path = OpenASongWithARackWhileTheEngineRuns();

            var song = _host.GetCurrentSong();
            var host = song.GetObjects().OfType<RackHost2>().Single();
            Assert.NotNull(host.GetWiringPath());
            Assert.All(song.GetMainInput().GetWires().Concat(host.GetWires()), w => Assert.NotNull(w.GetWiringPath()));
            _host.StopEngine();
            File.Delete(path);
        }

        // A MIDI port taken out of a rack's ports while the rack plays is closed, and the ports
        // kept stay open.
        [Fact]
        public void AMidiPortRemovedFromAPlayingRackIsClosed()
        {
            var path = OpenASongWithARackWhileTheEngineRuns();
            var rack = _host.GetCurrentSong().GetObjects().OfType<RackHost2>().Single().GetRack();
            var removed = rack.GetMidiPorts().First(x => x.IsInput);
            Assert.NotNull(removed.GetState());

            rack.SetMidiPorts(rack.GetMidiPorts().Where(x => x != removed).ToList());
            _host.GetNativeHost().Run(() => !rack.GetMidiPorts().Contains(removed));

            Assert.Null(removed.GetState());
            Assert.All(rack.GetMidiPorts(), x => Assert.NotNull(x.GetState()));
            _host.StopEngine();
            File.Delete(path);
        }

        // The web page host the transport's route runs in, on a port of this machine.
        sealed class Page : HttpPageHost
        {
            public void Start(string prefix)
            {
                var menu = new MenuContainer();
                menu.Add(CreateSessionFactory());
                StartListening(new[] { prefix }, menu);
            }

            public ObjectFactoryBase Sessions => GetSessionFactory();
            public void End() => Stop();
        }

        // A web client listening to the transport's events is sent the tempo when the
        // transport reports a tempo change.
        [Fact]
        public void AWebClientOfTheTransportIsSentTheTempoWhenItChanges()
        {
            _host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
            _host.StartEngine();
            _host.CreateNewSong(null);
            CommandQueue.Instance.WaitForFlush();
            _host.GetCurrentSong().Metronome.SetTempo(121);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var page = new Page();
            page.Start($"http://127.0.0.1:{port}/");
            using var client = new ClientWebSocket();
            client.ConnectAsync(new Uri($"ws://127.0.0.1:{port}/"), TestContext.Current.CancellationToken).GetAwaiter().GetResult();
            Assert.True(SpinWait.SpinUntil(() => page.Sessions.GetConnections().Count == 1, 10000));
            var service = new TransportService();
            service.Initialize(page, (SessionHub)page.Sessions.GetConnections()[0], null);
            service.messageId = 1;
            service.OnEnter();

            _host.GetTransport().tempoChanged.Invoke();

            var buffer = new byte[1024];
            var got = client.ReceiveAsync(buffer, TestContext.Current.CancellationToken).WaitAsync(TimeSpan.FromSeconds(10)).GetAwaiter().GetResult();
            var text = Encoding.UTF8.GetString(buffer, 0, got.Count);
            Assert.Contains("\"Tempo\"", text);
            Assert.Contains("121", text);
            service.OnClose();
            client.CloseAsync(WebSocketCloseStatus.NormalClosure, "", TestContext.Current.CancellationToken).GetAwaiter().GetResult();
            page.End();
            _host.StopEngine();
        }
}
}
