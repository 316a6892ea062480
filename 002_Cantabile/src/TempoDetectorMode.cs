/// <summary>
/// How TempoDetector works out the tempo from tapped beats: smoothed once a few beats are in
/// (Dynamic), averaged over the last beats held (MovingAverage), or over every beat since the
/// first (OverallAverage).
/// </summary>
public enum TempoDetectorMode
{
    Dynamic,
    MovingAverage,
    OverallAverage,
}
