/*
 * Keeps a fader's settings in managed fields and forwards each change to a native object through
 * InvokeNative, with one slot number per setting. Volume, gain, trim and the group gain multiply
 * into one combined value, which is sent on slot 2 whenever one of them or a placement changes.
 * UpdateFromContext rebuilds the group gain from a VolumeGroup. Active, soloed and monitored stay
 * managed-only. Soloed and monitored take effect at the next UpdateFromContext, and active takes
 * effect at the next UpdateGain.
 */
#pragma warning disable CS8618

using System;
using Cantabile;
using System.Threading.Tasks;

public sealed class ChannelFader : RegisteredListItem
{
	private ItemListOwner destination;
	private IIndexedHandle source;
	private int slot;
	private bool muted;
	private Action rampCallback;
	private bool active;
	private bool soloed;
	private bool monitored;
	private PanPlacement panPlacement;
	private FadePlacement fadePlacement;
	private float volume = 1;
	private float gain = 1;
	private float trim = 1;
	private float groupGain = 1;

	/// <summary>
	/// Creates the native counterpart that every InvokeNative call in this class talks to.
	/// </summary>
	public ChannelFader() : base(NativeInterop.Interop_Construct(NativeFunction.NSongMessage, IntPtr.Zero))
	{
	}

	public ChannelFader(IIndexedHandle source, int slot, float volume = 1f) : this()
	{
		SetSource(source);
		SetSlot(slot);
		SetVolume(volume);
	}

	public ItemListOwner GetDestination() => destination;

	public void SetDestination(ItemListOwner value) => destination = value;

	public IIndexedHandle GetSource() => source;
	/// <summary>
	/// The field is assigned first, so the native side receives the handle of the new source.
	/// </summary>
	public void SetSource(IIndexedHandle value) => InvokeNative(0, NativeHandleExtensions2.ToNativeHandle(source = value));


	public int GetSlot() => slot;
	public void SetSlot(int value) => InvokeNative(1, slot = value);

	public bool IsMuted() => muted;
	public void SetMuted(bool value) => InvokeNative(3, muted = value);

	/// <summary>
	/// Registers a callback on slot 4 that completes the task, then waits for it or for the
	/// timeout, which is 2 seconds when null. It returns normally in both cases, so the caller
	/// cannot tell which happened. The callback is held in a field, so the delegate stays reachable
	/// from this object.
	/// </summary>
	public async Task WaitForRampAsync(TimeSpan? timeout)
	{
		var completion = new TaskCompletionSource();
		rampCallback = new Action(() => completion.TrySetResult());
		InvokeNative(4, rampCallback);
		await Task.WhenAny(
			completion.Task,
			Task.Delay(timeout ?? TimeSpan.FromSeconds(2)));
	}

	public bool IsActive() => active;
	public void SetActive(bool value) => active = value;

	public bool IsSoloed() => soloed;
	public void SetSoloed(bool value) => soloed = value;

	public bool IsMonitored() => monitored;
	public void SetMonitored(bool value) => monitored = value;

	public float GetVolume() => volume;
	public void SetVolume(float value)
	{
		volume = value;
		UpdateGain();
	}

	public float GetGain() => gain;
	public void SetGain(float value)
	{
		gain = value;
		UpdateGain();
	}

	public float GetTrim() => trim;
	public void SetTrim(float value)
	{
		trim = value;
		UpdateGain();
	}

	public PanPlacement GetPanPlacement() => panPlacement;
	public void SetPanPlacement(PanPlacement value)
	{
		panPlacement = value;
		UpdateGain();
	}

	public FadePlacement GetFadePlacement() => fadePlacement;
	public void SetFadePlacement(FadePlacement value)
	{
		fadePlacement = value;
		UpdateGain();
	}

	private void UpdateGain()
	{
		// Group gain applies only while inactive. For example, volume 0.5, gain 2, trim 1 and
		// group gain 0.8 give 0.8 when inactive and 1.0 when active.
		float combined = GetVolume() * GetGain() * GetTrim() * (IsActive() ? 1 : groupGain);
		InvokeNative(2, combined);
	}

	internal void UpdateFromContext(VolumeGroup group)
	{
		// Group gain is the product of the group's effective volume for the solo and monitor flags
		// and the fade and pan factors for this fader's placements.
		groupGain = group.ComputeEffectiveVolume(IsSoloed(), IsMonitored()) * PanFadeFormatting.ComputeFadeGain(group.GetBalance(), group.GetMode(), GetFadePlacement()) * PanFadeFormatting.ComputePanGain(group.GetPan(), group.GetMode(), GetPanPlacement());
		UpdateGain();
	}
}
