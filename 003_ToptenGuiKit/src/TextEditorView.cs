using System;
using SkiaSharp;
using Topten.RichTextKit;
using Topten.RichTextKit.Editor;

namespace Topten.GuiKit;

/// <summary>
/// The view that shows and edits a text document: it lays the document out to its width, draws the
/// text, selection and caret, and turns pointer and key input into edits of the document.
/// </summary>
public class TextEditorView : View
{
    public TextEditorView()
    {
        TakesFocus = true;
        // The document is created with the view and its property can't be replaced, so this one
        // subscription lasts the view's lifetime.
        Document.TextChanged += OnDocumentChanged;
    }

    public Document Document { get; } = new Document();

    public System.Action SelectionChanged;
    public System.Action TextChanged;

    public string PlaceholderText { get; set; }
    public bool PasswordMode { get; set; }
    public bool ReadOnly { get; set; }
    public bool SuppressGestureOnFocusClick { get; set; }
    public bool UseTouchHandles { get; set; }
    public Color SelectionColor { get; set; } = Color.White;
    public Color CaretColor { get; set; } = Color.White;
    public Color SelectionHandleColor { get; set; } = Color.White;

    TextRange _selection;

    /// <summary>
    /// Gets or sets the selection (End is where the caret stands), kept within the text
    /// </summary>
    public TextRange Selection
    {
        get => _selection;
        set
        {
            int len = Document.Text.Length;
            // Both ends are clamped to 0..length; for example, with length 5, (-3, 9) becomes (0,
            // 5). AltPosition is kept.
            value = new TextRange(Math.Clamp(value.Start, 0, len), Math.Clamp(value.End, 0, len), value.AltPosition);
            // Only Start and End are compared, so a change to AltPosition alone is dropped and
            // raises nothing.
            if (value.Start == _selection.Start && value.End == _selection.End)
                return;
            _selection = value;
            Invalidate();
            SelectionChanged?.Invoke();
        }
    }

    public void SelectAll()
    {
        Selection = new TextRange(0, Document.Text.Length);
    }

    void OnDocumentChanged(object view, TextRange range)
    {
        // The caret goes after the new text; the selection is set directly so the change is seen
        // before SelectionChanged fires.
        _layout = null;
        // Collapses the selection to a caret at the end of the changed range.
        _selection = new TextRange(range.End);
        InvalidateMeasure();
        Invalidate();
        TextChanged?.Invoke();
        SelectionChanged?.Invoke();
    }

    TextBlock _layout;
    float _layoutWidth;

    /// <summary>
    /// The layout is rebuilt only when the visible width changes or the document has changed, which
    /// nulls the cache.
    /// </summary>
    TextBlock GetLayout()
    {
        float width = (float)VisibleBounds.Width;
        if (_layout == null || _layoutWidth != width)
        {
            _layout = Document.GetLayout(width);
            _layoutWidth = width;
        }
        return _layout;
    }

    SKPoint TextOrigin => new SKPoint(Document.Margins.Left, Document.Margins.Top);

    /// <inheritdoc/>
    protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
    {
        // A maximum measure is unbounded in both directions.
        if (measureKind == MeasureKind.Maximum)
            return new SizeI(int.MaxValue, int.MaxValue);
        // Wrapped text is as tall as it lays out to the width given; a single line is one line high
        var layout = Document.GetLayout(DimMath.IsFinite(parentWidth) ? (float)dpi.ToPoints(parentWidth) : float.MaxValue);
        var m = Document.Margins;
        return dpi.ToPixelsCeiling(new Size(layout.MeasuredWidth + m.Left + m.Right, layout.MeasuredHeight + m.Top + m.Bottom));
    }

