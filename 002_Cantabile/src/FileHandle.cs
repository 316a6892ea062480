using System;

internal sealed partial class FileHandle : TypedHandle<FileHandle.FileConfig>
{
    /// <summary>
    /// The host is created first with no context, then its settings are applied.
    /// </summary>
    public FileHandle(FileHandle.FileConfig functions) : base(NativeObjects.Create(NativeObjectType.File, IntPtr.Zero))
    {
        SetValue(functions);
    }

    /// <summary>
    /// The value-to-command settings (ValueToCommandItem): the invoke mode, the comparison's two
    /// operators and operands, and the two repeat delays in ms.
    /// </summary>
    internal struct FileConfig
    {
        public Cantabile.Core.SwitchToCommandMode mode;
        public Cantabile.Core.ComparisonOperator firstOperator;
        public double firstOperand;
        public Cantabile.Core.ComparisonOperator secondOperator;
        public double secondOperand;
        public int delay1;
        public int delay2;
    }
}
