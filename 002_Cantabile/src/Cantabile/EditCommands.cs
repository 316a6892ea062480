/*
 * Defines the string ids of edit commands and maps most of them to translated display names in
 * CommandMap. Ids are either plain, like "edit.undo", or carry a prefix before a bar, like
 * "timeline|edit.setLeftMarker", whose first part matches the context name that
 * CantabileCommandAuth disables for the timeline. ExcludeFromPreload, Reload,
 * EnableMidiPassthroughPort, JumpToPosition, RackPrimaryView and the two recordings ids have no
 * map entry, so reading them through the indexer throws KeyNotFoundException, while TryGetValue
 * returns false.
 */
using System;
using System.Collections.Generic;
using static Cantabile.Translation;

namespace Cantabile
{
    public static class EditCommands
    {
        public const string Undo = "edit.undo";
        public const string Redo = "edit.redo";
        public const string Cut = "edit.cut";
        public const string Copy = "edit.copy";
        public const string Paste = "edit.paste";
        public const string Delete = "edit.delete";
        /// <summary>
        /// Shown to users as "Create Copy".
        /// </summary>
        public const string Duplicate = "edit.duplicate";
        public const string ExcludeFromPreload = "edit.exludeFromPreload";
        public const string DeleteKeepConnections = "edit.deleteKeepConnections";
        public const string Rename = "edit.rename";
        public const string Reload = "edit.reload";
        /// <summary>
        /// The map shows this id as "Filter Set List"; the general search is GlobalFind, which is
        /// shown as "Find".
        /// </summary>
        public const string Find = "edit.find";
        public const string GlobalFind = "edit.globalFind";
        public const string MoveUp = "edit.moveUp";
        public const string MoveDown = "edit.moveDown";
        public const string ShowEditor = "edit.showEditor";
        public const string Preset = "edit.preset";
        /// <summary>
        /// Shown as "Plugin Parameters".
        /// </summary>
        public const string Parameters = "edit.parameters";
        public const string AudioPorts = "edit.audioPorts";
        public const string MidiPorts = "edit.midiPorts";
        /// <summary>
        /// The same string, edit.midiFilters, is gated by the MidiFilters feature in
        /// CantabileCommandAuth.
        /// </summary>
        public const string MidiFilters = "edit.midiFilters";
        public const string MidiRouteSettings = "edit.midiRouteSettings";
        public const string RunModeRunning = "edit.runModeRunning";
        public const string RunModeSuspended = "edit.runModeSuspended";
        public const string RunModeUnloaded = "edit.runModeUnloaded";
        public const string Locked = "edit.locked";
        /// <summary>
        /// The fine pair is gated by SetListEdit in CantabileCommandAuth; the coarse pair below is
        /// not gated there.
        /// </summary>
        public const string IncrementFine = "edit.incrementFine";
        public const string DecrementFine = "edit.decrementFine";
        public const string IncrementCoarse = "edit.incrementCoarse";
        public const string DecrementCoarse = "edit.decrementCoarse";
        /// <summary>
        /// Gated by the MidiTranspose feature in CantabileCommandAuth.
        /// </summary>
        public const string SetTranspose = "edit.setTranspose";
        public const string SwitchPresetOnProgramChange = "edit.switchPresetOnProgramChange";
        public const string EnableMidiPassthroughPort = "edit.enableMidiPassthroughPort";
        public const string SortByProgramNumber = "edit.sortByProgramNumber";
        public const string SortByName = "edit.sortByName";
        public const string ReassignProgramNumbers = "edit.reassignProgramNumbers";
        /// <summary>
        /// Ids are case-sensitive keys in CommandMap, whose default comparer is ordinal, so mixed
        /// forms such as edit.JumpToPosition and edit.SetKeyRange must keep their capitals exactly.
        /// </summary>
        public const string JumpToPosition = "edit.JumpToPosition";

        /// <summary>
        /// Each timeline id repeats the prefix "timeline|", the same name passed to DisableContext
        /// in CantabileCommandAuth when the Timeline feature is missing.
        /// </summary>
        public const string Timeline_SetLeftMarker = "timeline|edit.setLeftMarker";
        public const string Timeline_SetRightMarker = "timeline|edit.setRightMarker";
        public const string Timeline_ClearMarkers = "timeline|edit.clearMarkers";
        public const string Timeline_SavePlayRange = "timeline|edit.savePlayRange";
        public const string Timeline_SelectLeftMarker = "timeline|edit.selectLeftMarker";
        public const string Timeline_SelectRightMarker = "timeline|edit.selectRightMarker";
        public const string Timeline_SelectPlayPosition = "timeline|edit.selectPlayPosition";
        public const string Timeline_SelectContent = "timeline|edit.selectContent";
        public const string Timeline_SnapMode = "timeline|edit.snapMode";
        public const string Timeline_CreateMarker = "timeline|edit.createMarker";

        /// <summary>
        /// Same prefix form with "recordings"; neither of these two has a CommandMap entry.
        /// </summary>
        public const string Recordings_DeleteUnpinned = "recordings|edit.deleteUnpinned";
        public const string Recordings_ClearList = "recordings|edit.clearList";

