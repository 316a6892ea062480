// Stand-in for the maker's text layout library (Topten.RichTextKit.Utils): helpers for styles.
// Written from the callers in this repository (which import this namespace).
using SkiaSharp;

namespace Topten.RichTextKit.Utils
{
    internal static class StyleUtils
    {
        /// <summary>A settable copy of a style</summary>
        public static Style CopyOf(IStyle s) => new Style
        {
            FontFamily = s.FontFamily, FontSize = s.FontSize, FontWeight = s.FontWeight, FontItalic = s.FontItalic,
            TextColor = s.TextColor, Underline = s.Underline, LetterSpacing = s.LetterSpacing,
            ReplacementCharacter = s.ReplacementCharacter,
        };

        /// <summary>A key equal for styles with equal attributes</summary>
        public static string Key(IStyle s) =>
            $"{s.FontFamily}|{s.FontSize}|{s.FontWeight}|{s.FontItalic}|{(uint)s.TextColor}|{s.Underline}|{s.LetterSpacing}|{(int)s.ReplacementCharacter}";
    }
}
