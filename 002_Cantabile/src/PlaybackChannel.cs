/*
 * Wraps a MediaTrack in an AudioMixer. The constructor sets up the mixer from the track and the
 * owner's owner. Attach creates a ChildSlotHost for each mixer track and routes MIDI filters from
 * named ports into those tracks. Detach undoes both steps, then disposes the mixer and sets the
 * field to null. The setter overrides scale incoming values by the track's own gain or speed, so
 * they match the constructor's products.
 */
#pragma warning disable CS8618, CS0168, CS0219, CS0162, CS0108, CS0169, CS0219
using System;
using System.Collections.Generic;

internal sealed class PlaybackChannel : MediaBinding
{
	private MediaTrack track;
	private AudioMixer mixer;
	private List<ChildSlotHost> slots;

	// ctor
	public PlaybackChannel(MediaPlayerRack.PlaybackHost a, MediaTrack b) : base(a)
	{
		track = b;
		mixer = new AudioMixer(b.GetFileName());
		if (b.GetTimeSignature().HasValue)
			mixer.SetMixMatrix(new TileSize(b.GetTimeSignature().Value.Level, b.GetTimeSignature().Value.Stride));

		if (b.GetTempo() != null)
		{
			mixer.SetTempo(b.GetTempo().Value);
			// A track that has a tempo starts with its mixer muted.
			mixer.SetMuted(true);
		}

		// Volume is the owner's gain times the track gain, for example 0.5 × 2 = 1.0, which is the
		// same product SetGain computes later.
		mixer.SetVolume(GetOwner().GetOwner().Gain * b.GetGain());
		mixer.SetPan(GetOwner().GetOwner().GetStepGain() * b.GetSpeed());
		mixer.SetEnabled(GetOwner().GetOwner().IsResendControllers());
	}

	// Highest indicator state of all slots
	private IndicatorState GetIndicatorState()
	{
		// Before Attach and after Detach there are no slots, so the result is the default state.
		if (slots == null)
			return default(IndicatorState);

		IndicatorState a = default(IndicatorState);
		for (int i = 0, c = slots.Count; i < c; i++)
		{
			IndicatorState r = slots[i].GetTarget();
			if (r > a)
				a = r;
		}
		return a;
	}

	//
	// Overrides
	//

	public override TransportClip GetEngine()
	{
		return mixer;
	}

	public override MediaTrack GetStream()
	{
		return track;
	}

	// Activate
	internal override void Attach()
	{
		slots = new List<ChildSlotHost>();
		for (int i = 0; i < mixer.GetTracks().Count; i++)
		{
			ChildSlotHost h = new ChildSlotHost();
			h.SetParent(mixer.GetTracks()[i]);
			h.Register();
			slots.Add(h);
		}

		// Hook up inputs
		int maxSource = mixer.GetTracks().Count;
		if (track.MidiPortAssignments != null)
		{
			foreach (var j in track.MidiPortAssignments)
			{
				// Assignments that point outside the mixer's tracks are skipped. For example, with
				// 4 tracks, index 4 is skipped.
				if (j.SourceTrack < 0 || j.SourceTrack >= maxSource)
					continue;

				var source = GetOwner().FindMidiPortTarget(j.PortName);
				if (source != null)
				{
					j.GetMidiFilter().SetOutput(mixer.GetTracks()[j.SourceTrack]);
					source.GetChildren().Add(j.GetMidiFilter());
				}
			}
		}

		// Base
		base.Attach();
	}

	// Deactivate
	internal override void Detach()
	{
		// Assumes Attach has run, because slots is only created there.
		slots.ForEach(h =>
		{
			h.Unregister();
			h.SetParent(null);
		});
		slots = null;

		if (track.MidiPortAssignments != null)
		{
			foreach (var j in track.MidiPortAssignments)
			{
				// No range check here: a filter is removed from any port that is found.
				var source = GetOwner().FindMidiPortTarget(j.PortName);
				if (source != null)
				{
					source.GetChildren().Remove(j.GetMidiFilter());
					j.GetMidiFilter().SetOutput(null);
				}
			}
		}

		mixer.Dispose();
		mixer = null;
		base.Detach();
	}

	public override Func<IndicatorState> GetFactory()
	{
		// Returns a delegate that recomputes the state on each call, so it reflects the current
		// slots.
		return GetIndicatorState;
	}

	// Single property changes
	public override void SetGain(float a)
	{
		mixer.SetVolume(a * track.GetGain());
	}
	public override void SetPan(float a)
	{
		mixer.SetPan(a * track.GetSpeed());
	}
	public override void SetResendControllers(bool a)
	{
		mixer.SetEnabled(a);
	}
	public override void SetIndex(int a)
	{
		mixer.SetChannelCount(a);
	}
}
