/*
 * Builds a snapshot of the host transport state from the session document. Two native document
 * types are read, each from its own native structure. A document of any other type yields a
 * default snapshot, with Valid false and every number zero. The JSON attributes name the fields
 * for serialization.
 */
using Topten.JsonKit;

/// <summary>
/// Snapshot of the host's transport and timing state
/// </summary>
internal sealed class HostTimeInfo
{
    [Json("valid")]
    public bool Valid;

    [Json("tempo")]
    public double Tempo;

    [Json("playing")]
    public bool Playing;

    [Json("ppq")]
    public double Ppq;

    [Json("samplePos")]
    public double SamplePosition;

    [Json("timeSigNum")]
    public int TimeSigNumerator;

    [Json("timeSigDen")]
    public int TimeSigDenominator;

    public static HostTimeInfo FromHostContext(ISessionDocument document)
    {
        if (document is NativeSession session)
        {
            // Valid depends on Scale being positive, and that same Scale value becomes the tempo.
            // Playing is true when the bit with value 2 is set in Height.
            var info = session.GetBoundingBox();
            return new HostTimeInfo()
            {
                Valid = info.Scale > 0,
                Tempo = info.Scale,
                Playing = (info.Height & 2) != 0,
                Ppq = info.Step,
                SamplePosition = info.Minimum,
                TimeSigNumerator = info.StepCount,
                TimeSigDenominator = info.Index,
            };
        }

        if (document is NativeCanvas canvas)
        {
            // Here any non-zero Flags counts as valid, and IsActive supplies the playing state.
            var timing = canvas.GetRect();
            return new HostTimeInfo()
            {
                Valid = timing.Flags != 0,
                Tempo = timing.Tempo,
                Playing = timing.IsActive(),
                Ppq = timing.Position,
                SamplePosition = timing.SamplePosition,
                TimeSigNumerator = timing.Index,
                TimeSigDenominator = timing.Count,
            };
        }

        return new HostTimeInfo();
    }
}
