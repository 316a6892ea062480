/*
 * Selects a style for a ControlState from an ordered list of options, each pairing a predicate
 * with a style. Resolve returns the style of the first option whose predicate matches, so the
 * order in which options are added decides precedence.
 */
using System.Collections.Generic;

namespace Topten.GuiKit
{
	public abstract class StyleSelector<T>
	{
		private protected StyleSelector()
		{

		}
		private protected StyleSelector(IEnumerable<Option> options)
		{
			_entries.AddRange(options);
		}

		public class Option
		{
			public Option(System.Func<ControlState, bool> predicate, T style)
			{
				this.predicate = predicate;
				this.style = style;
			}
			/// <summary>
			/// Matches when the state's bits under the mask equal state exactly, so any bit in the
			/// mask but not in state must be clear.
			/// </summary>
			public Option(ControlState state, ControlState mask, T style)
			{
				this.predicate = cs => (cs & mask) == state;
				this.style = style;
			}
			/// <summary>
			/// Matches when every bit of state is set; other bits are ignored.
			/// </summary>
			public Option(ControlState state, T style)
			{
				this.predicate = cs => (cs & state) == state;
				this.style = style;
			}
			/// <summary>
			/// Matches any state, which makes it a fallback when added last.
			/// </summary>
			public Option(T style)
			{
				this.predicate = cs => true;
				this.style = style;
			}
			public System.Func<ControlState, bool> predicate;
			public T style;
		}

		List<Option> _entries = new List<Option>();

		public IReadOnlyList<Option> Entries => _entries;

		public void Add(Option option)
		{
			_entries.Add(option);
		}
		public void Add(T style)
		{
			Add(new Option(style));
		}
		public void Add(ControlState state, T style)
		{
			Add(new Option(state, style));
		}
		public void Add(ControlState state, ControlState mask, T style)
		{
			_entries.Add(new Option(state, mask, style));
		}

		/// <summary>
		/// Checks the options in insertion order and returns default(T), null for reference types,
		/// when none match.
		/// </summary>
		public T Resolve(ControlState state)
		{
			for (int i = 0; i < _entries.Count; i++)
			{
				var entry = _entries[i];
				if (entry.predicate(state))
					return entry.style;
			}
			return default(T);
		}
	}
}
