/*
 * Serves the current song's named documents through routed endpoints and pushes change events to
 * connected clients. While entered, it follows the host's song-changed notification and subscribes
 * to the song's document-set and per-document change sources. Around each routed request it swaps
 * in the current song without subscribing, then clears it afterwards. Clients register watches on
 * single documents by name. Each watch holds its own subscription and is re-pointed and resent
 * whenever the controller's document changes. OnClose disposes all watches before dropping the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class DocumentSyncController : HttpRouter
{
    public DocumentSyncController()
    {
    }

    Song _documents;
    /// <summary>
    /// True only when SetDocument made its subscriptions; the old document is unsubscribed only
    /// when this was true, so a document set with runtime false is never unsubscribed.
    /// </summary>
    bool _runtime;
    /// <summary>
    /// Next id handed out by PostWatch; it starts at 1 and is only ever incremented, so ids are not
    /// reused while the controller lives.
    /// </summary>
    int _watcherIdCounter = 1;
    Dictionary<int, DocumentWatch> _watchers = new Dictionary<int, DocumentWatch>();

    // Called to change the document being watched
    void SetDocument(Song doc, bool runtime)
    {
        // Unsubscribe
        if (_documents != null && _runtime)
        {
            _documents.DocumentChanges.RemoveAction(OnExtensionsChanged);
            _documents.DocumentKeys.RemoveHandler(OnDocumentChanged);
        }

        // Update document
        _documents = doc;
        // Every call makes each watcher re-point to the new document and send its content,
        // including the calls from BeforeRoute and AfterRoute, and even when the document is null.
        _runtime = runtime;

        // Notify all watchers
        EnumerableExtensions2.ForEachItem<DocumentWatch>(_watchers.Values, w => w.OnSessionChanged());

        // Subscribe
        if (_documents != null && _runtime)
        {
            // Subscribes only in runtime mode, pairing with the removal above so that each runtime
            // subscription is dropped on the next switch.
            _documents.DocumentChanges.AddAction(OnExtensionsChanged, 0);
            _documents.DocumentKeys.AddHandler(OnDocumentChanged, 0);
        }
    }

    // Called when the set of documents changed
    void OnExtensionsChanged()
    {
        SendEvent(StringDecoder.GetString(1409971272), GetDocumentNames());
    }

    // Called when named document changed
    void OnDocumentChanged(string docName)
    {
        SendEvent("documentChanged", new NamedContent<string, string>(docName, _documents.GetDocument(docName)));
    }

    private sealed class DocumentWatch : IDisposable
    {
        public DocumentWatch(DocumentSyncController parent, int watcherId, string docName)
        {
            _parent = parent;
            _watcherId = watcherId;
            _docName = docName;
            // Subscribes at once to whatever document the controller currently holds, which may be
            // null.
            ChangeDocument(_parent._documents);
        }

        public void Dispose()
        {
            ChangeDocument(null);
        }

        /// <summary>
        /// Drops the subscription on the previous document before taking the new one, so a watch is
        /// never attached to more than one document.
        /// </summary>
        void ChangeDocument(Song doc)
        {
            if (_document != null)
                _document.DocumentKeys.RemoveHandler(OnDocumentChanged);

            _document = doc;

            if (_document != null)
                _document.DocumentKeys.AddHandler(OnDocumentChanged, 0);
        }

        // Called when document changed
        public void OnSessionChanged()
        {
            ChangeDocument(_parent._documents);
            SendContent();
        }

        // Called when named document changed
        private void OnDocumentChanged(string docName)
        {
            // The handler receives changes for every key of the document, so changes to other
            // names are ignored here.
            if (docName == _docName)
            {
                SendContent();
            }
        }

        // Send an update to the watcher
        public void SendContent()
        {
            // Sends null content when the controller has no document.
            _parent.SendEvent("documentChanged", new WatchResult<int, string>(_watcherId, _parent._documents?.GetDocument(_docName)));
        }

        DocumentSyncController _parent;
        int _watcherId;
        string _docName;
        Song _document;
    }

    /// <summary>
    /// The passed song is not used; the current song is fetched again from the host.
    /// </summary>
    void OnDocumentNotificationChanged(Song song)
    {
        // Switch document
        SetDocument(AppHost.GetInstance().GetCurrentSong(), true);
        SendEvent(StringDecoder.GetString(1409971272), GetDocumentNames());
    }

    public override void OnEnter()
    {
        // Subscribe
        AppHost.GetInstance().songChangedHandler.AddHandler(OnDocumentNotificationChanged, 0);

        // Initial document
        SetDocument(AppHost.GetInstance().GetCurrentSong(), true);

        base.OnEnter();
    }

    public override void OnClose()
    {
        // Stop watchers
        foreach (var w in _watchers)
            w.Value.Dispose();
        _watchers.Clear();

        SetDocument(null, false);

        // Unsubscribe
        AppHost.GetInstance().songChangedHandler.RemoveHandler(OnDocumentNotificationChanged);

        base.OnClose();
    }

    protected override void BeforeRoute()
    {
        SetDocument(AppHost.GetInstance().GetCurrentSong(), false);
    }

    protected override void AfterRoute()
    {
        SetDocument(null, false);
    }

    public object GetDocumentNames()
    {
        // With no document the reply still wraps a value, but it holds a null array.
        if (_documents == null)
            return new ValueBox4<string[]>(null);
        return new ValueBox4<string[]>(_documents.GetDocumentNames().ToArray());
    }

    [PlaylistLabel]
    [Name("/")]
    private object PostList()
    {
        return GetDocumentNames();
    }

    /// <summary>
    /// Shares the /document path with PostSetDocument; the two differ in attribute and signature.
    /// </summary>
    [PlaylistLabel]
    [Name("/document")]
    private object PostDocument(string name)
    {
        return new NamedContent<string, string>(name, _documents?.GetDocument(name));
    }

    [SwitchToCommandDescriptor]
    [Name("/document")]
    private void PostSetDocument(string name, string content)
    {
        _documents?.SetDocument(name, content);
    }

    [SwitchToCommandDescriptor]
    [Name("/watch")]
    private object PostWatch(string docName)
    {
        // Rejects the call when not connected, before any id is taken.
        if (!IsConnected())
            throw new InvalidOperationException(StringDecoder.GetString(1409971189));

        // Post-increment: the first watch gets id 1 and the counter moves on to 2.
        int id = this._watcherIdCounter++;
        _watchers[id] = new DocumentWatch(this, id, docName);
        return new ContentRecord<int, string, string>(id, docName, _documents?.GetDocument(docName));
    }

    [SwitchToCommandDescriptor]
    [Name("/unwatch")]
    private object PostUnwatch(int watchId)
    {
        if (!IsConnected())
            throw new InvalidOperationException(StringDecoder.GetString(1409971189));

        DocumentWatch w;
        // An unknown id is ignored and still gets the same reply.
        if (_watchers.TryGetValue(watchId, out w))
        {
            w.Dispose();
            _watchers.Remove(watchId);
        }

        return new SentinelValue();
    }
}
