/*
 * Managed wrapper over a native recorder handle. Each operation sends a numeric code through
 * InvokeNative, and the state is read back from the native side on every call. Completion handlers
 * are kept in one delegate field that is updated without locks, and RaiseCompleted fires them.
 */
using System;
using System.Threading;

/// <summary>
/// Managed handle to a native recorder object
/// </summary>
public sealed class Recorder2 : NativeHandleObject
{
    Action completed;

    internal Recorder2(nint handle) : base(handle)
    {
    }

    public void AddCompletedHandler(Action handler)
    {
        Action current = completed;
        Action previous;
        do
        {
            previous = current;
            // If another thread changed the field between the read and the exchange, the loop
            // retries, so no handler is lost.
            current = Interlocked.CompareExchange(ref completed, (Action)Delegate.Combine(previous, handler), previous);
        } while (current != previous);
    }

    public void RemoveCompletedHandler(Action handler)
    {
        Action current = completed;
        Action previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref completed, (Action)Delegate.Remove(previous, handler), previous);
        } while (current != previous);
    }

    internal void RaiseCompleted()
    {
        // The field is read once. It is null when no handlers are attached.
        completed?.Invoke();
    }

    public void Open(string name)
    {
        // Open does nothing if the recorder is already open and throws unless it is Ready. Begin
        // follows the same pattern with Started.
        if (GetState() == RecorderState.Opened)
            return;
        if (GetState() != RecorderState.Ready)
            throw new InvalidOperationException(StringDecoder.GetString(1410035171));
        InvokeNative(0, name);
    }

    public void Begin()
    {
        if (GetState() == RecorderState.Started)
            return;
        if (GetState() != RecorderState.Ready)
            throw new InvalidOperationException(StringDecoder.GetString(1410035196));
        InvokeNative(1);
    }

    /// <summary>
    /// Gets the current state
    /// </summary>
    public RecorderState GetState()
    {
        return (RecorderState)(int)InvokeNative(2);
    }

    public string GetSourceName()
    {
        return GetStringValue(4, 0);
    }

    public string GetFileName()
    {
        return GetStringValue(3, 0);
    }

    public double GetDurationSeconds()
    {
        // The native value is divided by 1e6, so 2,500,000 gives 2.5.
        return InvokeNative(5) / 1e6;
    }

    public string GetDescription()
    {
        return GetStringValue(6, 0);
    }
}
