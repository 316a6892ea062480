// Undo group that wraps its actions in an engine update
internal sealed class SessionHandler : UndoableGroup<RackDocument>
{
    /// <summary>
    /// With a null name, Description falls back to the first child's description or a translated
    /// default.
    /// </summary>
    public SessionHandler() : base(null)
    {
    }

    public SessionHandler(string name) : base(name)
    {
    }

    /// <summary>
    /// Begins an engine update before the group's actions are replayed in either direction, so the
    /// engine sees them as one batch.
    /// </summary>
    public override void OnBeforeTraversal(RackDocument document, bool isUndo)
    {
        AppHost.GetInstance().SuspendEngine();
    }

    /// <summary>
    /// Pairs with the SuspendEngine call in OnBeforeTraversal, so the two must stay balanced.
    /// </summary>
    public override void OnAfterTraversal(RackDocument document, bool isUndo)
    {
        AppHost.GetInstance().ResumeEngine();
    }

    // Use own description, else the first child's, else a default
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
