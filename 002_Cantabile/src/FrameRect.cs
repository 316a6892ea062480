/*
 * Holds a control's integer position and size for JSON, and joins the four values with separators
 * when turned into text.
 */
using System.Text;
using Topten.JsonKit;

internal sealed class FrameRect
{
    [Json("x")]
    public int X;

    [Json("y")]
    public int Y;

    [Json("width")]
    public int Width;

    [Json("height")]
    public int Height;

    public override string ToString()
    {
        return ($"{X}{StringDecoder.GetString(1410030788)}{Y}{StringDecoder.GetString(1410068699)}{Width}{StringDecoder.GetString(1410030796)}{Height}");
    }
}
