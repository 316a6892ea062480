/*
 * Wraps a native transport object that plays one of a list of ActivatableHandle items and reports
 * its state through PrioritizedEvent fields. Items are added through the ObservableList from
 * GetItems, whose add and remove callbacks claim ownership and mirror each item to the native
 * side. SetCurrentItem then activates one of them and hands its handle to native code. Native
 * updates arrive through OnNativeUpdate and item changes through NotifyItemChanged, and each
 * raises the matching events. Fast-forward and rewind modes run on a repeating native timer that
 * steps a target measure or microsecond position and seeks to it, using metrics shared by all
 * controllers.
 */
using System;
using Topten.GuiKit;

public sealed partial class TransportController : RegisteredListItem
{
    /// <summary>
    /// Keeps the delegate given to InvokeNative referenced for as long as the controller lives, so
    /// it is not garbage-collected while native code may still call it.
    /// </summary>
    NativeUpdateCallback nativeCallback;

    /// <summary>
    /// The base constructor creates the native object first. The list callbacks are wired before
    /// any item can be added, so every add and remove goes through OnItemAdded and OnItemRemoved.
    /// </summary>
    public unsafe TransportController() : base(NativeInterop.Interop_Construct((NativeFunction)54, 0))
    {
        items.onItemAdded = OnItemAdded;
        items.onItemRemoved = OnItemRemoved;

        // Events set up
        nativeCallback = OnNativeUpdate;
        this.InvokeNative(8, nativeCallback);
    }

    /// <summary>
    /// Adds the item before selecting it, because SetCurrentItem throws for an item that is not in
    /// the list. The add also runs OnItemAdded, which claims ownership.
    /// </summary>
    public TransportController(ActivatableHandle item)
    : this()
    {
        this.GetItems().Add(item);
        this.SetCurrentItem(item);
    }

    ActivatableHandle currentItem;

    /// <summary>
    /// The value is a bit set. When both the Beat and Tempo bits are set in one call, beatChanged
    /// fires before tempoChanged.
    /// </summary>
    void OnNativeUpdate(int value)
    {
        TransportController.UpdateFlags flags = (TransportController.UpdateFlags)value;
        if ((flags & TransportController.UpdateFlags.Beat) == TransportController.UpdateFlags.Beat)
        {
            this.beatChanged.Invoke();
        }
        if ((flags & TransportController.UpdateFlags.Tempo) == TransportController.UpdateFlags.Tempo)
        {
            this.tempoChanged.Invoke();
        }
    }

    public PrioritizedEvent itemChanged = new PrioritizedEvent();

    public ActivatableHandle GetCurrentItem()
    {
        return this.currentItem;
    }

    /// <summary>
    /// Switches the active item, and passing null deactivates the current one and leaves none.
    /// Selecting the same item again is a no-op with no events, and an item not in the list throws
    /// InvalidOperationException. The old item is deactivated before the new one is activated, and
    /// native code gets the new handle. Only then do itemChanged, durationChanged, markersChanged
    /// and stateChanged fire, in that order.
    /// </summary>
    public void SetCurrentItem(ActivatableHandle item)
    {
        // Check no change
        if (this.GetCurrentItem() == item)
        {
            return;
        }

        // Validate
        if (item != null && !this.items.Contains(item))
        {
            throw new global::System.InvalidOperationException(StringDecoder.GetString(1410013305));
        }

        // Change the main set
        if (this.currentItem != null)
        {
            this.currentItem.SetActive(false);
        }
        this.currentItem = item;
        if (this.currentItem != null)
        {
            this.currentItem.SetActive(true);
        }
        this.InvokeNative(0, HandleExtensions2.GetNativeHandle(this.currentItem));

        // Outputs
        this.itemChanged.Invoke();
        this.durationChanged.Invoke();
        this.markersChanged.Invoke();
        this.stateChanged.Invoke();
    }

    public bool IsPlaying()
    {
        // Any non-zero native return counts as playing.
        return this.InvokeNative(1) != global::System.IntPtr.Zero;
    }

    public void Play()
    {
        this.InvokeNative(2);
    }

    public void Pause()
    {
        this.InvokeNative(3);
    }

    public void Next()
    {
        this.InvokeNative(4);
    }

    public void Previous()
    {
        this.InvokeNative(5);
    }

    public void Stop()
    {
        this.InvokeNative(6);
    }

    public void SeekTo(long position)
    {
        this.InvokeNative(7, position);
    }

    public void Reset()
    {
        this.InvokeNative(11);
    }

    public bool IsRepeatEnabled()
    {
        return this.repeatEnabled;
    }

