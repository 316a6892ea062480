/*
 * Holds cumulative CPU time counters for the system and this process, turns two samples into their
 * difference with Delta, derives load percentages from it, and writes or reads the five counters
 * in binary.
 */
namespace Cantabile
{
    public struct CpuTimes
    {
        public ulong SystemIdleTime;
        public ulong SystemKernelTime;
        public ulong SystemUserTime;
        public ulong ProcessKernelTime;
        public ulong ProcessUserTime;

        public double GetProcessLoad()
        {
            // Process time as a share of system user plus kernel time; process 10+15 over system
            // 60+40 gives 25. Zero system counters make the double division yield NaN or infinity
            // rather than throw.
            return (ProcessKernelTime + ProcessUserTime) * 100.0 / (SystemUserTime + SystemKernelTime);
        }

        public double GetSystemLoad()
        {
            // Busy time is user plus kernel minus idle; kernel 60, user 40 and idle 30 give 70.
            return (SystemKernelTime + SystemUserTime - SystemIdleTime) * 100.0 / (SystemUserTime + SystemKernelTime);
        }

        /// <summary>
        /// Each field is the to value minus the from value; in the default unchecked context a
        /// smaller to value wraps to a huge ulong.
        /// </summary>
        public static CpuTimes Delta(CpuTimes from, CpuTimes to)
        {
            return new CpuTimes
            {
                ProcessKernelTime = to.ProcessKernelTime - from.ProcessKernelTime,
                ProcessUserTime = to.ProcessUserTime - from.ProcessUserTime,
                SystemIdleTime = to.SystemIdleTime - from.SystemIdleTime,
                SystemKernelTime = to.SystemKernelTime - from.SystemKernelTime,
                SystemUserTime = to.SystemUserTime - from.SystemUserTime,
            };
        }

        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(SystemIdleTime);
            writer.Write(SystemKernelTime);
            writer.Write(SystemUserTime);
            writer.Write(ProcessKernelTime);
            writer.Write(ProcessUserTime);
        }

        public void Read(System.IO.BinaryReader reader, int version)
        {
            // Fields are read in the same order Write emits them, so the two methods must change
            // together.
            SystemIdleTime = reader.ReadUInt64();
            SystemKernelTime = reader.ReadUInt64();
            SystemUserTime = reader.ReadUInt64();
            ProcessKernelTime = reader.ReadUInt64();
            ProcessUserTime = reader.ReadUInt64();
        }
    }
}
