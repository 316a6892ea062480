/*
 * Logs trace failures to the diagnostic log, echoes them to the other trace listeners, and drops
 * plain writes.
 */
using System.Diagnostics;

public sealed class DebugTraceListener : TraceListener
{
	public DebugTraceListener()
	{
	}

	public override void Fail(string message, string detailMessage)
	{
		DiagnosticLog.AddInternal(message, detailMessage);
		Trace.WriteLine(StringDecoder.GetString(1410044531) + message + StringDecoder.GetString(1410044549) + detailMessage);

		// Halts only when a debugger is attached.
		if (Debugger.IsAttached)
			Debugger.Break();
	}

	public override void Write(string message)
	{
	}

	public override void WriteLine(string message)
	{
	}
}
