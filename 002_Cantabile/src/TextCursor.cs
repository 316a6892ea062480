/*
 * Scans a string within a range and offers peeks, matches, skips and seeks for hand-written
 * parsers. The range runs from a start index to an exclusive end. Every index is an absolute
 * position in the whole string, and one current position moves forward as text is consumed. Peeks
 * outside the range return '\0', which callers treat as an end marker. A mark lets callers take
 * the text consumed since it was set, and a line index built on first use maps positions to a line
 * and a column.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

internal sealed class TextCursor
{
    /// <summary>
    /// Free-form label set by SetLabel; no parsing method reads it.
    /// </summary>
    string _rawText;
    string _text;
    /// <summary>
    /// _pos is the range start and _tokenStart the current position; peeks before _pos or at or
    /// after _end yield '\0'.
    /// </summary>
    int _pos;
    int _end;
    int _tokenStart;
    int _mark;
    /// <summary>
    /// Offsets where each line of the whole text begins; built lazily by EnsureLineIndex and
    /// dropped by Reset.
    /// </summary>
    List<int> _lineStarts;

    public TextCursor()
    {
    }

    public TextCursor(string text)
    {
        Reset(text);
    }

    public TextCursor(string text, int start)
    {
        Reset(text, start);
    }

    public TextCursor(string text, int start, int length)
    {
        Reset(text, start, length);
    }

    public string GetLabel()
    {
        return _rawText;
    }

    public void SetLabel(string text)
    {
        _rawText = text;
    }

    public void Reset(string text)
    {
        Reset(text, 0, text?.Length ?? 0);
    }

    public void Reset(string text, int start)
    {
        Reset(text, start, text != null ? text.Length - start : 0);
    }

    /// <summary>
    /// A null text becomes empty, and a negative start or length becomes 0; start is also clamped
    /// to the text length.
    /// </summary>
    public void Reset(string text, int start, int length)
    {
        if (text == null)
            text = string.Empty;
        if (length < 0)
            length = 0;
        if (start < 0)
            start = 0;
        if (start > text.Length)
            start = text.Length;

        _text = text;
        _lineStarts = null;
        _pos = start;
        _tokenStart = start;
        _end = start + length;
    }

    public string GetText()
    {
        return _text;
    }

    /// <summary>
    /// Returns '\0' outside the range, which ends loops such as TrySkipWhitespace because '\0' is
    /// neither whitespace nor a blank.
    /// </summary>
    public char PeekChar()
    {
        if (_tokenStart < _pos || _tokenStart >= _end)
            return '\0';

        return _text[_tokenStart];
    }

    public int GetPosition()
    {
        return _tokenStart;
    }

    public void SetPosition(int pos)
    {
        _tokenStart = pos;
    }

    public string ReadRest()
    {
        return Slice(GetPosition());
    }

    public void SkipToEnd()
    {
        _tokenStart = _end;
    }

    public void SkipToLineEnd()
    {
        while (_tokenStart < _end)
        {
            var ch = _text[_tokenStart];
            if (ch == '\r' || ch == '\n')
                break;
            _tokenStart++;
        }
    }

    /// <summary>
    /// Consumes one line break, treating "\r\n" and "\n\r" each as a single break; returns false
    /// without moving if no break is here.
    /// </summary>
    public bool TryReadNewline()
    {
        if (_tokenStart < _end)
        {
            var ch = _text[_tokenStart];
            if (ch == '\r')
            {
                _tokenStart++;
                if (_tokenStart < _end && _text[_tokenStart] == '\n')
                    _tokenStart++;
                return true;
            }
            else if (ch == '\n')
            {
                _tokenStart++;
                if (_tokenStart < _end && _text[_tokenStart] == '\r')
                    _tokenStart++;
                return true;
            }
        }
        return false;
    }

    public void SkipLine()
    {
        SkipToLineEnd();
        TryReadNewline();
    }

    /// <summary>
    /// The offset is relative to the current position: with text "abc" at position 1, PeekAhead(1)
    /// is 'c' and PeekAhead(2) is '\0'.
    /// </summary>
    public char PeekAhead(int offset)
    {
        var pos = _tokenStart + offset;
        if (pos < _pos)
            return '\0';
        if (pos >= _end)
            return '\0';
        return _text[pos];
    }

    /// <summary>
    /// No bounds check is made; past _end, peeks return '\0' and IsAtEnd is true.
    /// </summary>
    public void Advance(int offset)
    {
        _tokenStart = _tokenStart + offset;
    }

    public bool TryMatchChar(char ch)
    {
        if (PeekChar() == ch)
        {
            Advance(1);
            return true;
        }
        return false;
    }

    public bool TryConsume(string str)
    {
        if (StartsWith(str))
        {
            Advance(str.Length);
            return true;
        }
        return false;
    }

    public bool TryConsumeIgnoreCase(string str)
    {
        if (MatchesIgnoreCase(str))
        {
            Advance(str.Length);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only if at least one whitespace character was consumed.
    /// </summary>
    public bool TrySkipWhitespace()
    {

        if (!char.IsWhiteSpace(PeekChar()))
            return false;

        Advance(1);
        while (char.IsWhiteSpace(PeekChar()))
            Advance(1);
        return true;
    }

    public static bool IsBlank(char ch)
    {
        return ch == ' ' || ch == '\t';
    }

    public bool TrySkipBlanks()
    {
        if (!IsBlank(PeekChar()))
            return false;

        Advance(1);
        while (IsBlank(PeekChar()))
            Advance(1);
        return true;
    }

    public bool IsAt(char ch)
    {
        return PeekChar() == ch;
    }

    public bool IsAtOffset(int offset, char ch)
    {
        return (PeekAhead(offset) == ch);
    }

    public bool IsAnyOf(char[] ch)
    {
        for (int i = 0; i < ch.Length; i++)
        {
            if (IsAt(ch[i]))
                return true;
        }
        return false;
    }

    public bool IsAnyOfAtOffset(int offset, char[] ch)
    {
        for (int i = 0; i < ch.Length; i++)
        {
            if (IsAtOffset(offset, ch[i]))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Compares through PeekAhead, so a string running past the end fails at its first missing
    /// character; an empty string always matches.
    /// </summary>
    public bool StartsWith(string s)
    {
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] != PeekAhead(i))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Slice cuts the candidate off at the range end, so a shorter remainder compares unequal.
    /// </summary>
    public bool MatchesIgnoreCase(string s)
    {
        return string.Compare(s, Slice(GetPosition(), s.Length), true) == 0;
    }

    public string Slice(int pos)
    {
        return _text.Substring(pos, _end - pos);
    }

    public string Slice(int pos, int length)
    {
        if (pos + length > _end)
            length = _end - pos;
        return _text.Substring(pos, length);
    }

    public bool SeekChar(char ch)
    {
        if (_tokenStart >= _end)
            return false;

        var pos = _text.IndexOf(ch, _tokenStart);
        if (pos < 0 || pos >= _end)
            return false;
        _tokenStart = pos;
        return true;
    }

    public bool SeekAnyOf(char[] ch)
    {
        if (_tokenStart >= _end)
            return false;

        var pos = _text.IndexOfAny(ch, _tokenStart);
        if (pos < 0 || pos >= _end)
            return false;
        _tokenStart = pos;
        return true;
    }

    /// <summary>
    /// The match must lie wholly before _end: with _end 10, a 3-character match is accepted at 7
    /// but not at 8.
    /// </summary>
    public bool SeekString(string str)
    {
        if (_tokenStart >= _end)
            return false;

        var pos = _text.IndexOf(str, _tokenStart);
        if (pos < 0 || pos > _end - str.Length)
            return false;
        _tokenStart = pos;
        return true;
    }

    public bool SeekStringIgnoreCase(string str)
    {
        if (_tokenStart >= _end)
            return false;

        var pos = _text.IndexOf(str, _tokenStart, StringComparison.InvariantCultureIgnoreCase);
        if (pos < 0 || pos > _end - str.Length)
            return false;
        _tokenStart = pos;
        return true;
    }

    public bool IsAtEnd()
    {
        return _tokenStart >= _end;
    }

    public bool AtLineEnd()
    {
        return IsLineTerminator(PeekChar());
    }

    public bool AtStart()
    {
        return _tokenStart == _pos;
    }

    public void MarkStart()
    {
        _mark = _tokenStart;
    }

    /// <summary>
    /// Returns the text between MarkStart and the current position, or an empty string if the
    /// cursor has not moved past the mark.
    /// </summary>
    public string TakeMarked()
    {
        if (_mark >= _tokenStart)
            return string.Empty;
        return _text.Substring(_mark, _tokenStart - _mark);
    }

    /// <summary>
    /// Reads a letter or underscore, then any letters, digits or underscores; "ab1_c+x" from 0 sets
    /// pos to 5 and outp to "ab1_c". On failure pos and outp are left unchanged.
    /// </summary>
    public static bool TryReadIdentifier(string inp, ref int pos, ref string outp)
    {
        if (pos >= inp.Length)
            return false;

        if (!char.IsLetter(inp[pos]) && inp[pos] != '_')
            return false;

        int iStart = pos;

        pos++;
        while (pos < inp.Length && (char.IsDigit(inp[pos]) || char.IsLetter(inp[pos]) || inp[pos] == '_'))
            pos++;

        outp = inp.Substring(iStart, pos - iStart);
        return true;
    }

    /// <summary>
    /// Scans the whole text, not just the range; if the identifier reaches _end, the position is
    /// restored and false returned, so a name must be followed by something within the range.
    /// </summary>
    public bool TryReadName(ref string id)
    {
        var iPos = GetPosition();

        if (!TryReadIdentifier(_text, ref _tokenStart, ref id))
            return false;

        if (_tokenStart >= _end)
        {
            _tokenStart = iPos;
            return false;
        }

        return true;
    }

    public static bool IsLineTerminator(char ch)
    {
        return ch == '\r' || ch == '\n' || ch == '\0';
    }

    public int LocateLine(int pos, out int offset)
    {
        EnsureLineIndex();
        for (int i = 1; i < _lineStarts.Count; i++)
        {
            if (pos < _lineStarts[i])
            {
                offset = pos - _lineStarts[i - 1];
                return i - 1;
            }
        }
        offset = pos - _lineStarts[_lineStarts.Count - 1];
        return _lineStarts.Count - 1;
    }

    /// <summary>
    /// Indexes the whole text, not just the range. "\r\n" counts as one break and any other '\r' or
    /// '\n' as a break of its own.
    /// </summary>
    public void EnsureLineIndex()
    {
        if (_lineStarts != null)
            return;

        _lineStarts = new List<int>();
        _lineStarts.Add(0);
        int pos = 0;
        while (true)
        {
            int index = _text.IndexOfAny(new char[] { '\r', '\n' }, pos);
            if (index < 0)
                break;
            pos = index;
            if (_text[pos] == '\r')
                pos++;
            if (pos < _text.Length && _text[pos] == '\n')
                pos++;
            _lineStarts.Add(pos);
        }
    }

    // The older form of the cursor that the parsers of part 001 use: cursor[0], cursor++,
    // SkipWhitespace and Substring(start, end).
    public char this[int offset]
    {
        get { return PeekAhead(offset); }
    }

    /// <summary>
    /// Moves the given cursor forward one character and returns that same instance.
    /// </summary>
    public static TextCursor operator ++(TextCursor cursor)
    {
        cursor.Advance(1);
        return cursor;
    }

    public void SkipWhitespace()
    {
        TrySkipWhitespace();
    }

    /// <summary>
    /// Takes an absolute start and an exclusive end over the whole text, without limiting them to
    /// the range.
    /// </summary>
    public string Substring(int start, int end)
    {
        return _text.Substring(start, end - start);
    }
}
