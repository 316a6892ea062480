/*
 * Static helpers that expressions call by name to clamp and convert numbers, encode and measure
 * strings, and build MIDI and Roland byte sequences such as 7-bit splits, variable-length
 * quantities, nibble packing and checksums. They also handle decibel and gain conversion,
 * formatting and parsing of note and program numbers, and environment lookups. The methods hold no
 * shared state and need no call order; most are thin wrappers over framework encoders, string
 * methods or Convert. Several take double because expression numbers arrive that way, and truncate
 * with an int cast before masking bits.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Cantabile.Utils;

// A collection of functions that can be used directly from expressions
internal static class FunctionLibrary
{
    public static double clamp(double value, double min, double max)
    {
        if (value < min)
            return min;
        if (value > max)
            return max;
        return value;
    }

    /// <summary>
    /// Truncates, then keeps bits 7 to 13, the upper half of a 14-bit value; 300 gives 300 &gt;&gt;
    /// 7 = 2.
    /// </summary>
    public static int hi7(double dbl)
    {
        return ((((int)dbl) >> 7) & 0x7F);
    }

    /// <summary>
    /// Keeps the low 7 bits, so 300 gives 300 &amp; 0x7F = 44, and 2 * 128 + 44 restores 300 with
    /// hi7.
    /// </summary>
    public static int lo7(double dbl)
    {
        return (int)dbl & 0x7F;
    }

    public static byte[] ASCII(string val)
    {
        return System.Text.Encoding.ASCII.GetBytes(val);
    }

    public static byte[] UTF7(string val)
    {
        return System.Text.Encoding.UTF7.GetBytes(val);
    }

    public static byte[] UTF8(string val)
    {
        return System.Text.Encoding.UTF8.GetBytes(val);
    }

    public static byte[] UTF16(string val)
    {
        return System.Text.Encoding.Unicode.GetBytes(val);
    }

    public static byte[] UTF16_be(string val)
    {
        return System.Text.Encoding.BigEndianUnicode.GetBytes(val);
    }

    public static int hibyte(double dbl)
    {
        return (((int)dbl) >> 8) & 0xFF;
    }

    public static int lobyte(double dbl)
    {
        return (int)dbl & 0xFF;
    }

    /// <summary>
    /// Counts bytes after ASCII encoding, so the result is per character and not per UTF-8 byte.
    /// </summary>
    public static int strlen(string str)
    {
        return System.Text.Encoding.ASCII.GetByteCount(str);
    }

    /// <summary>
    /// Scalars and null fall through every type test and count as one item.
    /// </summary>
    public static int length(object o)
    {
        if (o is string)
            return ((string)o).Length;
        if (o is Array)
            return ((Array)o).Length;
        if (o is System.Collections.IList)
            return ((System.Collections.IList)o).Count;
        return 1;
    }

    /// <summary>
    /// Convert.ChangeType rounds a double to the nearest integer with ties to even, so 3.7 gives 4
    /// and 2.5 gives 2, unlike the truncating casts in hi7 and lobyte.
    /// </summary>
    public static int @int(object value)
    {
        return (int)System.Convert.ChangeType(value, typeof(int));
    }

    public static uint @uint(object value)
    {
        return (uint)System.Convert.ChangeType(value, typeof(uint));
    }

    public static long @long(object value)
    {
        return (long)System.Convert.ChangeType(value, typeof(long));
    }

    public static ulong @ulong(object value)
    {
        return (ulong)System.Convert.ChangeType(value, typeof(ulong));
    }

    public static short @short(object value)
    {
        return (short)System.Convert.ChangeType(value, typeof(short));
    }

    public static ushort @ushort(object value)
    {
        return (ushort)System.Convert.ChangeType(value, typeof(ushort));
    }

    public static byte @byte(object value)
    {
        return (byte)System.Convert.ChangeType(value, typeof(byte));
    }

    public static sbyte @sbyte(object value)
    {
        return (sbyte)System.Convert.ChangeType(value, typeof(sbyte));
    }

    public static double @double(object value)
    {
        return (double)System.Convert.ChangeType(value, typeof(double));
    }

    /// <summary>
    /// Case-insensitive search under the invariant culture; returns -1 when absent and 0 for an
    /// empty find string.
    /// </summary>
    public static int strstr(string str, string find)
    {
        return str.IndexOf(find, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool strhas(string str, string find)
    {
        return strstr(str, find) >= 0;
    }

    /// <summary>
    /// The pattern is compiled on every call and is not anchored, so it succeeds on a match
    /// anywhere in str.
    /// </summary>
    public static bool strmatch(string str, string pattern)
    {
        var regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        return regex.Match(str).Success;
    }

    public static string substr(string str, int offset)
    {
        // A negative offset counts back from the end, so "hello" with -3 starts at index 2 and
        // gives "llo".
        if (offset < 0)
        {
            offset = str.Length + offset;
        }

        if (offset > str.Length)
            return string.Empty;

        return str.Substring(offset);
    }

    public static string substr(string str, int offset, int length)
    {
        if (offset < 0)
        {
            offset = str.Length + offset;
        }

        if (offset > str.Length)
            return string.Empty;

        // Clips a length that runs past the end, so substr("hello", 3, 10) gives "lo".
        if (offset + length > str.Length)
            return str.Substring(offset);

        return str.Substring(offset, length);
    }

    public static string strcat(string a, string b)
    {
        return a + b;
    }

    public static bool StartsWith(string a, string b)
    {
        return a.StartsWith(b, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool EndsWith(string a, string b)
    {
        return a.EndsWith(b, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Builds the big-endian MIDI variable-length form seven bits at a time; 200 gives 0xC8 then
    /// 0x81 inserted in front, and clearing the continuation bit on the last byte yields 0x81 0x48.
    /// </summary>
    public static byte[] midivarlen(double val)
    {
        ulong x = (ulong)(long)val;
        var b = new System.Collections.Generic.List<byte>();
        while (x != 0)
        {
            b.Insert(0, (byte)((x & 0x7F) | 0x80));
            x >>= 7;
        }
        // Zero never enters the loop, so it needs one explicit 0x00 byte.
        if (b.Count == 0)
            b.Add(0x00);
        else
            b[b.Count - 1] = (byte)(b[b.Count - 1] & 0x7F);
        return b.ToArray();
    }

    /// <summary>
    /// Splits a 16-bit value into four nibbles, most significant first; 0x1234 gives 1, 2, 3, 4.
    /// </summary>
    public static byte[] RolandPack16(double val)
    {
        ushort x = (ushort)val;
        return new[] {
            (byte)((x >> 12) & 0xF),
            (byte)((x >> 8) & 0xF),
            (byte)((x >> 4) & 0xF),
            (byte)(x & 0xF)};
    }

    public static byte[] RolandPack8(double val)
    {
        byte x = (byte)val;
        return new[] {
            (byte)((x >> 4) & 0xF),
            (byte)(x & 0xF)};
    }

    /// <summary>
    /// Sums the bytes that ByteSequenceBuilder.AppendBytes appends for data and returns the value
    /// that brings the low 7 bits of the sum to zero; a sum of 300 has low bits 44, so the checksum
    /// is 84, and low bits of 0 give 128 &amp; 0x7F = 0.
    /// </summary>
    public static byte RolandCheckSum(object data)
    {
        var s = new System.Collections.Generic.List<byte>();
        ByteSequenceBuilder.AppendBytes(s, data, null);
        int total = 0;
        for (int i = 0; i < s.Count; i++)
            total += s[i];
        total = total & 0x7F;
        return (byte)((128 - total) & 0x7F);
    }

    /// <summary>
    /// Picks one semicolon-separated field and trims it; "a; b ;c" with part 1 gives "b", and an
    /// index out of range gives an empty string.
    /// </summary>
    public static string strpart(string str, int part)
    {
        string[] p = str.Split(';');
        if (part >= 0 && part < p.Length)
            return p[part].Trim();
        else
            return string.Empty;
    }

    public static double toDb(double x)
    {
        return 20 * Math.Log10(x);
    }

    /// <summary>
    /// Any level at or below lowerLimit collapses to negative infinity, so a gain of 0.001 (-60 dB)
    /// with a limit of -60 reports negative infinity.
    /// </summary>
    public static double toDb(double x, double lowerLimit)
    {
        double db = 20 * Math.Log10(x);
        return db <= lowerLimit ? double.NegativeInfinity : db;
    }

    public static double fromDb(double x)
    {
        return Math.Pow(10, x / 20);
    }

    /// <summary>
    /// The inverse rule: decibels at or below lowerLimit map to a gain of exactly 0 rather than a
    /// tiny positive value.
    /// </summary>
    public static double fromDb(double x, double lowerLimit)
    {
        return x <= lowerLimit ? 0 : Math.Pow(10, x / 20);
    }

    public static string formatDb(double x)
    {
        return DecibelConverter.FormatDecibelsShort(x, StringDecoder.GetString(1410065903));
    }

    public static string formatGain(double x)
    {
        return DecibelConverter.FormatDecibelsShort(DecibelConverter.GainToDb(x), StringDecoder.GetString(1410065903));
    }

    public static string formatDb(double x, string mute)
    {
        return DecibelConverter.FormatDecibelsShort(x, mute);
    }

    public static string formatGain(double x, string mute)
    {
        return DecibelConverter.FormatDecibelsShort(DecibelConverter.GainToDb(x), mute);
    }

    /// <summary>
    /// No format provider is passed, so the current culture picks the decimal separator.
    /// </summary>
    public static string formatNumber(double x, string format)
    {
        return x.ToString(format);
    }

    /// <summary>
    /// Two uppercase hex digits per byte with no separators; {0x0F, 0xA0} gives "0FA0".
    /// </summary>
    public static string formatHex(byte[] bytes)
    {
        StringBuilder sb = new StringBuilder();

        foreach (byte b in bytes)
        {
            sb.AppendFormat("{0:X2}", b);
        }
        return sb.ToString();
    }

    public static string formatProgramNumber(int programNumber)
    {
        return ProgramNumbers.Format(programNumber);
    }

    public static string formatMidiNote(int noteNumber)
    {
        return NoteNumbers.FormatNote(noteNumber);
    }

    public static int parseProgramNumber(string programNumber)
    {
        return ProgramNumbers.Parse(programNumber);
    }

    public static int parseMidiNote(string midiNote)
    {
        return NoteNumbers.ParseNote(midiNote);
    }

    /// <summary>
    /// Returns null when the variable is not set.
    /// </summary>
    public static string env(string name)
    {
        return Environment.GetEnvironmentVariable(name);
    }
}
