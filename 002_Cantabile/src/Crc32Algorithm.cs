using System;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Linq;

#region CRC
/// <summary>
/// Implements a 32-bit CRC hash algorithm compatible with Zip etc.
/// </summary>
sealed class Crc32Algorithm : HashAlgorithm
{
    private readonly uint _seed;
    private readonly uint[] _table;
    private uint _hash;

    /// <summary>
    /// 0xedb88320 is the reflected Zip polynomial and 0xffffffff the usual starting value.
    /// </summary>
    public Crc32Algorithm()
        : this(0xedb88320, 0xffffffff)
    {
    }

    /// <summary>
    /// Creates a CRC32 object
    /// </summary>
    /// <param name="polynomial">The polynomial used by this CRC32 instance</param>
    /// <param name="seed">The seed used by this CRC32 instance</param>
    public Crc32Algorithm(uint polynomial, uint seed)
    {
        _table = InitializeTable(polynomial);
        _seed = _hash = seed;
    }

    /// <summary>
    /// Reset the CRC hash function back to it's initial state.
    /// </summary>
    public override void Initialize()
    {
        _hash = _seed;
    }

    protected override void HashCore(byte[] buffer, int start, int length)
    {
        _hash = CalculateHash(_table, _hash, buffer, start, length);
    }

    protected override byte[] HashFinal()
    {
        // The final complement turns the running register into the standard CRC; bytes come out
        // big-endian whatever the platform.
        byte[] hashBuffer = UInt32ToBigEndianBytes(~_hash);
        HashValue = hashBuffer;
        return hashBuffer;
    }

    public override int HashSize
    {
        get { return 32; }
    }

    /// <summary>
    /// Calculates the CRC hash for the given data
    /// </summary>
    /// <param name="buffer">The data to calculate the hash for</param>
    /// <returns>The calculated CRC32 value for the given data</returns>
    public static uint Compute(byte[] buffer)
    {
        // Same result as a HashAlgorithm instance with the default polynomial and seed. Example:
        // "123456789" in ASCII gives 0xCBF43926.
        return Compute(uint.MaxValue, buffer);
    }

    /// <summary>
    /// Calculates the CRC hash for the given data, given an initial seed
    /// </summary>
    /// <param name="seed">The seed used to start off the CRC calculation</param>
    /// <param name="buffer">The data to calculate the hash for</param>
    /// <returns>The calculated CRC32 value for the given data</returns>
    public static uint Compute(uint seed, byte[] buffer)
    {
        return Compute(0xedb88320, seed, buffer);
    }

    /// <summary>
    /// Calculates the CRC hash for the given data, given a polynomial and a seed
    /// </summary>
    /// <param name="polynomial">The polynomial used to calculate the hash</param>
    /// <param name="seed">The seed used to start off the CRC calculation</param>
    /// <param name="buffer">The data to calculate the hash for</param>
    /// <returns>The calculated CRC32 value for the given data</returns>
    public static uint Compute(uint polynomial, uint seed, byte[] buffer)
    {
        return ~CalculateHash(InitializeTable(polynomial), seed, buffer, 0, buffer.Length);
    }

    private static uint[] InitializeTable(uint polynomial)
    {
        // The default table is built once and then shared; any other polynomial builds a fresh
        // table on every call.
        if (polynomial == 0xedb88320 && s_defaultTable != null)
            return s_defaultTable;

        var createTable = new uint[256];
        for (int i = 0; i < 256; i++)
        {
            var entry = (uint)i;
            // Eight shifts, one per bit, give the register change caused by byte value i.
            for (int j = 0; j < 8; j++)
            {
                if ((entry & 1) == 1)
                {
                    entry = (entry >> 1) ^ polynomial;
                }
                else
                {
                    entry = entry >> 1;
                }
            }
            createTable[i] = entry;
        }

        // Unsynchronized cache; two threads may both build the table, but the contents are the
        // same either way.
        if (polynomial == 0xedb88320)
            s_defaultTable = createTable;

        return createTable;
    }

    private static uint CalculateHash(uint[] table, uint seed, IList<byte> buffer, int start, int size)
    {
        uint hash = seed;
        for (var i = start; i < start + size; i++)
        {
            // Low byte of the register xor the input byte picks the entry; the rest of the
            // register shifts down 8 bits.
            hash = (hash >> 8) ^ table[buffer[i] ^ hash & 0xff];
        }
        return hash;
    }

    private static byte[] UInt32ToBigEndianBytes(uint x)
    {
        var temp = BitConverter.GetBytes(x);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(temp);
        return temp;
    }

    // Quick cache for the fixed polynomial table
    static uint[] s_defaultTable;
}
#endregion
