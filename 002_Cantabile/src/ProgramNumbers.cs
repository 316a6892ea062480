/*
 * Converts program numbers between a packed integer and dotted display text in the style chosen by
 * NumberFormat. The packed form keeps the program in the low 7 bits with bank fields above. A
 * value of -1 stands for no program: blank text parses to it, Format renders any negative as
 * empty, and AddClamped never goes below it.
 */
global using ProgramNumber = ProgramNumbers;
using System;
using System.Linq;
using Cantabile;

static class ProgramNumbers
{
    public static bool TryParse(string value, out int val)
    {
        try
        {
            // Blank input succeeds here with -1; any failure gives false with val set to 0.
            val = Parse(value);
            return true;
        }
        catch
        {
            val = 0;
            return false;
        }
    }

    public static int Parse(string value)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(value))
                return -1;

            string[] parts = value.Split('.');
            if (parts.Length < 1 || parts.Length >3)
                throw new FormatException("Invalid program number");

            int msb = 0;
            int lsb = 0;
            int pc = 0;

            // One part is a program, two are bank.program with a 14-bit bank, and three are
            // msb.lsb.program with each bank byte checked against 0 to 127.
            if (parts.Length == 1)
            {
                pc = int.Parse(parts[0]);
            }
            if (parts.Length == 2)
            {
                msb = int.Parse(parts[0]);
                pc = int.Parse(parts[1]);
            }
            if (parts.Length == 3)
            {
                var _msb = int.Parse(parts[0]);
                var _lsb = int.Parse(parts[1]);
                if (_lsb < 0 || _lsb > 127 || _msb < 0 || _msb > 127)
                    throw new FormatException();
                msb = (_msb << 7) | _lsb;
                pc = int.Parse(parts[2]);
            }

            pc -= OneBasedValueFormatter.DisplayOffset;
            // A program outside 0 to 127 spills into the bank: 130 adds 1 to the bank and leaves
            // program 2, and -1 subtracts 1 from the bank and leaves program 127, because the
            // shift keeps the sign.
            if (pc < 0 || pc > 127)
            {
                msb += pc >> 7;
                pc &= 0x7f;
            }

            if (msb < 0 || msb > 16383)
                throw new FormatException();

            return (msb << 7) | pc;
        }
        catch
        {
            // Any failure, int.Parse errors included, surfaces as the same FormatException.
            throw new FormatException("Invalid program number");
        }
    }

    public static ProgramNumberFormat NumberFormat;

    public static string Format(int pn)
    {
        if (pn < 0)
            return string.Empty;

        if (pn >= 0 && pn <= 127)
        {
            if (NumberFormat == ProgramNumberFormat.ZeroPadded)
                return string.Format("{0:D3}", pn + OneBasedValueFormatter.DisplayOffset);
            else
                return string.Format("{0}", pn + OneBasedValueFormatter.DisplayOffset);
        }

        // Above 127 the bank is shown: CombinedBanks as one bank number, SeparateBanks and
        // ZeroPadded as two 7-bit bank fields.
        switch (NumberFormat)
        {
            case ProgramNumberFormat.CombinedBanks:
                return string.Format("{0}.{1}", pn >> 7, (pn & 0x7f) + OneBasedValueFormatter.DisplayOffset);
            case ProgramNumberFormat.SeparateBanks:
                return string.Format("{0}.{1}.{2}", pn >> 14, (pn >> 7) & 0x7f, (pn & 0x7f) + OneBasedValueFormatter.DisplayOffset);
            case ProgramNumberFormat.ZeroPadded:
                return string.Format("{0}.{1}.{2}", pn >> 14, (pn >> 7) & 0x7f, (pn & 0x7f) + OneBasedValueFormatter.DisplayOffset);
        }

        return string.Format("{0}", pn + OneBasedValueFormatter.DisplayOffset);
    }

    public static int NormalizeProgram(int pn)
    {
        if (pn < 0)
            return -1;

        // The input spreads its fields over whole bytes, and 128 in a bank byte reads as 0. The
        // result repacks them into 7-bit fields, so (2 << 16) | (128 << 8) | 5 becomes (2 << 14) |
        // 5, which is 32773.
        int lsb = pn & 0x7f;
        int msb = (pn >> 8) & 0xff;
        int hbnk = (pn >> 16) & 0xff;
        if (msb == 128) msb = 0;
        if (hbnk == 128) hbnk = 0;
        return (hbnk << 14) | (msb << 7) | lsb;
    }

    public static int AddClamped(int pn, int delta)
    {
        pn += delta;
        if (pn < -1)
            pn = -1;
        if (pn > 4194303)
            pn = 4194303;
        return pn;
    }

    public static int NextIndex(System.Collections.Generic.IEnumerable<int> items)
    {
        // An empty sequence gives 0; otherwise the result is one past the largest, so {3, 7} gives
        // 8.
        if (items.Any())
            return AddClamped(items.Max(), 1);
        else
            return 0;
    }
}
