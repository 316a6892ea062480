// Stand-in for the maker's text layout library (Topten.RichTextKit): a caret position or a
// selected range of text. Written from its callers here.
using System;

namespace Topten.RichTextKit
{
    /// <summary>A range from Start (the anchor) to End (where the caret is); equal ends are a plain caret</summary>
    public struct TextRange
    {
        public TextRange(int start, int end, bool altPosition = false)
        {
            Start = start;
            End = end;
            AltPosition = altPosition;
        }

        public TextRange(int position, bool altPosition = false) : this(position, position, altPosition)
        {
        }

        public int Start;
        public int End;
        /// <summary>At a line wrap, the caret shows at the end of the upper line rather than the start of the next</summary>
        public bool AltPosition;

        public int Minimum => Math.Min(Start, End);
        public int Maximum => Math.Max(Start, End);
    }
}
