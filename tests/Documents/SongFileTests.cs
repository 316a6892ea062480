/*
 * Exercises songs and set lists end to end through the application object: saving and loading
 * files, the file-save command on the open song, stepping between set-list tracks, and cancelling
 * a delayed load. Each test gets its own temporary folder and a fresh AppHost, installed as the
 * current one with a logger that drops every message, and Dispose undoes both. The "AppHost"
 * collection keeps these tests from running alongside the others in it, because AppHost.SetCurrent
 * and the default logger are process-wide.
 */
using System;
using System.IO;
using System.Linq;
using Cantabile;
using Cantabile.Racks;
using Xunit;

namespace Tests.Documents
{
    // Songs and set lists through the application object, on the engine stand-in.
    [Collection("AppHost")]
    public class SongFileTests : IDisposable
    {
        /// <summary>
        /// Its members do nothing and give zero handles; it is internal so the engine, recording
        /// and host listener tests build their hosts with it too.
        /// </summary>
        internal sealed class DeviceHandle : PerformanceSession.IAudioDeviceHandle
        {
            public nint GetWindowHandle() => 0;
            public void OnActivateRequested() { }
            public void OnTickRequested() { }
            public nint RegisterNativeCallback(int count, bool enabled, Action<nint> callback) => 0;
            public void ReleaseNativeHandle(nint handle) { }
            public void OnPlayRequested() { }
            public void OnStopRequested() { }
        }

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets a folder named by a fresh GUID in
        /// "N" form (32 hex digits, no hyphens).
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "song-tests-" + Guid.NewGuid().ToString("N"));
        readonly AppHost _host;

        public SongFileTests()
        {
            Directory.CreateDirectory(_folder);
            _host = new AppHost(new SessionOptions { DeviceHandle = new DeviceHandle() });
            AppHost.SetCurrent(_host);
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
        }

