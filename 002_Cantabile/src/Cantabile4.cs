/*
 * Nine sealed handle classes each wrap one kind of native object and follow the same two-step
 * construction. Each constructor asks NativeMethods.Create for a new object of its own NativeKind
 * value, passing IntPtr.Zero as the second argument, and hands the result to the TypedNativeHandle
 * base constructor. The body then calls ApplyArgs with the caller's nested Args value, typed by
 * the base class's generic parameter.
 */
using System;

internal sealed partial class KindFiftyEightHandle : TypedNativeHandle<KindFiftyEightHandle.KindFiftyEightArgs> {
    /// <summary>
    /// The base constructor runs before this body, so the native object already exists and is held
    /// by the handle when ApplyArgs runs.
    /// </summary>
    public KindFiftyEightHandle(KindFiftyEightHandle.KindFiftyEightArgs args) : base(NativeMethods.Create(NativeKind.KindFiftyEight, System.IntPtr.Zero)) { ApplyArgs(args); }
}
internal sealed partial class KindFiftySixHandle : TypedNativeHandle<KindFiftySixHandle.KindFiftySixArgs> {
    public KindFiftySixHandle(KindFiftySixHandle.KindFiftySixArgs args) : base(NativeMethods.Create(NativeKind.KindFiftySix, System.IntPtr.Zero)) { ApplyArgs(args); }
}
internal sealed partial class KindFiftyHandle : TypedNativeHandle<KindFiftyHandle.KindFiftyArgs> {
    public KindFiftyHandle(KindFiftyHandle.KindFiftyArgs args) : base(NativeMethods.Create(NativeKind.KindFifty, System.IntPtr.Zero)) { ApplyArgs(args); }
}
internal sealed partial class KindFiftyFiveHandle : TypedNativeHandle<KindFiftyFiveHandle.KindFiftyFiveArgs> {
    /// <summary>
    /// Only the NativeKind value and the Args type set each class apart from the others here.
    /// </summary>
    public KindFiftyFiveHandle(KindFiftyFiveHandle.KindFiftyFiveArgs args) : base(NativeMethods.Create(NativeKind.KindFiftyFive, System.IntPtr.Zero)) { ApplyArgs(args); }
}
internal sealed partial class KindFiftyFourHandle : TypedNativeHandle<KindFiftyFourHandle.KindFiftyFourArgs> {
    public KindFiftyFourHandle(KindFiftyFourHandle.KindFiftyFourArgs args) : base(NativeMethods.Create(NativeKind.KindFiftyFour, System.IntPtr.Zero)) { ApplyArgs(args); }
}
internal sealed partial class KindFortyEightHandle : TypedNativeHandle<KindFortyEightHandle.KindFortyEightArgs> {
    public KindFortyEightHandle(KindFortyEightHandle.KindFortyEightArgs args) : base(NativeMethods.Create(NativeKind.KindFortyEight, System.IntPtr.Zero)) { ApplyArgs(args); }
}
internal sealed partial class KindFiftySevenHandle : TypedNativeHandle<KindFiftySevenHandle.KindFiftySevenArgs> {
    public KindFiftySevenHandle(KindFiftySevenHandle.KindFiftySevenArgs args) : base(NativeMethods.Create(NativeKind.KindFiftySeven, System.IntPtr.Zero)) { ApplyArgs(args); }
}
internal sealed partial class KindFiftyTwoHandle : TypedNativeHandle<KindFiftyTwoHandle.KindFiftyTwoArgs> {
    public KindFiftyTwoHandle(KindFiftyTwoHandle.KindFiftyTwoArgs args) : base(NativeMethods.Create(NativeKind.KindFiftyTwo, System.IntPtr.Zero)) { ApplyArgs(args); }
}
internal sealed partial class KindFortyNineHandle : TypedNativeHandle<KindFortyNineHandle.KindFortyNineArgs> {
    /// <summary>
    /// A new class of this shape needs a NativeKind value matching its own Args type.
    /// </summary>
    public KindFortyNineHandle(KindFortyNineHandle.KindFortyNineArgs args) : base(NativeMethods.Create(NativeKind.KindFortyNine, System.IntPtr.Zero)) { ApplyArgs(args); }
}
