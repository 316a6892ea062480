/// <summary>
/// A session that documents are loaded into together (a set list's preload): each document is
/// added as it is set up, and told to the session once it has loaded.
/// </summary>
public interface ValueContext
{
    void AddDocument(RackDocument document);
    void OnDocumentLoaded(RackDocument document);
    /// <summary>
    /// Sets a document up in the session: added, run with the session watching, told it loaded.
    /// </summary>
    void RunDocument(RackDocument document);
    void StopDocument(RackDocument document);
}
