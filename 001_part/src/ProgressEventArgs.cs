using System;


/// <summary>
/// Provides data for a progress event.
/// </summary>
internal sealed class ProgressEventArgs : EventArgs
{
	private string Action;
	private long CurrentProgress;
	private long TotalProgress;
	/// <summary>
	/// Starts as true, so the operation continues unless a handler calls SetEnabled(false).
	/// </summary>
	private bool continueOperation = true;

	/// <summary>
	/// Creates a new <see cref="ProgressEventArgs" /> instance.
	/// </summary>
	public ProgressEventArgs(string action, long currentProgress, long totalProgress)
	{
		this.Action = action;
		this.CurrentProgress = currentProgress;
		this.TotalProgress = totalProgress;
	}

	/// <summary>
	/// Returns the current action being performed.
	/// </summary>
	public string GetTitle()
	{
		return this.Action;
	}

	/// <summary>
	/// Returns whether or not to continue the operation.
	/// </summary>
	public bool IsEnabled()
	{
		return this.continueOperation;
	}

	/// <summary>
	/// Sets whether or not to continue the operation.
	/// </summary>
	public void SetEnabled(bool value)
	{
		this.continueOperation = value;
	}

	/// <summary>
	/// Returns the percentage of completion made, out of 100.
	/// </summary>
	public float GetPercent()
	{
		// A total of zero or less returns 0 instead of dividing. Current is not clamped, so 250 of
		// 200 gives 125, and 25 of 200 gives 12.5.
		return TotalProgress > 0 ? CurrentProgress / (float)TotalProgress * 100f : 0f;
	}

	/// <summary>
	/// Returns the current progress made.
	/// </summary>
	public long GetCurrent()
	{
		return CurrentProgress;
	}

	/// <summary>
	/// Returns the total progress to be made.
	/// </summary>
	public long GetTotal()
	{
		return TotalProgress;
	}
}
