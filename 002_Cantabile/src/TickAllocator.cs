internal sealed class TickAllocator
{
	uint _offset;
	public TickAllocator()
	{
	}

	/// <summary>
	/// Reserves a range of ticks
	/// </summary>
	/// <param name="fixedAfterThis">Offset of the returned tick from the current position</param>
	/// <param name="fromMostRecent">Number of ticks to reserve after the returned one</param>
	/// <returns>The reserved tick</returns>
	public uint ReserveTicks(int fixedAfterThis, int fromMostRecent)
	{
		var now = Clock.GetTickCount();
		// Zero means nothing reserved since construction or Reset, so the clock value is taken.
		if (_offset == 0 || now > _offset)
			_offset = now;
		var ret = _offset + (uint)fixedAfterThis;
		_offset = ret + (uint)fromMostRecent;
		return ret;
	}

	public void Reset()
	{
		_offset = 0;
	}
}
