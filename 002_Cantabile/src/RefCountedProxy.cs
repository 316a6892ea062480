/*
 * Forwards to a swappable inner IAudioBuffer with a start count: the first Start starts it, the
 * matching last Stop stops it, and a swap while active stops the old buffer and starts the new
 * one.
 */
using System;

internal sealed class RefCountedProxy : IAudioBuffer
{
	private IAudioBuffer inner;
	private int isActive;

	// Get the inner buffer
	public IAudioBuffer GetInner()
	{
		return inner;
	}

	// Set the inner buffer
	public void SetInner(IAudioBuffer buffer)
	{
		if (inner == buffer)
			return;

		if (isActive != 0)
		{
			inner?.Stop();
		}

		inner = buffer;

		if (isActive != 0)
		{
			inner?.Start();
		}
	}

	public void Start()
	{
		isActive++;
		if (isActive == 1)
		{
			inner?.Start();
		}
	}

	public void Stop()
	{
		isActive--;
		if (isActive == 0)
		{
			inner?.Stop();
		}
	}

	// Get the samples
	public float[] GetSamples()
	{
		return inner?.GetSamples() ?? Array.Empty<float>();
	}
}
