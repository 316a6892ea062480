using System;
using System.Diagnostics;
using System.Drawing;

namespace Topten.GuiKit;

/// <summary>
/// Extension methods for Font object
/// </summary>
public static class FontExtensions
{
    /// <summary>
    /// Measure the size of a string if it were to be rendered with this specified font
    /// </summary>
    /// <param name="This">The Font object</param>
    /// <param name="text">The string to be measured</param>
    /// <param name="maxSize">The maximum <see cref="Size"/> of the text block</param>
    /// <param name="maxLines">The maximum number of lines to layout</param>
    /// <param name="mnemonicStyle">Controls mnemonic processing</param>
    /// <returns></returns>
    public static Size MeasureString(this Font This, string text, Size maxSize, int maxLines = 0,
                                     MnemonicTextStyle mnemonicStyle = MnemonicTextStyle.None)
    {
        // Logs the text and its parameters before rethrowing, so the original exception still
        // reaches the caller.
        try
        {
            SetupSharedTextBlock(This, text, maxSize, maxLines, mnemonicStyle);
            // The shared block is per thread, so reading it right after setup cannot see another
            // thread's text.
            return new Size(SharedTextBlock.Value.MeasuredWidth, SharedTextBlock.Value.MeasuredHeight);
        }
        catch (Exception ex)
        {
            Logging.Log.WriteLine($"Exception measuring string: {ex.Message}, font: {This}, maxSize: {maxSize}, maxLines: {maxLines}\n{ex.StackTrace}\n---\n{text}\n---\n");
            throw;
        }
    }

    /// <summary>
    /// Measure the size of a string if it were to be rendered with this specified font
    /// </summary>
    /// <param name="This">The Font object</param>
    /// <param name="text">The string to be measured</param>
    /// <returns></returns>
    public static Size MeasureString(this Font This, string text)
    {
        // double.MaxValue bounds mean unconstrained layout. One point is added to each axis, for
        // example 40x12 measured returns 41x13.
        return MeasureString(This, text, new Size(double.MaxValue, double.MaxValue)) + new Size(1, 1);
    }

    /// <summary>
    /// Convert a MaUI <see cref="Font"/> object to a SkiaSharp <see cref="SkiaSharp.SKTypeface"/>
    /// </summary>
    /// <param name="This">The source <see cref="Font"/> object</param>
    /// <returns>The converted <see cref="SkiaSharp.SKTypeface"/></returns>
    /// <remarks>
    /// Note, it's left to the caller to free the returned SKTypeface.
    /// </remarks>
    public static SkiaSharp.SKTypeface ToSK(this Font This)
    {
        return FontMapper.MapFontToSKTypeface(This);
    }

    /// <summary>
    /// Convert a MaUI Font object to a RichTextKit IStyle object
    /// </summary>
    /// <param name="This">The Font object</param>
    /// <param name="color">The Text color to use</param>
    /// <returns>A RichTextKit Style object</returns>
    public static RichTextKit.IStyle ToRTK(this Font This, Color color)
    {
        // The style is interned through the default StyleManager, so equal styles share one
        // instance.
        return RichTextKit.StyleManager.Default.Value.FromStyle(
            new RichTextKit.Style()
            {
                TextColor = color.ToSK(),
                FontFamily = This.FamilyName,
                FontSize = (float)This.Size,
                FontWeight = This.Weight
            });
    }

    /// <summary>
    /// Convert a MaUI Gravity object to a RichTextKit TextAlignment object
    /// </summary>
    /// <param name="value">The Gravity to convert</param>
    /// <returns>The RichTextKit TextAlignment object</returns>
    public static RichTextKit.TextAlignment ToRTK(this Gravity value)
    {
        // Only the horizontal bits of Gravity matter. Any other combination falls back to Auto
        // alignment.
        switch (value & Gravity.LeftRight)
        {
            case Gravity.Center:
                return RichTextKit.TextAlignment.Center;
            case Gravity.Right:
                return RichTextKit.TextAlignment.Right;
            case Gravity.Left:
                return RichTextKit.TextAlignment.Left;
            default:
                return RichTextKit.TextAlignment.Auto;
        }
    }

    /// <summary>
    /// One TextBlock per thread lets layout be reused without allocation or locking. It stays valid
    /// only until the next setup on the same thread.
    /// </summary>
    internal static System.Threading.ThreadLocal<RichTextKit.TextBlock> SharedTextBlock = new(() => new RichTextKit.TextBlock());

    internal static System.Threading.ThreadLocal<RichTextKit.Style> SharedStyle = new(() => new RichTextKit.Style());
    internal static System.Threading.ThreadLocal<RichTextKit.Style> SharedStyleUnderline = new(() => new RichTextKit.Style());

    internal static void SetupSharedTextBlock(this Font This, string text, Size bounds, int maxLines, MnemonicTextStyle mnemonicStyle)
    {
        try
        {
            var style = SharedStyle.Value;
            style.FontFamily = This.FamilyName;
            style.FontSize = (float)This.Size;
            style.FontWeight = This.Weight;

            var block = SharedTextBlock.Value;
            // The block must be cleared first, or text from the previous measurement would be
            // appended.
            block.Clear();
            // double.MaxValue is the sentinel for no limit and maps to null, since a float cast
            // would not express "unlimited".
            if (bounds.Width == double.MaxValue)
                block.MaxWidth = null;
            else
                block.MaxWidth = (float)bounds.Width;
            if (bounds.Height == double.MaxValue)
                block.MaxHeight = null;
            else
                block.MaxHeight = (float)bounds.Height;
            // Zero means no line limit.
            if (maxLines == 0)
                block.MaxLines = null;
            else
                block.MaxLines = maxLines;

            switch (mnemonicStyle)
            {
                case MnemonicTextStyle.None:
                    block.AddText(text, style);
                    break;
                case MnemonicTextStyle.Hidden:
                    block.AddText(Mnemonic.CleanText(text), style);
                    break;
                case MnemonicTextStyle.Shown:
                    {
                        var styleUnderline = SharedStyleUnderline.Value;
                        styleUnderline.FontFamily = This.FamilyName;
                        styleUnderline.FontSize = (float)This.Size;
                        styleUnderline.FontWeight = This.Weight;
                        // Only the underline style sets Underline, so the plain shared style never
                        // gains it.
                        styleUnderline.Underline = RichTextKit.UnderlineStyle.Solid;

                        // Parts flagged true are drawn with the underline style, the rest with the
                        // plain style.
                        foreach (var part in Mnemonic.GetParts(text))
                        {
                            block.AddText(part.Item1, part.Item2 ? styleUnderline : style);
                        }

                        break;
                    }
            }
        }
        catch (Exception ex)
        {
            // The wrapped message includes the inputs. A null font or text is shown as "null"
            // instead of failing again in the handler.
            throw new InvalidOperationException($"Exception during shared text block setup. This: {This?.ToString() ?? "null"}, Text: {text ?? "null"}, Bounds: {bounds}, MaxLines: {maxLines}", ex);
        }
    }
}
