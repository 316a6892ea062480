/// <summary>
/// Holds the settings of a split filter item: a channel mask, a split point, a channel and
/// transpose amount for each side of the split, and a notes-only flag; each is saved under its JSON
/// name and, when set, passed to SetAndNotify with its own number.
/// </summary>
internal sealed class ChannelSettings2 : FilterItemBase
{
	private uint _channelMask;

	private int _splitPoint;

	private int _lowerChannel;

	private int _upperChannel;

	private int _upperTranspose;

	private int _lowerTranspose;

	private bool _notesOnly;

	public ChannelSettings2()
		: base(Cantabile.Core.MidiFilterItemType.Split)
	{
		// Sets the low 16 bits of the mask and clears the upper 16.
		ChannelMask = 65535u;
		SplitPoint = 60;
		// The two sides start on different channels, with no transposition.
		UpperChannel = 1;
		LowerChannel = 0;
		UpperTranspose = 0;
		LowerTranspose = 0;
		NotesOnly = false;
	}

	[Topten.JsonKit.Json("channelMask")]
	public uint ChannelMask
	{
		get
		{
			return _channelMask;
		}
		set
		{
			// The field is assigned before SetAndNotify runs, so the call gets the new value; it
			// is made even when the value is unchanged.
			SetAndNotify(2, _channelMask = value);
		}
	}

	[Topten.JsonKit.Json("splitPoint")]
	public int SplitPoint
	{
		get
		{
			return _splitPoint;
		}
		set
		{
			SetAndNotify(33, _splitPoint = value);
		}
	}

	[Topten.JsonKit.Json("lowerChannel")]
	public int LowerChannel
	{
		get
		{
			return _lowerChannel;
		}
		set
		{
			SetAndNotify(34, _lowerChannel = value);
		}
	}

	[Topten.JsonKit.Json("upperChannel")]
	public int UpperChannel
	{
		get
		{
			return _upperChannel;
		}
		set
		{
			SetAndNotify(35, _upperChannel = value);
		}
	}

	[Topten.JsonKit.Json("upperTranspose")]
	public int UpperTranspose
	{
		get
		{
			return _upperTranspose;
		}
		set
		{
			SetAndNotify(36, _upperTranspose = value);
		}
	}

	[Topten.JsonKit.Json("lowerTranspose")]
	public int LowerTranspose
	{
		get
		{
			return _lowerTranspose;
		}
		set
		{
			SetAndNotify(37, _lowerTranspose = value);
		}
	}

	[Topten.JsonKit.Json("notesOnly")]
	public bool NotesOnly
	{
		get
		{
			return _notesOnly;
		}
		set
		{
			SetAndNotify(38, _notesOnly = value);
		}
	}
}
