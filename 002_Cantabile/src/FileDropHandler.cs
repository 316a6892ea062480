/*
 * Accepts file-list drags onto a media player rack. OnDragEnter offers a copy only when a rack is
 * set and at least one dragged file has a known media kind. OnDrop imports the whole list through
 * the rack and appends the resulting tracks.
 */
using System.Linq;
using Topten.GuiKit.DataTransfer;

public sealed class FileDropHandler : IDropHandler
{
    /// <summary>
    /// While null, OnDragEnter returns None and OnDrop returns false.
    /// </summary>
    MediaPlayerRack _handler;

    // Controls where files get imported during drag/drop operations.
    // Setting it to null will disable file drag/drop
    public MediaPlayerRack GetHandler() => _handler;
    public void SetHandler(MediaPlayerRack value) => _handler = value;

    public DragAction OnDragEnter(IDragOperation e)
    {
        if (GetHandler() == null)
            return DragAction.None;

        // Only allow file drops
        if (!e.DataBundle.QueryFormat(DataFormats.FileList))
            return DragAction.None;

        var files = e.DataBundle.GetData<FileList>(DataFormats.FileList);
        // One recognised file is enough to accept the drag, and on drop the whole list, unknown
        // kinds included, is passed to ImportFiles.
        if (files.Any(x => MediaPlayerRack.GetMediaKind(x) != MediaKind.Unknown))
            return DragAction.Copy;

        // Ignore weird ones...
        return DragAction.None;
    }

    public DragAction OnDragOver(IDragOperation e)
    {
        return DragAction.Copy;
    }

    public bool OnDrop(IDragOperation e)
    {
        if (GetHandler() == null)
            return false;

        var files = e.DataBundle.GetData<FileList>(DataFormats.FileList);
        var tracks = MediaPlayerRack.ImportFiles(GetHandler(), GetHandler().GetFiles(), files);
        GetHandler().AddFiles(tracks);
        return true;
    }

    public void OnDragLeave()
    {
    }
}
