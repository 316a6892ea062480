using System;

public static partial class SafeOperations
{
    public static string[] LookupKeys = [
        AppEnvironment.PatchBayExt,
        AppEnvironment.PatchBayDefExt,
        "chalitem" + AppEnvironment.transcodeExtension,
        AppEnvironment.RackDefExt,
    ];

    /// <summary>
    /// Returns true when there is nothing to save (null song) or the save succeeded; false only
    /// after a failed write has been logged and shown.
    /// </summary>
    public static bool TryDetach(Song song, bool flag)
    {
        if (song == null)
        {
            return true;
        }

        // A song without a path has never been saved, so it goes through the save-as route.
        if (song.GetFilePath() == null)
        {
            return ExportAs(song, false, flag);
        }

        // The chalet config has its own save-as route and never takes the plain overwrite below.
        if (song == AppHost.GetInstance().GetChaletConfig())
        {
            return AppHost.GetInstance().ChaletConfigExportAs(null, false, flag);
        }

        try
        {
            song.SaveFile(song.GetFilePath(), true);
            return true;
        }
        catch (Exception ex)
        {
            AppLogger.LogError("Failed to export item", ex);
            AppHost.GetInstance().ErrorReported(ex.Message);
            return false;
        }
    }
}