    public void SetRepeatEnabled(bool enabled)
    {
        // The flag is stored before it is passed on, so IsRepeatEnabled answers from this cached
        // field rather than asking native code.
        this.InvokeNative(12, this.repeatEnabled = enabled);
    }

    /// <summary>
    /// Only a TransportClip has a loop mode. Any other current item, or none, reports None, and
    /// SetLoopMode is then ignored.
    /// </summary>
    public global::Cantabile.Core.LoopMode GetLoopMode()
    {
        var vw = this.GetCurrentItem() as TransportClip;
        if (vw != null)
        {
            return vw.GetLoopMode();
        }
        else
        {
            return global::Cantabile.Core.LoopMode.None;
        }
    }

    public void SetLoopMode(global::Cantabile.Core.LoopMode mode)
    {
        var vw = this.GetCurrentItem() as TransportClip;
        if (vw != null)
        {
            vw.SetLoopMode(mode);
        }
    }

    public global::Topten.GuiKit.ObservableList<ActivatableHandle> GetItems()
    {
        return this.items;
    }

    /// <summary>
    /// The constructor's callbacks keep ownership and the native list in step with this list.
    /// Removing the current item from it throws.
    /// </summary>
    global::Topten.GuiKit.ObservableList<ActivatableHandle> items = new global::Topten.GuiKit.ObservableList<ActivatableHandle>();

    public static global::Cantabile.Core.FastForwardMetrics GetFastForwardMetrics()
    {
        return TransportController.fastForwardMetrics;
    }

    public static void SetFastForwardMetrics(global::Cantabile.Core.FastForwardMetrics metrics)
    {
        TransportController.fastForwardMetrics = metrics;
    }

    public global::Cantabile.Core.TransportPlayMode GetTransportPlayMode()
    {
        return this.playMode;
    }

    /// <summary>
    /// Setting the same mode again does nothing, so an existing timer keeps running. Otherwise any
    /// running timer is released first, and Stop ends there. Other modes take one step at once from
    /// a freshly read position, then register a repeating callback to OnRepeatTimer. Fast forward
    /// and rewind at the same speed share one interval from the metrics, and a mode not listed in
    /// the switch keeps the 1000 default.
    /// </summary>
    public void SetTransportPlayMode(global::Cantabile.Core.TransportPlayMode mode)
    {
        // Anything to do?
        if (this.playMode == mode)
        {
            return;
        }

        // Cancel repeat timer
        this.playMode = mode;
        if (this.repeatTimer != global::System.IntPtr.Zero)
        {
            NativeHost.Current.ReleaseHandle(this.repeatTimer);
            this.repeatTimer = global::System.IntPtr.Zero;
        }

        // Start new?
        if (this.playMode == global::Cantabile.Core.TransportPlayMode.Stop)
        {
            return;
        }

        // Set up repeat speed
        this.StepPlayMode(true);
        int interval = 1000;
        switch (mode)
        {
            case global::Cantabile.Core.TransportPlayMode.MusicalFastForwardSpeed2:
                interval = TransportController.GetFastForwardMetrics().MusicalRepeatSpeed2;
                break;
            case global::Cantabile.Core.TransportPlayMode.MusicalRewindSpeed2:
                interval = TransportController.GetFastForwardMetrics().MusicalRepeatSpeed2;
                break;
            case global::Cantabile.Core.TransportPlayMode.MusicalFastForwardSpeed1:
                interval = TransportController.GetFastForwardMetrics().MusicalRepeatSpeed1;
                break;
            case global::Cantabile.Core.TransportPlayMode.MusicalRewindSpeed1:
                interval = TransportController.GetFastForwardMetrics().MusicalRepeatSpeed1;
                break;
            case global::Cantabile.Core.TransportPlayMode.RealtimeFastForwardSpeed2:
                interval = TransportController.GetFastForwardMetrics().RealtimeRepeatSpeed2;
                break;
            case global::Cantabile.Core.TransportPlayMode.RealtimeRewindSpeed2:
                interval = TransportController.GetFastForwardMetrics().RealtimeRepeatSpeed2;
                break;
            case global::Cantabile.Core.TransportPlayMode.RealtimeFastForwardSpeed1:
                interval = TransportController.GetFastForwardMetrics().RealtimeRepeatSpeed1;
                break;
            case global::Cantabile.Core.TransportPlayMode.RealtimeRewindSpeed1:
                interval = TransportController.GetFastForwardMetrics().RealtimeRepeatSpeed1;
                break;
        }
        this.repeatTimer = NativeHost.Current.RegisterCallback(interval, true, this.OnRepeatTimer);
    }

