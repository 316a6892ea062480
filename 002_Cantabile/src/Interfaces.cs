/*
 * Declares small contracts that classes across the program implement, mostly single getters,
 * getter/setter pairs or command sets, all in the global namespace. Several build on others:
 * ICurrentItemSource<T> joins IStepIterator and IDisposeHook, IItemEnumerable<T> extends
 * IEnumerableSource, ISessionService joins IBindingSource, IBindingPoint and IAudioHost, and
 * IRootedCommandSource and ISearchable extend INamedItem. Some interfaces have identical members,
 * such as the GetHandle2 ones or IBlockSource and IBlockProvider, yet they are distinct types. A
 * class that implements one does not satisfy another, and a cast between them fails unless the
 * class declares both.
 */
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
/// Adds a typed Current to the iteration of IStepIterator and the OnDispose hook of IDisposeHook,
/// so one object serves as the untyped cursor, the typed cursor and the disposal hook.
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
    /// <summary>
    /// Children are read and written against a context object, so one node can report different
    /// children for different contexts. GetParent returns an AssignmentRecord, not another
    /// INamedNode.
    /// </summary>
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
    void SetVolume(bool flag, double volume);
    void SetValue(bool flag, object value);
}

internal interface IBlockSource
{
    IAliasable GetBlock();
}

/// <summary>
/// Items are addressed by long ids, and positions are long as well. ReplaceAll takes a HashSet, so
/// duplicate ids collapse before an implementation sees them. ReplaceRange, RemoveRange and
/// AddRange take plain sequences, which may repeat an id.
/// </summary>
public interface ISequence
{
    string GetTitle();
    void Remove(long id);
    void Insert(long id, long position, SettingsDictionary settings, bool flag);
    void SaveState(long id);
    void MoveItem(long id, long position);
    void CopyItem(long id, long position);
    void SwapItems(long first, long second);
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

internal interface IFlagged
{
    bool GetFlag();
    void SetFlag(bool value);
}

internal interface INameSource
{
    string GetLabel();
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
    MidiFilter GetMidiFilter();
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
    /// BeginQuery returns a plain object and EndQuery takes one, so a caller keeps BeginQuery's
    /// result to pass back later; matches arrive through the MidiMessage callback given to
    /// BeginQuery.
    /// </summary>
    object BeginQuery(int index, Action<MidiMessage> callback);
    void EndQuery(object query);
}

internal interface IBlockProvider
{
    IAliasable GetBlock();
}

/// <summary>
/// A view that holds a selection of its own: whether it is ready (its selection is already
/// applied) and the object that is selected in it.
/// </summary>
public interface INodeTree : IAudioDevice
{
    IEnumerable<INamedNode> GetNodes();
    void SetNodes(IEnumerable<INamedNode> nodes);
    INamedNode GetRootNode();
    bool IsInput();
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

/// <summary>
/// Because it extends IDisposable, a caller can scope a session with a using statement. Draw takes
/// the span as two long positions, start and end, together with a target rectangle and a colour.
/// </summary>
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

internal interface INamedText
{
    string GetText();
}

internal interface ISessionDocument : IDisposable
{
    NativeCallback GetContext();
    string GetPath();
    void SetPath(string path);
    int GetCount();
    MidiMessage[] GetItems();
    /// <summary>
    /// Each colour channel is a byte, so each component runs from 0 to 255.
    /// </summary>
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

internal interface IStateSerializer<T>
{
    /// <summary>
    /// Both methods take a T and return a T, so an export or import maps one state value to another
    /// of the same type.
    /// </summary>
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

internal interface IStateHolder<T>
{
    void RetainState(T state);
    void ReleaseState(T state);
}

/// <summary>
/// Repeats the index members of IIndexedList without inheriting from it, so an IGainControl cannot
/// be passed where an IIndexedList is expected. Gain and its limits are float; the default's getter
/// is GetDefaultGain2 while its setter is SetDefaultGain.
/// </summary>
internal interface IGainControl
{
    int GetCurrentIndex();
    int GetItemCount();
    void SetCurrentIndex(int index);
    string GetName();
    string GetLabel();
    string GetUnit();
    float Gain { get; set; }
    float GetMinGain();
    void SetMinGain(float value);
    float GetMaxGain();
    void SetMaxGain(float value);
    float GetDefaultGain2();
    void SetDefaultGain(float value);
    float GetStepGain();
    void SetStepGain(float value);
    BasicColor Color { get; set; }
    PrioritizedEvent GetIcon();
}

public interface IAudioHost
{
    ParameterValueType GetValueType();
    Range2 GetRoute();
}

/// <summary>
/// GetEnumerator returns the typed source, while the inherited GetEnumeratorBase returns
/// IStepIterator. Because ICurrentItemSource&lt;T&gt; is itself an IStepIterator, an implementation
/// can return the same object from both.
/// </summary>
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

public interface IPluginEditor
{
    void SetValue(object value, bool flag);
    /// <summary>
    /// The bool sits between the two limits, so arguments go minimum, flag, maximum; SetObjectRange
    /// keeps the same order for object limits.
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

public interface IEventSequence : IDisposable
{
    /// <summary>
    /// Items come back as an IReadOnlyList, so callers can index and count them but cannot change
    /// the list through this interface.
    /// </summary>
    IReadOnlyList<ItemTree> GetItems();
    void Subscribe(Action<ItemTree> callback);
    void Unsubscribe(Action<ItemTree> callback);
    long GetStartTicks();
    long GetEndTicks();
    int GetCount();
}
