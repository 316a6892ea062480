/// <summary>
/// When a value condition sends its value: on every match (No), or only when the match changes,
/// with what to assume about the state before the first value.
/// </summary>
public enum EdgeSensitiveMode
{
    No,
    YesAssumeChanged,
    YesAssumeUnchanged,
    YesAssumeWasFalse,
    YesAssumeWasTrue,
}