        public const string RackPrimaryView = "edit.rackPrimaryView";
        /// <summary>
        /// KeyRanges, SetKeyRange and ClearKeyRange, like Solo and SoloControl below, use a capital
        /// after "edit.", while the learn ids do not.
        /// </summary>
        public const string KeyRanges = "edit.KeyRanges";
        public const string SetKeyRange = "edit.SetKeyRange";
        public const string LearnKeyRange = "edit.learnKeyRange";
        public const string ClearKeyRange = "edit.ClearKeyRange";
        public const string LearnTranspose = "edit.learnTranspose";
        public const string ClearTranspose = "edit.ClearTranspose";
        public const string Solo = "edit.Solo";
        public const string SoloControl = "edit.SoloControl";
        public const string Embed = "edit.embed";
        public const string Replace = "edit.replace";
        public const string Upgrade = "edit.upgrade";
        public const string TrimRackOfUnusedPluginPorts = "edit.trimRackOfUnusedPluginPorts";
        public const string TrimPluginOfUnusedPorts = "edit.trimPluginOfUnusedPorts";
        /// <summary>
        /// Uses a "diagram|" prefix, unlike its neighbours.
        /// </summary>
        public const string AutoArrangeDiagram = "diagram|edit.autoArrange";
        public const string ChangePresetModel = "edit.changePresetModel";
        public const string FollowRouteForward = "edit.followRouteForward";
        public const string FollowRouteReverse = "edit.followRouteReverse";

        /// <summary>
        /// Sits in this class, but its id begins with "view." rather than "edit."; its map text is
        /// "Edit Plugin Compatibility".
        /// </summary>
        public const string Compatibility = "view.compatibility";

        /// <summary>
        /// Filled once at type initialization, so T runs then, and a later translation change
        /// leaves these texts as they were. A duplicate key here would throw from Dictionary.Add
        /// and break type initialization.
        /// </summary>
        public static Dictionary<string, string> CommandMap = new Dictionary<string, string>() 
        {
            { Undo, T("Undo") },
            { Redo, T("Redo") },
            { Cut, T("Cut") },
            { Copy, T("Copy") },
            { Paste, T("Paste") },
            { Delete, T("Delete") },
            { Duplicate, T("Create Copy") },
            { DeleteKeepConnections, T("Delete (Keep Connections)") },
            { Rename, T("Rename") },
            { MoveUp, T("Move Up") },
            { MoveDown, T("Move Down") },
            { ShowEditor, T("Show Editor") },
            { Parameters, T("Plugin Parameters") },
            { AudioPorts, T("Audio Ports") },
            { MidiPorts, T("MIDI Ports") },
            { MidiFilters, T("MIDI Filters") },
            { MidiRouteSettings, T("MIDI Route Settings")},
            { RunModeRunning, T("Run Mode Running") },
            { RunModeSuspended, T("Run Mode Suspended") },
            { RunModeUnloaded, T("Run Mode Unloaded") },
            { Locked, T("Toggle Lock") },
            { IncrementFine, T("Increment (Fine)") },
            { DecrementFine, T("Decrement (Fine)") },
            { IncrementCoarse, T("Increment (Coarse)") },
            { DecrementCoarse, T("Decrement (Coarse)") },
            { SetTranspose, T("Set Transpose") },
            { SwitchPresetOnProgramChange, T("Switch Preset on Program Change") },
            { SortByProgramNumber, T("Sort by Program Number") },
            { SortByName, T("Sort by Name") },
            { ReassignProgramNumbers, T("Reassign Program Numbers") },
            { Preset, T("Edit Preset") },
            { Timeline_SetLeftMarker, T("Set Play Range Start") },
            { Timeline_SetRightMarker, T("Set Play Range End") },
            { Timeline_ClearMarkers, T("Clear Play Range") },
            { Timeline_SavePlayRange, T("Save Play Range") },
            { Timeline_SelectLeftMarker, T("Select Left Marker") },
            { Timeline_SelectRightMarker, T("Select Right Marker") },
            { Timeline_SelectPlayPosition, T("Select Play Position") },
            { Timeline_SelectContent, T("Select Content") },
            { Timeline_SnapMode, T("Snap Mode") },
            { Timeline_CreateMarker, T("Create Marker")},
            { Embed, T("Embed Object") },
            { Replace, T("Replace Object") },
            { Upgrade, T("Upgrade Plugin") },
            { KeyRanges, T("Key Ranges") },
            { SetKeyRange, T("Set Key Range") },
            { LearnKeyRange, T("Learn Key Range") },
            { ClearKeyRange, T("Clear Key Range") },
            { LearnTranspose, T("Learn Transpose") },
            { ClearTranspose, T("Clear Transpose") },
            { Solo, T("Solo") },
            { SoloControl, T("Solo Control") },
            { Find, T("Filter Set List") },
            { GlobalFind, T("Find") },
            { TrimRackOfUnusedPluginPorts, T("Trim Unused Plugin Ports (Rack)") },
            { TrimPluginOfUnusedPorts, T("Trim Unused Plugin Ports (Selected Plugin)") },
            { AutoArrangeDiagram, T("Auto Arrange Routing Diagram") },
            { ChangePresetModel, T("Change Preset Model") },
            { FollowRouteForward, T("Follow Routing Forward") },
            { FollowRouteReverse, T("Follow Routing Reverse") },
            { Compatibility, T("Edit Plugin Compatibility") }
        };
    }
}
