using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Cantabile.Core;
using Topten.GuiKit;

static class StaticFileExtensions
{
    public static async Task WriteFileAsync(this HttpExchange context, string filename, bool conditional)
    {
        using (FileStream stream = File.OpenRead(filename))
            await context.WriteStreamAsync(stream, File.GetLastWriteTime(filename), MimeTypes.FromFileName(filename), conditional);
    }

    /// <summary>
    /// The ETag hash reads the whole stream, so the stream must be seekable. The hash rewinds it,
    /// which lets the copy below still send every byte.
    /// </summary>
    public static async Task WriteStreamAsync(this HttpExchange context, Stream content, DateTime lastWrite, string mimeType, bool conditional)
    {
        // Fingerprint
        if (conditional)
        {
            // Get etag
            string etag = string.Format("\"{0}\"", GetMd5Sum(content));

            // Set etag
            context.GetResponse().Headers["ETag"] = etag;

            // Set last modified
            context.GetResponse().Headers["Last-Modified"] = "Wed, 03 Oct 2012 22:09:46 GMT";
            context.GetResponse().Headers["Expires"] = lastWrite.ToString("R");

            // Already fetched?
            if (context.GetRequest().Headers.Get("If-None-Match") == etag)
            {
                // A 304 reply carries no content, so the stream is left unread and the exchange is
                // closed here.
                context.GetResponse().StatusCode = 304;
                context.GetResponse().StatusDescription = "Not Modified";
                context.Close2();
                return;
            }
        }

        // Send
        context.GetResponse().ContentType = mimeType;
        // Length is the full stream size. This assumes the position is 0, either from the hash
        // rewind or from a fresh open.
        context.GetResponse().ContentLength64 = content.Length;
        context.GetResponse().StatusCode = 200;
        context.GetResponse().StatusDescription = "OK";
        await content.CopyToAsync(context.GetResponse().OutputStream);
        await context.GetResponse().OutputStream.FlushAsync();
        context.Close2();
    }

    /// <summary>
    /// Rewinds before and after hashing, so callers may pass a stream at any position and get it
    /// back at 0.
    /// </summary>
    static string GetMd5Sum(Stream stream)
    {
        // Reset
        stream.Position = 0;

        using (var md5 = MD5.Create())
        {
            // Calculate MD5
            byte[] hash = md5.ComputeHash(stream);

            // Reset
            stream.Position = 0;

            // Convert to hex
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            // Each byte becomes two lower-case hex digits, so 0x0A gives "0a". The 16-byte MD5
            // gives 32 characters.
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));
            return sb.ToString();
        }
    }
}

public struct LoopStateInfo
{
    public TransportClip.Segment Segment;
    public LoopItem Item;
    public int Index;
    byte active;

    public bool IsActive() => active != 0;

    public static string GetLoopModeLabel(LoopMode mode) => mode switch
    {
        LoopMode.None => Localizer.Localize(StringDecoder.GetString2(1410071402), null),
        LoopMode.Auto => Localizer.Localize(StringDecoder.GetString2(1410027640), null),
        LoopMode.Loop => Localizer.Localize(StringDecoder.GetString2(1410027653), null),
        LoopMode.LoopOnce => Localizer.Localize(StringDecoder.GetString2(1410027666), null),
        LoopMode.Break => Localizer.Localize(StringDecoder.GetString2(1410027682), null),
        _ => throw new InvalidDataException(),
    };
}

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

/// <summary>
/// Forwards value changes to the target at most one at a time. While a change is scheduled, further
/// calls are dropped, not queued, so the value that lands is the first one that was scheduled.
/// </summary>
class ThrottledDispatcher : IVolumeControl
{
    TickAllocator allocator;
    int tickOffset;
    int tickCount;
    bool flag;
    bool scheduled;
    bool cancelled;
    IVolumeControl target;

    public ThrottledDispatcher(TickAllocator allocator, int tickOffset, int tickCount, bool flag, IVolumeControl target)
    {
        this.allocator = allocator;
        this.tickOffset = tickOffset;
        this.tickCount = tickCount;
        this.flag = flag;
        this.target = target;
        cancelled = false;
    }

    public void Cancel()
    {
        cancelled = true;
    }

    protected virtual void Schedule(Action action)
    {
        if (scheduled)
            return;

        scheduled = true;
        // Ticks are reserved per dispatch, so each scheduled action takes its own slot from the
        // allocator.
        uint ticks = allocator.ReserveTicks(tickOffset, tickCount);
        // The scheduled flag is reset both by the action and by the second callback, so a new
        // dispatch can start either way.
        AppHost.GetInstance().ScheduleAction(flag, ticks, action, () =>
        {
            scheduled = false;
        });
    }

    double IVolumeControl.GetVolume() => target.GetVolume();

    void IVolumeControl.SetNumericValue(bool flag, double value)
    {
        Schedule(() =>
        {
            // Cancel is checked when the action runs, so a change already scheduled is discarded
            // if Cancel came first.
            if (!cancelled)
                target.SetNumericValue(flag, value);
            scheduled = false;
        });
    }

    void IVolumeControl.SetValue(bool flag, object value)
    {
        Schedule(() =>
        {
            if (!cancelled)
                target.SetValue(flag, value);
            scheduled = false;
        });
    }
}
