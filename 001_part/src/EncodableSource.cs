/// <summary>
/// Holds a text value; GetText returns it as given, while ToString inserts it into a string-table
/// template.
/// </summary>
internal sealed class EncodableSource
{
  private string text;

  public EncodableSource(string text) {
    this.text = text;
  }

  public override string ToString() {
    return string.Format(StringTable.GetString(-695667590), text);
  }

  public string GetText() {
    return this.text;
  }
}
