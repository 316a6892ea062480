// Stand-in for the maker's text layout library (Topten.RichTextKit): a string built up in pieces
// with style changes, laid out and painted through a TextBlock. Written from its callers here.
using System.Collections.Generic;
using SkiaSharp;
using Topten.RichTextKit.Utils;

namespace Topten.RichTextKit
{
    /// <summary>Text added piece by piece, each piece in the default style with the changes made before it</summary>
    public class RichString
    {
        public RichString(string text = null)
        {
            if (text != null)
                Add(text);
        }

        List<(string Text, UnderlineStyle? Underline)> _pieces = new List<(string, UnderlineStyle?)>();
        UnderlineStyle? _underline;
        IStyle _defaultStyle;
        TextAlignment _defaultAlignment;
        float? _maxWidth, _maxHeight;
        int? _maxLines;
        TextBlock _block;

        /// <summary>Counts every change, so a cached drawing of the string can tell it is stale</summary>
        public uint Revision { get; private set; }

        /// <summary>Text added after this is underlined in the given style</summary>
        public RichString Underline(UnderlineStyle underline)
        {
            _underline = underline;
            return this;
        }

        public RichString Add(string text)
        {
            _pieces.Add((text ?? "", _underline));
            Changed();
            return this;
        }

        public IStyle DefaultStyle { get => _defaultStyle; set { if (_defaultStyle != value) { _defaultStyle = value; Changed(); } } }
        public TextAlignment DefaultAlignment { get => _defaultAlignment; set { if (_defaultAlignment != value) { _defaultAlignment = value; Changed(); } } }
        public float? MaxWidth { get => _maxWidth; set { if (_maxWidth != value) { _maxWidth = value; Changed(); } } }
        public float? MaxHeight { get => _maxHeight; set { if (_maxHeight != value) { _maxHeight = value; Changed(); } } }
        public int? MaxLines { get => _maxLines; set { if (_maxLines != value) { _maxLines = value; Changed(); } } }

        public float MeasuredWidth => Block.MeasuredWidth;
        public float MeasuredHeight => Block.MeasuredHeight;

        public void Paint(SKCanvas canvas, TextPaintOptions options) => Block.Paint(canvas, options);
        public void Paint(SKCanvas canvas, SKPoint position, TextPaintOptions options) => Block.Paint(canvas, position, options);

        void Changed()
        {
            _block = null;
            Revision++;
        }

        TextBlock Block
        {
            get
            {
                if (_block == null)
                {
                    _block = new TextBlock { MaxWidth = _maxWidth, MaxHeight = _maxHeight, MaxLines = _maxLines, Alignment = _defaultAlignment };
                    var style = _defaultStyle ?? new Style();
                    foreach (var piece in _pieces)
                    {
                        IStyle s = style;
                        if (piece.Underline.HasValue)
                        {
                            var u = StyleUtils.CopyOf(style);
                            u.Underline = piece.Underline.Value;
                            s = u;
                        }
                        _block.AddText(piece.Text, s);
                    }
                }
                return _block;
            }
        }
    }
}
