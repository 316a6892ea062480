/*
 * Turns edition feature checks into command restrictions at startup. Init walks a fixed table of
 * feature-to-command pairs and, for each feature the current Edition lacks, asks CommandAuth to
 * disable the matching command id or whole context. The two private helpers hold the single test,
 * so each pair costs one Edition.Has call and does nothing for features the edition has. Init only
 * disables and never re-enables, so a command switched off by any missing feature stays off. The
 * ids are plain strings that match constants in ControlCommands and EditCommands.
 */
using Topten.GuiKit;

namespace Cantabile
{
    public static class CantabileCommandAuth
    {
        public static void Init()
        {
            // Ids are written as literals rather than through the ControlCommands or EditCommands
            // constants, so renaming a constant there leaves these strings unchanged and the two
            // must be kept in step by hand.
            disableCommand(Feature.SetListEdit, "file.addCurrentSongToSetList");
            disableCommand(Feature.SetListEdit, "file.addSongsToSetList");
            disableCommand(Feature.SetListEdit, "file.addSongsToSetListBrowse");
            disableCommand(Feature.SetListEdit, "file.addBreakToSetList");
            disableCommand(Feature.SetListEdit, "file.addBreakToEndOfSetList");
            disableCommand(Feature.SetListEdit, "file.importSongsFromSetList");
            disableCommand(Feature.SetListEdit, "file.newSetList");
            disableCommand(Feature.SetListEdit, "file.openSetList");
            disableCommand(Feature.SetListEdit, "file.saveSetList");
            disableCommand(Feature.SetListEdit, "file.saveSetListAs");
            disableCommand(Feature.SetListEdit, "file.saveSetListCopyAs");
            disableCommand(Feature.SetListEdit, "file.saveAll");
            disableCommand(Feature.SetListEdit, "tools.verifySetList");
            disableCommand(Feature.SetListEdit, "tools.printableSetList");
            disableCommand(Feature.SetListEdit, "view.setList");
            disableCommand(Feature.SetListEdit, "view.setListGrid");
            disableCommand(Feature.SetListEdit, "view.hideSetListGrid");
            disableCommand(Feature.SetListEdit, "view.toggleSetListGrid");
            // Navigation commands come in pairs: the bare id, such as control.firstSong, is the
            // delayed form, and the id ending in Instant is the immediate one. Both forms are
            // listed so that neither stays reachable without the feature.
            disableCommand(Feature.SetListEdit, "control.firstSongInstant");
            disableCommand(Feature.SetListEdit, "control.lastSongInstant");
            disableCommand(Feature.SetListEdit, "control.nextSongInstant");
            disableCommand(Feature.SetListEdit, "control.previousSongInstant");
            disableCommand(Feature.SetListEdit, "control.firstSong");
            disableCommand(Feature.SetListEdit, "control.lastSong");
            disableCommand(Feature.SetListEdit, "control.nextSong");
            disableCommand(Feature.SetListEdit, "control.previousSong");
            // The fine increment and decrement ids are gated by set list editing here, while their
            // coarse counterparts in EditCommands are not listed, so those stay enabled in every
            // edition.
            disableCommand(Feature.SetListEdit, "edit.incrementFine");
            disableCommand(Feature.SetListEdit, "edit.decrementFine");
            // Preloading the set list hangs on a separate feature, SetListCueTabs, so an edition
            // can have set list editing without preload, or the reverse.
            disableCommand(Feature.SetListCueTabs, "tools.preloadSetList");

            // Song states gate both the state editing commands and all state and part navigation,
            // including the mixed song-or-part moves; without this feature only plain song
            // navigation remains, and that only when SetListEdit is present.
            disableCommand(Feature.SongStates, "view.songParts");
            disableCommand(Feature.SongStates, "state.new");
            disableCommand(Feature.SongStates, "state.newLinkedClone");
            disableCommand(Feature.SongStates, "state.unlinkClone");
            disableCommand(Feature.SongStates, "state.edit");
            disableCommand(Feature.SongStates, "state.update");
            disableCommand(Feature.SongStates, "state.delete");
            disableCommand(Feature.SongStates, "state.reset");
            disableCommand(Feature.SongStates, "state.locked");
            disableCommand(Feature.SongStates, "state.lockAll");
            disableCommand(Feature.SongStates, "state.unlockAll");
            disableCommand(Feature.SongStates, "state.toggleLockAll");
            disableCommand(Feature.SongStates, "state.captureReset");
            disableCommand(Feature.SongStates, "state.clearReset");
            disableCommand(Feature.SongStates, "control.firstStateInstant");
            disableCommand(Feature.SongStates, "control.lastStateInstant");
            disableCommand(Feature.SongStates, "control.nextStateInstant");
            disableCommand(Feature.SongStates, "control.previousStateInstant");
            disableCommand(Feature.SongStates, "control.nextSongOrPartInstant");
            disableCommand(Feature.SongStates, "control.previousSongOrPartInstant");
            disableCommand(Feature.SongStates, "control.nextSongPartInstant");
            disableCommand(Feature.SongStates, "control.previousSongPartInstant");
            disableCommand(Feature.SongStates, "control.firstSongPartInstant");
            disableCommand(Feature.SongStates, "control.lastSongPartInstant");
            disableCommand(Feature.SongStates, "control.firstState");
            disableCommand(Feature.SongStates, "control.lastState");
            disableCommand(Feature.SongStates, "control.nextState");
            disableCommand(Feature.SongStates, "control.previousState");
            disableCommand(Feature.SongStates, "control.nextSongOrPart");
            disableCommand(Feature.SongStates, "control.previousSongOrPart");
            disableCommand(Feature.SongStates, "control.nextSongPart");
            disableCommand(Feature.SongStates, "control.previousSongPart");
            disableCommand(Feature.SongStates, "control.firstSongPart");
            disableCommand(Feature.SongStates, "control.lastSongPart");
            disableCommand(Feature.SongStates, "view.states");
            disableCommand(Feature.SongStates, "view.stateBehaviours");
            disableCommand(Feature.SongStates, "state.allRacksSetReset");
            disableCommand(Feature.SongStates, "state.allRacksClearReset");

            // Only the toggle forms of recording are listed; control.startRecording,
            // control.stopRecording and the enable and disable auto record ids from
            // ControlCommands are not gated here.
            disableCommand(Feature.RecordingsSession, "control.toggleAutoRecord");
            disableCommand(Feature.RecordingsSession, "control.toggleRecord");
            disableCommand(Feature.RecordingsSession, "view.recordings");
            disableCommand(Feature.RecordingsSession, "view.recorderPorts");
            disableCommand(Feature.RecordingsSession, "file.newRecordingSet");
            disableCommand(Feature.RecordingsSession, "file.openRecordingSet");
            disableCommand(Feature.RecordingsSession, "file.saveRecordingSetAs");
            disableCommand(Feature.RecordingsSession, "file.recordingSetSettings");

            // The ticker bar, notes and the live mode toggle are tied to the controller bar
            // feature, so an edition without it loses all of them together.
            disableCommand(Feature.LiveControllerBar, "view.hideControllerBar");
            disableCommand(Feature.LiveControllerBar, "view.controllerBar");
            disableCommand(Feature.LiveControllerBar, "view.toggleControllerBar");
            disableCommand(Feature.LiveControllerBar, "view.tickerBar");
            disableCommand(Feature.LiveControllerBar, "view.hideTickerBar");
            disableCommand(Feature.LiveControllerBar, "view.toggleTickerBar");
            disableCommand(Feature.LiveControllerBar, "insert.showNote");
            disableCommand(Feature.LiveControllerBar, "view.toggleLiveMode");
            disableCommand(Feature.LiveControllerBar, "view.showNotes");

            disableCommand(Feature.Timeline, "insert.mediaPlayer");
            disableCommand(Feature.Timeline, "view.timeline");
            disableCommand(Feature.Timeline, "view.hideTimeline");
            disableCommand(Feature.Timeline, "view.toggleTimeline");
            disableCommand(Feature.Timeline, "control.selectMasterTransport");


            disableCommand(Feature.ParameterBindings, "view.Bindings");
            disableCommand(Feature.ParameterBindings, "insert.Binding");
            disableCommand(Feature.ParameterBindings, "insert.LearnBinding");
            disableCommand(Feature.ParameterBindings, "insert.createBinding");
            disableCommand(Feature.ParameterBindings, "insert.createPluginParameterBinding");

            // Plain racks and embedded racks are separate features: an edition with Racks but not
            // EmbeddedRacks keeps insert.newRack and insert.existingRack while losing both
            // embedded rack inserts.
            disableCommand(Feature.Racks, "insert.newRack");
            disableCommand(Feature.Racks, "insert.existingRack");
            disableCommand(Feature.EmbeddedRacks, "insert.embeddedRack");
            disableCommand(Feature.EmbeddedRacks, "insert.embeddedRackFromFile");
            disableCommand(Feature.BackgroundRacks, "view.backgroundRack");
            disableCommand(Feature.QuickController, "view.quickController");
            disableCommand(Feature.MidiTranspose, "edit.setTranspose");
            disableCommand(Feature.MidiFilters, "edit.midiFilters");
            // Disables a context name instead of a command id; the "timeline|" prefix on ids in
            // EditCommands, such as timeline|edit.setLeftMarker, uses the same name.
            disableContext(Feature.Timeline, "timeline");
            // These ids mix casing, edit.SetKeyRange beside edit.learnKeyRange, and match the
            // EditCommands constants character for character; the learn and clear transpose ids
            // also depend on the KeyRanges feature.
            disableCommand(Feature.KeyRanges, "edit.SetKeyRange");
            disableCommand(Feature.KeyRanges, "edit.learnKeyRange");
            disableCommand(Feature.KeyRanges, "edit.ClearKeyRange");
            disableCommand(Feature.KeyRanges, "edit.learnTranspose");
            disableCommand(Feature.KeyRanges, "edit.ClearTranspose");
            disableCommand(Feature.CountdownTimer, "control.countdown.show");
            disableCommand(Feature.CountdownTimer, "control.countdown.start");
            disableCommand(Feature.CountdownTimer, "control.countdown.restart");
            disableCommand(Feature.CountdownTimer, "control.countdown.stop");
            disableCommand(Feature.CountdownTimer, "control.countdown.pause");

            // view.Main serves two features, so it is disabled only when both are missing; with
            // either ParameterBindings or Metronome present it stays enabled. This goes straight
            // to CommandAuth because disableCommand tests a single feature.
            if (!Edition.Has(Feature.ParameterBindings) && !Edition.Has(Feature.Metronome))
                CommandAuth.DisableCommand("view.Main");

        }

        /// <summary>
        /// Disables the id only when the edition lacks the feature; when the feature is present the
        /// call does nothing and the id keeps whatever state it already had.
        /// </summary>
        static void disableCommand(Feature feature, string id)
        {
            if (!Edition.Has(feature))
            {
                CommandAuth.DisableCommand(id);
            }
        }
        /// <summary>
        /// Same test as disableCommand, but passes a context name to CommandAuth.DisableContext
        /// instead of a single command id.
        /// </summary>
        static void disableContext(Feature feature, string context)
        {
            if (!Edition.Has(feature))
            {
                CommandAuth.DisableContext(context);
            }
        }
    }
}