    /// <inheritdoc/>
    protected override void OnDraw(DrawingContext ctx)
    {
        base.OnDraw(ctx);
        using var drawing = ctx.GetCanvas(VisibleBounds);
        var canvas = drawing.Canvas;
        var layout = GetLayout();
        var origin = TextOrigin;

        // Selection: a band on each line from the start to the end of the selected part
        if (_selection.Start != _selection.End)
        {
            using var paint = new SKPaint { Color = SelectionColor.ToSK() };
            // Minimum and Maximum order the ends whatever the direction of the selection.
            var a = layout.GetCaretInfo(_selection.Minimum);
            var b = layout.GetCaretInfo(_selection.Maximum);
            var rc = a.CaretRectangle;
            for (int line = a.LineIndex; line <= b.LineIndex; line++)
            {
                // Lines before the last are banded out to the right edge of the text area,
                // expressed in layout coordinates; the last line stops at the end caret.
                float right = line == b.LineIndex ? b.CaretRectangle.Left : (float)VisibleBounds.Width - Document.Margins.Right - origin.X;
                // Standardized swaps the edges when the end caret lies left of the start, so the
                // band still draws.
                canvas.DrawRect(Offset(new SKRect(rc.Left, rc.Top, right, rc.Bottom).Standardized, origin), paint);
                // The next line starts where this one ends
                rc = layout.GetCaretInfo(layout.HitTest(float.MinValue, rc.Bottom + 0.5f).ClosestCodePointIndex).CaretRectangle;
            }
        }

        // The placeholder is shown only while the text is empty, at half alpha (128) in the
        // document's default font.
        if (Document.Text.Length == 0 && !string.IsNullOrEmpty(PlaceholderText))
        {
            var placeholder = new TextBlock { MaxWidth = layout.MaxWidth, Alignment = Document.DefaultAlignment };
            var s = Document.DefaultStyle;
            placeholder.AddText(PlaceholderText, new Style
            {
                FontFamily = s.FontFamily, FontSize = s.FontSize, FontWeight = s.FontWeight, FontItalic = s.FontItalic,
                TextColor = s.TextColor.WithAlpha(128),
            });
            placeholder.Paint(canvas, origin, ctx.TextPaintOptions);
        }
        else
        {
            layout.Paint(canvas, origin, ctx.TextPaintOptions);
        }

        // The caret is drawn only when the view is focused and editable.
        if (StateFocused && !ReadOnly)
        {
            using var paint = new SKPaint { Color = CaretColor.ToSK() };
            // The caret sits at End, the end that moves.
            canvas.DrawRect(Offset(layout.GetCaretInfo(_selection.End).CaretRectangle, origin), paint);
        }
    }

    /// <summary>
    /// SKRect is a struct, so Offset moves the copy that is returned.
    /// </summary>
    static SKRect Offset(SKRect rect, SKPoint by)
    {
        rect.Offset(by);
        return rect;
    }

    int HitTest(Vector point)
    {
        // View coordinates are shifted by the margin origin into layout coordinates.
        return GetLayout().HitTest((float)point.X - TextOrigin.X, (float)point.Y - TextOrigin.Y).ClosestCodePointIndex;
    }

    Gesture _currentGesture;

    /// <inheritdoc/>
    protected override void OnTouch(Touch touch)
    {
        // Only a primary press starts a gesture; every later touch goes to the running gesture
        // until it finishes.
        if (_currentGesture == null && touch.IsPrimary && touch.State == TouchState.Down)
        {
            // Focus is read before TakeFocus changes it.
            bool hadFocus = StateFocused;
            TakeFocus(true);
            if (!hadFocus && SuppressGestureOnFocusClick)
            {
                // A click that brings focus in selects the whole text instead of placing the caret
                SelectAll();
            }
            else
            {
                int pos = HitTest(touch.ViewPoint(this));
                if (touch.TapCount == 2)
                    Selection = WordAt(pos);
                else
                    Selection = new TextRange(pos);
                // The drag keeps Start as the anchor and moves only End.
                _currentGesture = new GestureDrag(this)
                {
                    ContinueDrag = t => Selection = new TextRange(_selection.Start, HitTest(t.ViewPoint(this))),
                    Finished = t => _currentGesture = null,
                };
            }
        }
        _currentGesture?.Update(touch);
        base.OnTouch(touch);
    }

