/// <summary>
/// Which changes mark a document modified.
/// </summary>
public enum ModifiedBehaviour
{
    Never,
    SignificantChanges,
    AnyChangeExceptViaBindings,
    AnyChange,
    Always,
}
