// Stand-in for the maker's text layout library (Topten.RichTextKit.Editor): the text document an
// editor view edits, with undo. Written from its callers here.
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace Topten.RichTextKit.Editor
{
    /// <summary>What kind of edit a replacement is; consecutive typing undoes as one step</summary>
    public enum EditSemantics
    {
        None,
        Typing,
    }

    /// <summary>An editable text in one default style, laid out for the view that shows it</summary>
    public class Document
    {
        public Document()
        {
            UndoManager = new UndoManager(this);
        }

        string _text = "";

        public bool PlainTextMode { get; set; }
        /// <summary>Line breaks are left out of the text put in</summary>
        public bool SingleLineMode { get; set; }
        public bool LineWrap { get; set; } = true;
        public IStyle DefaultStyle { get; set; } = new Style();
        public TextAlignment DefaultAlignment { get; set; }
        public UndoManager UndoManager { get; }

        /// <summary>Space left around the text: left, top, right, bottom</summary>
        public SKRect Margins { get; private set; }

        public void SetMargins(float left, float top, float right, float bottom)
        {
            Margins = new SKRect(left, top, right, bottom);
        }

        /// <summary>Raised after each change with the view that made it (null for undo and redo) and the range the new text covers</summary>
        public event Action<object, TextRange> TextChanged;

        /// <summary>The whole text; setting it starts a new undo history</summary>
        public string Text
        {
            get => _text;
            set
            {
                Replace(null, 0, _text.Length, value ?? "");
                UndoManager.Clear();
            }
        }

        /// <summary>Replaces a range of the text, recording the change for undo</summary>
        public void ReplaceText(object view, TextRange range, string text, EditSemantics semantics)
        {
            text ??= "";
            if (SingleLineMode)
                text = text.Replace("\r", "").Replace("\n", "");
            int start = Math.Clamp(range.Minimum, 0, _text.Length);
            int end = Math.Clamp(range.Maximum, start, _text.Length);
            UndoManager.Record(start, _text.Substring(start, end - start), text, semantics);
            Replace(view, start, end - start, text);
        }

        internal void Replace(object view, int start, int length, string text)
        {
            _text = _text.Substring(0, start) + text + _text.Substring(start + length);
            TextChanged?.Invoke(view, new TextRange(start, start + text.Length));
        }

        /// <summary>The text laid out in the default style to a page width (margins included), aligned within it and wrapped if LineWrap is set</summary>
        public TextBlock GetLayout(float pageWidth)
        {
            var block = new TextBlock
            {
                MaxWidth = Math.Max(0, pageWidth - Margins.Left - Margins.Right),
                Alignment = DefaultAlignment,
                Wrap = LineWrap,
            };
            block.AddText(_text, DefaultStyle);
            return block;
        }
    }

    /// <summary>The document's undo and redo history</summary>
    public class UndoManager
    {
        internal UndoManager(Document document)
        {
            _document = document;
        }

        class Edit
        {
            public int Start;
            public string Removed, Inserted;
            public EditSemantics Semantics;
        }

        Document _document;
        List<Edit> _undo = new List<Edit>();
        List<Edit> _redo = new List<Edit>();

        public void Clear()
        {
            _undo.Clear();
            _redo.Clear();
        }

        internal void Record(int start, string removed, string inserted, EditSemantics semantics)
        {
            _redo.Clear();
            var last = _undo.Count > 0 ? _undo[_undo.Count - 1] : null;
            // Typing straight after typing joins the same step
            if (semantics == EditSemantics.Typing && last != null && last.Semantics == EditSemantics.Typing
                && removed.Length == 0 && start == last.Start + last.Inserted.Length)
            {
                last.Inserted += inserted;
                return;
            }
            _undo.Add(new Edit { Start = start, Removed = removed, Inserted = inserted, Semantics = semantics });
        }

        public void Undo()
        {
            if (_undo.Count == 0)
                return;
            var e = _undo[_undo.Count - 1];
            _undo.RemoveAt(_undo.Count - 1);
            _redo.Add(e);
            _document.Replace(null, e.Start, e.Inserted.Length, e.Removed);
        }

        public void Redo()
        {
            if (_redo.Count == 0)
                return;
            var e = _redo[_redo.Count - 1];
            _redo.RemoveAt(_redo.Count - 1);
            _undo.Add(e);
            _document.Replace(null, e.Start, e.Removed.Length, e.Inserted);
        }
    }
}
