/// <summary>
/// The transport's beat position as its native side fills it (TransportController.GetBeatPosition):
/// the loop range in bars.
/// </summary>
public struct BeatInfo
{
    public BarRange LoopRange;

    public struct BarRange
    {
        public SongPosition Start;
        public int EndBar;

        /// <summary>
        /// A loop range is set when it ends after it starts.
        /// </summary>
        public bool IsValid()
        {
            return EndBar > Start.Bar;
        }
    }
}
