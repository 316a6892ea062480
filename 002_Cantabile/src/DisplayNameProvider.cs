/// <summary>
/// An undo group whose name, if none was given, falls back to its first child's name, or to a fixed
/// translated string when it has no children.
/// </summary>
internal sealed class DisplayNameProvider : UndoableGroup<RackDocument>
{
    public DisplayNameProvider()
        : base(null)
    {
    }

    public DisplayNameProvider(string description)
        : base(description)
    {
    }

    public override string GetName()
    {
        if (base.GetName() == null)
        {
            if (GetChildren().Count > 0)
            {
                return GetChildren()[0].GetName();
            }
            return Localizer.Translate(StringDecoder.GetString(1409916059), null);
        }
        return base.GetName();
    }
}
