/*
 * Holds a process-wide palette of 15 named colours indexed by BasicColor, keeps a faded copy of
 * each colour, and recolours drawables from it. The static constructor seeds the working names and
 * colours from the defaults and then calls RefreshColors. RefreshColors rebuilds the faded
 * colours, empties the recolour cache and broadcasts to the root view of each window whose client
 * is a ViewHost. GetColorEntries and SetColorEntries expose only indices 1 to 14 for editing, and
 * ColorEntry serialises each one. GetRecoloredDrawable reads colors or fadedColors, depending on
 * its opaque flag, and caches the result until the next refresh.
 */
using System;
using System.Linq;
using Topten.GuiKit;

internal static class ColorScheme
{
    /// <summary>
    /// Localised display names, where position i is the default name for palette index i. The order
    /// must match defaultColors.
    /// </summary>
    public static string[] defaultNames = new string[] { Localizer.Translate(StringDecoder.GetString(1410057082), null), Localizer.Translate(StringDecoder.GetString(1410057092), null), Localizer.Translate(StringDecoder.GetString(1410057106), null), Localizer.Translate(StringDecoder.GetString(1410057117), null), Localizer.Translate(StringDecoder.GetString(1410057129), null), Localizer.Translate(StringDecoder.GetString(1410057142), null), Localizer.Translate(StringDecoder.GetString(1410057155), null), Localizer.Translate(StringDecoder.GetString(1410057160), null), Localizer.Translate(StringDecoder.GetString(1410057179), null), Localizer.Translate(StringDecoder.GetString(1410057191), null), Localizer.Translate(StringDecoder.GetString(1410057202), null), Localizer.Translate(StringDecoder.GetString(1410057213), null), Localizer.Translate(StringDecoder.GetString(1410056714), null), Localizer.Translate(StringDecoder.GetString(1410056727), null), Localizer.Translate(StringDecoder.GetString(1410056738), null) };

    /// <summary>
    /// Default colours in the same index order as defaultNames. The three working arrays below
    /// share this length of 15.
    /// </summary>
    public static global::Topten.GuiKit.Color[] defaultColors = new global::Topten.GuiKit.Color[] { new global::Topten.GuiKit.Color(0x00000000), new global::Topten.GuiKit.Color(0xFF0000FF), new global::Topten.GuiKit.Color(0xFF000080), new global::Topten.GuiKit.Color(0xFF008000), new global::Topten.GuiKit.Color(0xFF00FF00), new global::Topten.GuiKit.Color(0xFFFF0000), new global::Topten.GuiKit.Color(0xFF800000), new global::Topten.GuiKit.Color(0xFF00FFFF), new global::Topten.GuiKit.Color(0xFF008080), new global::Topten.GuiKit.Color(0xFFFF00FF), new global::Topten.GuiKit.Color(0xFF800080), new global::Topten.GuiKit.Color(0xFFFFFF00), new global::Topten.GuiKit.Color(0xFF808000), new global::Topten.GuiKit.Color(0xFF0080FF), new global::Topten.GuiKit.Color(0xFF004080) };

    public static string[] names = new string[15];
    public static global::Topten.GuiKit.Color[] fadedColors = new global::Topten.GuiKit.Color[15];
    /// <summary>
    /// Working colours used for opaque recolouring. Index 0 holds a fixed value set in the static
    /// constructor instead of defaultColors[0].
    /// </summary>
    public static global::Topten.GuiKit.Color[] colors = new global::Topten.GuiKit.Color[15];

    /// <summary>
    /// Field initialisers, including fadeAlpha and recolorCache, run before this body, so the fade
    /// alpha is already set when it is used here.
    /// </summary>
    static ColorScheme()
    {
        for (int i = 0; i < ColorScheme.defaultNames.Length; i++)
        {
            ColorScheme.names[i] = ColorScheme.defaultNames[i];
            ColorScheme.colors[i] = i == 0 ? new global::Topten.GuiKit.Color(0xFF808080) : ColorScheme.defaultColors[i];
            ColorScheme.fadedColors[i] = ColorScheme.defaultColors[i].WithAlpha(ColorScheme.fadeAlpha);
        }

        // RefreshColors recomputes every faded entry from colors, so fadedColors[0] ends up
        // derived from the fixed index-0 value rather than from defaultColors[0].
        ColorScheme.RefreshColors();
    }

