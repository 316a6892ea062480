/*
 * A line-and-column position, ordered by line and then by column, with helpers that move it to
 * follow text edits. Each Shift method returns an adjusted copy and leaves this value unchanged.
 * It returns Unset when the position's own line, or (if asked) its own column, is removed.
 */
using System;
internal struct TextPosition2 : IComparable<TextPosition2>
{
    public int Line;
    public int Column;
    public TextPosition2(int line, int column)
    {
        this.Line = line;
        this.Column = column;
    }
    /// <summary>
    /// Marker for a removed position; it sorts before any position with a nonnegative line.
    /// </summary>
    public static TextPosition2 Unset = new TextPosition2(-1, -1);
    internal TextPosition2 ShiftForInsertedLine(int line)
    {
        TextPosition2 result;
        if (line > this.Line)
        {
            result = this;
        }
        else
        {
            result = new TextPosition2(this.Line + 1, this.Column);
        }
        return result;
    }
    internal TextPosition2 ShiftForRemovedLine(int line)
    {
        TextPosition2 result;
        if (line < this.Line)
        {
            result = new TextPosition2(this.Line - 1, this.Column);
        }
        else if (line == this.Line)
        {
            result = TextPosition2.Unset;
        }
        else
        {
            result = this;
        }
        return result;
    }
    internal TextPosition2 ShiftForInsertedColumn(TextPosition2 position)
    {
        TextPosition2 result;
        // Only an insertion on the same line, at or before this column, pushes it right; inserting
        // at (1,3) moves (1,3) to (1,4).
        if (this.Line == position.Line && position.Column <= this.Column)
        {
            result = new TextPosition2(this.Line, this.Column + 1);
        }
        else
        {
            result = this;
        }
        return result;
    }
    internal TextPosition2 ShiftForRemovedColumn(TextPosition2 position, bool unsetIfRemoved)
    {
        TextPosition2 result;
        if (this.Line == position.Line)
        {
            // A removal before this column shifts it left. A removal exactly here gives Unset only
            // when unsetIfRemoved is true; otherwise the position stays.
            if (position.Column < this.Column)
            {
                result = new TextPosition2(this.Line, this.Column - 1);
            }
            else if (position.Column == this.Column && unsetIfRemoved)
            {
                result = TextPosition2.Unset;
            }
            else
            {
                result = this;
            }
        }
        else
        {
            result = this;
        }
        return result;
    }
    public override bool Equals(object obj)
    {
        // Only a boxed TextPosition2 can be equal; null and any other type give false.
        return obj != null && (obj is TextPosition2 && this == (TextPosition2)obj);
    }
    public override int GetHashCode()
    {
        // Equal positions always hash alike, as Equals requires.
        return this.Line.GetHashCode() ^ this.Column.GetHashCode();
    }
    public static bool operator ==(TextPosition2 left, TextPosition2 right)
    {
        return left.Column == right.Column && left.Line == right.Line;
    }
    public static bool operator !=(TextPosition2 left, TextPosition2 right)
    {
        return !(left == right);
    }
    public static bool operator <(TextPosition2 left, TextPosition2 right)
    {
        bool result;
        // The column decides only when the lines match; otherwise the line decides alone, so (2,9)
        // < (3,0).
        if (left.Line == right.Line)
        {
            result = (left.Column < right.Column);
        }
        else
        {
            result = (left.Line < right.Line);
        }
        return result;
    }
    public static bool operator >(TextPosition2 left, TextPosition2 right)
    {
        bool result;
        if (left.Line == right.Line)
        {
            result = (left.Column > right.Column);
        }
        else
        {
            result = (left.Line > right.Line);
        }
        return result;
    }
    public static bool operator <=(TextPosition2 left, TextPosition2 right)
    {
        bool result;
        if (left.Line == right.Line)
        {
            result = (left.Column <= right.Column);
        }
        else
        {
            result = (left.Line < right.Line);
        }
        return result;
    }
    public static bool operator >=(TextPosition2 left, TextPosition2 right)
    {
        bool result;
        if (left.Line == right.Line)
        {
            result = (left.Column >= right.Column);
        }
        else
        {
            result = (left.Line > right.Line);
        }
        return result;
    }
    public int CompareTo(TextPosition2 other)
    {
        int result;
        // Builds on the operators, so sorting orders by line and then column, and equal positions
        // give 0.
        if (this < other)
        {
            result = -1;
        }
        else if (this > other)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
}
