/// <summary>
/// Converts program selections to and from text. A selection packs bank MSB, bank LSB and program
/// into bits 16, 8 and 0 of an int. A byte of 0x80 means any value for that part, and 0x808080
/// means any program.
/// </summary>
internal static class ProgramNumberText
{
    public static bool TryParseProgram(string text, out int value)
    {
        try
        {
            // Any exception from ParseProgram, whether from format or range, yields false with a
            // value of 0.
            value = ParseProgram(text);
            return true;
        }
        catch
        {
            value = 0;
            return false;
        }
    }

    public static int ParseProgram(string text)
    {
        // Null?
        if (text == Localizer.Translate(StringDecoder.GetString(1410065437), null) || text == Localizer.Translate(StringDecoder.GetString(1410071402), null))
        {
            // AnyProgram
            return 0x808080;
        }

        // All blank then any
        if (string.IsNullOrWhiteSpace(text))
            return 0x808080;

        // Split
        var parts = text.Split('.');
        if (parts.Length > 3)
            throw new System.FormatException(StringDecoder.GetString(1409939773));

        // Parse
        int[] result = new int[3];
        // Parts are right-aligned into the three slots, so 5 is a program and 2.5 is a bank LSB
        // and program. Missing leading slots stay 0, and an empty or marker part becomes -1,
        // meaning any.
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i] == StringDecoder.GetString(1410059537) || parts[i] == string.Empty)
                result[i + 3 - parts.Length] = -1;
            else
            {
                if (!int.TryParse(parts[i], out int value))
                    throw new System.FormatException(StringDecoder.GetString(1409939773));
                result[i + 3 - parts.Length] = value;
            }
        }

        // Fix ambiguous situation 2.2 means bank 2, program 2
        if (result[2] >= OneBasedValueFormatter.DisplayOffset)
            result[2] -= OneBasedValueFormatter.DisplayOffset;

        // Allow 0.0.128 to equal 0.1.0
        if (result[1] <= 0 && result[2] > 127)
        {
            // After the display offset is removed, a program above 127 carries into the bank LSB
            // when that is 0 or any. For example, 300 becomes LSB 2 and program 44. An LSB above
            // 127 carries into the MSB the same way.
            result[1] = result[2] >> 7;
            result[2] &= 127;
        }
        if (result[0] <= 0 && result[1] > 127)
        {
            result[0] = result[1] >> 7;
            result[1] &= 127;
        }

        // Check
        if (result[0] < -1 || result[0] > 127 || result[1] < -1 || result[1] > 127 || result[2] < -1 || result[2] > 127)
            throw new System.InvalidOperationException();

        // Convert
        if (result[0] == -1)
            result[0] = 128;
        if (result[1] == -1)
            result[1] = 128;
        if (result[2] == -1)
            result[2] = 128;
        // Any part still at -1 becomes 0x80. For example, MSB any, LSB 2 and program 3 pack to
        // 0x800203.
        return result[2] | (result[1] << 8) | (result[0] << 16);
    }

    public static string FormatProgram(int v, bool isText)
    {
        // Any
        if (v == 0x808080)
        {
            if (!isText)
                return Localizer.Translate(StringDecoder.GetString(1410065437), null);
            else
                return Localizer.Translate(StringDecoder.GetString(1410071402), null);
        }

        // Fetch raw bytes
        byte b0 = (byte)((v >> 16) & 0xff);
        byte b1 = (byte)((v >> 8) & 0xff);
        byte b2 = (byte)((v >> 0) & 0xff);

        // No 'any' parts?
        if (b0 != 0x80 && b1 != 0x80 && b2 != 0x80)
        {
            // With no any part, the three 7-bit values are joined into one number for
            // ProgramNumbers.Format. For example, MSB 1, LSB 2 and program 3 give 16384 + 256 + 3
            // = 16643.
            return ProgramNumbers.Format((b0 << 14) | (b1 << 7) | b2);
        }

        // Is padded?
        string format = string.Empty;
        if (ProgramNumbers.NumberFormat == Cantabile.ProgramNumberFormat.ZeroPadded)
            format = StringDecoder.GetString(1409939802);

        // 'any' mapped to blank
        string s = string.Format(StringDecoder.GetString(1410057000), b0 == 0x80 ? StringDecoder.GetString(1410059537) : b0.ToString(format), b1 == 0x80 ? StringDecoder.GetString(1410059537) : b1.ToString(format), b2 == 0x80 ? StringDecoder.GetString(1410059537) : (b2 + OneBasedValueFormatter.DisplayOffset).ToString(format));
        // The loop strips a two-character prefix when one is present. It keeps going only while a
        // four-character prefix is also found and removed.
        while (true)
        {
            if (s.StartsWith(StringDecoder.GetString(1409939809)))
                s = s.Substring(2);
            if (s.StartsWith(StringDecoder.GetString(1409939816)))
                s = s.Substring(4);
            else
                break;
        }
        return s;
    }
}
