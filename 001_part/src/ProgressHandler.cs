/// <summary>
/// Receives the progress reports of StreamUtilities.CopyStreamWithProgress.
/// </summary>
internal delegate void ProgressHandler(object sender, ProgressEventArgs e);
