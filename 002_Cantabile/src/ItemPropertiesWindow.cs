/*
 * Builds a paged properties dialog for a document, with the title and pages chosen by document
 * type, and applies the page edits while a tagged subscription on the document's undo stack is
 * held open.
 */
using System;

public sealed class ItemPropertiesWindow : PagedDialog
{
    private RackDocument _document;

    public ItemPropertiesWindow(RackDocument document, object param = null)
    {
        _document = document;
        this.Title = _document is Song ? Localizer.Translate(StringDecoder.GetString(1409995267), null) : Localizer.Translate(StringDecoder.GetString(1409995753), null);

        // For a rack, the behaviour page is added only when the rack has no owner. param reaches
        // each parameter page through as, so a param of the other type arrives as null.
        if (_document is AudioMidiRack rack)
        {
            if (!rack.HasOwner())
                AddPage(new ModifiedBehaviourOptions(_document));
            AddPage(new InputParametersPanel(rack, param as ChannelStrip));
            AddPage(new InputParameterPanel(rack, param as ChannelRouting2));
        }
        else
        {
            AddPage(new ModifiedBehaviourOptions(_document));
        }

        // Always mount settings
        AddPage(new SettingsEditPage(_document));
    }

    protected override void ApplyPages()
    {
        IDisposable undoGroup = _document == null
            ? null
            : ObservableExtensions.SubscribeTagged(_document.GetUndoStack(), _document.IsSong() ? Localizer.Translate(StringDecoder.GetString(1409995267), null) : Localizer.Translate(StringDecoder.GetString(1409995753), null));

        // When there is no document, undoGroup is null, and using then disposes nothing.
        using (undoGroup)
        {
            base.ApplyPages();
        }
    }
}
