using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cantabile;
using Topten.GuiKit;

public interface IItemCollection
{
    void AddItem(FrameArgs item);
    void RemoveItem(FrameArgs item);
    bool ContainsItem(FrameArgs item);
}

internal interface IStreamProvider
{
    RackDocument GetStream();
}

public interface IPluginSlot : IVolumeControl
{
    void SetEditor(IPluginEditor editor);
    IBindingTarget GetPreset();
    void SetPreset(IBindingTarget preset);
    void Activate();
    NativeValueControl GetSettings();
    void Deactivate();
    void Open();
    void Send(object message);
    bool IsOpen();
    IPluginSlot GetParent();
    IPluginSlot GetChild();
    void SetParent(IPluginSlot parent);
    void Close();
    void Refresh();
}

internal interface IPluginDescriptor
{
    int GetVersion();
    IReadOnlyList<string> GetTags();
    string GetVendor();
    long GetFileSize();
    bool IsInstrument();
    bool IsEffect();
    bool IsBridged();
    bool IsSandboxed();
    bool IsMultiOutput();
    bool IsFavourite();
    bool IsHiddenPlugin();
    bool IsLoaded();
    IReadOnlyList<Declaration> GetParameters();
}

public interface IDocumentOpener
{
    void OpenWith(PluginHost host, string path);
    void Dismiss(PluginHost host);
}

public interface ISourceBundle
{
    string GetId();
    string GetName4();
    ISequence GetSequence();
    IEnumerable<IdNamePair> GetEntries();
    RackDocument GetStream();
}

public interface IEditableItem
{
    ActivatableHandle GetEditor();
    bool IsDirty();
    string GetName();
    string GetDescription();
    void Save();
    void Revert();
}

/// <summary>
/// The exception handed in is the one raised while the given exchange was being handled; the
/// returned task completes once handling is finished.
/// </summary>
internal interface IAsyncErrorHandler : IEventSource
{
    Task HandleErrorAsync(HttpExchange exchange, Exception exception);
}

/// <summary>
/// IDisposable is listed again even though IEventSequence already includes it; this has no effect
/// on what implementers must provide.
/// </summary>
internal interface IEventStream : IEventSequence, IDisposable
{
    void Start();
    void Stop();
    bool IsRunning();
    /// <summary>
    /// These register callbacks for start and stop; they do not start or stop the stream
    /// themselves.
    /// </summary>
    void OnStarted(Action callback);
    void OnStopped(Action callback);
}

public interface ISurfaceController
{
    void BeginPaint();
    void EndPaint();
    void Invalidate();
    /// <summary>
    /// Intersects and Translate each take two references, with the first argument acting as the
    /// source.
    /// </summary>
    bool Intersects(ItemReference first, ItemReference second);
    void Translate(ItemReference from, ItemReference to);
    bool HitTest(LinkConfig config, ItemReference item);
    bool HitTestEnd(LinkConfig config, ItemReference item);
    void Clip(Rectangle rect);
}

public interface IDocumentRef
{
    PluginHost GetDocument();
    string GetName();
    bool IsInput();
    bool IsActive();
}

/// <summary>
/// A view of a rack's objects and routes (the wiring diagram or the routing list) that selects
/// the object or route it is given.
/// </summary>
public interface IRackItemHost
{
    RackDocument GetModel();
    IEnumerable<object> GetSelectedObjects();
    object GetSingleSelectedItem();
    void AddObjectView(RoutableObject obj);
    void AddConnectionView(RoutableObject2 route);
}

/// <summary>
/// A view that shows one rack document, handed to it by the view that hosts it.
/// </summary>
public interface IRackAware
{
    RackDocument GetDocument();
    void SetDocument(RackDocument document);
}
