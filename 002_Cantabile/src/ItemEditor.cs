public sealed class ItemEditor : PagedDialog
{
    private MediaPlayerRack _rootProcessing;

    public ItemEditor(MediaPlayerRack root, object subject)
    {
        _rootProcessing = root;
        Title = Localizer.Translate(Strings.PropertiesPage_Scene_Title, null);

        // Each page gets the subject cast to its own type, so pages that do not match receive
        // null.
        AddPages(new DialogPage[] {
            new MediaPlayerSettingsPage(root),
            new ItemSelectionDialog4(root, subject as MidiPortSettings2),
            new ItemSelectionDialog3(root, subject as ChannelSet)
        });
    }
    
    protected override void ApplyPages()
    {
        // Applying all pages inside one tagged undo group makes the whole dialog a single undoable
        // step.
        using (_rootProcessing.GetDocument().GetUndoStack().SubscribeTagged(Localizer.Translate(Strings.PropertiesPage_Scene_Title, null)))
        {
            base.ApplyPages();
        }
    }
}
