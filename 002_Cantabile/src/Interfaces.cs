using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cantabile;
using Topten.GuiKit;

internal interface IHandleProvider
{
    nint GetNativeHandle();
}

public interface IStringResolver
{
    string ResolveText(string text);
}

public interface INamedItem
{
    string GetName();
    PrioritizedEvent GetPrimaryImage();
    PrioritizedEvent GetSecondaryImage();
}

/// <summary>
/// Implementations also take on the step and dispose hooks inherited from the base interfaces, in
/// addition to exposing Current.
/// </summary>
internal interface ICurrentItemSource<T> : IStepIterator, IDisposeHook
{
    T Current { get; }
}

internal interface IEditorHost
{
    void LoadPreset(IAliasable target, string name, bool flag);
    void SetEditor(IPluginEditor editor);
    IPluginEditor GetEditor();
    void Initialize();
    bool IsReady();
}

public interface IItemCollection
{
    void AddItem(FrameArgs item);
    void RemoveItem(FrameArgs item);
    bool ContainsItem(FrameArgs item);
}

internal interface IWindowHandleSource
{
    nint GetHandle2();
}

public interface IColored
{
    BasicColor Color { get; set; }
}

public interface IWindowHandleHolder
{
    nint GetHandle2();
}

public interface INamedNode
{
    string Name { get; set; }
    AssignmentRecord GetParent();
    IEnumerable<AssignmentRecord> GetChildren(object context);
    void SetChildren(object context, IEnumerable<AssignmentRecord> children);
}

internal interface ISessionService : IBindingSource, IBindingPoint, IAudioHost
{
    void Subscribe(Action callback);
    void Refresh3();
}

internal interface ICounterSource
{
    IColumnIndexed GetBlock();
    int GetCount();
    void SetCount(int count);
}

internal interface IEnumerableSource
{
    IStepIterator GetEnumeratorBase();
}

internal interface INameProvider
{
    string GetDisplayName();
}

public interface IAudioBuffer
{
    void Start();
    void Stop();
    float[] GetSamples();
}

public interface IIndexedHandle
{
    nint GetHandle2();
    int GetIndex();
}

internal interface IKeyValueStore
{
    string GetKeyName();
    void SetKeyName(string name);
    IEnumerable<(string, string)> GetEntries();
}

public interface IGainSetter
{
    void SetLevel(float level);
}

internal interface IValueLookup
{
    object LookupValue(string name);
}

internal interface IIndexedList
{
    int GetCurrentIndex();
    int GetItemCount();
    void SetCurrentIndex(int index);
    string GetItemLabel(int index);
}

public interface IToggleable
{
    bool IsEnabled();
    bool IsSelected();
    void SetSelected(bool selected);
}

public interface IVolumeControl
{
    double GetVolume();
    /// <summary>
    /// The bool comes first here, whereas in IPluginEditor.SetValue it comes last.
    /// </summary>
    void SetVolume(bool flag, double volume);
    void SetValue(bool flag, object value);
}

internal interface IBlockSource
{
    IAliasable GetBlock();
}

