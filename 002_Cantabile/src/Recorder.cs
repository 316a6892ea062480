/*
 * Wraps a native recorder object. Each public setter sends its value to native code through a
 * numbered InvokeNative call and then mirrors it in a managed field. Native code reports progress
 * through OnNotify: a file start creates a Recorder2 and raises started, a file completion raises
 * that file's completed event and then stopped before clearing it, and capture start or stop sets
 * the capturing flag. The ObservableList hooks set in the constructor forward track list changes
 * to native code. Event handlers are added and removed with lock-free compare-and-swap loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Threading;
using System.Security.Cryptography;

internal sealed partial class Recorder : RegisteredListItem
{
	public Recorder() : base(NativeInterop.Interop_Construct(NativeFunction.Recorder, 0))
	{
		// The callback is stored in a field before it is handed to native code, so it stays
		// reachable for as long as this recorder does.
		_notifyCallback = new NativeIndexCallback(OnNotify);
		InvokeNative(0, _notifyCallback);
		// These hooks push each later add, remove or move to native code one change at a time.
		_tracks.onItemAdded = OnTrackAdded;
		_tracks.onItemRemoved = OnTrackRemoved;
		_tracks.onItemMoved = OnTrackMoved;
	}
	
	private NativeIndexCallback _notifyCallback;

	private enum Notification
	{
		FileStarted = 0,
		FileCompleted = 1,
		CaptureStarted = 2,
		CaptureStopped = 3,
	}

	private void OnNotify(int target, nint param)
	{
		switch ((Notification)target)
		{
			case Notification.FileStarted:
			{
				// A new file clears the capturing flag, which raises changed if the flag was set.
				SetCapturing(false);
				_currentFile = new Recorder2(param);
				_started?.Invoke(_currentFile);
				break;
			}

			case Notification.FileCompleted:
			{
				// Relies on an earlier FileStarted notice having set _currentFile.
				_currentFile.RaiseCompleted();
				_stopped?.Invoke(_currentFile);
				_currentFile = null;
				break;
			}

			case Notification.CaptureStarted:
			{
				SetCapturing(true);
				break;
			}

			case Notification.CaptureStopped:
			{
				SetCapturing(false);
				break;
			}

			// Unknown notification codes are ignored.
			default:
			{
				break;
			}
		}
	}

	private void SetCapturing(bool isPlaying)
	{
		// Changed fires only on a real transition, so two CaptureStarted notices in a row raise it
		// once.
		if (IsCapturing() != isPlaying)
		{
			SetIsCapturing(isPlaying);
			_changed?.Invoke();
		}
	}

	private Recorder2 _currentFile;

	private System.Action<Recorder2> _started;

	public void AddStartedHandler(System.Action<Recorder2> receiver)
	{
		System.Action<Recorder2> snapshot;
		System.Action<Recorder2> updated;
		// The loop retries whenever another thread replaced _started between the read and the
		// swap, so concurrent adds don't lose a handler. Delegate.Combine builds a new delegate
		// and leaves the snapshot unchanged.
		do
		{
			snapshot = _started;
			updated = (System.Action<Recorder2>)System.Delegate.Combine(snapshot, receiver);
		}
		while (System.Threading.Interlocked.CompareExchange(ref _started, updated, snapshot) != snapshot);
	}

	public void RemoveStartedHandler(System.Action<Recorder2> receiver)
	{
		System.Action<Recorder2> snapshot;
		System.Action<Recorder2> updated;
		do
		{
			snapshot = _started;
			// Delegate.Remove drops the last occurrence of receiver, and removing a handler that
			// isn't present leaves the list as it was.
			updated = (System.Action<Recorder2>)System.Delegate.Remove(snapshot, receiver);
		}
		while (System.Threading.Interlocked.CompareExchange(ref _started, updated, snapshot) != snapshot);
	}

	private System.Action<Recorder2> _stopped;

	public void AddStoppedHandler(System.Action<Recorder2> receiver)
	{
		// The stopped and changed handlers use the same compare-and-swap pattern as started.
		System.Action<Recorder2> snapshot;
		System.Action<Recorder2> updated;
		do
		{
			snapshot = _stopped;
			updated = (System.Action<Recorder2>)System.Delegate.Combine(snapshot, receiver);
		}
		while (System.Threading.Interlocked.CompareExchange(ref _stopped, updated, snapshot) != snapshot);
	}

	public void RemoveStoppedHandler(System.Action<Recorder2> receiver)
	{
		System.Action<Recorder2> snapshot;
		System.Action<Recorder2> updated;
		do
		{
			snapshot = _stopped;
			updated = (System.Action<Recorder2>)System.Delegate.Remove(snapshot, receiver);
		}
		while (System.Threading.Interlocked.CompareExchange(ref _stopped, updated, snapshot) != snapshot);
	}

	private System.Action _changed;

	public void AddChangedHandler(System.Action receiver)
	{
		System.Action snapshot;
		System.Action updated;
		do
		{
			snapshot = _changed;
			updated = (System.Action)System.Delegate.Combine(snapshot, receiver);
		}
		while (System.Threading.Interlocked.CompareExchange(ref _changed, updated, snapshot) != snapshot);
	}

	public void RemoveChangedHandler(System.Action receiver)
	{
		System.Action snapshot;
		System.Action updated;
		do
		{
			snapshot = _changed;
			updated = (System.Action)System.Delegate.Remove(snapshot, receiver);
		}
		while (System.Threading.Interlocked.CompareExchange(ref _changed, updated, snapshot) != snapshot);
	}

	private bool _isCapturing;

	public bool IsCapturing()
	{
		return _isCapturing;
	}

	private void SetIsCapturing(bool value)
	{
		_isCapturing = value;
	}

	internal void Reset()
	{
		InvokeNative(12);
	}

	private Topten.GuiKit.ObservableList<MidiBindingFilter> _tracks = new Topten.GuiKit.ObservableList<MidiBindingFilter>();

	public Topten.GuiKit.ObservableList<MidiBindingFilter> GetTracks()
	{
		return _tracks;
	}

	private TransportController _inputDevice;

	public TransportController GetInputDevice()
	{
		return _inputDevice;
	}

	public void SetInputDevice(TransportController value)
	{
		InvokeNative(1, HandleExtensions2.GetNativeHandle(value));
		_inputDevice = value;
	}

	private string _filePath;

	public string GetFilePath()
	{
		return _filePath;
	}

	public void SetFilePath(string value)
	{
		// Native code receives the value before the field changes, so if InvokeNative throws, the
		// managed copy keeps its old value.
		InvokeNative(2, value);
		_filePath = value;
	}

	private Cantabile.Core.SampleType _sampleType = Cantabile.Core.SampleType.Int16LSB;

	public Cantabile.Core.SampleType GetSampleType()
	{
		return _sampleType;
	}

	public void SetSampleType(Cantabile.Core.SampleType value)
	{
		InvokeNative(3, (int)value);
		_sampleType = value;
	}

	private float _silenceThreshold = 0.01f;

	public float GetSilenceThreshold()
	{
		return _silenceThreshold;
	}

	public void SetSilenceThreshold(float value)
	{
		InvokeNative(4, value);
		_silenceThreshold = value;
	}

	private Cantabile.Core.WaveWriterFormat _fileFormat;

	public Cantabile.Core.WaveWriterFormat GetFileFormat()
	{
		return _fileFormat;
	}

	public void SetFileFormat(Cantabile.Core.WaveWriterFormat value)
	{
		InvokeNative(5, (int)value);
		_fileFormat = value;
	}

	private Cantabile.Core.MidiRecorderTimeFormat _timeFormat = Cantabile.Core.MidiRecorderTimeFormat.RealtimeCompatible;

	public Cantabile.Core.MidiRecorderTimeFormat GetTimeFormat()
	{
		return _timeFormat;
	}

	public void SetTimeFormat(Cantabile.Core.MidiRecorderTimeFormat value)
	{
		InvokeNative(6, (int)value);
		_timeFormat = value;
	}

	private double _flushInterval = 5;

	public double GetFlushInterval()
	{
		return _flushInterval;
	}

	public void SetFlushInterval(double value)
	{
		// The interval is held in seconds but sent as whole milliseconds: 5 becomes 5000 and 2.5
		// becomes 2500, and any fraction of a millisecond is truncated.
		InvokeNative(7, (int)(value * 1000));
		_flushInterval = value;
	}

	private bool _isArmed;

	public bool GetIsArmed()
	{
		return _isArmed;
	}

	public void SetIsArmed(bool value)
	{
		InvokeNative(8, value);
		_isArmed = value;
	}

	public bool IsWriting()
	{
		// This value is asked of native code on each call rather than kept in a field.
		return InvokeNative(11) != 0;
	}

	public void Start()
	{
		InvokeNative(9);
	}

	public void Stop()
	{
		InvokeNative(10);
	}

	private void OnTrackAdded(int idx, MidiBindingFilter item)
	{
		// An added track gets this recorder as its owner, and its handle is passed with its list
		// index to SetPointerValue.
		item.SetOwner(this);
		SetPointerValue(idx, item.GetHandle3());
	}

	private void OnTrackRemoved(int idx, MidiBindingFilter item)
	{
		// A removed track loses its owner, and its handle and former index go to SetPointerRef.
		item.SetOwner(null);
		SetPointerRef(idx, item.GetHandle3());
	}

	private void OnTrackMoved(int from, int to)
	{
		SetIntValue(from, to);
	}
}
