/// <summary>
/// Whether a document's processing starts or stops in the current update cycle.
/// </summary>
public enum ProcessingTransition
{
    None,
    Starting,
    Stopping,
}