    /// <summary>
    /// Returns a recoloured copy of the drawable for a palette index, keyed by drawable, colour and
    /// opacity so each combination is built once per scheme. The opaque flag picks colors[color],
    /// otherwise fadedColors[color], and the BasicColor value is used directly as the array index.
    /// A drawable that does not implement IDrawableRecolor returns null, because x is left at its
    /// default by the failed lookup, and nothing is cached.
    /// </summary>
    public static global::Topten.GuiKit.IDrawable GetRecoloredDrawable(global::Topten.GuiKit.IDrawable drawable, global::Cantabile.BasicColor color, bool opaque)
    {
        global::Topten.GuiKit.IDrawable x;
        if (ColorScheme.recolorCache.TryGetValue(new global::System.ValueTuple<global::Topten.GuiKit.IDrawable, global::Cantabile.BasicColor, bool>(drawable, color, opaque), out x))
        {
            return x;
        }

        var c = drawable as global::Topten.GuiKit.IDrawableRecolor;
        if (c == null)
        {
            return x;
        }

        var recolored = c.Recolor(opaque ? ColorScheme.colors[(int)color] : ColorScheme.fadedColors[(int)color]);
        // Entries are dropped when the scheme changes, so later calls recolour with the new colours.
        ColorScheme.recolorCache[new global::System.ValueTuple<global::Topten.GuiKit.IDrawable, global::Cantabile.BasicColor, bool>(drawable, color, opaque)] = recolored;
        return recolored;
    }

    /// <summary>
    /// Cache of recoloured drawables that is only added to here and emptied by RefreshColors.
    /// </summary>
    static global::System.Collections.Generic.Dictionary<global::System.ValueTuple<global::Topten.GuiKit.IDrawable, global::Cantabile.BasicColor, bool>, global::Topten.GuiKit.IDrawable> recolorCache = new global::System.Collections.Generic.Dictionary<global::System.ValueTuple<global::Topten.GuiKit.IDrawable, global::Cantabile.BasicColor, bool>, global::Topten.GuiKit.IDrawable>();
    /// <summary>
    /// Alpha applied to each colour to get its faded variant. RefreshColors must run after this
    /// changes for fadedColors to follow.
    /// </summary>
    public static float fadeAlpha = 0.4f;

    /// <summary>
    /// Builds a new array of 14 entries from indices 1 to 14. Entry k holds names[k+1] and
    /// colors[k+1], which matches the offset that SetColorEntries applies.
    /// </summary>
    public static ColorScheme.ColorEntry[] GetColorEntries()
    {
        return global::System.Linq.Enumerable.Range(1, 14).Select(index => new ColorScheme.ColorEntry
        {
            name = ColorScheme.names[index],
            color = ColorScheme.colors[index],
        }).ToArray();
    }

    /// <summary>
    /// Copies entries back one for one, starting at palette index 1, up to the shorter of the entry
    /// count and 14. Extra entries are ignored, and missing ones leave the current values in place.
    /// For example, 3 entries set indices 1, 2 and 3. It ends with RefreshColors so faded colours,
    /// the cache and open views follow.
    /// </summary>
    public static void SetColorEntries(ColorScheme.ColorEntry[] entries)
    {
        for (int i = 0; i < global::System.Math.Min(entries.Length, ColorScheme.names.Length - 1); i++)
        {
            ColorScheme.names[i + 1] = entries[i].name;
            ColorScheme.colors[i + 1] = entries[i].color;
        }

        ColorScheme.RefreshColors();
    }

    public static void RefreshColors()
    {
        for (int i = 0; i < ColorScheme.colors.Length; i++)
        {
            ColorScheme.fadedColors[i] = ColorScheme.colors[i].WithAlpha(ColorScheme.fadeAlpha);
        }

        ColorScheme.recolorCache.Clear();

        global::System.Collections.Generic.IEnumerable<global::Topten.GuiKit.Window> windows = global::Topten.GuiKit.Window.AllWindows;
        foreach (var window in windows)
        {
            // Only windows whose client is a ViewHost are notified; other windows are skipped.
            var host = window.Client as global::Topten.GuiKit.ViewHost;
            if (host != null)
            {
                host.RootView.Broadcast(1);
            }
        }
    }

    /// <summary>
    /// Serialisable name and colour pair. JSON stores the name field as "name" and the colour
    /// through the private value property as "color"; the color field itself carries no Json
    /// attribute.
    /// </summary>
    public sealed class ColorEntry
    {
        [global::Topten.JsonKit.Json("name")]
        public string name;
        public global::Topten.GuiKit.Color color;

        [global::Topten.JsonKit.Json("color")]
        string value
        {
            get
            {
                var format = StringDecoder.GetString(1410057075);
                // Writes the prefix string followed by the A, R, G and B components, in that
                // order, each formatted with the same format string.
                return StringDecoder.GetString(1410057067) + this.color.A.ToString(format) + this.color.R.ToString(format) + this.color.G.ToString(format) + this.color.B.ToString(format);
            }

            set
            {
                try
                {
                    // Text that Color.Parse rejects falls back to yellow instead of failing the
                    // load.
                    this.color = global::Topten.GuiKit.Color.Parse(value);
                }
                catch
                {
                    this.color = global::Topten.GuiKit.Color.Yellow;
                }
            }
        }
    }
}
