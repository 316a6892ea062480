/*
 * Supplies the main window's default keyboard shortcut table. It is a ShortcutKeys subclass whose
 * constructor alone loads a fixed list of pairs, each joining a key string such as
 * "Action+Shift+S" to a command string such as "file.saveAll". The list is written grouped by key
 * so it is easy to read. It is then sorted with LINQ OrderBy on each entry's id before AddRange
 * hands it to the base collection, so the order in the source has no effect except between entries
 * with equal ids. Nothing in this class reads or changes the table after construction, and it
 * keeps no state beyond what the base class stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

namespace Cantabile
{
    /// <summary>
    /// Declares no members of its own; every instance starts with the same default bindings.
    /// Command strings may carry a prefix ending in a bar, as in "timeline|view.zoomAll" or
    /// "diagram|edit.autoArrange". This class stores them as plain text and gives the prefix no
    /// meaning itself. The same key text may appear more than once when the commands differ, as
    /// both "A" and "R" do here.
    /// </summary>
    public class MainWindowShortcutKeys : ShortcutKeys
    {
        /// <summary>
        /// Builds the array, sorts it and adds it in one pass. OrderBy is a stable sort, so when
        /// two entries share an id, the one written first stays first. One command can sit behind
        /// several keys: "edit.redo" is bound to both "Action+Y" and "Action+Shift+Z". Modifier
        /// names are joined with "+" in front of the key name, and punctuation keys use the
        /// character itself, as "[", "`" or "\\" (a single backslash once the C# escape is
        /// applied). In the comments above each entry, ^ stands for Action and &lt; for Shift. A
        /// new shortcut can be added as one ShortcutKey line anywhere in the list, since the sort
        /// makes its position irrelevant.
        /// </summary>
        public MainWindowShortcutKeys()
        {
            // NOTE: If this is changed, update the help..
            AddRange(new ShortcutKey[]
            {
                // A
                new ShortcutKey( "A", "diagram|edit.autoArrange" ),
                new ShortcutKey( "A", "timeline|view.zoomAll" ),

                // C
                new ShortcutKey( "C", "timeline|view.zoomFocus" ),

                // L
                new ShortcutKey( "L", "timeline|view.chooseLoopMode" ),

                // M
                new ShortcutKey( "M", "timeline|edit.createMarker" ),

                // J
                new ShortcutKey( "J", "edit.decrementFine" ),

                // K
                new ShortcutKey( "K", "edit.incrementFine" ),

                // P
                new ShortcutKey( "P", "control.nextSongPart" ),

                // R
                new ShortcutKey( "R", "control.toggleRecord" ),
                new ShortcutKey( "R", "timeline|view.choosePlayRange" ),

                // S
                new ShortcutKey( "S", "control.nextSong" ),

                // T
                new ShortcutKey( "T", "control.nextState" ),

                // U
                new ShortcutKey( "U", "control.nextPreset" ),

                // X
                new ShortcutKey( "X", "timeline|view.zoomPlayRange"),

                // F1
                new ShortcutKey( "F1", "tools.allSoundsOff" ),

                // < F1
                new ShortcutKey( "Shift+F1", "tools.resetAll" ),

                // F2
                new ShortcutKey( "F2", "edit.rename" ),

                // F5
                new ShortcutKey( "F5", "view.toggleLiveMode" ),

                // F12
                new ShortcutKey( "F12", "tools.keyboardCapture" ),

                // Del
                new ShortcutKey( "Delete", "edit.delete" ),

                // Space
                new ShortcutKey( "Space", "control.togglePlayStop" ),

                // [
                new ShortcutKey( "[", "timeline|edit.setLeftMarker" ),

                // ]
                new ShortcutKey( "]", "timeline|edit.setRightMarker" ),

                // \
                new ShortcutKey( "\\", "timeline|edit.selectPlayPosition" ),

                // Return
                new ShortcutKey( "Return", "timeline|edit.selectContent" ),

                // /
                new ShortcutKey("/", "view.tickerBar"),

                // Tab
                new ShortcutKey( "Tab", "diagram|view.toggleExpandObjectPorts" ),

                // ^C
                new ShortcutKey( "Action+C", "edit.copy" ),

                // ^D
                new ShortcutKey( "Action+D", "view.Bindings" ),

                // ^E
                new ShortcutKey( "Action+E", "view.timeline" ),

                // ^F
                new ShortcutKey( "Action+F", "edit.globalFind" ),

                // ^G
                new ShortcutKey( "Action+G", "view.toggleSetListGrid" ),

                // ^I
                new ShortcutKey( "Action+I", "view.Main" ),

                // ^K
                new ShortcutKey( "Action+K", "view.onscreenKeyboard" ),

                // ^L
                new ShortcutKey( "Action+L", "view.setList" ),

                // ^M
                new ShortcutKey( "Action+M", "view.metronome" ),

                // ^N
                new ShortcutKey( "Action+N", "file.newSong" ),

                // ^O
                new ShortcutKey( "Action+O", "file.open" ),

                // ^Q
                new ShortcutKey( "Action+Q", "file.exit" ),

                // ^R
                new ShortcutKey( "Action+R", "view.recordings" ),

                // ^S
                new ShortcutKey( "Action+S", "file.save" ),

                // ^T
                new ShortcutKey( "Action+T", "view.states" ),

                // ^U
                new ShortcutKey( "Action+U", "state.update" ),

                // ^V
                new ShortcutKey( "Action+V", "edit.paste" ),

                // ^X
                new ShortcutKey( "Action+X", "edit.cut" ),

                // ^W
                new ShortcutKey( "Action+W", "view.showNotes" ),

                // ^Y
                new ShortcutKey( "Action+Y", "edit.redo" ),

                // ^Z
                new ShortcutKey( "Action+Z", "edit.undo" ),

                // ^Space
                new ShortcutKey( "Action+Space", "control.togglePlayPause" ),

                // ^Up
                new ShortcutKey( "Action+Up", "edit.moveUp" ),

                // ^Down
                new ShortcutKey( "Action+Down", "edit.moveDown" ),

                // ^Left
                new ShortcutKey( "Action+Left", "timeline|view.zoomOut" ),

                // ^Right
                new ShortcutKey( "Action+Right", "timeline|view.zoomIn" ),

                // ^ < E
                new ShortcutKey( "Action+Shift+E", "view.hideTimeline" ),

                // ^ < G
                new ShortcutKey( "Action+Shift+G", "view.masterGainLevels" ),

                // ^ < K
                new ShortcutKey( "Action+Shift+K", "view.hideOnscreenKeyboard" ),

                // ^ < O
                new ShortcutKey( "Action+Shift+O", "tools.options" ),

                // ^ < M
                new ShortcutKey( "Action+Shift+M", "view.hideMetronome" ),

                // ^ < N
                new ShortcutKey( "Action+Shift+N", "control.selectMasterTransport" ),

                // ^ < P
                new ShortcutKey( "Action+Shift+P", "insert.plugin" ),

                // ^ < R
                new ShortcutKey( "Action+Shift+R", "edit.midiRouteSettings" ),

                // ^ < S
                new ShortcutKey( "Action+Shift+S", "file.saveAll" ),

                // ^ < T
                new ShortcutKey( "Action+Shift+T", "state.new" ),

                // ^ < X
                new ShortcutKey( "Action+Shift+X", "view.toggleRoutingView" ),

                // ^ < Z
                new ShortcutKey( "Action+Shift+Z", "edit.redo" ),

                // ^ < Left
                new ShortcutKey( "Action+Shift+Left", "view.collapseAll" ),

                // ^ < Right
                new ShortcutKey( "Action+Shift+Right", "view.expandAll" ),

                // ^ Alt+T
                new ShortcutKey( "Action+Alt+T", "control.countdown.show" ),

                // ^PageUp
                new ShortcutKey( "Action+PageUp", "view.zoomIn" ),
            
                // ^PageDown
                new ShortcutKey( "Action+PageDown", "view.zoomOut" ),
            
                // ^1
                new ShortcutKey( "Action+1", "view.zoom100Percent" ),

                // < F11
                new ShortcutKey( "Shift+F11", "view.fullScreen" ),

                // < J
                new ShortcutKey( "Shift+J", "edit.decrementCoarse" ),

                // < K
                new ShortcutKey( "Shift+K", "edit.incrementCoarse" ),

                // < T
                new ShortcutKey( "Shift+T", "control.previousState" ),

                // < S
                new ShortcutKey( "Shift+S", "control.previousSong" ),

                // < P
                new ShortcutKey( "Shift+P", "control.previousSongPart" ),

                // < U
                new ShortcutKey( "Shift+U", "control.previousPreset" ),

                // < R
                new ShortcutKey( "Shift+R", "timeline|edit.savePlayRange" ),

                // '{'
                new ShortcutKey( "{", "timeline|edit.selectLeftMarker" ),

                // '}'
                new ShortcutKey( "}", "timeline|edit.selectRightMarker" ),

                // < Esc
                new ShortcutKey( "Shift+Escape", "view.hideActivePanel" ),

                // < Del
                new ShortcutKey( "Shift+Delete", "edit.deleteKeepConnections" ),

                // F3
                new ShortcutKey( "F3", "edit.find" ),

                // F4
                new ShortcutKey( "F4", "view.togglePopups" ),

                // < F4
                new ShortcutKey( "Shift+F4", "view.closePopups" ),

                // F6
                new ShortcutKey( "F6", "view.toggleActivePane" ),

                // Alt + F6
                new ShortcutKey( "Alt+F6", "view.toggleZoomRack" ),

                // Alt+Left
                new ShortcutKey( "Alt+Left", "edit.followRouteReverse" ),

                // Alt+Right
                new ShortcutKey( "Alt+Right", "edit.followRouteForward" ),

                // Alt+-
                new ShortcutKey( "Alt+-", "view.panelMenu" ),

                // ^F5
                new ShortcutKey( "Action+F5", "tools.reloadTheme" ),

                // `
                new ShortcutKey( "`", "view.pointerLockOffOnce"),
            }.OrderBy(x => x.id));
        }
    }
}