    /// <summary>
    /// Moves the target one step and seeks there; it does nothing when stopped or when there is no
    /// current item. With fetchPosition true it starts from the current position. Timer ticks pass
    /// false and continue from the stored target, so each tick moves a fixed amount from the
    /// previous target rather than from where playback now reports.
    /// </summary>
    void StepPlayMode(bool fetchPosition)
    {
        // Stopped?
        if (this.GetTransportPlayMode() == global::Cantabile.Core.TransportPlayMode.Stop)
        {
            return;
        }

        // Need a song
        var item = this.GetCurrentItem();
        if (item == null)
        {
            return;
        }

        // Musical?
        if (this.GetTransportPlayMode() <= global::Cantabile.Core.TransportPlayMode.MusicalRewindSpeed1)
        {
            // Fetch current pos
            if (fetchPosition)
            {
                var m = this.GetSongPosition().position;
                // Fast forward starts from the current measure. Rewind starts from the next
                // measure when playback is partway into one, so the first step back lands on the
                // start of the current measure. For example, at row 5, column 0.5, a rewind step
                // of 1 targets 6 − 1 = 5; at column 0.0 it targets 4. A fast forward step of 1
                // from row 5 targets 6.
                if (this.GetTransportPlayMode() == global::Cantabile.Core.TransportPlayMode.MusicalFastForwardSpeed1 || this.GetTransportPlayMode() == global::Cantabile.Core.TransportPlayMode.MusicalFastForwardSpeed2)
                {
                    this.targetMeasure = m.Row;
                }
                else
                {
                    if (m.Column != 0.0)
                    {
                        this.targetMeasure = m.Row + 1;
                    }
                    else
                    {
                        this.targetMeasure = m.Row;
                    }
                }
            }

            // Crement
            switch (this.GetTransportPlayMode())
            {
                case global::Cantabile.Core.TransportPlayMode.MusicalFastForwardSpeed2:
                    this.targetMeasure += TransportController.GetFastForwardMetrics().MusicalMeasuresSpeed2;
                    break;

                case global::Cantabile.Core.TransportPlayMode.MusicalRewindSpeed2:
                    this.targetMeasure -= TransportController.GetFastForwardMetrics().MusicalMeasuresSpeed2;
                    break;

                case global::Cantabile.Core.TransportPlayMode.MusicalFastForwardSpeed1:
                    this.targetMeasure += TransportController.GetFastForwardMetrics().MusicalMeasuresSpeed1;
                    break;

                case global::Cantabile.Core.TransportPlayMode.MusicalRewindSpeed1:
                    this.targetMeasure -= TransportController.GetFastForwardMetrics().MusicalMeasuresSpeed1;
                    break;
            }

            // Clamp
            if (this.targetMeasure < 0)
            {
                this.targetMeasure = 0;
            }

            // Seek to new measure
            this.SeekTo(item.MusicalTimeToPosition(new CellPosition(this.targetMeasure, 0.0)));
        }
        else
        {
            // Fetch current pos
            if (fetchPosition)
            {
                // This branch reads the position from the item itself and converts it to
                // microseconds, whereas the musical branch reads the song position from native
                // code.
                this.targetMicroseconds = item.PositionToMicroseconds(item.GetPosition());
            }

            // Crement
            switch (this.GetTransportPlayMode())
            {
                case global::Cantabile.Core.TransportPlayMode.RealtimeFastForwardSpeed2:
                    // Millisecond steps are multiplied by 1000L so the arithmetic stays in long.
                    // For example, at 2,000,000 µs a 500 ms rewind step targets 1,500,000, and a
                    // target below zero is clamped to 0.
                    this.targetMicroseconds += TransportController.GetFastForwardMetrics().RealtimeMillisecondsSpeed2 * 1000L;
                    break;

                case global::Cantabile.Core.TransportPlayMode.RealtimeRewindSpeed2:
                    this.targetMicroseconds -= TransportController.GetFastForwardMetrics().RealtimeMillisecondsSpeed2 * 1000L;
                    break;

                case global::Cantabile.Core.TransportPlayMode.RealtimeFastForwardSpeed1:
                    this.targetMicroseconds += TransportController.GetFastForwardMetrics().RealtimeMillisecondsSpeed1 * 1000L;
                    break;

                case global::Cantabile.Core.TransportPlayMode.RealtimeRewindSpeed1:
                    this.targetMicroseconds -= TransportController.GetFastForwardMetrics().RealtimeMillisecondsSpeed1 * 1000L;
                    break;
            }

            // Clamp
            if (this.targetMicroseconds < 0)
            {
                this.targetMicroseconds = 0;
            }

            // Seek to new position
            this.SeekTo(item.MicrosecondsToPosition(this.targetMicroseconds));
        }
    }

