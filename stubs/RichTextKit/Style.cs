// Stand-in for the maker's text layout library (Topten.RichTextKit): styles, alignment, paint
// options and the font mapper, written from the callers in this repository.
using System;
using System.Collections.Generic;
using System.Threading;
using SkiaSharp;
using Topten.RichTextKit.Utils;

namespace Topten.RichTextKit
{
    /// <summary>Horizontal alignment of the lines of a text block (Auto is left to right text's Left)</summary>
    public enum TextAlignment
    {
        Auto,
        Left,
        Center,
        Right,
    }

    /// <summary>How text is underlined</summary>
    public enum UnderlineStyle
    {
        None,
        Solid,
        /// <summary>Solid, with gaps where the line would cross a glyph's descender</summary>
        Gapped,
    }

    /// <summary>The attributes a run of text is laid out and painted with</summary>
    public interface IStyle
    {
        string FontFamily { get; }
        float FontSize { get; }
        int FontWeight { get; }
        bool FontItalic { get; }
        SKColor TextColor { get; }
        UnderlineStyle Underline { get; }
        float LetterSpacing { get; }
        char ReplacementCharacter { get; }
    }

    /// <summary>A settable style</summary>
    public class Style : IStyle
    {
        public string FontFamily { get; set; } = "Arial";
        public float FontSize { get; set; } = 16;
        public int FontWeight { get; set; } = 400;
        public bool FontItalic { get; set; }
        public SKColor TextColor { get; set; } = SKColors.Black;
        public UnderlineStyle Underline { get; set; }
        public float LetterSpacing { get; set; }
        public char ReplacementCharacter { get; set; }
    }

    /// <summary>Hands out one shared instance for each distinct style</summary>
    public class StyleManager
    {
        public static ThreadLocal<StyleManager> Default { get; } = new ThreadLocal<StyleManager>(() => new StyleManager());

        Dictionary<string, IStyle> _styles = new Dictionary<string, IStyle>();

        /// <summary>Returns the shared style equal to the one given (a copy, so later changes to it do not leak in)</summary>
        public IStyle FromStyle(IStyle style)
        {
            var key = StyleUtils.Key(style);
            if (!_styles.TryGetValue(key, out var shared))
                _styles[key] = shared = StyleUtils.CopyOf(style);
            return shared;
        }
    }

    /// <summary>Options applied to the fonts when text is painted</summary>
    public class TextPaintOptions
    {
        public SKFontHinting Hinting { get; set; } = SKFontHinting.Normal;
        public SKFontEdging Edging { get; set; } = SKFontEdging.Antialias;
        public bool SubpixelPositioning { get; set; }
    }

    /// <summary>Maps a style to the typeface it is drawn with</summary>
    public class FontMapper
    {
        /// <summary>The mapper every text block uses</summary>
        public static FontMapper Default { get; set; } = new FontMapper();

        static Dictionary<string, SKTypeface> _cache = new Dictionary<string, SKTypeface>();

        /// <summary>The system typeface nearest to the style's family, weight and slant</summary>
        public virtual SKTypeface TypefaceFromStyle(IStyle style, bool ignoreFontVariants)
        {
            var key = $"{style.FontFamily}|{style.FontWeight}|{style.FontItalic}";
            lock (_cache)
            {
                if (!_cache.TryGetValue(key, out var tf))
                {
                    tf = SKTypeface.FromFamilyName(style.FontFamily, (SKFontStyleWeight)style.FontWeight, SKFontStyleWidth.Normal,
                        style.FontItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright) ?? SKTypeface.Default;
                    _cache[key] = tf;
                }
                return tf;
            }
        }
    }
}
