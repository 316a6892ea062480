using System;
using System.IO;
using System.Linq;
using Cantabile.Racks;
using Xunit;

namespace Tests.Racks
{
    [Collection("AppHost")]
    public class RackTests : IDisposable
    {
        readonly string _folder = Path.Combine(Path.GetTempPath(), "rack-tests-" + Guid.NewGuid().ToString("N"));
        readonly AppHost _host;

        public RackTests()
        {
            Directory.CreateDirectory(_folder);
            _host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
            AppHost.SetCurrent(_host);
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
        }

        public void Dispose()
        {
            _host.Dispose();
            AppHost.SetCurrent(null);
            Directory.Delete(_folder, true);
        }

        // A song linking a rack file: opened, the rack is loaded from its file through the session
        // (one rack for every host linking that file), and when the song is let go the rack's
        // edits are saved to its own file.
        [Fact]
        public void ASongsLinkedRackIsLoadedFromItsFileAndItsEditsAreSavedBackToIt()
        {
            var rackPath = Path.Combine(_folder, "Piano" + AppEnvironment.RackDefExt);
            var rack = new AudioMidiRack();
            rack.InsertState("Soft", 1, null, false, false);
            rack.SaveFile(rackPath, true);
            _host.CreateNewSong(null);
            var song = _host.GetCurrentSong();
            song.CreateEmbeddedRack(rackPath, null);
            song.CreateEmbeddedRack(rackPath, null);
            var songPath = Path.Combine(_folder, "a.song");
            song.SaveFile(songPath, true);

            Assert.True(_host.OpenSong(songPath, null));
            var hosts = _host.GetCurrentSong().GetObjects().OfType<RackHost2>().ToList();
            var linked = hosts[0].GetRack();
            Assert.NotNull(linked);
            Assert.Same(linked, hosts[1].GetRack());
            Assert.True(linked.IsRunning() && linked.IsActive());
            Assert.Equal(new[] { "Soft" }, linked.GetStateList().Select(s => s.GetName()));
            linked.InsertState("Loud", 2, null, false, false);
            Assert.True(linked.IsModified());

            _host.CreateNewSong(null);

            var back = new AudioMidiRack();
            back.LoadFile(rackPath, null);
            Assert.Equal(new[] { "Soft", "Loud" }, back.GetStateList().Select(s => s.GetName()));
        }

        // A song holding a host linked to a rack file contains any other host linked to that
        // same file.
        [Fact]
        public void ASongLinkingARackFileContainsAnotherHostLinkedToThatFile()
        {
            var rackPath = Path.Combine(_folder, "Piano" + AppEnvironment.RackDefExt);
            new AudioMidiRack().SaveFile(rackPath, true);
            var song = new Song();
            song.CreateEmbeddedRack(rackPath, null);
            var other = new RackHost2();
            other.SetRackFile(rackPath);

            Assert.True(song.ContainsRack(other));
        }

        // A rack added to a rack is wired in from the outer rack's MIDI input to the added rack's
        // MIDI input, and out from its audio output to the outer rack's audio output.
        [Fact]
        public void ARackAddedToARackIsRoutedInAndOutThroughItsPorts()
        {
            var outer = new AudioMidiRack();
            var added = new AudioMidiRack();
            outer.AddEmbeddedRack(added, null);

            var host = outer.GetObjects().OfType<RackHost2>().Single();
            var into = outer.GetMainInput().GetWires().Single();
            Assert.Equal(host.GetName(), into.GetTargetName());
            Assert.Equal(added.GetMidiPorts().Single(x => x.IsInput).GetDisplayName(), into.GetTargetPort());
            var outOf = host.GetWires().Single();
            Assert.Equal(added.GetAudioPorts().Single(x => !x.IsInput).GetDisplayName(), outOf.GetSourcePort());
            Assert.Equal(outer.GetMainOutput().GetName(), outOf.GetTargetName());
        }

        // A song's embedded rack, saved inside the song with no name of its own, goes by its host's
        // name (its rack tab's title) when the song is opened again.
        [Fact]
        public void ASongsEmbeddedRackOpenedAgainGoesByItsHostsName()
        {
            var rack = new AudioMidiRack();
            rack.SetCustomName("Strings");
            var song = new Song();
            song.AddEmbeddedRack(rack, null);
            var songPath = Path.Combine(_folder, "a.song");
            song.SaveFile(songPath, true);

            var back = new Song();
            back.LoadFile(songPath, null);
            Assert.Equal("Strings", back.GetObjects().OfType<RackHost2>().Single().GetRack().GetName());
        }

        // A state linked to one other state, unlinked: the state takes a new id of its own, and
        // the other, no longer linked, loses its own unlinked id; undo links them again.
        [Fact]
        public void UnlinkingOneOfTwoLinkedStatesClearsTheOthersOwnIdAndUndoRestoresIt()
        {
            var rack = new AudioMidiRack();
            var soft = rack.InsertState("Soft", 1, null, false, false);
            var linked = rack.InsertState("Soft linked", 2, soft, false, false);
            long ownId = soft.GetIdNonLinked();
            Assert.NotEqual(0L, ownId);

            rack.DeleteState(linked);

            Assert.NotEqual(soft.GetId(), linked.GetId());
            Assert.Equal(0L, soft.GetIdNonLinked());

            rack.GetUndoStack().Undo();

            Assert.Equal(soft.GetId(), linked.GetId());
            Assert.Equal(ownId, soft.GetIdNonLinked());
        }

        // A media file added to a song's player belongs to that player: editing it afterwards marks
        // the song modified.
        [Fact]
        public void EditingAFileAddedToAMediaPlayerMarksTheSongModified()
        {
            _host.CreateNewSong(null);
            var song = _host.GetCurrentSong();
            var player = new MediaPlayerRack();
            song.InsertObject(-1, player);
            var track = new MediaTrack();
            track.SetFileName(Path.Combine(_folder, "take.wav"));
            player.AddFiles(new[] { track });
            song.SaveFile(Path.Combine(_folder, "a.song"), true);

            track.SetLoopCount(2);

            Assert.True(song.IsModified());
        }

        // The song's Load State with Program binding: the state picked from its choice list is
        // the one queued for loading when the binding fires.
        [Fact]
        public void TheStatePickedForLoadStateWithProgramIsTheOneQueuedToLoad()
        {
            _host.CreateNewSong(null);
            _host.loadRequested = message => { };
            var song = _host.GetCurrentSong();
            var soft = song.InsertState("Soft", 5, null, false, false);
            song.InsertState("Loud", 3, null, false, false);
            var command = (ProgramCommand)new TransposeViewModel(_host).FindTarget("loadStateWithProgram");
            command.Mode = Cantabile.LoadMode.Delayed;

            var choices = ((ChoiceItemBase)command.LookupValue("name")).GetChoices().ToList();
            command.Program = (int)choices[0].Item1;
            command.SetValue(1);

            Assert.Same(soft, song.GetPendingOrCurrentState());
        }
    }
}
