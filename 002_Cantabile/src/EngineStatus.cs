using System.Collections.Generic;

/// <summary>
/// What RecordingGate.Evaluate finds: whether the engine has settled, the reasons it has not yet,
/// the quiet cycles counted against those required, and the engine position it was judged at.
/// </summary>
sealed class EngineStatus
{
    public bool Settled;
    public List<string> Pending;
    public int Cycles;
    public long QuietCycles;
    public bool EngineStarted;
    public long SampleIndex;
    public int BufferSize;
    public int PlanGenerationRequested;
    public int PlanGenerationActive;
    public bool UiActive;
    public long UiIdleCount;
}
