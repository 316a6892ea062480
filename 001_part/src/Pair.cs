/// <summary>
/// Holds two Element references, First and Second, with no behavior.
/// </summary>
internal sealed class Pair {
    public Element Second;
    public Element First;
}
