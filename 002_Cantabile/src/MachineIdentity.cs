/// <summary>
/// Derives two identifiers from the platform's unique machine identifier and caches each one in a
/// static field on first request. One is a SHA-1 hex hash; the other is a code made from a CRC-32
/// plus a one-byte checksum.
/// </summary>
public sealed class MachineIdentity
{
    private static string _machineHash;
    private static string _machineCode;

    public static string GetMachineHash()
            => _machineHash ?? (_machineHash = HashHelper.ComputeSha1Hex(Topten.GuiKit.SystemMetrics.UniqueMachineIdentifier));

    public static string GetMachineCode()
    {
        if (_machineCode == null)
        {
            uint h = Crc32Algorithm.Compute(System.Text.Encoding.UTF8.GetBytes(Topten.GuiKit.SystemMetrics.UniqueMachineIdentifier));

            // Compute a simple checksum from the hash
            uint c = ((h >> 0) & 0xff) + ((h >> 8) & 0xff) + ((h >> 16) & 0xff) + ((h >> 24) & 0xff);

            // Example: bytes all 0xFF sum to 1020, and only the low byte 0xFC is appended.
            _machineCode = h.ToString(StringDecoder.GetString(1409979593)) + (c & 0xff).ToString(StringDecoder.GetString(1410057075));
        }

        return _machineCode;
    }
}
