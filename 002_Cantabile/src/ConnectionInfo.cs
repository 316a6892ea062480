/// <summary>
/// Plain holder for a connection's source, its target and their two indices. Each getter returns
/// what its setter last stored, with no checks, so the indices keep whatever values callers give
/// them.
/// </summary>
internal sealed class ConnectionInfo
{
    PathLink _source;
    OptionKind _target;
    int _sourceIndex;
    int _targetIndex;

    public PathLink GetSource()
    {
        return _source;
    }

    public void SetSource(PathLink value)
    {
        _source = value;
    }

    public OptionKind GetTarget()
    {
        return _target;
    }

    public void SetTarget(OptionKind value)
    {
        _target = value;
    }

    public int GetSourceIndex()
    {
        return _sourceIndex;
    }

    public void SetSourceIndex(int value)
    {
        _sourceIndex = value;
    }

    public int GetTargetIndex()
    {
        return _targetIndex;
    }

    public void SetTargetIndex(int value)
    {
        _targetIndex = value;
    }
}
