/// <summary>
/// Pairs a long id with a name; both public fields are mutable.
/// </summary>
public struct IdNamePair
{
    public long Id;
    public string Name;

    public IdNamePair(long id, string name)
    {
        Id = id;
        Name = name;
    }
}
