/// <summary>
/// The progress of loading a set of documents: documents, objects and plugins counted, loaded
/// and started, and the plugin loading now; shown by the progress overlay.
/// </summary>
public interface FrameArgs
{
    int GetDocumentCount();
    int GetObjectCount();
    int GetPluginCount();
    int GetCompletedCount();
    int GetLoadedObjectCount();
    int GetLoadedPluginCount();
    PluginHost GetCurrentPlugin();
    int GetStartedPluginCount();
}
