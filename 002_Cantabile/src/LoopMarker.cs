// Moved out of UpdateNoticeView.cs so that it builds before the rest of that file.
using Topten.JsonKit;

/// <summary>
/// A named range with start/end positions, view positions and a loop count
/// </summary>
public sealed class LoopMarker
{
    [Json("temporary")]
    public bool Temporary;
    [Json("name")]
    private string pluginName;
    private string registryKey;
    [Json("startPosition")]
    private long measuredStart;
    /// <summary>
    /// -1 marks an end that has not been set; JSON without this key keeps -1.
    /// </summary>
    [Json("endPosition")]
    private long measuredEnd = -1;
    [Json("viewStartPosition")]
    private long viewStart;
    [Json("viewEndPosition")]
    private long viewEnd = -1;
    [Json("loopCount")]
    private int loopCount;

    /// <summary>
    /// Display name of the marker
    /// </summary>
    public string GetName() => pluginName;
    internal void SetName(string value) { pluginName = value; }

    /// <summary>
    /// Description of the marker
    /// </summary>
    public string GetDescription() => registryKey;
    public void SetDescription(string value) { registryKey = value; }

    /// <summary>
    /// Start position
    /// </summary>
    public long GetStartPosition() => measuredStart;
    internal void SetStartPosition(long value) { measuredStart = value; }

    /// <summary>
    /// End position, -1 when not set
    /// </summary>
    public long GetEndPosition() => measuredEnd;
    internal void SetEndPosition(long value) { measuredEnd = value; }

    /// <summary>
    /// View start position
    /// </summary>
    public long GetViewStartPosition() => viewStart;
    internal void SetViewStartPosition(long value) { viewStart = value; }

    /// <summary>
    /// View end position, -1 when not set
    /// </summary>
    public long GetViewEndPosition() => viewEnd;
    internal void SetViewEndPosition(long value) { viewEnd = value; }

    /// <summary>
    /// Loop count
    /// </summary>
    public int GetLoopCount() => loopCount;
    internal void SetLoopCount(int value) { loopCount = value; }
}
