namespace Topten.GuiKit
{
    /// <summary>
    /// A position in a string, read like a C string pointer: p[0] is the character at the
    /// position (and '\0' past the end), and p++ moves on
    /// </summary>
    public class StringPointer
    {
        public StringPointer(string str)
        {
            _str = str ?? "";
        }

        string _str;

        public int Position { get; set; }

        /// <summary>
        /// The character at an offset from the position ('\0' outside the string)
        /// </summary>
        public char this[int offset]
        {
            get
            {
                int i = Position + offset;
                return i >= 0 && i < _str.Length ? _str[i] : '\0';
            }
        }

        public static StringPointer operator ++(StringPointer p)
        {
            p.Position++;
            return p;
        }

        /// <summary>
        /// True once the position is at or past the end of the string
        /// </summary>
        public bool EOF => Position >= _str.Length;

        /// <summary>
        /// Moves past the text if it is at the position; false and no move otherwise
        /// </summary>
        public bool Skip(string text)
        {
            if (Position + text.Length > _str.Length || string.CompareOrdinal(_str, Position, text, 0, text.Length) != 0)
                return false;
            Position += text.Length;
            return true;
        }

        public void SkipWhiteSpace()
        {
            while (char.IsWhiteSpace(this[0]))
                Position++;
        }

        /// <summary>
        /// Reads the decimal digits at the position (no sign); false and no move when there are none
        /// </summary>
        public bool ParseInt(out int value)
        {
            int start = Position;
            while (char.IsAsciiDigit(this[0]))
                Position++;
            if (int.TryParse(_str.Substring(start, Position - start), out value))
                return true;
            Position = start;
            return false;
        }

        /// <summary>
        /// Reads an identifier (a letter or underscore, then letters, digits or underscores) at the
        /// position; null and no move when there is none
        /// </summary>
        public string SkipIdentifier()
        {
            if (!char.IsLetter(this[0]) && this[0] != '_')
                return null;
            int start = Position;
            while (char.IsLetterOrDigit(this[0]) || this[0] == '_')
                Position++;
            return _str.Substring(start, Position - start);
        }

        /// <summary>
        /// The text from one position up to (not including) another
        /// </summary>
        public string Extract(int from, int to)
        {
            return _str.Substring(from, to - from);
        }
    }
}
