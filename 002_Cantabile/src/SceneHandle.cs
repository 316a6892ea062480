internal sealed partial class SceneHandle : aeh<SceneHandle.aeb>
{
    /// <summary>
    /// Unlike its sibling handles, this one derives from aeh directly rather than NativeHandle, and
    /// it uses code 52 with a zero pointer.
    /// </summary>
    public SceneHandle(SceneHandle.aeb state) : base(dje_zL9FRPW3W9NNMHEL42EPHKCXUNWTQ_ejd.dje_zCW44H22E_ejd((dje_zQNA8ZVN5JNS9YDVW37LGCE9YWG9Q_ejd)52, System.IntPtr.Zero)) { mye(state); }
}
