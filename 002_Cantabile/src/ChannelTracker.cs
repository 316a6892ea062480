/*
 * Counts the documents, objects and plugins of a batch load and exposes them as progress figures.
 * Documents enter through AddDocument or RunDocument, each adding its object and plugin totals.
 * While a document runs, the observer callbacks count each object and plugin as it starts and
 * remember the latest plugin. Once the tracker's own entry is gone from the progress collection,
 * the next callback throws OperationCanceledException. Complete sets how many documents may
 * activate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ChannelTracker : ValueContext, IRunObserver, FrameArgs
{
    private AppHost _app;
    private IItemCollection _progress;
    private int _completedCount;
    private int _objectCount;
    private int _pluginCount;
    private int _loadedObjectCount;
    private int _loadedPluginCount;
    private PluginHost _currentPlugin;
    private int _startedPluginCount;
    private List<RackDocument> _documents = new List<RackDocument>();

    public ChannelTracker(AppHost app)
    {
        _app = app;
        _progress = app.GetMidiHost();
    }

    /// <summary>
    /// Every document has been added: each one is activated as it finishes loading.
    /// </summary>
    public void Complete()
    {
        _completedCount = _documents.Count;
    }

    void ValueContext.AddDocument(RackDocument document)
    {
        _documents.Add(document);
        _objectCount += document.GetObjects().Count;
        _pluginCount += document.GetObjects().Count(x => x is PluginHost);
    }

    void ValueContext.OnDocumentLoaded(RackDocument document)
    {
        // Only a document whose list index is below the completed count activates. Before Complete
        // is called the count is 0, so none activate. With three documents added and then Complete
        // called, indexes 0 to 2 are all below 3, so each activates.
        if (_documents.IndexOf(document) < _completedCount)
        {
            document.Activate();
        }
    }

    void ValueContext.RunDocument(RackDocument document)
    {
        ValueContext context = this;
        context.AddDocument(document);
        // The tracker watches the objects start, and cancels the run once its progress entry is gone.
        document.Run(_app, this);
        context.OnDocumentLoaded(document);
    }

    void ValueContext.StopDocument(RackDocument document)
    {
        document.Stop();
    }

    void IRunObserver.OnObjectStarting(RoutableObject obj)
    {
        if (obj is PluginHost)
        {
            // Counted before the object starts, while the loaded count rises only in
            // OnObjectStarted, so the started count runs one ahead while a plugin is starting.
            _startedPluginCount++;
            _currentPlugin = obj as PluginHost;
        }
        if (_progress != null && !_progress.ContainsItem(this))
        {
            throw new OperationCanceledException();
        }
    }

    void IRunObserver.OnObjectStarted(RoutableObject obj)
    {
        _loadedObjectCount++;
        if (obj is PluginHost)
        {
            _loadedPluginCount++;
        }
        if (_progress != null && !_progress.ContainsItem(this))
        {
            throw new OperationCanceledException();
        }
    }

    int FrameArgs.GetDocumentCount()
    {
        return _documents.Count;
    }

    int FrameArgs.GetObjectCount()
    {
        return _objectCount;
    }

    int FrameArgs.GetPluginCount()
    {
        return _pluginCount;
    }

    int FrameArgs.GetCompletedCount()
    {
        return _completedCount;
    }

    int FrameArgs.GetLoadedObjectCount()
    {
        return _loadedObjectCount;
    }

    int FrameArgs.GetLoadedPluginCount()
    {
        return _loadedPluginCount;
    }

    PluginHost FrameArgs.GetCurrentPlugin()
    {
        return _currentPlugin;
    }

    int FrameArgs.GetStartedPluginCount()
    {
        return _startedPluginCount;
    }

    private void LoadRack(AudioMidiRack rack)
    {
        _app.GetSession().RegisterDocument(rack, null);
    }
}
