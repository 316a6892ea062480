using System;

internal sealed partial class FileHandle : TypedHandle<FileHandle.FileConfig>
{
    /// <summary>
    /// The host is created first with no context, then every file function is installed on it.
    /// </summary>
    public FileHandle(FileHandle.FileConfig functions) : base(NativeApi.CreateHost(HandleKind.File, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
