using System;
using Topten.JsonKit;

public sealed class RecentFileEntry
{
    RecordingSet _folder;
    /// <summary>
    /// Despite its name, this holds the full path returned by GetFullPath.
    /// </summary>
    string containerFolder;

    // Get/set the folder
    public RecordingSet GetFolder() => _folder;
    internal void SetFolder(RecordingSet folder) => _folder = folder;

    // Get/set relative name (that includes the container folder prefix)
    #region JSON "name" - protected, override at runtime!
    [Json("name")]
    string RelativeName { get; set; }
    #endregion     

    // Set the Relative Path Name of this song
    public void SetNameFromPath(string name) => RelativeName = PathUtil.GetRelativePathFromFile(name, GetFullPath());

    // Set the Full Path Name of this song
    public void SetPathFromName(string name) => SetFullPath(PathUtil.ResolveFromFile(name, RelativeName));

    // Get the Full Path Name of this song
    public string GetFullPath() => containerFolder;

    #region Pinned
    [Json("pinned")]
    public bool Pinned { get; internal set; }
    #endregion

    #region Length
    [Json("length")]
    public float Length { get; internal set; }
    #endregion

    #region TimeStamp
    [Json("timestamp")]
    public DateTime TimeStamp { get; internal set; }
    #endregion     

    internal void SetFullPath(string name) => containerFolder = name;

    // Get the folder that this song would prefer to be displayed under
    public string GetDisplayPath()
    {
        var category = PathUtil.GetRelativePath(GetFolder().GetEffectiveFolder(), GetFullPath());
        // Strips only the first two characters, so the leading underscore goes and the letter and
        // second underscore stay: "_D_x" becomes "D_x".
        if (category.StartsWith("_D_") || category.StartsWith("_L_"))
            return category.Substring(2);

        return category;
    }

    // Get the pathname of the main .cantabile file (or null of not a .cantabile project)
    public string FindPrimaryFile()
    {
        // Returns null when the full path is unset or the file does not exist.
        var file = GetFullPath() + "\\.cantabile";
        if (System.IO.File.Exists(file))
            return file;
        else
            return null;
    }

    // Pathname of the top level project file (or null if not found)
    public string FindFallbackFile()
    {
        // Files are tried in order; the first that exists wins.
        var file = GetFullPath() + "\\.cantabile.project";
        if (System.IO.File.Exists(file))
            return file;

        file = GetFullPath() + "\\.cbproj";
        if (System.IO.File.Exists(file))
            return file;

        return null;
    }
}
