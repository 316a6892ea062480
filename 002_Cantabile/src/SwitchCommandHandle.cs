internal sealed partial class SwitchCommandHandle : NativeHandle<SwitchCommandHandle.dek>
{
    /// <summary>
    /// Kind code 54 with a zero pointer creates the base handle, then mye takes the state.
    /// </summary>
    public SwitchCommandHandle(SwitchCommandHandle.dek state) : base(dje_zL9FRPW3W9NNMHEL42EPHKCXUNWTQ_ejd.dje_zCW44H22E_ejd((dje_zQNA8ZVN5JNS9YDVW37LGCE9YWG9Q_ejd)54, System.IntPtr.Zero)) { mye(state); }

    /// <summary>
    /// Each of the seven listed modes selects its own numeric key for nx.imb. That result is passed
    /// to cfv.acgs with a null second argument, and the returned string becomes the label. Any
    /// other value, including an undefined cast, falls through to the default key.
    /// </summary>
    public static string SwitchModeLabel(Cantabile.Core.SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case Cantabile.Core.SwitchToCommandMode.IfTrue:
                return cfv.acgs(nx.imb(2094819504), null);
            case Cantabile.Core.SwitchToCommandMode.IfFalse:
                return cfv.acgs(nx.imb(2094819522), null);
            case Cantabile.Core.SwitchToCommandMode.OnTrueEdge:
                return cfv.acgs(nx.imb(2094819539), null);
            case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:
                return cfv.acgs(nx.imb(2094819552), null);
            case Cantabile.Core.SwitchToCommandMode.OnEdge:
                return cfv.acgs(nx.imb(2094819572), null);
            case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:
                return cfv.acgs(nx.imb(2094821151), null);
            case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:
                return cfv.acgs(nx.imb(2094821159), null);
            // This key is also the default in SwitchModeDescription, so an unlisted mode yields
            // the same text from both methods.
            default:
                return cfv.acgs(nx.imb(2094856554), null);
        }
    }

    /// <summary>
    /// Works the same way as SwitchModeLabel but uses a separate key for each mode, so label and
    /// description can differ for the same mode.
    /// </summary>
    public static string SwitchModeDescription(Cantabile.Core.SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case Cantabile.Core.SwitchToCommandMode.IfTrue:
                return cfv.acgs(nx.imb(2094821198), null);
            case Cantabile.Core.SwitchToCommandMode.IfFalse:
                return cfv.acgs(nx.imb(2094821189), null);
            case Cantabile.Core.SwitchToCommandMode.OnTrueEdge:
                return cfv.acgs(nx.imb(2094821202), null);
            case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:
                return cfv.acgs(nx.imb(2094821225), null);
            case Cantabile.Core.SwitchToCommandMode.OnEdge:
                return cfv.acgs(nx.imb(2094821222), null);
            case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:
                return cfv.acgs(nx.imb(2094821238), null);
            case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:
                return cfv.acgs(nx.imb(2094821275), null);
            default:
                return cfv.acgs(nx.imb(2094856554), null);
        }
    }
}
