/*
 * Read-only views over a replaceable list of Song2 items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;

internal sealed class ClipCollection
{
	private IReadOnlyList<Song2> items = Array.Empty<Song2>();

	public IReadOnlyList<Song2> GetItems() => items;
	public void SetItems(IReadOnlyList<Song2> value) => items = value;

	/// <summary>
	/// Text of the first item with meta type 3, or null if there is none.
	/// </summary>
	public string FirstLabel => GetItems().FirstOrDefault(x => x.GetMetaType() == 3)?.Text;
	/// <summary>
	/// Uses the last item in list order, not the largest tick, and gives 0 when the list is empty.
	/// </summary>
	public long GetLastOffset() => GetItems().Count > 0 ? GetItems().Last().GetStartTick() : 0;

	public IEnumerable<Song2> GetEnabledItems() => GetItems().Where(x => x.IsChannelMessage());
}
