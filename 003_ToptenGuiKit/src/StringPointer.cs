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
    }
}
