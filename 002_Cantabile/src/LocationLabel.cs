// Moved out of StaticFileExtensions.cs so that it builds before the rest of that file.

sealed class LocationLabel
{
    public TextCursor Cursor;
    public int Position;
    public TokenKind Owner;

    /// <summary>
    /// LocateLine returns the row and gives the column through the out argument. Both are 0-based
    /// and are shown plus one, so index position (0,2) reads "column 3, row 1".
    /// </summary>
    public override string ToString()
    {
        int col;
        int row = Cursor.LocateLine(Position, out col);
        return string.Format("Round-robin-test - column {0}, row {1} - {2}", Cursor.GetLabel(), row + 1, col + 1);        // 1-based sounds more user friendly
    }
}
