internal sealed partial class ViewHandle : NativeHandle<ViewHandle.cff>
{
    /// <summary>
    /// The base handle is built from code 50 and a zero pointer before mye gets the state.
    /// </summary>
    public ViewHandle(ViewHandle.cff state) : base(dje_zL9FRPW3W9NNMHEL42EPHKCXUNWTQ_ejd.dje_zCW44H22E_ejd((dje_zQNA8ZVN5JNS9YDVW37LGCE9YWG9Q_ejd)50, System.IntPtr.Zero)) { mye(state); }
}
