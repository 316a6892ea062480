/*
 * A spinner text field that edits either one number or a list of numbers for a binding point,
 * separated by the culture's list separator. Setting Kind resets DefaultValue, Step and the
 * bounds, and enables or disables the field. FormatValue and ParseValue then convert between the
 * stored number and the text shown for that kind, and both clamp. SpinnerValue reads or writes
 * either the whole text or the item under the caret. OnSpinner steps that value by Step, or by 0.1
 * dB for decibel values. Losing focus rewrites the text through parse and format, so the field
 * shows the normalised value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cantabile.Core;
using Cantabile.Utils;
using Topten.GuiKit;

namespace Cantabile
{
	public class BindingValueField : TextField
	{
		BindingPointKind _kind;
		public double DefaultValue;
		public double? MinValue;
		public double? MaxValue;
		public double Step;

		public BindingValueField()
		{
			Width = 80;
			HasSpinner = true;
			// Kind's setter also sets Enabled, Step and the bounds, so this one assignment
			// configures the whole field.
			Kind = BindingPointKind.ContinuousMidi;		// Set default for designer view
		}


		public BindingPointKind Kind
		{
			get { return _kind;  }
			// Every kind starts from default 0, step 1 and no bounds, so nothing carries over from
			// the previous kind. Kinds that fall to the default case keep whatever Enabled already
			// was.
			set
			{
				// Defaults
				DefaultValue = 0;
				Step = 1.0;
				MinValue = null;
				MaxValue = null;

				_kind = value;
				switch (_kind)
				{
					case BindingPointKind.NoteOn:
					case BindingPointKind.MMCCommand:
					case BindingPointKind.Keyboard:
					case BindingPointKind.Macro:
					case BindingPointKind.Beat:
						// These kinds carry no value to edit, so the field is disabled.
						Enabled = false;
						break;

					case BindingPointKind.Index:
						Enabled = true;
						Step = 1.0;
						MinValue = 0;
						break;

					case BindingPointKind.ControlChange:
						Enabled = true;
						Step = 1.0;
						MinValue = 0;
						MaxValue = 127;
						break;

					case BindingPointKind.Program:
						Enabled = true;
						Step = 1.0;
						break;

					case BindingPointKind.PlaylistAndItem:
						Enabled = true;
						Step = 1.0;
						MinValue = 0;
						MaxValue = 0x200000;
						break;

					case BindingPointKind.Decibel:
						Enabled = true;
						MinValue = 0;
						// Bounds are in scalar form, from 0 (what "silent" parses to) up to the
						// scalar for +30 dB. Step is left at 1 because OnSpinner uses its own 0.1
						// dB steps for this kind.
						MaxValue = Decibel.ToScalar(30);
						break;

					case BindingPointKind.PitchBend:
						Enabled = true;
						Step = 1.0;
						MinValue = 0;
						// FormatValue shows pitch bend offset by -0x2000, so the text runs from 0
						// - 8192 = -8192 up to 16383 - 8192 = 8191.
						MaxValue = 0x3fff;
						break;

					case BindingPointKind.ContinuousMidi:
						Enabled = true;
						// There are no bounds, and a step of 0.001 matches the three decimals that
						// FormatValue shows.
						Step = 0.001;
						break;

					default:
						break;
				}
			}
		}

		public bool AllowMultipleValues
		{
			get;
			set;
		}


		/// <summary>
		/// Values joins items with this separator plus one space, and SpinnerValue's caret
		/// arithmetic counts that same length.
		/// </summary>
		public static string ListSeparator => CultureInfo.CurrentCulture.TextInfo.ListSeparator.Trim();

		/// <summary>
		/// Yields the start of each case-insensitive match, left to right, without overlap, because
		/// the loop skips past each match. For example, "1, 2, 3" with "," yields 1 and 4.
		/// </summary>
		public static IEnumerable<int> OffsetssOfString(string str, string substr)
		{
			for (int i = 0; i <= (str.Length - substr.Length); i++)
			{
				if (string.Compare(str.Substring(i, substr.Length), substr, true) == 0)
				{
					yield return i;
					i += substr.Length - 1;
				}
			}
			yield break;
		}

		/// <summary>
		/// Counts the separators before the caret to find which item it is in; a caret exactly at a
		/// separator's start counts as the item before it. For "1, 2, 3" with the caret at 4, the
		/// matches are 1 and 4, so it returns 1.
		/// </summary>
		public static int ItemIndexOfCaretInString(string str, string substr, int caretpos)
		{
			int i = 0;
			foreach (var o in OffsetssOfString(str, substr))
			{
				if (caretpos <= o)
					return i;
				i++;
			}
			return i;
		}

		/// <summary>
		/// Always yields one more piece than there are matches, so empty text gives one empty item
		/// and a trailing separator gives an empty last item.
		/// </summary>
		public static IEnumerable<string> SplitString(string str, string separator)
		{
			int lastPos = 0;

			foreach (var offset in OffsetssOfString(str, separator))
			{
				yield return str.Substring(lastPos, offset - lastPos);
				lastPos = offset + separator.Length;
			}

			yield return str.Substring(lastPos);
		}

		public double[] Values
		{
			get
			{
				// Trimming drops the space that the setter adds after each separator. An item that
				// fails to parse becomes DefaultValue, clamped.
				return SplitString(Text, ListSeparator).Select(x => ParseValue(x.Trim())).ToArray();
			}
			set
			{
				if (value == null)
				{
					Text = "";
				}
				else
				{
					Text = string.Join(ListSeparator + " ", value.Select(x => FormatValue(x)));
				}
			}
		}

		public double Value
		{
			get
			{
				// Parses the whole text as one value, even if it contains separators.
				return ParseValue(Text);
			}
			set
			{
				Text = FormatValue(value);
			}
		}


		/// <summary>
		/// Clamps first, then applies the display offset for each kind. ControlChange and Index are
		/// shifted by ProgramNumber.BaseProgram, and pitch bend is centred so that a stored 0x2000
		/// shows as 0. Kinds without a case give an empty string.
		/// </summary>
		string FormatValue(double value)
		{
			value = ClampValue(value);

			switch (_kind)
			{
				case BindingPointKind.Program:
					return ((int)Math.Round(value)).ToString();

				case BindingPointKind.ControlChange:
				case BindingPointKind.Index:
					return ((int)Math.Round(value) + ProgramNumber.BaseProgram).ToString();

				case BindingPointKind.PlaylistAndItem:
					return ProgramNumber.Format((int)Math.Round(value));

				case BindingPointKind.Decibel:
					// float.MaxValue marks the (max) setting; ClampValue lets it past MaxValue.
					if (value == float.MaxValue)
						return Translation.T("(max)");

					return Decibel.Format(Decibel.FromScalar(value), "-∞");

				case BindingPointKind.PitchBend:
					return ((int)Math.Round(value) - 0x2000).ToString();

				case BindingPointKind.ContinuousMidi:
					return value.ToString("N3");

				default:
					return "";
			}
		}

		/// <summary>
		/// The inverse of FormatValue: it removes the same offsets, falls back to DefaultValue on
		/// text that doesn't parse, and clamps. For PitchBend, "-100" becomes -100 + 8192 = 8092.
		/// </summary>
		double ParseValue(string str)
		{
			double val = 0;

			switch (_kind)
			{
				case BindingPointKind.Program:
					if (int.TryParse(str, out var p))
					{
						val = p;
					}
					else
					{
						val = DefaultValue;
					}
					break;

				case BindingPointKind.ControlChange:
				case BindingPointKind.Index:
					if (int.TryParse(str, out var t))
					{
						val = t - ProgramNumber.BaseProgram;
					}
					else
					{
						val = DefaultValue;
					}
					break;

				case BindingPointKind.PlaylistAndItem:
					if (ProgramNumber.TryParse(str, out var t2))
					{
						val = t2;
					}
					else
					{
						val = DefaultValue;
					}
					break;

				case BindingPointKind.Decibel:
					// These early returns skip ClampValue, so (max) survives as float.MaxValue.
					if (str.ToLowerInvariant().Contains("max"))
						return float.MaxValue;
					if (str.ToLowerInvariant().Contains("silent"))
						return 0;

					if (Decibel.TryParse(str, out var t3))
					{
						val = Decibel.ToScalar(t3);
					}
					else
					{
						val = DefaultValue;
					}
					break;

				case BindingPointKind.PitchBend:
					if (int.TryParse(str, out var t4))
					{
						val = t4 + 0x2000;
					}
					else
					{
						val = DefaultValue;
					}
					break;

				case BindingPointKind.ContinuousMidi:
					if (double.TryParse(str, out var t5))
					{
						val = t5;
					}
					else
					{
						val = DefaultValue;
					}
					break;
			}

			return ClampValue(val);
		}


		/// <summary>
		/// The index of the list item that holds the end of the selection.
		/// </summary>
		int ItemIndexAtCursor
		{
			get
			{
				var range = Selection;
				return ItemIndexOfCaretInString(Text, ListSeparator, range.End);
			}
		}

		public double SpinnerValue
		{
			get
			{
				if (!AllowMultipleValues)
				{
					return Value;
				}
				else
				{
					// The item index never exceeds the separator count, and Values always has one
					// more item than that, so the index is in range.
					var item = ItemIndexAtCursor;
					return Values[item];
				}
			}
			set
			{
				if (!AllowMultipleValues)
				{
					Value = value;
				}
				else
				{
					var item = ItemIndexAtCursor;

					// Update the value
					var values = Values;
					values[item] = value;
					// Writing Values reformats and clamps every item, which can change their
					// lengths, so the selection is worked out afterwards from the formatted text.
					Values = values;

					// Calculate position of the cursor
					var newpos = 0;
					// Adds each earlier item's formatted length plus the separator and its space,
					// giving the start of the edited item, which is then selected.
					for (int i = 0; i < item; i++)
					{
						newpos += FormatValue(values[i]).Length;
						newpos += ListSeparator.Length + 1;
					}

					Selection = new Topten.RichTextKit.TextRange(newpos, newpos + FormatValue(values[item]).Length);
				}
			}
		}

		protected override void OnSpinner(int delta)
		{
			// Special decibel handling
			if (_kind == BindingPointKind.Decibel)
			{
				var dB = SpinnerValue;

				if (dB == float.MaxValue)
				{
					// At (max) setting...
					if (delta < 0)
					{
						// Go down to 30dB
						SpinnerValue = Decibel.ToScalar(30);
					}
				}
				else if (dB == 0)
				{
					// From silent, only a delta of exactly 1 steps up to -79.9 dB, just above the
					// -80 dB floor; any other delta stays at 0.
					if (delta == 1)
					{
						SpinnerValue = Decibel.ToScalar(-79.9);
					}
					else
					{
						SpinnerValue = 0;
					}
				}
				else
				{
					// Moves 0.1 dB per unit of delta, snapping to silent at or below -80 dB and to
					// (max) above 30 dB. For example, 29.95 dB + 1 gives 30.05, which becomes
					// (max).
					var newDB = Decibel.FromScalar(dB) + delta * 0.1;

					if (newDB <= -80)
					{
						SpinnerValue = 0;
					}
					else if (newDB > 30)
					{
						SpinnerValue = float.MaxValue;
					}
					else
					{
						SpinnerValue = Decibel.ToScalar(newDB);
					}
				}
				return;
			}

			// Other kinds move by Step per unit of delta, and the clamping happens inside the
			// Value or Values formatting.
			SpinnerValue = SpinnerValue + Step * delta;
		}


		protected override void OnFocusPresenceChanged()
		{
			// Reading and writing back rewrites the text in normalised form, clamped and with the
			// offsets reapplied.
			if (ActiveFocusPresence == Presence.Absent)
			{
				if (AllowMultipleValues)
					Values = Values;
				else
					Value = Value;
			}
			base.OnFocusPresenceChanged();
		}

		/// <summary>
		/// The (max) marker bypasses the bounds; otherwise the value is clamped only to whichever
		/// of MinValue and MaxValue is set.
		/// </summary>
		private double ClampValue(double val)
		{
			if (_kind == BindingPointKind.Decibel && val == float.MaxValue)
				return val;

			if (MinValue.HasValue && val < MinValue.Value)
				val = MinValue.Value;
			if (MaxValue.HasValue && val > MaxValue.Value)
				val = MaxValue.Value;
			return val;
		}
	}
}
