/*
 * Holds requested color and depth bit counts; depth defaults to 24.
 */
namespace Topten.GuiKit.OpenGL;

public class DevicePixelFormat
{
    public int ColorBits = 24;
    public int DepthBits = 24;

    public DevicePixelFormat(int colorBits)
    {
        ColorBits = colorBits;
    }


}
