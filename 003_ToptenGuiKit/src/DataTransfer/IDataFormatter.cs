/*
 * Converts an object to the bytes of a named transfer format.
 */
namespace Topten.GuiKit.DataTransfer
{
    interface IDataFormatter
    {
        byte[] Format(object data, string format);
    }
}
