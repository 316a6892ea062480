/*
 * Compiles a textual byte pattern into a compact bytecode program, then uses that program to test
 * byte arrays and to rebuild byte arrays from captured values. SetPattern tokenizes the text with
 * PatternTokenizer. ParseExpression then groups the tokens eight bits at a time into literal
 * instructions, with an optional mask, each followed by the capture instructions for variable
 * fields in that byte. Matches walks the program against input and stores captured bits into
 * VariableValues by variable index; Extract walks the same program to write literal bytes and OR
 * the stored variable bits back in. Variables must be defined, through DefineVariable or the
 * not-found handler, before SetPattern parses text that names them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Topten.GuiKit;

internal class BitPatternMatcher
{
    /// <summary>
    /// Invoked with an unknown variable's name during parsing; the lookup is retried afterwards, so
    /// the handler can call DefineVariable to supply it.
    /// </summary>
    public Action<string> VariableNotFoundHandler;

    public void DefineVariable(string name, byte value)
    {
        // Dictionary.Add throws when the name is already defined. The byte value is the index into
        // VariableValues where that variable's captured bits are stored.
        _variables.Add(name, value);
    }

    public byte[] GetProgram()
    {
        return _exprCode;
    }

    public string GetPatternText()
    {
        return _expression;
    }

    public void SetPattern(string expression)
    {
        // The error is cleared before parsing so a stale message does not survive a successful
        // pattern; a failed parse leaves the program null, which IsValid reports.
        _expression = expression;
        OnError(null);
        try
        {
            ParseExpression(_expression);
        }
        catch (InvalidDataException x)
        {
            OnError(x.Message);
        };
    }

    public bool IsValid()
    {
        // A null pattern also leaves the program null, with no error text.
        return _exprCode != null;
    }

    public string GetError()
    {
        return ErrorDescription_;
    }

    void OnError(string d)
    {
        ErrorDescription_ = d;
    }


    enum Token
    {
        Nibble,
        Space,
        BitPattern,
        Question,
        Variable,
        EOF,
    }

    class PatternTokenizer
    {
        public PatternTokenizer(string s)
        {
            m_sp = new StringPointer(s);
            m_sp.SkipWhiteSpace();
            // Advance is called once here so a token is already current when the parser first asks
            // for it.
            Advance();
        }

        public void Expect(Token t)
        {
            if (m_Token != t)
                throw new InvalidDataException(string.Format(StringDecoder.GetString(1409917706), t, m_Token));
            Advance();
        }

        public void Advance()
        {
            m_last = m_sp.Position;

            if (m_sp.EOF)
            {
                m_Token = Token.EOF;
                return;
            }

            // Nibble value 
            if (m_sp[0] >= 'A' && m_sp[0] <= 'F')
            {
                // Hex digits are case-insensitive: 'c' and 'C' both give 12.
                m_NibbleValue = m_sp[0] - 'A' + 0x0A;
                m_Token = Token.Nibble;
                m_sp++;
                return;
            }
            if (m_sp[0] >= 'a' && m_sp[0] <= 'f')
            {
                m_NibbleValue = m_sp[0] - 'a' + 0x0A;
                m_Token = Token.Nibble;
                m_sp++;
                return;
            }
            if (m_sp[0] >= '0' && m_sp[0] <= '9')
            {
                m_NibbleValue = m_sp[0] - '0';
                m_Token = Token.Nibble;
                m_sp++;
                return;
            }

            // Whitespace
            if (Char.IsWhiteSpace(m_sp[0]))
            {
                m_sp.SkipWhiteSpace();
                m_Token = Token.Space;
                return;
            }

            switch (m_sp[0])
            {
                case '$':       // Variable
                    {
                        // A '$' not followed by '(' leaves the switch and is rejected by the
                        // unexpected-character throw at the end.
                        if (m_sp[1] != '(')
                            break;

                        m_sp++;
                        m_sp++;

                        VariableName = m_sp.SkipIdentifier();
                        m_Token = Token.Variable;

                        // Name required
                        if (VariableName == null)
                            throw new InvalidDataException(StringDecoder.GetString(1409917782));

                        // An optional bit range [hi..lo], or a single [n], selects which bits of
                        // the variable this field carries. For example, [6..4] gives 3 bits
                        // shifted by 4, and [5] gives 1 bit shifted by 5. Without a range the
                        // field is a whole 8-bit value with no shift.
                        if (m_sp[0] == '[')
                        {
                            m_sp++;
                            int hi;
                            if (!m_sp.ParseInt(out hi))
                                throw new InvalidDataException(StringDecoder.GetString(1409917809));

                            int lo = hi;
                            if (m_sp[0] == '.')
                            {
                                if (m_sp[1] != '.')
                                    throw new InvalidDataException(StringDecoder.GetString(1409917859));
                                m_sp++;
                                m_sp++;

                                if (!m_sp.ParseInt(out lo))
                                    throw new InvalidDataException(StringDecoder.GetString(1409917809));
                            }

                            if (m_sp[0] != ']')
                                throw new InvalidDataException(StringDecoder.GetString(1409917896));

                            m_sp++;

                            if (hi < lo)
                                throw new InvalidDataException(StringDecoder.GetString(1409917444));

                            m_cBits = (hi - lo) + 1;
                            m_nShift = lo;

                        }
                        else
                        {
                            m_cBits = 8;
                            m_nShift = 0;
                        }

                        if (m_sp[0] != ')')
                            throw new InvalidDataException(StringDecoder.GetString(1409917487));

                        m_sp++;
                        m_Token = Token.Variable;
                        return;
                    }


                case '?':       // wildcard
                    m_sp++;
                    m_Token = Token.Question;
                    return;

                case '[':       // bit pattern
                    {
                        // Each 0 or 1 appends a bit to both value and mask, while ? appends a zero
                        // to both, marking a don't-care bit. Example: [1?0] gives value 100, mask
                        // 101 and 3 bits.
                        m_sp++;
                        m_BitPatternValue = 0;
                        m_cBits = 0;
                        BitMask = 0;
                        while (true)
                        {
                            switch (m_sp[0])
                            {
                                case '0':
                                case '1':
                                    m_BitPatternValue = (m_BitPatternValue << 1) | (m_sp[0] - '0');
                                    BitMask = (BitMask << 1) | 1;
                                    m_cBits++;
                                    break;

                                case '?':
                                    m_BitPatternValue <<= 1;
                                    BitMask <<= 1;
                                    m_cBits++;
                                    break;

                                case ']':
                                    m_sp++;
                                    m_Token = Token.BitPattern;
                                    return;

                                default:
                                    throw new InvalidDataException(string.Format(StringDecoder.GetString(1409917733), m_sp[0]));
                            }
                            m_sp++;
                        }
                    }
            }


            throw new InvalidDataException(string.Format(StringDecoder.GetString(1409917539), m_sp[0]));
        }

        public Token GetCurrentToken()
        {
            return m_Token;
        }

        StringPointer m_sp;
        Token m_Token;
        /// <summary>
        /// Token payloads, valid only for the current token: the nibble, bit count and shift, bit
        /// pattern and mask, and variable name.
        /// </summary>
        public int m_NibbleValue;
        public int m_cBits;
        public int m_nShift;
        public int m_BitPatternValue;
        public int BitMask;
        public string VariableName;

        int m_last;
    }

    /// <summary>
    /// Builds the program in a MemoryStream. Bits of the current byte accumulate in value and imask
    /// while ofs counts the bits used, and the byte is emitted once ofs reaches 8. Example:
    /// '[10??]5' gives value 0x85 with mask 0xCF, and 'F0' gives 0xF0 with a full mask.
    /// </summary>
    void ParseExpression(string expression)
    {
        _expression = expression;
        _exprCode = null;

        if (_expression == null)
            return;

        var t = new PatternTokenizer(_expression);

        int ofs = 0;
        MemoryStream stm;
        byte imask = 0;
        byte value = 0;
        stm = new MemoryStream();
        ushort nFields;
        var lstVariables = new List<VariableSlot>();
        nFields = 0;
        // Reserves three header bytes: opcode 0, which is Header, then the field count in
        // little-endian order, patched in once parsing ends.
        stm.WriteByte(0);
        stm.WriteByte(0);
        stm.WriteByte(0);

        while (t.GetCurrentToken() != Token.EOF)
        {
            switch (t.GetCurrentToken())
            {
                case Token.Nibble:
                    {
                        // Nibbles and ? wildcards must start on a four-bit boundary, so they
                        // cannot follow a bit pattern or variable of odd width. A nibble at ofs 0
                        // fills the high half and one at ofs 4 fills the low half.
                        if (ofs % 4 != 0)
                            throw new InvalidDataException(StringDecoder.GetString(1409917570));

                        if (ofs == 0)
                        {
                            value |= (byte)(t.m_NibbleValue << 4);
                            imask |= 0xF0;
                        }
                        else if (ofs == 4)
                        {
                            value |= (byte)t.m_NibbleValue;
                            imask |= 0x0F;
                        }

                        ofs += 4;
                        t.Advance();
                        break;
                    }

                case Token.Question:
                    {
                        if (ofs % 4 != 0)
                            throw new InvalidDataException(StringDecoder.GetString(1409917614));

                        // A wildcard advances ofs without touching value or imask, leaving those
                        // four bits unchecked.
                        ofs += 4;
                        t.Advance();
                        break;
                    }

                case Token.Space:
                    {
                        // Spaces are allowed only between bytes, so '1 2' is rejected while '12
                        // 34' is two bytes.
                        if (ofs != 0)
                            throw new InvalidDataException(StringDecoder.GetString(1409917661));

                        t.Advance();

                        break;
                    }

                case Token.BitPattern:
                    {
                        // ofs is advanced first so the pattern's bits end at position ofs counted
                        // from the high bit; a 4-bit pattern at ofs 0 gives ofs 4 and lands in the
                        // high nibble. A pattern that runs past the byte is caught by the ofs > 8
                        // check below.
                        ofs += t.m_cBits;
                        value |= (byte)(t.m_BitPatternValue << (8 - ofs));
                        imask |= (byte)(t.BitMask << (8 - ofs));
                        t.Advance();
                        break;
                    }

                case Token.Variable:
                    {
                        // Look up in dictionary
                        byte vval;
                        if (!_variables.TryGetValue(t.VariableName, out vval))
                        {
                            // Give the user an oppurtunity to add it to the dictionary
                            if (VariableNotFoundHandler != null)
                                VariableNotFoundHandler(t.VariableName);

                            // Try again
                            if (!_variables.TryGetValue(t.VariableName, out vval))
                                throw new InvalidDataException(string.Format(StringDecoder.GetString(1409918210), t.VariableName));
                        }

                        // A variable field must fit within the current byte.
                        if (ofs + t.m_cBits > 8)
                            throw new InvalidDataException(StringDecoder.GetString(1409918237));

                        var var = new VariableSlot();
                        // fieldMask selects the field's bits in the input byte, and Shift moves
                        // them to bit nShift of the variable. Example: '9$(n[7..4])' gives
                        // fieldMask 0x0F and Shift -4, so input 0x93 stores 3 << 4 = 0x30 in n.
                        var.fieldMask = (byte)(((1 << t.m_cBits) - 1) << (8 - (ofs + t.m_cBits)));
                        var.Shift = (sbyte)((8 - (ofs + t.m_cBits)) - t.m_nShift);
                        var.Index = vval;

                        // Variables are held until their byte is complete so that their
                        // instructions follow the literal; Matches and Extract rely on this order
                        // to apply them to that byte.
                        lstVariables.Add(var);
                        ofs += t.m_cBits;
                        t.Advance();
                        break;
                    }

                default:
                    {
                        throw new InvalidDataException(string.Format(StringDecoder.GetString(1409918272), t.GetCurrentToken()));
                    }
            }

            // Flush to destination
            if (ofs > 8)
                throw new InvalidDataException(StringDecoder.GetString(1409918300));

            if (ofs == 8)
            {
                if (imask == 0xFF)
                {
                    stm.WriteByte((byte)PatternOpcode.LiteralNoMask);
                    stm.WriteByte(value);
                }
                else
                {
                    stm.WriteByte((byte)PatternOpcode.LiteralWithMask);
                    stm.WriteByte(value);
                    stm.WriteByte(imask);
                }

                // nFields counts bytes, which is the exact input length Matches requires.
                nFields++;

                foreach (var v in lstVariables)
                {
                    stm.WriteByte((byte)PatternOpcode.Variable);           // Token
                    stm.WriteByte(v.fieldMask);
                    stm.WriteByte((byte)v.Shift);
                    stm.WriteByte(v.Index);
                }
                lstVariables.Clear();

                ofs = 0;
                value = 0;
                imask = 0;
            }
        }

        // Error
        if (ofs != 0)
            throw new InvalidDataException(StringDecoder.GetString(1409918340));

        // A trailing partial byte has already been rejected above, so the program ends on a whole
        // byte followed by End.
        stm.WriteByte((byte)PatternOpcode.End);
        _exprCode = stm.ToArray();
        // Fills the reserved header with the field count, low byte first; only the low 16 bits of
        // the count are kept.
        _exprCode[1] = (byte)(nFields);
        _exprCode[2] = (byte)(nFields >> 8);
    }

    /// <summary>
    /// Replaces VariableValues with 256 zeroed entries on every call, so captures from an earlier
    /// match are discarded even when this one fails.
    /// </summary>
    public bool Matches(byte[] bytes)
    {
        VariableValues = new uint[0x100];

        int ip = 0;
        int io = 0;
        uint vtmp = 0;
        byte currentField = 0;

        while (ip < _exprCode.Length)
        {
            switch ((PatternOpcode)_exprCode[ip])
            {
                // The header rejects input whose length differs from the field count before any
                // byte is compared.
                case PatternOpcode.Header:
                    {
                        ushort nFields = (ushort)(_exprCode[1] | (_exprCode[2] << 8));
                        if (bytes.Length != nFields)
                            return false;

                        ip += 3;
                        break;

                    }
                case PatternOpcode.LiteralNoMask:
                    {
                        if (io >= bytes.Length)
                            return false;

                        if (bytes[io] != _exprCode[ip + 1])
                            return false;

                        // currentField keeps the byte just matched for the Variable instructions
                        // that follow it.
                        currentField = bytes[io];
                        io++;
                        ip += 2;
                        break;
                    }
                case PatternOpcode.LiteralWithMask:
                    {
                        if (io >= bytes.Length)
                            return false;

                        // The mask zeroes the don't-care bits before comparing. Example: with
                        // value 0x85 and mask 0xCF, input 0xB5 matches because 0xB5 & 0xCF is
                        // 0x85.
                        if ((bytes[io] & _exprCode[ip + 2]) != _exprCode[ip + 1])
                            return false;

                        currentField = bytes[io];
                        io++;
                        ip += 3;
                        break;
                    }

                case PatternOpcode.Variable:
                    {
                        // The field's bits are masked from the last matched byte and shifted into
                        // place. ORing lets several fields, possibly in different bytes, build up
                        // one variable, such as a high part in one byte and a low part in the
                        // next.
                        uint val = (uint)(currentField & _exprCode[ip + 1]);
                        int shift = (sbyte)_exprCode[ip + 2];

                        if (shift < 0)
                            val <<= -shift;
                        else
                            val >>= shift;

                        VariableValues[_exprCode[ip + 3]] |= val;

                        ip += 4;
                        break;
                    }

                case PatternOpcode.End:
                    {
                        // End succeeds only if every input byte was consumed.
                        return io == bytes.Length;
                    }

                default:
                    {
                        throw new InvalidDataException(StringDecoder.GetString(1409918380));
                    }
            }
        }

        return true;
    }

    /// <summary>
    /// Rebuilds a byte array from the program: literal bytes are written with their don't-care bits
    /// cleared, and variable fields are filled from VariableValues, which Matches fills or a caller
    /// sets beforehand.
    /// </summary>
    public byte[] Extract()
    {
        int ip;
        var stm = new MemoryStream();

        ip = 0;
        byte currentField = 0;
        while (ip < _exprCode.Length)
        {
            PatternOpcode token = (PatternOpcode)_exprCode[ip];
            switch (token)
            {
                case PatternOpcode.End:
                    {
                        return stm.ToArray();
                    }

                case PatternOpcode.Header:
                    {
                        ip += 3;
                        break;
                    }

                case PatternOpcode.LiteralNoMask:
                    {
                        currentField = _exprCode[ip + 1];
                        stm.WriteByte(currentField);
                        ip += 2;
                        break;
                    }

                case PatternOpcode.LiteralWithMask:
                    {
                        // Masking clears wildcard bits, so they come out as zero.
                        currentField = (byte)(_exprCode[ip + 1] & _exprCode[ip + 2]);
                        stm.WriteByte(currentField);
                        ip += 3;
                        break;
                    }

                case PatternOpcode.Variable:
                    {
                        uint val = VariableValues[_exprCode[ip + 3]];
                        int shift = (sbyte)_exprCode[ip + 2];

                        // Shifts run opposite to Matches, moving the variable's bits back to their
                        // field position; the field mask then keeps only that field's bits.
                        // Example: with Shift -4 and n = 0x30, 0x30 >> 4 & 0x0F gives 3.
                        if (shift < 0)
                            val >>= -shift;
                        else
                            val <<= shift;


                        currentField |= (byte)(val & _exprCode[ip + 1]);

                        // The Variable instruction follows its byte's literal, so the stream steps
                        // back one byte to overwrite that literal with the merged value.
                        stm.Seek(-1, SeekOrigin.Current);
                        stm.WriteByte(currentField);

                        ip += 4;
                        break;
                    }
            }
        }

        return stm.ToArray();
    }

    Dictionary<string, byte> _variables = new Dictionary<string, byte>();
    enum PatternOpcode
    {
        Header = 0,
        LiteralNoMask = 1,
        LiteralWithMask = 2,
        Variable = 3,
        End = 4,
    };

    byte[] _exprCode;
    string _expression;
    string ErrorDescription_;
    public uint[] VariableValues;

    /// <summary>
    /// One pending variable field within the byte being assembled, as a Variable instruction writes
    /// it: the mask, the signed shift and the variable index.
    /// </summary>
    struct VariableSlot
    {
        public byte fieldMask;
        public sbyte Shift;
        public byte Index;
    };
}
