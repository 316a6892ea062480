/*
 * Wraps a native sink that keeps an optional target handle, a nested start count and a scale
 * factor, and exposes the native sample data as a cached, scaled float array.
 */
using System;

internal sealed class MainSink : RegisteredListItem, IIndexedHandle, IAudioBuffer
{
	IIndexedHandle? _target;
	int _startCount;
	uint _revision;
	float _scale = 1f;
	float[] _samples = Array.Empty<float>();

	public MainSink() : base(NativeInterop.Interop_Construct(NativeFunction.MainSink, IntPtr.Zero))
	{
	}

	public IIndexedHandle? GetTarget()
	{
		return _target;
	}

	public void SetTarget(IIndexedHandle? target)
	{
		InvokeNative(1, (_target = target).ToNativeHandle());
	}

	public void Start()
	{
		// Calls nest: the native run flag turns on at the first Start and off when Stop returns
		// the count to zero.
		_startCount++;
		if (_startCount == 1)
			InvokeNative(2, true);
	}

	public void Stop()
	{
		_startCount--;
		if (_startCount == 0)
			InvokeNative(2, false);
	}

	public float GetScale()
	{
		return _scale;
	}

	public void SetScale(float scale)
	{
		_scale = scale;
	}

	public float[] GetSamples()
	{
		// The cached array is returned as is unless the host reports a new revision.
		if (!NativeHost.Current.TryGetRevision(ref _revision))
			return _samples;

		int count = (int)InvokeNative(3);
		if (_samples.Length != count)
		{
			// The array is reallocated only when the native count changes.
			_samples = count == 0 ? Array.Empty<float>() : new float[count];
		}

		for (int i = 0; i < count; i++)
		{
			_samples[i] = GetFloatValue(4, i) * GetScale();
		}
		return _samples;
	}

	nint IIndexedHandle.GetHandle2()
	{
		return InvokeNative(0);
	}

	int IIndexedHandle.GetIndex()
	{
		// The index comes from the target, or is 0 when none is set.
		return GetTarget()?.GetIndex() ?? 0;
	}
}
