// Stand-in for the maker's text layout library (Topten.RichTextKit): a block of styled text,
// measured with SkiaSharp, broken into lines at word boundaries to MaxWidth, aligned and painted.
// Written from the callers in this repository.
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace Topten.RichTextKit
{
    /// <summary>A caret position's place in the layout</summary>
    public struct CaretInfo
    {
        public int LineIndex;
        /// <summary>A thin rectangle the height of the line at the caret's x</summary>
        public SKRect CaretRectangle;
    }

    /// <summary>The result of hit testing a point against the layout</summary>
    public struct HitTestResult
    {
        /// <summary>The caret position nearest to the point</summary>
        public int ClosestCodePointIndex;
    }

    /// <summary>A block of text in one or more styles, laid out in lines</summary>
    public class TextBlock
    {
        List<(string Text, IStyle Style)> _runs = new List<(string, IStyle)>();
        float? _maxWidth, _maxHeight;
        int? _maxLines;
        TextAlignment _alignment;
        bool _valid;

        public float? MaxWidth { get => _maxWidth; set { if (_maxWidth != value) { _maxWidth = value; _valid = false; } } }
        public float? MaxHeight { get => _maxHeight; set { if (_maxHeight != value) { _maxHeight = value; _valid = false; } } }
        public int? MaxLines { get => _maxLines; set { if (_maxLines != value) { _maxLines = value; _valid = false; } } }
        public TextAlignment Alignment { get => _alignment; set { if (_alignment != value) { _alignment = value; _valid = false; } } }

        /// <summary>Whether lines break at MaxWidth (an editor's unwrapped line still aligns within it)</summary>
        internal bool Wrap = true;

        public void Clear()
        {
            _runs.Clear();
            _valid = false;
        }

        /// <summary>Appends text in a style (an empty text still gives an empty block the style's line height)</summary>
        public void AddText(string text, IStyle style)
        {
            _runs.Add((text ?? "", style));
            _valid = false;
        }

        public float MeasuredWidth { get { Layout(); return _measuredWidth; } }
        public float MeasuredHeight { get { Layout(); return _measuredHeight; } }

        // Layout results
        class Line
        {
            public int Start, End;          // code units, End excludes the line break
            public float Top, Height, Baseline, X, Width;
        }
        string _text = "";
        char[] _display;                    // text as drawn (replacement characters applied)
        int[] _styleOf;                     // index into _styles per code unit
        SKTypeface[] _face;                 // typeface per code unit (the style's, or a fallback)
        float[] _adv;                       // advance per code unit (0 for low surrogates)
        List<IStyle> _styles = new List<IStyle>();
        List<SKFontMetrics> _metrics = new List<SKFontMetrics>();
        List<Line> _lines = new List<Line>();
        float _measuredWidth, _measuredHeight;

        void Layout()
        {
            if (_valid)
                return;
            _valid = true;
            _styles.Clear();
            _metrics.Clear();
            _lines.Clear();
            _text = string.Concat(_runs.ConvertAll(r => r.Text));
            int n = _text.Length;
            _display = new char[n];
            _styleOf = new int[n];
            _face = new SKTypeface[n];
            _adv = new float[n];
            if (_runs.Count == 0)
            {
                _measuredWidth = _measuredHeight = 0;
                return;
            }

            // Measure each run with its style's typeface, falling back per character to a typeface that has the glyph
            int pos = 0;
            foreach (var run in _runs)
            {
                var style = run.Style;
                int si = _styles.IndexOf(style);
                var tf = FontMapper.Default.TypefaceFromStyle(style, false);
                using var font = new SKFont(tf, style.FontSize);
                if (si < 0)
                {
                    si = _styles.Count;
                    _styles.Add(style);
                    _metrics.Add(font.Metrics);
                }
                for (int i = 0; i < run.Text.Length; i++)
                {
                    char c = run.Text[i];
                    int at = pos + i;
                    _styleOf[at] = si;
                    _display[at] = style.ReplacementCharacter != '\0' && c != '\n' ? style.ReplacementCharacter : c;
                    _face[at] = tf;
                }
                for (int i = 0; i < run.Text.Length; i++)
                {
                    int at = pos + i;
                    char c = _display[at];
                    if (char.IsLowSurrogate(c) && i > 0 && char.IsHighSurrogate(_display[at - 1]))
                    {
                        _face[at] = _face[at - 1];
                        continue;
                    }
                    if (c == '\n' || c == '\r')
                        continue;
                    if (c == '\t')
                    {
                        _adv[at] = 4 * Advance(font, ' ');
                        continue;
                    }
                    int cp = char.IsHighSurrogate(c) && at + 1 < n ? char.ConvertToUtf32(c, _display[at + 1]) : c;
                    var face = tf;
                    if (face.GetGlyph(cp) == 0 && !char.IsControl(c))
                        face = Fallback(style, cp) ?? tf;
                    _face[at] = face;
                    using var f = face == tf ? null : new SKFont(face, style.FontSize);
                    _adv[at] = Advance(f ?? font, cp) + style.LetterSpacing;
                }
                pos += run.Text.Length;
            }

            // Break each paragraph into lines
            float? maxWidth = Wrap ? _maxWidth : null;
            int paraStart = 0;
            while (true)
            {
                int paraEnd = _text.IndexOf('\n', paraStart);
                if (paraEnd < 0)
                    paraEnd = n;
                int lineStart = paraStart;
                while (true)
                {
                    int end = maxWidth.HasValue ? FindLineEnd(lineStart, paraEnd, maxWidth.Value) : paraEnd;
                    AddLine(lineStart, end);
                    if (end >= paraEnd)
                        break;
                    lineStart = end;
                }
                if (paraEnd >= n)
                    break;
                paraStart = paraEnd + 1;
            }

            // Drop lines past MaxLines or MaxHeight (the first line always stays)
            int keep = 1;
            while (keep < _lines.Count && (!_maxLines.HasValue || keep < _maxLines.Value)
                   && (!_maxHeight.HasValue || _lines[keep].Top + _lines[keep].Height <= _maxHeight.Value))
                keep++;
            _lines.RemoveRange(keep, _lines.Count - keep);

            _measuredWidth = 0;
            foreach (var l in _lines)
                _measuredWidth = Math.Max(_measuredWidth, l.Width);
            var last = _lines[_lines.Count - 1];
            _measuredHeight = last.Top + last.Height;

            // Align within MaxWidth, or within the widest line when there is none
            float box = _maxWidth ?? _measuredWidth;
            foreach (var l in _lines)
            {
                l.X = _alignment switch
                {
                    TextAlignment.Right => box - l.Width,
                    TextAlignment.Center => (box - l.Width) / 2,
                    _ => 0,
                };
            }
        }

        static Dictionary<(string, int, bool, int), SKTypeface> _fallbacks = new Dictionary<(string, int, bool, int), SKTypeface>();

        /// <summary>A typeface near the style's that has the character (the same one each time, so runs stay whole)</summary>
        static SKTypeface Fallback(IStyle style, int cp)
        {
            var key = (style.FontFamily, style.FontWeight, style.FontItalic, cp);
            lock (_fallbacks)
            {
                if (!_fallbacks.TryGetValue(key, out var tf))
                    _fallbacks[key] = tf = SKFontManager.Default.MatchCharacter(style.FontFamily, style.FontWeight, (int)SKFontStyleWidth.Normal,
                        style.FontItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright, null, cp);
                return tf;
            }
        }

        static float Advance(SKFont font, int cp) => font.MeasureText(new ushort[] { font.GetGlyph(cp) }, (SKPaint)null);

        bool IsSpace(int i) => _text[i] == ' ' || _text[i] == '\t' || _text[i] == '\r' || _text[i] == '\u3000';

        /// <summary>The end of the line that starts at start: after the last word that fits, or mid-word if one word is too wide</summary>
        int FindLineEnd(int start, int paraEnd, float maxWidth)
        {
            float x = 0;
            int lastBreak = -1;
            for (int i = start; i < paraEnd; i++)
            {
                if (i > start && !IsSpace(i) && (IsSpace(i - 1) || _text[i - 1] == '-'))
                    lastBreak = i;
                // Spaces may hang past the edge; a visible character that would pass it ends the line
                if (!IsSpace(i) && i > start && x + _adv[i] > maxWidth + 0.01f)
                {
                    if (lastBreak > start)
                        return lastBreak;
                    return char.IsLowSurrogate(_text[i]) && i - 1 > start ? i - 1 : i;
                }
                x += _adv[i];
            }
            return paraEnd;
        }

        void AddLine(int start, int end)
        {
            float ascent = 0, descent = 0, leading = 0, width = 0, x = 0;
            // An empty line takes the style of the character before it (or after it, at the start)
            int si = start < end ? -1 : (start > 0 ? _styleOf[start - 1] : _text.Length > 0 ? _styleOf[0] : 0);
            for (int i = start; i < end || si >= 0; i++)
            {
                var m = _metrics[si >= 0 ? si : _styleOf[i]];
                ascent = Math.Max(ascent, -m.Ascent);
                descent = Math.Max(descent, m.Descent);
                leading = Math.Max(leading, m.Leading);
                if (si >= 0)
                    break;
                x += _adv[i];
                if (!IsSpace(i))
                    width = x;
            }
            float top = _lines.Count == 0 ? 0 : _lines[_lines.Count - 1].Top + _lines[_lines.Count - 1].Height;
            _lines.Add(new Line { Start = start, End = end, Top = top, Height = ascent + descent + leading, Baseline = top + ascent, Width = width });
        }

        public void Paint(SKCanvas canvas, TextPaintOptions options)
        {
            Paint(canvas, SKPoint.Empty, options);
        }

        /// <summary>Paints the block with its top left at position</summary>
        public void Paint(SKCanvas canvas, SKPoint position, TextPaintOptions options)
        {
            Layout();
            options ??= new TextPaintOptions();
            using var paint = new SKPaint { IsAntialias = true };
            foreach (var line in _lines)
            {
                float x = position.X + line.X;
                float y = position.Y + line.Baseline;
                int i = line.Start;
                while (i < line.End)
                {
                    // A segment of one style and one typeface
                    int j = i + 1;
                    while (j < line.End && _styleOf[j] == _styleOf[i] && _face[j] == _face[i])
                        j++;
                    x += PaintSegment(canvas, paint, options, i, j, x, y);
                    i = j;
                }
            }
        }

        float PaintSegment(SKCanvas canvas, SKPaint paint, TextPaintOptions options, int from, int to, float x, float y)
        {
            var style = _styles[_styleOf[from]];
            using var font = new SKFont(_face[from], style.FontSize)
            {
                Hinting = options.Hinting,
                Edging = options.Edging,
                Subpixel = options.SubpixelPositioning,
            };
            var glyphs = new List<ushort>();
            var points = new List<SKPoint>();
            float dx = 0;
            for (int i = from; i < to; i++)
            {
                char c = _display[i];
                if (!char.IsControl(c) && !char.IsLowSurrogate(c))
                {
                    int cp = char.IsHighSurrogate(c) && i + 1 < to ? char.ConvertToUtf32(c, _display[i + 1]) : c;
                    glyphs.Add(_face[from].GetGlyph(cp));
                    points.Add(new SKPoint(dx, 0));
                }
                dx += _adv[i];
            }
            paint.Color = style.TextColor;
            SKTextBlob blob = null;
            if (glyphs.Count > 0)
            {
                using var builder = new SKTextBlobBuilder();
                var run = builder.AllocatePositionedRun(font, glyphs.Count);
                run.SetGlyphs(glyphs.ToArray());
                run.SetPositions(points.ToArray());
                blob = builder.Build();
                canvas.DrawText(blob, x, y, paint);
            }

            if (style.Underline != UnderlineStyle.None)
            {
                var m = font.Metrics;
                float thickness = m.UnderlineThickness is float t && t > 0 ? t : Math.Max(1, style.FontSize / 14);
                float offset = m.UnderlinePosition is float p && p > 0 ? p : style.FontSize / 10;
                float top = y + offset, bottom = top + thickness;
                // Gapped: leave out where the glyphs cross the line, with a little space either side
                var gaps = style.Underline == UnderlineStyle.Gapped && blob != null ? blob.GetIntercepts(top - y, bottom - y, paint) : new float[0];
                float left = x, pad = thickness;
                for (int g = 0; g + 1 < gaps.Length; g += 2)
                {
                    float gapL = x + gaps[g] - pad;
                    if (gapL > left)
                        canvas.DrawRect(SKRect.Create(left, top, gapL - left, thickness), paint);
                    left = Math.Max(left, x + gaps[g + 1] + pad);
                }
                if (x + dx > left)
                    canvas.DrawRect(SKRect.Create(left, top, x + dx - left, thickness), paint);
            }
            blob?.Dispose();
            return dx;
        }

        /// <summary>Where the caret stands for a position in the text (0..length)</summary>
        public CaretInfo GetCaretInfo(int position)
        {
            Layout();
            if (_lines.Count == 0)
                return default;
            int li = LineOf(position);
            var line = _lines[li];
            float x = line.X;
            for (int i = line.Start; i < Math.Min(position, line.End); i++)
                x += _adv[i];
            return new CaretInfo { LineIndex = li, CaretRectangle = new SKRect(x, line.Top, x + 1, line.Top + line.Height) };
        }

        /// <summary>The line, the caret position nearest to a point relative to the block's top left</summary>
        public HitTestResult HitTest(float x, float y)
        {
            Layout();
            if (_lines.Count == 0)
                return default;
            int li = 0;
            while (li + 1 < _lines.Count && y >= _lines[li].Top + _lines[li].Height)
                li++;
            var line = _lines[li];
            int pos = line.Start;
            float cx = line.X;
            while (pos < line.End && x > cx + _adv[pos] / 2)
            {
                cx += _adv[pos];
                pos++;
            }
            // A position past the last visible character of a wrapped line stays on this line
            if (pos == line.End && li + 1 < _lines.Count && _lines[li + 1].Start == line.End && pos > line.Start)
                pos--;
            if (pos < _text.Length && char.IsLowSurrogate(_text[pos]) && pos > line.Start)
                pos--;
            return new HitTestResult { ClosestCodePointIndex = pos };
        }

        int LineOf(int position)
        {
            for (int li = 0; li < _lines.Count; li++)
            {
                if (position < _lines[li].End || (position == _lines[li].End && (li + 1 == _lines.Count || _lines[li + 1].Start > position)))
                    return li;
            }
            return _lines.Count - 1;
        }
    }
}
