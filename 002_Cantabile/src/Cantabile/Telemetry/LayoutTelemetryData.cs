namespace Cantabile.Telemetry
{
    /// <summary>
    /// Summary telemetry data for a layout
    /// </summary>
    public struct LayoutTelemetryData
    {
        public ulong SamplesTotalExecuted;          // Total number of samples taken during messge execution (or would have been taken if you're sampling)
        public ulong SamplesTotalGuard;             // Total of samples taken to calculate thread usage
        public ulong SamplesTotalCpu;               // Total samples taken including processing dead time
        public ulong SamplesProcessingAudio;          // For each buffer, number of samples taken while processing audio
        public ulong SamplesInvalid;                // Samples taken during message processing while waiting for hw input or interference by audio/gui threads

        /// <summary>
        /// Calculates CPU percentage - proportional to % the sample is of the buffer duration.
        /// </summary>
        /// <returns></returns>
        public double GetCpuPercentage()
        {
            // Divides by the sum of the CPU and guard totals; when both are zero this is a
            // floating-point division by zero, giving NaN (zero over zero) rather than an
            // exception.
            return (SamplesProcessingAudio + SamplesInvalid) * 100.0 / (SamplesTotalCpu + SamplesTotalGuard);
        }

        /// <summary>
        /// Calculate thread usage - percentage of time the thread thinks it's working
        /// </summary>
        /// <returns></returns>
        public double GetThreadPercentage()
        {
            // Unsigned subtraction happens before the cast to double, so if SamplesTotalExecuted
            // exceeds guard plus CPU the value wraps to a huge number instead of going negative.
            return (SamplesTotalGuard + SamplesTotalCpu - SamplesTotalExecuted) * 100.0 / (SamplesTotalCpu + SamplesTotalGuard);
        }




        /// <summary>
        /// Returns the delta between two instances
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns></returns>
        public static LayoutTelemetryData Delta(LayoutTelemetryData o1, LayoutTelemetryData o2)
        {
            // o2 must be the later snapshot; each field is unsigned, so any counter that went down
            // between o1 and o2 wraps around (example: 5 - 7 gives 2^64 - 2).
            return new LayoutTelemetryData()
            {
                SamplesTotalExecuted = o2.SamplesTotalExecuted - o1.SamplesTotalExecuted,
                SamplesTotalCpu = o2.SamplesTotalCpu - o1.SamplesTotalCpu,
                SamplesTotalGuard = o2.SamplesTotalGuard - o1.SamplesTotalGuard,
                SamplesProcessingAudio = o2.SamplesProcessingAudio - o1.SamplesProcessingAudio,
                SamplesInvalid = o2.SamplesInvalid - o1.SamplesInvalid,
            };
        }

        /// <summary>
        /// Fixed layout of five 8-byte values, 40 bytes in all; Read must use the same field order.
        /// </summary>
        public void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(SamplesTotalExecuted);
            bw.Write(SamplesTotalGuard);
            bw.Write(SamplesTotalCpu);
            bw.Write(SamplesProcessingAudio);
            bw.Write(SamplesInvalid);
        }

        /// <summary>
        /// version is not consulted; every version reads the same five fields.
        /// </summary>
        public void Read(System.IO.BinaryReader br, int version)
        {
            SamplesTotalExecuted = br.ReadUInt64();
            SamplesTotalGuard = br.ReadUInt64();
            SamplesTotalCpu = br.ReadUInt64();
            SamplesProcessingAudio = br.ReadUInt64();
            SamplesInvalid = br.ReadUInt64();
        }
    }
}
