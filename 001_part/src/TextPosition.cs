/// <summary>
/// Line and Column are zero-based; ToString shows both one-based.
/// </summary>
internal struct TextPosition {
    public int Line;
    public int Column;
    public override string ToString() {
        return string.Format(StringTable.Get(-695666601), this.Line + 1, this.Column + 1);
    }
}
