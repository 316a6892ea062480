/*
 * Pixel channel orders; Platform is zero and so the default.
 */
namespace Topten.GuiKit
{
    public enum ColorFormat
    {
        Platform,
        BGRA,
        RGBA,
    }
}