    /// <summary>
    /// Extends both ways over letters and digits; for example, in "hello world", pos 3 gives (0,
    /// 5), and a pos with no letter on either side gives an empty range.
    /// </summary>
    TextRange WordAt(int pos)
    {
        var text = Document.Text;
        int start = pos, end = pos;
        while (start > 0 && char.IsLetterOrDigit(text[start - 1]))
            start--;
        while (end < text.Length && char.IsLetterOrDigit(text[end]))
            end++;
        return new TextRange(start, end);
    }

    /// <inheritdoc/>
    protected override void OnKey(Key key)
    {
        // Unhandled input is left for others to handle, both here and below.
        if (key.IsCharacters)
        {
            // Typed text (control characters come as key presses below)
            if (!ReadOnly && !string.IsNullOrEmpty(key.Characters))
                Document.ReplaceText(this, _selection, key.Characters, EditSemantics.Typing);
            else
                key.Handled = false;
            return;
        }

        if (!key.IsPress)
        {
            key.Handled = false;
            return;
        }

        bool shift = key.Modifiers.HasFlag(KeyModifier.Shift);
        bool ctrl = key.Modifiers.HasFlag(KeyModifier.Control);
        int caret = _selection.End;
        int len = Document.Text.Length;
        var layout = GetLayout();

        // With shift held, End moves and Start stays as the anchor; otherwise the selection
        // collapses to pos.
        void MoveTo(int pos) => Selection = shift ? new TextRange(_selection.Start, pos) : new TextRange(pos);

        if (key.KeyCode == KeyCode.Left)
            MoveTo(!shift && _selection.Start != _selection.End ? _selection.Minimum : Math.Max(0, caret - 1));
        else if (key.KeyCode == KeyCode.Right)
            MoveTo(!shift && _selection.Start != _selection.End ? _selection.Maximum : Math.Min(len, caret + 1));
        else if (key.KeyCode == KeyCode.Home || key.KeyCode == KeyCode.End)
        {
            var rc = layout.GetCaretInfo(caret).CaretRectangle;
            bool home = key.KeyCode == KeyCode.Home;
            // A hit at the extreme x on the caret line's middle finds that line's start or end;
            // with ctrl held, the caret goes to the ends of the text.
            MoveTo(ctrl ? (home ? 0 : len) : layout.HitTest(home ? float.MinValue : float.MaxValue, rc.MidY).ClosestCodePointIndex);
        }
        else if ((key.KeyCode == KeyCode.Up || key.KeyCode == KeyCode.Down) && !Document.SingleLineMode)
        {
            var rc = layout.GetCaretInfo(caret).CaretRectangle;
            // Keeps the caret's x and hits one unit above the line top or below the line bottom.
            MoveTo(layout.HitTest(rc.Left, key.KeyCode == KeyCode.Up ? rc.Top - 1 : rc.Bottom + 1).ClosestCodePointIndex);
        }
        else if ((key.KeyCode == KeyCode.Backspace || key.KeyCode == KeyCode.Delete) && !ReadOnly)
        {
            // Deletes the selection, or the character before (backspace) or after the caret
            var range = _selection;
            if (range.Start == range.End)
                range = key.KeyCode == KeyCode.Backspace ? new TextRange(Math.Max(0, caret - 1), caret) : new TextRange(caret, Math.Min(len, caret + 1));
            if (range.Start != range.End)
                Document.ReplaceText(this, range, "", EditSemantics.None);
        }
        else if (key.KeyCode == KeyCode.Return && !Document.SingleLineMode && !ReadOnly)
            Document.ReplaceText(this, _selection, "\n", EditSemantics.None);
        else if (ctrl && key.KeyCode == 'A')
            SelectAll();
        else if (ctrl && key.KeyCode == 'Z' && !ReadOnly)
            Document.UndoManager.Undo();
        else if (ctrl && key.KeyCode == 'Y' && !ReadOnly)
            Document.UndoManager.Redo();
        else
            key.Handled = false;
    }
}
