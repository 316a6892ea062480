/// <summary>
/// A tree node that carries a piece of literal text. Accept writes the text unchanged to the
/// current scope's writer. Dump prints it in the indented tree dump after three string
/// substitutions.
/// </summary>
sealed class PathEscapeError : VisitorNodeBase
{
    string _text;

    internal PathEscapeError(LocationLabel location, string text) : base(location)
    {
        _text = text;
    }

    internal override void Dump(int indent)
    {
        TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409887182), new object[]
        {
            _text.Replace(StringDecoder.GetString(1410044549), StringDecoder.GetString(1409905059))
                 .Replace(StringDecoder.GetString(1410013614), StringDecoder.GetString(1409905066))
                 .Replace(StringDecoder.GetString(1409887201), StringDecoder.GetString(1409905073))
        });
    }

    internal override void Accept(ScopeStack scope)
    {
        scope.GetWriter().Write(_text);
    }
}
