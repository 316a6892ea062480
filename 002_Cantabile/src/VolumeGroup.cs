using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Cantabile.Core;
using Topten.GuiKit;

public sealed class VolumeGroup : RegisteredListItem, IIndexedHandle
{
    float pan;
    float balance;
    Action runPending;
    List<Action> pending;
    ObservableList<ItemListOwner> items = new ObservableList<ItemListOwner>();
    float volume = 1f;
    float faderLevel = 1f;
    float masterLevel = 1f;
    FadeCurve mode = FadeCurve.Linear;

    /// <summary>
    /// The list callbacks mirror every add, remove and move into the native group, so edit
    /// membership only through this list.
    /// </summary>
    public VolumeGroup() : base(NativeInterop.Interop_Construct(NativeFunction.CreateVolumeGroup, IntPtr.Zero))
    {
        items.onItemAdded = OnItemAdded;
        items.onItemRemoved = OnItemRemoved;
        items.onItemMoved = OnItemMoved;
    }

    // Collection of consumers of this group
    public ObservableList<ItemListOwner> GetItems() => items;

    nint IIndexedHandle.GetHandle2() => InvokeNative(0);

    /// <summary>
    /// The index reported to a connected source is the item count, and Connect treats it as a pin
    /// count.
    /// </summary>
    int IIndexedHandle.GetIndex() => items.Count;
    
    public void ClearAll()
    {
        foreach (var i in GetItems())
        {
            i.GetItems().Clear();
        }
    }

    // Connect up to a data source
    public void Connect(IIndexedHandle src)
    {
        // Pass-through
        if (src.GetIndex() == 1)
        {
            for (int targetPin = 0; targetPin < GetItems().Count; targetPin++)
                AddFader(0, targetPin, 1);
            return;
        }

        // Fan-out
        if (GetItems().Count == 1 && src.GetIndex() > 1)
        {
            for (int sourcePin = 0; sourcePin < src.GetIndex(); sourcePin++)
                AddFader(sourcePin, 0, 1.0f / src.GetIndex());
            return;
        }

        // Pass-through as many as possible
        for (int i = 0; i < Math.Min(src.GetIndex(), GetItems().Count); i++)
            AddFader(i, i, 1);

        void AddFader(int source, int target, float scale)
        {
            // Setup a processor
            var processor = new ChannelFader(src, source, scale);

            // Add it
            GetItems()[target].GetItems().Add(processor);
        }
    }


    // Disconnect a source
    public void Disconnect(IIndexedHandle src)
    {
        // Remove processors
        foreach (var i in GetItems())
        {
            // Matches by reference to the source, so one call removes every fader that Connect
            // added for it.
            i.GetItems().RemoveAll(x => x.GetSource() == src);
        }
    }

    void UpdateItems()
    {
        for (int i = 0; i < items.Count; i++)
            items[i].PropagateContext();
    }

    public float GetVolume() => volume;

    public void SetVolume(float value)
    {
        // Unchanged values skip propagation. Mode, pan and balance below always propagate.
        if (volume != value)
        {
            volume = value;
            UpdateItems();
        }
    }

    public float GetFaderLevel() => faderLevel;

    public void SetFaderLevel(float value)
    {
        if (faderLevel != value)
        {
            faderLevel = value;
            UpdateItems();
        }
    }

    public float GetMasterLevel() => masterLevel;

    public void SetMasterLevel(float value)
    {
        if (masterLevel != value)
        {
            masterLevel = value;
            UpdateItems();
        }
    }

    // Get the combined scaling factor
    internal float ComputeEffectiveVolume(bool applyFader, bool applyMaster) => GetVolume()
        * (applyFader ? GetFaderLevel() : 1.0f)
        * (applyMaster ? GetMasterLevel() : 1);

    public FadeCurve GetMode() => mode;
    public void SetMode(FadeCurve value)
    {
        mode = value;
        UpdateItems();
    }

    public float GetPan() => pan;

    public void SetPan(float value)
    {
        // Values outside -1..1 are clamped, so 3 is stored as 1.
        pan = Math.Clamp(value, -1, 1);
        UpdateItems();
    }

    public float GetBalance() => balance;

    public void SetBalance(float value)
    {
        balance = Math.Clamp(value, -1, 1);
        UpdateItems();
    }

    /// <summary>
    /// The list is detached before it runs. Actions queued while it runs start a new batch and a
    /// new native invoke.
    /// </summary>
    void RunPending()
    {
        var invoke = pending;
        pending = null;
        foreach (var j in invoke)
            j();
    }

    /// <summary>
    /// The delegate is cached once so every invoke passes the same instance. Only the first action
    /// of a batch triggers the native invoke. Later ones ride along until RunPending drains the
    /// list.
    /// </summary>
    public void QueueAction(Action process)
    {
        if (pending == null)
        {
            // Init invoke list
            pending = new List<Action>();
            runPending = RunPending;
        }

        // Queue for execution
        pending.Add(process);

        if (pending.Count == 1)
        {
            InvokeNative(1, runPending);
        }
    }

    // Wait until all previously queued actions have been executed (or a timeout)
    public async Task WaitBrieflyAsync()
    {
        var tcs = new TaskCompletionSource();
        QueueAction(() => tcs.SetResult());
        // Returns after at most one second whether or not the queue drained, and never throws on
        // timeout.
        await Task.WhenAny(tcs.Task, Task.Delay(1000));
    }

    void OnItemAdded(int index, ItemListOwner item)
    {
        // Add its handle
        SetPointerValue(index, item.GetHandle3());

        // Set this object as its context
        item.SetContext(this);

        item.PropagateContext();
    }

    /// <summary>
    /// Context is cleared before the native handle goes, the reverse of the add order.
    /// </summary>
    void OnItemRemoved(int index, ItemListOwner item)
    {
        // Clear its context
        item.SetContext(null);

        // Remove its handle
        SetPointerRef(index, item.GetHandle3());
    }

    void OnItemMoved(int toIndex, int fromIndex)
    {
        // Simple enough...
        SetIntValue(toIndex, fromIndex);
    }
}
