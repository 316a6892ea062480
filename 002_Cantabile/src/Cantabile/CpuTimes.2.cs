/*
 * Holds system and process CPU time counters, turns two snapshots into an interval with Delta,
 * derives load percentages from that interval, and writes or reads the five counters as UInt64
 * values in a fixed order.
 */
using System.IO;

namespace Cantabile
{
	public struct CpuTimes
	{
		public ulong IdleTime;
		public ulong KernelTime;
		public ulong UserTime;
		public ulong ProcessKernelTime;
		public ulong ProcessUserTime;

		// Percentage of total system time spent in this process
		public double ProcessLoad()
		{
			// With a zero total the division is done in double, so it yields NaN or infinity
			// rather than throwing.
			return (ProcessKernelTime + ProcessUserTime) * 100d / (UserTime + KernelTime);
		}

		// Percentage of total system time that was not idle
		public double SystemLoad()
		{
			return (KernelTime + UserTime - IdleTime) * 100d / (UserTime + KernelTime);
		}

		/// <summary>
		/// Pass the earlier snapshot as from, because a counter that went down would wrap around
		/// under unsigned subtraction.
		/// </summary>
		public static CpuTimes Delta(CpuTimes from, CpuTimes to)
		{
			return new CpuTimes()
			{
				ProcessKernelTime = to.ProcessKernelTime - from.ProcessKernelTime,
				ProcessUserTime = to.ProcessUserTime - from.ProcessUserTime,
				IdleTime = to.IdleTime - from.IdleTime,
				KernelTime = to.KernelTime - from.KernelTime,
				UserTime = to.UserTime - from.UserTime,
			};
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(IdleTime);
			writer.Write(KernelTime);
			writer.Write(UserTime);
			writer.Write(ProcessKernelTime);
			writer.Write(ProcessUserTime);
		}

		/// <summary>
		/// Fields must be read in the same order that Write emits them.
		/// </summary>
		public void Read(BinaryReader reader, int version)
		{
			IdleTime = reader.ReadUInt64();
			KernelTime = reader.ReadUInt64();
			UserTime = reader.ReadUInt64();
			ProcessKernelTime = reader.ReadUInt64();
			ProcessUserTime = reader.ReadUInt64();
		}
	}
}
