/*
 * Snapshot of a song's file path, modified flag and current state name for JSON; a null song gives
 * null fields and Modified false.
 */
using Topten.JsonKit;

sealed class SavedFileState
{
    [Json("file")]
    public string FileName;

    [Json("modified")]
    public bool Modified;

    [Json("state")]
    public string State;

    public static SavedFileState FromSource(Song backup)
    {
        return new SavedFileState()
        {
            FileName = backup?.GetFilePath(),
            Modified = backup?.IsModified() ?? false,
            State = backup?.GetCurrentState()?.GetName()
        };
    }
}
