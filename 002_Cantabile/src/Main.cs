/*
 * Hosts an audio engine from a console loop, opening a shared-mode WASAPI device for both input
 * and output and routing two physical channels each way plus loopback paths. Construction starts
 * the engine, sets the routes and then turns loopback on for the physical source input and the
 * loopback source output. Key presses arrive through OnKeyPressed: G writes a dump of the engine
 * graph to a text file, and other keys go to KeyPressed subscribers. Plugin and engine callbacks
 * hand work to the loop through Post. Restart stops the engine, runs the loop, then resumes the
 * engine.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.GuiKit;
using Topten.JsonKit;

internal sealed class WasapiLoopbackRecorder : ConsoleLoop, IDisposable, PerformanceSession.IAudioDeviceHandle, NativeHost.INativeListener, Clock.IEngineListener
{
	PerformanceSession _AudioEngine;

	/// <summary>
	/// CallerFilePath fills in the caller's source file path, which the base loop receives and
	/// GetFilePath later supplies for the graph dump.
	/// </summary>
	public WasapiLoopbackRecorder([CallerFilePath] string pathThisFile = null) : base(pathThisFile)
	{
		// Create audio engine
		_AudioEngine = new PerformanceSession(new SessionOptions { DeviceHandle = this });

		// Start with the first shared mode WASAPI output device
		var driver = AudioDevice.GetInstalledDevices().First(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut && d.GetName().Contains("WASAPI Shared Mode"));
		if (driver == null)
			throw new InvalidOperationException("No suitable ASIO driver found");

		// Select it
		_AudioEngine.SelectInputDevice(driver);
		// The same device serves as input and output, and only the output is opened with
		// SharedMode set.
		_AudioEngine.SelectOutputDevice(driver, new AudioSettings { SharedMode = true });

		_AudioEngine.StartAudioEngine();

		// Create a dummy routing for input and output
		_AudioEngine.SetRouting(true, PerformanceSession.PhysicalAudioSource, PerformanceSession.ChannelLeft, 0);
		_AudioEngine.SetRouting(true, PerformanceSession.PhysicalAudioSource, PerformanceSession.ChannelRight, 1);
		_AudioEngine.SetRouting(false, PerformanceSession.PhysicalAudioSink, PerformanceSession.ChannelLeft, 0);
		_AudioEngine.SetRouting(false, PerformanceSession.PhysicalAudioSink, PerformanceSession.ChannelRight, 1);

		// Create the loopback routing
		_AudioEngine.SetLoopbackRouting(true, PerformanceSession.LoopbackSource, PerformanceSession.LoopbackSourceChannels, 65535);
		_AudioEngine.SetLoopbackRouting(false, PerformanceSession.LoopbackSink, PerformanceSession.LoopbackSinkChannels, 65535);

		// Enable loopback
		_AudioEngine.GetInputs().FirstOrDefault(x => x.GetName() == PerformanceSession.PhysicalAudioSource).EnableLoopback = true;
		_AudioEngine.GetOutputs().FirstOrDefault(x => x.GetName() == PerformanceSession.LoopbackSource).EnableLoopback = true;
	}

	public PerformanceSession GetEngine()
	{
		return _AudioEngine;
	}

	public void Dispose()
	{
		_AudioEngine?.Dispose();
	}

	public void Restart()
	{
		_AudioEngine.StopAudioEngine();
		// The engine stays stopped while Run executes and resumes only after Run returns.
		Run();
		_AudioEngine.ResumeAudioEngine();
	}

	protected override void OnKeyPressed(ConsoleKeyInfo key)
	{
		if (key.Key == ConsoleKey.G && _AudioEngine.GetGraph() != null)
		{
			string text = _AudioEngine.GetGraph().Dump();
			// ChangeExtension swaps only the extension, so a path ending Main.cs gives Main.txt
			// beside it.
			string path = Path.ChangeExtension(GetFilePath(), ".txt");
			File.WriteAllText(path, text);
			AppLogger.Log("Saved " + path);
			Clock.ShowFile(path);
			// Returning here keeps G from also reaching KeyPressed subscribers.
			return;
		}

		KeyPressed?.Invoke(key);
	}

	IntPtr PerformanceSession.IAudioDeviceHandle.GetPluginWindowHandle()
	{
		return IntPtr.Zero;
	}

	void NativeHost.INativeListener.PluginLoaded()
	{
		Post(_AudioEngine.PluginHostDidInitializePlugin);
	}

	void NativeHost.INativeListener.PluginChooserCancelled()
	{
		Tick(false);
	}

	void Clock.IEngineListener.AddPluginFallback()
	{
		Post(_AudioEngine.ApplyPluginFallback);
	}

	void Clock.IEngineListener.RemovePluginFallback()
	{
		AppLogger.Log("RemovePluginFallback() called");
	}
}
