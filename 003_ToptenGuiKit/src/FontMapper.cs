using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace Topten.GuiKit;

/// <summary>
/// Implementation of a RichTextKit FontMapper
/// </summary>
public class FontMapper : RichTextKit.FontMapper
{
    /// <inheritdoc />
    public override SkiaSharp.SKTypeface TypefaceFromStyle(RichTextKit.IStyle style, bool ignoreFontVariants)
    {
        var family = style.FontFamily;
        // Italic requests look up the "-Italic" key that LoadPrivateFont uses for non-upright
        // faces.
        if (style.FontItalic)
            family = family + "-Italic";

        if (_customFonts.TryGetValue(family, out var tf))
        {
            // Find the one closest to requested weight
            return tf.MinBy(x => Math.Abs(x.FontWeight - style.FontWeight));
        }

        return base.TypefaceFromStyle(style, ignoreFontVariants);
    }

    /// <summary>
    /// This is a static table shared by all mappers and filled by LoadPrivateFont. Loading is not
    /// synchronised.
    /// </summary>
    static Dictionary<string, List<SkiaSharp.SKTypeface>> _customFonts = new();

    /// <summary>
    /// Load a font file into the mapper private fonts table
    /// </summary>
    /// <param name="stream">A stream providing the font file</param>
    /// <param name="familyName">An optional family name to assign to the font. If not specified the one from the font file is used</param>
    /// <returns>True if successful, false otherwise</returns>
    public static bool LoadPrivateFont(Stream stream, string familyName = null)
    {
        // A stream that SkiaSharp cannot parse returns null and is reported as false.
        var tf = SkiaSharp.SKTypeface.FromStream(stream);
        if (tf == null)
            return false;

        // Any non-upright slant, including oblique, is filed under the italic key.
        var requestKey = familyName ?? tf.FamilyName;
        if (tf.FontSlant != SkiaSharp.SKFontStyleSlant.Upright)
            requestKey += "-Italic";

        if (!_customFonts.TryGetValue(requestKey, out var tfs))
        {
            tfs = new List<SkiaSharp.SKTypeface>();
            // Repeated loads under one key add weights to the same family list, and duplicates are
            // kept.
            _customFonts[requestKey] = tfs;
        }

        tfs.Add(tf);
        return true;
    }

    /// <summary>
    /// Map a MaUI Font to a SkiaSharp typeface
    /// </summary>
    /// <param name="font">The font to map</param>
    /// <returns>The matching typeface</returns>
    public static SkiaSharp.SKTypeface MapFontToSKTypeface(Font font)
    {
        // Use a private font if one has been loaded for this family
        if (_customFonts.TryGetValue(font.FamilyName, out var tfs))
        {
            // Matches by family name only, so italic private faces filed under "-Italic" are never
            // returned here.
            return tfs.MinBy(x => Math.Abs(x.FontWeight - font.Weight));
        }

        var familyName = font.FamilyName;
        // The non-bold system UI font is requested under the family "San Francisco".
        if (font.FamilyName == ".AppleSystemUIFont" && !font.Bold)
            familyName = "San Francisco";

        return SkiaSharp.SKTypeface.FromFamilyName(familyName, (SkiaSharp.SKFontStyleWeight)font.Weight, SkiaSharp.SKFontStyleWidth.Normal, SkiaSharp.SKFontStyleSlant.Upright);
    }

    static FontMapper()
    {
        // Running the static constructor installs this mapper as the RichTextKit default, so
        // RichTextKit resolves private fonts through it.
        RichTextKit.FontMapper.Default = new FontMapper();
    }

    private FontMapper()
    {
    }

    /// <summary>
    /// Bundled fonts are registered under fixed family names, with several resource files per
    /// family giving different weights.
    /// </summary>
    internal static void LoadGuiKitFonts()
    {
        var assembly = typeof(FontMapper).Assembly;
        foreach (var name in assembly.GetManifestResourceNames())
        {
            if (name.StartsWith("GuiKit.Resources.OpenSans"))
                LoadPrivateFont(assembly.GetManifestResourceStream(name), "GuiKitSans");
            if (name.StartsWith("GuiKit.Resources.VeraMo"))
                LoadPrivateFont(assembly.GetManifestResourceStream(name), "GuiKitMono");
            if (name.StartsWith("GuiKit.Resources.FontAwesome"))
                LoadPrivateFont(assembly.GetManifestResourceStream(name), "GuiKitAwesome");
        }
    }
}
