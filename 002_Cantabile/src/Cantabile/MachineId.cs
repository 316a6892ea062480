/*
 * Gives two identifiers built from the platform's machine identifier, each computed on first call
 * and then cached in a static field. The long one is a SHA1Helper hash of it. The short one is 8
 * hex digits of the CRC-32 of its UTF-8 bytes plus 2 hex digits of a byte checksum.
 */
using System.Text;
using Topten.GuiKit;

namespace Cantabile
{
    public class MachineId
    {
        static string _long;
        static string _short;

        public static string GetLong()
        {
            if (_long == null)
                _long = SHA1Helper.HashString(SystemMetrics.UniqueMachineIdentifier);
            return _long;
        }

        public static string GetShort()
        {
            if (_short == null)
            {
                var bin = Encoding.UTF8.GetBytes(SystemMetrics.UniqueMachineIdentifier);
                uint crc = Crc32.Compute(bin);
                // Adds the four bytes of the CRC, giving 0 to 1020, and the low byte is kept. For
                // example, crc 0x01020304 gives 10, so the result is "010203040A".
                uint checksum = ((crc >> 0) & 0xFF) + ((crc >> 8) & 0xFF) + ((crc >> 16) & 0xFF) + ((crc >> 24) & 0xFF);
                _short = crc.ToString("X8") + (checksum & 0xFF).ToString("X2");
            }
            return _short;
        }
    }
}
