/*
 * Plain record of the audio engine's running state, with each field mapped to a JSON key through
 * Topten.JsonKit attributes so it can be written to or read from JSON.
 */
using Topten.JsonKit;

sealed class AudioEngineStatus
{
    [Json("started")]
    public bool AudioEngineStarted;

    [Json("driver")]
    public string AudioDriverName;

    [Json("startError")]
    public string AudioEngineError;

    [Json("sampleRate")]
    public int SampleRate;

    [Json("bufferSize")]
    public int BufferSize;

    [Json("sampleIndex")]
    public long SampleIndex;

    [Json("planGenerationRequested")]
    public int PlanGenerationRequested;

    [Json("planGenerationActive")]
    public int PlanGenerationActive;
}
