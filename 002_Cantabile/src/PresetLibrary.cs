/*
 * Holds the audio and MIDI preset lists under their JSON keys and returns the list for a given
 * media kind.
 */
using System;
using System.Collections.Generic;
using Topten.JsonKit;

public sealed class PresetLibrary
{
	[Json("audioPresets", KeepInstance = true)]
	public List<AssignmentsSettings> AudioPresets = new List<AssignmentsSettings>();

	[Json("midiPresets", KeepInstance = true)]
	public List<AssignmentCollection> MidiPresets = new List<AssignmentCollection>();

	public PresetLibrary()
	{
	}

	public IEnumerable<NamedItem2> GetPresets(MediaKind kind)
	{
		switch (kind)
		{
			// The stored lists themselves are returned, so callers see later additions.
			case MediaKind.Audio:
				return AudioPresets;

			case MediaKind.Midi:
				return MidiPresets;

			default:
				// Any kind other than Audio or Midi throws ArgumentOutOfRangeException.
				throw new ArgumentOutOfRangeException(StringDecoder.GetString(1409936029), kind, null);
		}
	}
}
