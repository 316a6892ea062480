/*
 * Computes a reflected, table-driven 32-bit CRC, either step by step through the HashAlgorithm
 * pipeline or in one call through the static ComputeCrc overloads. Both paths build a 256-entry
 * table from the polynomial, run the bytes through UpdateCrc starting from the seed, and
 * complement the final register. HashFinal also turns that value into four bytes, most significant
 * first.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
internal sealed class Crc32Algorithm : HashAlgorithm
{
    /// <summary>
    /// Holds the cached table for the default polynomial only; the first build fills it, and every
    /// instance and static call shares it after that.
    /// </summary>
    private static uint[] defaultTable;
    private readonly uint seed;
    private readonly uint[] table;
    /// <summary>
    /// Holds the running register between HashCore calls; Initialize sets it back to seed.
    /// </summary>
    private uint hash;
    /// <summary>
    /// Uses the same polynomial and seed as ComputeCrc(buffer), since 4294967295 equals
    /// uint.MaxValue.
    /// </summary>
    public Crc32Algorithm() : this(3988292384u, 4294967295u)
    {
    }
    public Crc32Algorithm(uint polynomial, uint seed)
    {
        this.table = BuildTable(polynomial);
        // The seed is kept separately so that Initialize can restore the starting register later.
        this.seed = (this.hash = seed);
    }
    public override void Initialize()
    {
        this.hash = this.seed;
    }
    protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
        this.hash = UpdateCrc(this.table, this.hash, array, ibStart, cbSize);
    }
    protected override byte[] HashFinal()
    {
        // Complements the register the same way as the static path, so both give the same CRC for
        // the same bytes; only the output form differs.
        byte[] array = ToBigEndianBytes(~this.hash);
        this.HashValue = array;
        return array;
    }
    public override int HashSize
    {
        get
        {
            return 32;
        }
    }
    public static uint ComputeCrc(byte[] buffer)
    {
        return Crc32Algorithm.ComputeCrc(uint.MaxValue, buffer);
    }
    public static uint ComputeCrc(uint seed, byte[] buffer)
    {
        return Crc32Algorithm.ComputeCrc(3988292384u, seed, buffer);
    }
    public static uint ComputeCrc(uint polynomial, uint seed, byte[] buffer)
    {
        return ~Crc32Algorithm.UpdateCrc(Crc32Algorithm.BuildTable(polynomial), seed, buffer, 0, buffer.Length);
    }
    private static uint[] BuildTable(uint polynomial)
    {
        // Tables for other polynomials are rebuilt on every call, including every static
        // ComputeCrc call that uses them.
        if (polynomial == 3988292384u && Crc32Algorithm.defaultTable != null)
        {
            return Crc32Algorithm.defaultTable;
        }
        uint[] array = new uint[256];
        for (int i = 0; i < 256; i++)
        {
            uint num = (uint)i;
            // Shifts right eight times and XORs in the polynomial whenever the bit shifted out is
            // 1; entry 0 stays 0 because no bit is ever set.
            for (int j = 0; j < 8; j++)
            {
                if ((num & 1u) == 1u)
                {
                    num = (num >> 1 ^ polynomial);
                }
                else
                {
                    num >>= 1;
                }
            }
            array[i] = num;
        }
        if (polynomial == 3988292384u)
        {
            Crc32Algorithm.defaultTable = array;
        }
        return array;
    }
    private static uint UpdateCrc(uint[] table, uint crc, IList<byte> buffer, int start, int size)
    {
        uint num = crc;
        for (int j = start; j < start + size; j++)
        {
            // The input byte XOR the register's low byte picks a table entry, which is then XORed
            // with the register shifted down one byte.
            num = (num >> 8 ^ table[(int)(buffer[j] ^ num & 255u)]);
        }
        return num;
    }
    private static byte[] ToBigEndianBytes(uint value)
    {
        byte[] array = BitConverter.GetBytes(value);
        // GetBytes follows the machine's byte order, so the bytes are reversed on little-endian
        // hosts to put the most significant byte first.
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(array);
        }
        return array;
    }
}
