internal sealed partial class ClockHandle : NativeHandle<ClockHandle.chp>
{
    /// <summary>
    /// The factory call with code 49 and a zero pointer creates the handle before mye gets the
    /// state.
    /// </summary>
    public ClockHandle(ClockHandle.chp state) : base(dje_zL9FRPW3W9NNMHEL42EPHKCXUNWTQ_ejd.dje_zCW44H22E_ejd((dje_zQNA8ZVN5JNS9YDVW37LGCE9YWG9Q_ejd)49, System.IntPtr.Zero)) { mye(state); }
}