        public void Dispose()
        {
            // The host is disposed before the folder goes; the recursive delete removes every song
            // and set list the test wrote.
            _host.Dispose();
            AppHost.SetCurrent(null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Saves an empty song as name.song and returns its path, so set-list entries point at
        /// files that exist; the set-list test reads the names back as "One", "Two" and "Three".
        /// </summary>
        string WriteSong(string name)
        {
            var song = new Song();
            var path = Path.Combine(_folder, name + ".song");
            song.SaveFile(path, true);
            return path;
        }

        /// <summary>
        /// One round trip covers a slot, its wire and the state list: the states come back in
        /// insertion order with their program numbers 1 and 2.
        /// </summary>
        [Fact]
        public void ASongWithAPluginSlotARouteAndTwoStatesSavesAndLoadsBackEqual()
        {
            var song = new Song();
            var slot = new PluginHost();
            slot.SetName("Piano");
            song.GetObjects().Add(slot);
            var route = new AudioRouteObject();
            route.SetSourcePort("Left");
            route.SetTarget(RoutableObjectKind.OutputPortProvider, "Main Output", "Left");
            slot.GetWires().Add(route);
            song.InsertState("Verse", 1, null, false, false);
            song.InsertState("Chorus", 2, null, false, false);

            var path = Path.Combine(_folder, "a.song");
            song.SaveFile(path, true);
            var back = new Song();
            back.LoadFile(path, null);

            Assert.Equal(new[] { "Verse", "Chorus" }, back.GetStateList().Select(s => s.GetName()));
            Assert.Equal(new[] { 1, 2 }, back.GetStateList().Select(s => s.GetBankedProgramNumber()));
            var backSlot = back.GetObjects().OfType<PluginHost>().Single();
            Assert.Equal("Piano", backSlot.GetName());
            var backRoute = backSlot.GetWires().OfType<AudioRouteObject>().Single();
            Assert.Equal("Main Output", backRoute.GetTargetName());
        }

        // The file commands on a song's tab, as its rack view's handler gives them the song.
        sealed class SongFileCommands : FileCommandHandler
        {
            public SongFileCommands() : base(new object()) { }
            /// <summary>
            /// The save acts on whatever song the host has open, not on a Song built in the test;
            /// SetDocument is ignored and no workspace view is given.
            /// </summary>
            protected override RackDocument GetDocument() => AppHost.GetInstance().GetCurrentSong();
            protected override void SetDocument(RackDocument document) { }
            protected override SplitRackView GetWorkspace() => null;
        }

        // File > Save on the current song, with the engine running, writes the song and leaves its
        // racks processing (the save stopped them, as before the song's close).
        [Fact]
        public void SavingTheCurrentSongWritesItAndKeepsItsRacksProcessing()
        {
            // Single throws unless exactly one available driver is WASAPIOut.
            _host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
            _host.StartEngine();
            var song = new Song();
            song.AddEmbeddedRack(new AudioMidiRack(), null);
            var path = Path.Combine(_folder, "a.song");
            song.SaveFile(path, true);
            Assert.True(_host.OpenSong(path, null));
            // The rack comes from the host's opened copy, since that copy is what the save command
            // writes.
            var rack = _host.GetCurrentSong().GetObjects().OfType<RackHost2>().Single().GetRack();
            // Deleting the file first makes the later File.Exists check prove the command wrote
            // it.
            File.Delete(path);

            Assert.True(new SongFileCommands().ExecuteCommand("file.save", null));

            Assert.True(File.Exists(path));
            Assert.True(rack.IsProcessing());
            _host.StopEngine();
        }

        [Fact]
        public void ASetListOfThreeSongsGivesTheNextAndPreviousSong()
        {
            var setList = new Playlist();
            foreach (var name in new[] { "One", "Two", "Three" })
            {
                var entry = new SongPerformance();
                entry.SetSongFile(WriteSong(name));
                // Inserting at the current count appends, so the order is One, Two, Three.
                setList.InsertSong(setList.GetSongs().Count, entry);
            }
            var path = Path.Combine(_folder, "gig.setlist");
            setList.SaveToFile(path, true);

            var back = new Playlist();
            back.LoadFromFile(path);
            var tracks = back.GetTracks();
            Assert.Equal(new[] { "One", "Two", "Three" }, tracks.Select(t => t.GetSongName()));
            // GetAdjacentTrack takes a step of 1 or -1 and a wrap flag: without wrap, stepping
            // past the last track gives null; with wrap, the last plus 1 gives the first and the
            // first minus 1 gives the last.
            Assert.Same(tracks[1], back.GetAdjacentTrack(tracks[0], 1, false));
            Assert.Same(tracks[1], back.GetAdjacentTrack(tracks[2], -1, false));
            Assert.Null(back.GetAdjacentTrack(tracks[2], 1, false));
            Assert.Same(tracks[0], back.GetAdjacentTrack(tracks[2], 1, true));
            Assert.Same(tracks[2], back.GetAdjacentTrack(tracks[0], -1, true));
        }

        // A delayed song load that a later load request cancels leaves no pending song behind:
        // steps count from the current song again.
        [Fact]
        public void ACancelledDelayedSongLoadLeavesNoPendingSong()
        {
            var setList = new Playlist();
            var entry = new SongPerformance();
            entry.SetSongFile(WriteSong("One"));
            setList.InsertSong(0, entry);
            // Sets the host's load-request callback to a no-op for the requests below.
            _host.loadRequested = message => { };

            setList.LoadTrack(LoadTarget.SetList, entry, LoadMode.Delayed, "Next", null);
            Assert.Same(entry, setList.GetTargetTrack());
            // The instant state load is the later request; it must clear the target track the
            // delayed load left on the set list.
            _host.LoadWithMode(LoadMode.Instant, StateLoadTarget.Song, "State", loaded => { });

            Assert.Null(setList.GetTargetTrack());
        }
    }
}
