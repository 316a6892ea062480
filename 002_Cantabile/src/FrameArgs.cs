/// <summary>
/// A load in progress as the progress display sees it: documents, objects and plugins to load,
/// how many are done, and the plugin being started.
/// </summary>
internal interface FrameArgs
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