public interface ISequence
{
    string GetTitle();
    void Remove(long id);
    /// <summary>
    /// Positions and ids are both long values, so it is easy to swap the id and position arguments
    /// without the compiler noticing.
    /// </summary>
    void Insert(long id, long position, SettingsDictionary settings, bool flag);
    void SaveState(long id);
    void MoveItem(long id, long position);
    void CopyItem(long id, long position);
    void SwapItems(long first, long second);
    /// <summary>
    /// The set given here holds the ids, so duplicates are collapsed before an implementation sees
    /// them.
    /// </summary>
    void ReplaceAll(HashSet<long> ids);
    object GetValue(long id);
    void SetValue(long id, object value);
    bool Contains(long id);
    void ReplaceRange(IEnumerable<long> oldIds, IEnumerable<long> newIds);
    void SetFlag(long id, bool value);
    bool HasFlag(long id);
    void SetLocked(long id, bool value);
    bool IsLocked(long id);
    void SetHidden(long id, bool value);
    bool IsHidden(long id);
    object GetState();
    bool IsSelected(long id);
    void RemoveRange(IEnumerable<long> ids);
    void AddRange(IEnumerable<long> ids);
    void Clear();
    void Reset();
    void Commit();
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

internal interface IFlagged
{
    bool GetFlag();
    void SetFlag(bool value);
}

public interface IEventSequence : IDisposable
{
    IReadOnlyList<ItemTree> GetItems();
    void Subscribe(Action<ItemTree> callback);
    void Unsubscribe(Action<ItemTree> callback);
    long GetStartTicks();
    long GetEndTicks();
    int GetCount();
}

internal interface INameSource
{
    string GetLabel();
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

internal interface IHandleHolder
{
    nint GetHandle();
}

internal interface IIntegerValue
{
    int GetValue();
    void SetValue(int value);
}

internal interface IKeyedItems
{
    IEnumerable<object> GetItems();
    string GetItemKey(object item);
}

public interface IHandleOwner
{
    nint GetHandle3();
}

public interface IRootedCommandSource : INamedItem
{
    MidiFilter GetFilter();
}

public interface IDoubleValue
{
    double GetValue3();
    void SetValue(double value);
}

public interface IAutoScrollSettings
{
    AutoScrollBehaviour GetBehaviour();
    void SetBehaviour(AutoScrollBehaviour behaviour);
}

public interface IResettable
{
    void Reset();
}

public interface ISearchable : INamedItem
{
    IEnumerable<string> GetNames();
    int GetCount();
    /// <summary>
    /// The object returned by BeginQuery is an opaque token; pass that same token to EndQuery to
    /// finish the query.
    /// </summary>
    object BeginQuery(int index, Action<MidiMessage> callback);
    void EndQuery(object query);
}

internal interface IBlockProvider
{
    IAliasable GetBlock();
}

public interface INodeTree : IAudioDevice
{
    IEnumerable<INamedNode> GetNodes();
    void SetNodes(IEnumerable<INamedNode> nodes);
    INamedNode GetRootNode();
}

internal interface IBooleanState
{
    bool IsReady();
    object GetState();
}

internal interface IDisposeHook
{
    void OnDispose();
}

public interface IHandleSource
{
    nint GetHandle2();
}

internal interface IDrawSession : IDisposable
{
    void Draw(DrawingContext context, IColor color, Rectangle rect, long start, long end, bool flag);
    void RunInContext(Action action);
    void RunInBackground(Action action);
}

internal interface IHandleHost
{
    nint GetHandle();
}

public interface IDocumentOpener
{
    void OpenWith(PluginHost host, string path);
    void Dismiss(PluginHost host);
}

internal interface INamedText
{
    string GetText();
}

public interface ISourceBundle
{
    string GetId();
    string GetName4();
    ISequence GetSequence();
    IEnumerable<IdNamePair> GetEntries();
    RackDocument GetStream();
}

internal interface ISessionDocument : IDisposable
{
    NativeCallback GetContext();
    string GetPath();
    void SetPath(string path);
    int GetCount();
    MidiMessage[] GetItems();
    void SetColor(byte red, byte green, byte blue);
    string[] GetNames();
}

internal interface IPathChecker
{
    bool IsValidPath(string path);
}

internal interface ITextProperty
{
    string GetText();
    void SetText(string text);
}

public interface IPanelController
{
    bool IsVisible();
    void SetTitle(string title);
    void SetExpanded(bool expanded);
    void Show();
    void Hide();
    void Toggle();
    void SetSize(double width, double height);
}

public interface IKeyLabelMap
{
    string GetLabel(long key);
    IEnumerable<KeyValuePair<long, string>> GetLabels();
}

internal interface ISwitchModeHolder
{
    Cantabile.Core.SwitchToCommandMode Mode { get; set; }
}

internal interface ICounterRange
{
    int GetMinimum();
    int GetMaximum();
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
/// Both methods take a state and return one, so an implementation may return the same instance or a
/// new one; callers should use the value returned.
/// </summary>
internal interface IStateSerializer<T>
{
    T ExportState(T state);
    T ImportState(T state);
}

internal interface INameHolder
{
    string GetName();
}

public interface IWindowHost
{
    IWindowHandleHolder GetHandleSource();
    void SetHandleSource(IWindowHandleHolder source);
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
/// Retain and Release are meant to be called in pairs for the same state object.
/// </summary>
internal interface IStateHolder<T>
{
    void RetainState(T state);
    void ReleaseState(T state);
}

internal interface IGainControl
{
    int GetCurrentIndex();
    int GetItemCount();
    void SetCurrentIndex(int index);
    string GetName();
    string GetLabel();
    string GetUnit();
    /// <summary>
    /// Gain has its own minimum, maximum, default and step values, but nothing in this interface
    /// requires Gain to lie between them.
    /// </summary>
    float Gain { get; set; }
    float GetMinGain();
    void SetMinGain(float value);
    float GetMaxGain();
    void SetMaxGain(float value);
    float GetDefaultGain2();
    void SetDefaultGain(float value);
    float GetStepGain();
    void SetStepGain(float value);
    /// <summary>
    /// Auto at minus one and Default at zero both count as valid values here.
    /// </summary>
    BasicColor Color { get; set; }
    PrioritizedEvent GetIcon();
}

public interface IAudioHost
{
    ParameterValueType GetValueType();
    Range2 GetRoute();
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

internal interface IItemEnumerable<T> : IEnumerableSource
{
    ICurrentItemSource<T> GetEnumerator();
}

internal interface ITransportControl
{
    void Play();
    void Pause();
    void Stop();
    void Seek(long position);
    void StepForward();
    void StepBack();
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
    bool Contains(LinkConfig config, ItemReference item);
    void Clip(Rectangle rect);
}

public interface IDocumentRef
{
    PluginHost GetDocument();
    string GetName();
    bool IsModified();
    bool IsActive();
}

public interface IPluginEditor
{
    void SetValue(object value, bool flag);
    /// <summary>
    /// The bool sits between minimum and maximum rather than at the end, unlike SetValue; keep this
    /// argument order when calling.
    /// </summary>
    void SetRange(double minimum, bool flag, double maximum);
    void SetObjectRange(object minimum, bool flag, object maximum);
    string GetTitle();
    bool IsOpen();
    void SetStatus(bool flag, string text);
    IBindingSource GetHost();
    IBindingTarget GetTarget();
    Action GetCloseAction();
    uint GetWindowId();
}

public interface IIntegerHolder
{
    int GetValue();
    void SetValue(int value);
}

internal interface IHandleSource4
{
    nint GetHandle3();
}
