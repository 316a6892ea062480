/*
 * Represents one saved state of a rack, owned by a RackDocument and reached through GetOwner, with
 * a shared id and a separate unlinked id. The state's values are kept in each bindable source
 * bundle's sequence, keyed by these ids. Capture writes live values there, Detach rebuilds the
 * unlinked copy, and Activate detaches, has the owner apply values, and makes this state current.
 * Only SetColor and Update push changes to the owner through Notify; the other setters do not.
 */
using Cantabile;
using Cantabile.Racks;
using Topten.JsonKit;

public sealed class RackState
{
    public RackState()
    {
    }

    public RackState(long id, string name, int programNumber)
    {
        m_Id = id;
        // Zero means no unlinked id has been allocated yet; Detach and Capture both test for it.
        m_IdNonLinked = 0;
        m_Name = name;
        m_ProgramNumber = programNumber;
    }

    RackDocument m_owner;

    public RackDocument GetOwner() => m_owner;

    internal void SetOwner(RackDocument owner)
    {
        m_owner = owner;
    }

    void Notify()
    {
        // Skipped while the state has no owner, as after construction before SetOwner is called.
        if (GetOwner() != null)
        {
            GetOwner().RefreshState(this);
        }
    }

    [Json("id")]
    long m_Id;
    public long GetId() => m_Id;
    internal void SetId(long id) => m_Id = id;

    [Json("idNonLinked")]
    long m_IdNonLinked;
    public long GetIdNonLinked() => m_IdNonLinked;
    internal void SetIdNonLinked(long idNonLinked) => m_IdNonLinked = idNonLinked;

    [Json("name")]
    string m_Name;
    public string GetName() => m_Name;
    internal void SetName(string name) => m_Name = name;

    [Json("locked")]
    bool m_Locked;
    public bool IsLocked() => m_Locked;
    internal void SetLocked(bool locked) => m_Locked = locked;

    [Json("resetOnLoad")]
    bool m_ResetOnLoad;
    public bool IsResetOnLoad() => m_ResetOnLoad;
    internal void SetResetOnLoad(bool resetOnLoad) => m_ResetOnLoad = resetOnLoad;

    [Json("bankedProgramNumber")]
    int m_ProgramNumber;
    public int GetBankedProgramNumber() => m_ProgramNumber;
    public void SetBankedProgramNumber(int programNumber) => m_ProgramNumber = programNumber;

    [Json("color")]
    BasicColor m_Color;
    public BasicColor GetColor() => m_Color;

    public void SetColor(BasicColor color)
    {
        m_Color = color;
        Notify();
    }

    /// <summary>
    /// Has no getter, so the deprecated programNumber key is only read on load; its value is
    /// normalized by ProgramNumbers and stored as the banked program number.
    /// </summary>
    [Json("programNumber", Deprecated = true)]
    int OldProgramNumber { set { m_ProgramNumber = ProgramNumbers.NormalizeProgram(value); } }


    public void Update(string name, int programNumber, bool resetOnLoad, BasicColor color)
    {
        m_Name = name;
        m_ProgramNumber = programNumber;
        m_ResetOnLoad = resetOnLoad;
        m_Color = color;
        Notify();
    }

    public bool IsReferenced()
    {
        // A count above one means another state shares this id; a count of exactly one is only
        // this state.
        return GetOwner().CountStatesWithId(m_Id) > 1;
    }

    /// <summary>
    /// Drops this state's own unlinked values in every bundle first. If the id is shared, the
    /// shared values are then copied to this state's own unlinked id, which is allocated once and
    /// reused on later calls.
    /// </summary>
    internal void Detach()
    {
        EnumerableExtensions2.ForEachItem<ISourceBundle>(GetOwner().EnumerateBindables(), (bundle) =>
        {
            bundle.GetSequence().Remove(m_IdNonLinked);
        });
        if (IsReferenced())
        {
            if (m_IdNonLinked == 0)
            {
                m_IdNonLinked = GetOwner().AllocateStateId();
            }
            // Runs after the removal pass above, so each bundle gets a fresh copy of the shared
            // values under the unlinked id.
            EnumerableExtensions2.ForEachItem<ISourceBundle>(GetOwner().EnumerateBindables(), MapNonLinkedId);
        }
    }

    public void Activate()
    {
        // Detaching comes first, so a shared state has its own unlinked copy before the owner
        // applies values and switches its current state; the modified mark is set after that
        // switch.
        Detach();

        GetOwner().ApplyStateValues(null);
        GetOwner().SetCurrentState(this);
        GetOwner().MarkModified(false, ModifySource.StateSaved);

        // The format string is decoded at run time, and the state's name is its only argument.
        AppHost.GetInstance().ShowStatus(string.Format(StringDecoder.GetString(1409934446), GetName()), LogLevel.Info);
    }

    public bool IsCurrent()
    {
        // Compares references, so a different RackState object with the same id does not count as
        // current.
        return ReferenceEquals(GetOwner().GetCurrentState(), this);
    }

    void MapNonLinkedId(ISourceBundle bundle)
    {
        bundle.GetSequence().CopyItem(m_Id, m_IdNonLinked);
    }

    /// <summary>
    /// Saves the live values of the owner's objects into this state, under its shared id and its
    /// own unlinked id.
    /// </summary>
    public void Capture()
    {
        EnumerableExtensions2.ForEachItem<ISourceBundle>(GetOwner().EnumerateBindables(), (bundle) =>
        {
            bundle.GetSequence().SaveState(m_Id);
            // Saved under the unlinked id only once Detach has allocated one; a zero id is
            // skipped.
            if (m_IdNonLinked != 0)
                bundle.GetSequence().SaveState(m_IdNonLinked);
        });
    }
}
