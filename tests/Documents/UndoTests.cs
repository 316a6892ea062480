/*
 * Drives UndoManager over a plain list of strings with edits that add and remove text. The tests
 * check that a group undoes as one named step, that a new edit after an undo drops the redo
 * history, and that an undo that throws still lets later edits be recorded.
 */
using System.Collections.Generic;
using Xunit;

namespace Tests.Documents
{
    // A document's undo history (UndoManager), as the set list and rack editors drive it.
    public class UndoTests
    {
        /// <summary>
        /// Undo uses List.Remove, which takes out the first equal entry, so the tests keep texts
        /// distinct.
        /// </summary>
        sealed class AppendEdit : UndoableAction<List<string>>
        {
            readonly string _text;
            public AppendEdit(string text) { _text = text; }
            public override void Redo(List<string> doc) => doc.Add(_text);
            public override void Undo(List<string> doc) => doc.Remove(_text);
        }

        sealed class FailingUndoEdit : UndoableAction<List<string>>
        {
            public override void Redo(List<string> doc) => doc.Add("x");
            public override void Undo(List<string> doc) => throw new System.IO.IOException();
        }

        [Fact]
        public void AGroupOfEditsUndoesAndRedoesAsOneNamedStep()
        {
            var doc = new List<string>();
            var undo = new UndoManager<List<string>>(doc);
            int modified = 0;
            // The final count of 3 is one call per change of modified state: set by the group,
            // cleared by the undo, set again by the redo.
            undo.ChangedModified.AddAction(() => modified++, 0);

            using (undo.BeginGroup("add two"))
            {
                undo.Execute(new AppendEdit("a"));
                undo.Execute(new AppendEdit("b"));
            }

            Assert.Equal(new[] { "a", "b" }, doc);
            Assert.Equal("add two", undo.GetUndoDescription());

            undo.Undo();
            Assert.Empty(doc);
            // Both edits went in one group, so a single undo empties the list and leaves nothing
            // to undo.
            Assert.False(undo.CanUndo());

            undo.Redo();
            Assert.Equal(new[] { "a", "b" }, doc);
            Assert.Equal(3, modified);
        }

        [Fact]
        public void AnEditAfterAnUndoDropsTheRedoHistory()
        {
            var doc = new List<string>();
            var undo = new UndoManager<List<string>>(doc);
            undo.Execute(new AppendEdit("a"));
            undo.Execute(new AppendEdit("b"));
            undo.Undo();
            Assert.True(undo.CanRedo());

            undo.Execute(new AppendEdit("c"));

            Assert.False(undo.CanRedo());
            // The two undos remove "c" then "a"; "b" went with the dropped redo history.
            undo.Undo();
            undo.Undo();
            Assert.Empty(doc);
            Assert.False(undo.CanUndo());
        }

        [Fact]
        public void AnUndoThatThrowsLeavesRecordingOn()
        {
            var doc = new List<string>();
            var undo = new UndoManager<List<string>>(doc);
            undo.Execute(new FailingUndoEdit());
            Assert.Throws<System.IO.IOException>(() => undo.Undo());

            undo.Execute(new AppendEdit("a"));
            // Trace: "x" is added, its undo throws, then "a" is added and undone, leaving only
            // "x"; had "a" not been recorded, this undo would not remove it.
            undo.Undo();

            Assert.Equal(new[] { "x" }, doc);
        }
    }
}
