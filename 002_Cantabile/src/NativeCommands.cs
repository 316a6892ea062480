/*
 * Wraps native command objects in small typed handle classes. Each constructor calls
 * NativeEngine.CreateObject with its own NativeCommandId and IntPtr.Zero, hands the returned
 * handle to the base class, then passes the caller's arguments to Initialize. The base constructor
 * finishes before the body runs, so Initialize always sees a handle that is already stored.
 * TypedHandle<T> adds no state of its own and only forwards the handle to NativeHandleBase<T>.
 */
using System;

/// <summary>
/// The struct constraint means every nested Args type used with this class must be a value type.
/// </summary>
internal class TypedHandle<T> : NativeHandleBase<T> where T : struct
{
    /// <summary>
    /// The handle is passed to NativeHandleBase&lt;T&gt; unchanged.
    /// </summary>
    public TypedHandle(nint handle) : base(handle)
    {
    }
}

internal sealed partial class ToggleCommand : TypedHandle<ToggleCommand.ToggleCommandArgs>
{
    /// <summary>
    /// CreateObject runs inside the base initializer, so the native object exists before Initialize
    /// receives args.
    /// </summary>
    public ToggleCommand(ToggleCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Toggle, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class RecordCommand : TypedHandle<RecordCommand.RecordCommandArgs>
{
    /// <summary>
    /// Only the NativeCommandId passed to CreateObject sets this command apart from the others.
    /// </summary>
    public RecordCommand(RecordCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Record, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class MuteCommand : TypedHandle<MuteCommand.MuteCommandArgs>
{
    public MuteCommand(MuteCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Mute, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class SoloCommand : TypedHandle<SoloCommand.SoloCommandArgs>
{
    public SoloCommand(SoloCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Solo, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class OpenCommand : TypedHandle<OpenCommand.OpenCommandArgs>
{
    /// <summary>
    /// Follows the same steps: create the native object, store its handle, then Initialize with
    /// args.
    /// </summary>
    public OpenCommand(OpenCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Open, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class SaveCommand : TypedHandle<SaveCommand.SaveCommandArgs>
{
    public SaveCommand(SaveCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Save, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class ExportCommand : NativeHandleBase<ExportCommand.ExportCommandArgs>
{
    /// <summary>
    /// Takes the handle straight into NativeHandleBase&lt;T&gt; and still calls Initialize
    /// afterwards in the same way.
    /// </summary>
    public ExportCommand(ExportCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Export, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class ImportCommand : TypedHandle<ImportCommand.ImportCommandArgs>
{
    public ImportCommand(ImportCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Import, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class RenameCommand : TypedHandle<RenameCommand.RenameCommandArgs>
{
    public RenameCommand(RenameCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Rename, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class DeleteCommand : TypedHandle<DeleteCommand.DeleteCommandArgs>
{
    public DeleteCommand(DeleteCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Delete, IntPtr.Zero))
    {
        Initialize(args);
    }
}

internal sealed partial class CopyCommand : TypedHandle<CopyCommand.CopyCommandArgs>
{
    /// <summary>
    /// Swapping the CreateObject and Initialize order here is not possible, because the base call
    /// must come first in C#.
    /// </summary>
    public CopyCommand(CopyCommandArgs args) : base(NativeEngine.CreateObject(NativeCommandId.Copy, IntPtr.Zero))
    {
        Initialize(args);
    }
}
