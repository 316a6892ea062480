/*
 * Builds a dialog page for a rack document's change-trigger settings and applies them through the
 * document's undo stack. The page shows the document's file path read-only, a button (disabled
 * without a path) that selects the file in the system shell, a combo of ModifiedBehaviour values
 * and, for an AudioMidiRack only, a song-controlled check box. Apply records the chosen values in
 * a ModifiedBehaviourUndo, whose Redo swaps them with the document's current values. Undo runs the
 * same swap, so each call restores what the previous one replaced.
 */
using System;
using Topten.GuiKit;
using Cantabile.Racks;

public sealed class ModifiedBehaviourOptions : PagedDialog.DialogPage
{
    public ModifiedBehaviourOptions(RackDocument document) : base(null, null)
    {
        _document = document;
        // Null when the document is not an AudioMidiRack; the check box then starts unchecked and
        // is hidden.
        var rack = _document as AudioMidiRack;

        SetName("CL_SHELL_ACTION_PROPERTIES".Translate());

        var panel = new FrameLayout();
        var panel_content = new LinearLayout(Orientation.Vertical) { Width = AutoSize.FillParent, Height = AutoSize.WrapContent, Spacing = 8 };

        panel_content.InitSubViews = new View[] {
            new Label("CL_SHELL_TO_RUN".Translate()),
            new TextField() { ReadOnly=true, Width=AutoSize.FillParent, MinWidth=450, Text = String.IsNullOrEmpty(_document.GetFilePath()) ? "(none)".Translate() : _document.GetFilePath() },
            new Button(Platform.IsWindows ? "CL_OPEN_BUTTON".Translate() : "CL_SHOW_BUTTON".Translate()) { GravityOverride = Gravity.Right, Enabled = !String.IsNullOrEmpty(_document.GetFilePath()), Click=() => Platform.SelectFileInShell(_document.GetFilePath())},
            new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.Top | Gravity.Left,
                    Spacing=10,
                    InitSubViews = new View[]
                        {
                            new Label(_document.IsSong() ? "CL_SHELL_TRIGGER_CONDITIONAL".Translate() : "CL_SHELL_TRIGGER_ALWAYS".Translate()),
                             parentRack = new ComboBox<ModifiedBehaviour>() {
                                Width=220,
                                FormatItem = (v) => {
                                    switch (v)
                                    {
                                        case ModifiedBehaviour.Never: return "CL_SHELL_TRIGGER_NEVER".Translate();
                                        case ModifiedBehaviour.SignificantChanges: return "CL_SHELL_TRIGGER_SIGNIFICANT_CHANGES".Translate();
                                        case ModifiedBehaviour.AnyChangeExceptViaBindings: return "CL_SHELL_TRIGGER_ANY_CHANGE_EXCEPT_VIA_BINDINGS".Translate();
                                        case ModifiedBehaviour.AnyChange: return "CL_SHELL_TRIGGER_ANY_CHANGE".Translate();
                                        case ModifiedBehaviour.Always: return "CL_SHELL_TRIGGER_ALWAYS".Translate();
                                    }
                                    // Any value outside the five listed ones has no label and
                                    // throws.
                                    throw new InvalidOperationException();
                                },
                                LoadItems = new ModifiedBehaviour[] {
                                    ModifiedBehaviour.Never,
                                    ModifiedBehaviour.SignificantChanges, 
                                    ModifiedBehaviour.AnyChangeExceptViaBindings, 
                                    ModifiedBehaviour.AnyChange,
                                    ModifiedBehaviour.Always,
                                },
                                SelectedItem=_document.GetModifiedBehaviour(),
                            },
                        }
                },

            Playlist = new CheckBox("CL_ACTION_IS_SONG_SPECIFIC".Translate()) { Checked = rack != null && rack.SongControlled, Gone = rack == null },
        };

        panel.ContentView = panel_content;
        SetView(panel);

        // Songs cannot pick Always: it is removed after the combo is filled and its selection set,
        // and the label beside the combo reads differently for songs.
        if (_document.IsSong())
        {
            parentRack.Items.Remove(ModifiedBehaviour.Always);
        }
    }

    RackDocument _document;
    CheckBox Playlist;
    ComboBox<ModifiedBehaviour> parentRack;

    public override void Apply()
    {
        base.Apply();
        _document.GetUndoStack().Execute(new ModifiedBehaviourUndo(_document, this));
    }

    private sealed class ModifiedBehaviourUndo : UndoableAction<RackDocument>
    {
        private bool _songControlled;
        private ModifiedBehaviour _behaviour;

        public ModifiedBehaviourUndo(RackDocument document, ModifiedBehaviourOptions options)
        {
            // Captures the dialog's values at Apply time; the document argument is not read here.
            _behaviour = options.parentRack.SelectedItem;
            _songControlled = options.Playlist.Checked;
        }

        public override void Redo(RackDocument document)
        {
            // Example: the dialog chose AnyChange while the document holds Never. Redo sets
            // AnyChange and keeps Never; Undo then sets Never and keeps AnyChange, ready for the
            // next Redo.
            var behaviour = _behaviour;
            _behaviour = document.GetModifiedBehaviour();
            document.SetModifiedBehaviour(behaviour);

            // The song-controlled flag is swapped only on an AudioMidiRack; for other documents,
            // the captured value goes unused.
            if (document is AudioMidiRack rack)
            {
                bool songControlled = _songControlled;
                _songControlled = rack.SongControlled;
                rack.SongControlled = songControlled;
            }
        }

        public override void Undo(RackDocument document)
        {
            Redo(document);
        }
    }
}