    /// <summary>
    /// Static, so metrics set through SetFastForwardMetrics apply to every controller's next mode
    /// change and timer step.
    /// </summary>
    static global::Cantabile.Core.FastForwardMetrics fastForwardMetrics;

    /// <summary>
    /// Handle of the repeat callback from NativeHost; zero means no timer is registered.
    /// </summary>
    global::System.IntPtr repeatTimer;
    global::Cantabile.Core.TransportPlayMode playMode;
    /// <summary>
    /// These targets carry over between timer ticks, and only the one matching the current mode's
    /// kind is used.
    /// </summary>
    int targetMeasure;
    long targetMicroseconds;

    /// <summary>
    /// Each flag set in change raises its own event, so one call can raise several, in the order
    /// below. The Transport flag maps to loopModeChanged.
    /// </summary>
    internal void NotifyItemChanged(ActivatableHandle.ItemChange change)
    {
        if ((change & ActivatableHandle.ItemChange.Duration) == ActivatableHandle.ItemChange.Duration)
        {
            this.durationChanged.Invoke();
        }

        if ((change & ActivatableHandle.ItemChange.Cue) == ActivatableHandle.ItemChange.Cue)
        {
            this.cueChanged.Invoke();
        }

        if ((change & ActivatableHandle.ItemChange.Loop) == ActivatableHandle.ItemChange.Loop)
        {
            this.loopChanged.Invoke();
        }

        if ((change & ActivatableHandle.ItemChange.Markers) == ActivatableHandle.ItemChange.Markers)
        {
            this.markersChanged.Invoke();
        }

        if ((change & ActivatableHandle.ItemChange.State) == ActivatableHandle.ItemChange.State)
        {
            this.stateChanged.Invoke();
        }

        if ((change & ActivatableHandle.ItemChange.Transport) == ActivatableHandle.ItemChange.Transport)
        {
            this.loopModeChanged.Invoke();
        }
    }

    public global::Cantabile.Core.TransportState GetTransportState()
    {
        // With no current item the state reports Stopped.
        return this.GetCurrentItem()?.GetTransportState() ?? global::Cantabile.Core.TransportState.Stopped;
    }

    public PrioritizedEvent durationChanged = new PrioritizedEvent();
    public PrioritizedEvent cueChanged = new PrioritizedEvent();
    public PrioritizedEvent loopChanged = new PrioritizedEvent();
    public PrioritizedEvent markersChanged = new PrioritizedEvent();
    public PrioritizedEvent stateChanged = new PrioritizedEvent();
    public PrioritizedEvent loopModeChanged = new PrioritizedEvent();
    public PrioritizedEvent beatChanged = new PrioritizedEvent();
    public PrioritizedEvent tempoChanged = new PrioritizedEvent();

    public unsafe BeatInfo GetBeatPosition()
    {
        // Native code fills the stack-allocated result through its address, and the struct is
        // returned by value so the pointer does not outlive the call.
        BeatInfo result;
        this.InvokeNative(9, (IntPtr)(&result));
        return result;
    }

    public unsafe EventFrame GetSongPosition()
    {
        EventFrame result;
        this.InvokeNative(10, (IntPtr)(&result));
        return result;
    }

    bool repeatEnabled;

    /// <summary>
    /// An item can belong to only one controller, so one that already has an owner throws before
    /// anything changes. Otherwise this controller becomes its owner, and its handle is stored at
    /// the same index on the native side.
    /// </summary>
    void OnItemAdded(int index, ActivatableHandle item)
    {
        if (item.GetOwner() != null)
        {
            throw new global::System.InvalidOperationException(StringDecoder.GetString(1410013364));
        }
        item.SetOwner(this);

        this.SetPointerValue(index, item.GetHandle3());
    }

    /// <summary>
    /// The current item cannot be removed, so call SetCurrentItem with another item or null first.
    /// Removal clears the owner so the item can be added elsewhere, then passes its index and
    /// handle to SetPointerRef.
    /// </summary>
    void OnItemRemoved(int index, ActivatableHandle item)
    {
        // Another safeguard just for util extra safe
        if (item == this.GetCurrentItem())
        {
            throw new global::System.InvalidOperationException(StringDecoder.GetString(1410013426));
        }
        item.SetOwner(null);

        this.SetPointerRef(index, item.GetHandle3());
    }

    /// <summary>
    /// Each tick continues from the stored target instead of re-reading the position.
    /// </summary>
    void OnRepeatTimer(global::System.IntPtr handle)
    {
        this.StepPlayMode(false);
    }
}
