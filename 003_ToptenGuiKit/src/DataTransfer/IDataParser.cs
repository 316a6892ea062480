/*
 * Turns raw bytes of a named format back into an object.
 */
namespace Topten.GuiKit.DataTransfer
{
    interface IDataParser
    {
        object Parse(byte[] data, string format);
    }
}
