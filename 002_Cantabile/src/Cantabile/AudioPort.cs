/*
 * Abstract base for an audio port that stores its channel assignment groups, its own gain, flags
 * for song and master gain and the metronome, and a color, all serialized to JSON. A static
 * constructor registers a JSON factory that picks the concrete subclass from a type literal, and
 * OnJsonWriting writes that same key and literal. SetGain(float) runs the OnGainChanged hook and
 * then raises Changed. Subclasses supply building, releasing, mixing and the song/master gain
 * logic.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.JsonKit;

namespace Cantabile;

public abstract class AudioPort : IndicatorDefinition, INodeTree, IAudioDevice, IJsonWriting, IColored
{
	[JsonAttribute("channels")]
	private List<AssignmentGroup> channels = new List<AssignmentGroup>();

	[JsonAttribute("gain")]
	private float gain = 1f;

	[JsonAttribute("respondsToSongGain")]
	public bool RespondsToSongGain
	{
		get
		{
			return this.respondsToSongGain;
		}
		set
		{
			this.respondsToSongGain = value;
		}
	}

	[JsonAttribute("respondsToMasterGain")]
	public bool RespondsToMasterGain
	{
		get
		{
			return this.respondsToMasterGain;
		}
		set
		{
			this.respondsToMasterGain = value;
		}
	}

	[JsonAttribute("connectToMetronome")]
	public bool ConnectToMetronome
	{
		get
		{
			return this.connectToMetronome;
		}
		set
		{
			this.connectToMetronome = value;
		}
	}

	[JsonAttribute("color")]
	public BasicColor Color
	{
		get
		{
			return this.color;
		}
		set
		{
			this.color = value;
		}
	}

	public PriorityEvent<AudioPort> Changed = new PriorityEvent<AudioPort>();

	private bool respondsToSongGain = true;

	private bool respondsToMasterGain = true;

	private bool connectToMetronome;

	private BasicColor color;

	protected AudioPort()
	{
	}

	static AudioPort()
	{
		// Returns null for any key except the type key. For that key, the literal chooses
		// PlaybackTrackBuilder or AudioOutputPort, and any other literal throws
		// InvalidDataException.
		Json.RegisterTypeFactory(typeof(AudioPort), delegate(IJsonReader r, string key)
		{
			if (key != StringDecoder.GetString(1410066220))
			{
				return null;
			}
			return r.ReadLiteral(delegate(object type)
			{
				string text = (string)type;
				if (text == StringDecoder.GetString(1410006604))
				{
					return new PlaybackTrackBuilder();
				}
				if (text == StringDecoder.GetString(1410006620))
				{
					return new AudioOutputPort();
				}
				throw new InvalidDataException(string.Format(StringDecoder.GetString(1410006643), type));
			});
		});
	}

	public abstract void Build(PerformanceSession session);

	public abstract void Release();

	public abstract IAudioBuffer GetMixer();

	public abstract void SetGain(float songGain, float masterGain);

	public abstract IIndexedHandle GetMainTrack();

	public List<AssignmentGroup> GetChannels()
	{
		return this.channels;
	}

	public float GetGain()
	{
		return this.gain;
	}

	public void SetGain(float value)
	{
		// Setting an equal value does nothing, so neither the hook nor the event fires; setting 1f
		// on a new port raises nothing.
		if (this.gain != value)
		{
			this.gain = value;
			this.OnGainChanged();
			if (this.Changed != null)
			{
				this.Changed.Raise(this);
			}
		}
	}

	protected virtual void OnGainChanged()
	{
	}

	[SpecialName]
	public override bool IsActive()
	{
		return false;
	}

	[SpecialName]
	public override bool IsInput()
	{
		// Only PlaybackTrackBuilder ports count as input. The same test picks the literal written
		// at 165.
		return this is PlaybackTrackBuilder;
	}

	public INamedNode GetRootNode()
	{
		return new AssignmentGroup();
	}

	void IJsonWriting.OnJsonWriting(IJsonWriter writer)
	{
		writer.WriteKey(StringDecoder.GetString(1410066220));
		// Any port that is not PlaybackTrackBuilder is written with the AudioOutputPort literal,
		// so a new subclass needs matching branches here and in the factory.
		writer.WriteStringLiteral((this is PlaybackTrackBuilder) ? StringDecoder.GetString(1410006604) : StringDecoder.GetString(1410006620));
	}

	IEnumerable<INamedNode> INodeTree.GetNodes()
	{
		return this.channels;
	}

	void INodeTree.SetNodes(IEnumerable<INamedNode> nodes)
	{
		this.channels.Clear();
		// Cast throws during AddRange if a node is not an AssignmentGroup. Because of the Clear
		// above, channels is then left empty or partly filled.
		this.channels.AddRange(nodes.Cast<AssignmentGroup>());
	}
}
