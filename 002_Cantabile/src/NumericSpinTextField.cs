using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.RichTextKit;

public sealed class NumericSpinTextField : Topten.GuiKit.TextField
{
	ParameterValueType _numericValueType = ParameterValueType.None;
	public double FallbackValue = 0;
	public double? MinimumValue = null;
	public double? MaximumValue = null;
	public double StepSize = 1;
	bool _multiValuesMode = false;

	public NumericSpinTextField()
	{
		Width = 80;
		HasSpinner = true;
		ConfigureKind(ParameterValueType.None);
	}

	public ParameterValueType GetKind()
	{
		return _numericValueType;
	}

	public void ConfigureKind(ParameterValueType value)
	{
		// Every limit is reset first so settings from an earlier kind don't carry over.
		FallbackValue = 0;
		StepSize = 1;
		MinimumValue = null;
		MaximumValue = null;

		_numericValueType = value;

		switch (_numericValueType)
		{
			case ParameterValueType.None:
				Enabled = false;
				break;

			case ParameterValueType.Index:
				Enabled = true;
				StepSize = 1;
				MinimumValue = 0;
				break;

			case ParameterValueType.ProgramNumber:
				Enabled = true;
				StepSize = 1;
				MinimumValue = 0;
				MaximumValue = 127;
				break;

			case ParameterValueType.Integer:
				Enabled = true;
				StepSize = 1;
				break;

			case ParameterValueType.BankedProgramNumber:
				Enabled = true;
				StepSize = 1;
				MinimumValue = 0;
				// 128 * 128 * 128 = 2097152.
				MaximumValue = 128 * 128 * 128;
				break;

			case ParameterValueType.GainLevel:
				Enabled = true;
				MinimumValue = 0;
				// Gain range tops out at +30 dB; the spinner goes past it only to float.MaxValue.
				MaximumValue = DecibelConverter.DbToGain(30);
				break;

			case ParameterValueType.PitchBend:
				Enabled = true;
				StepSize = 1;
				MinimumValue = 0;
				MaximumValue = 16383;
				break;

			case ParameterValueType.Float:
				Enabled = true;
				StepSize = 0.001;
				break;

			default:
				break;
		}
	}

	public bool IsMultiValued()
	{
		return _multiValuesMode;
	}

	public void SetMultiValued(bool value)
	{
		_multiValuesMode = value;
	}

	/// <summary>
	/// Gets the list separator for the current culture
	/// </summary>
	public static string GetListSeparator()
	{
		// Trimmed so that a separator with padding still matches typed text; SetValues adds a
		// single space itself.
		return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator.Trim();
	}

	/// <summary>
	/// Finds the offsets of the separators in a multi-value string
	/// </summary>
	public static IEnumerable<int> FindSeparatorIndices(string s, string sep)
	{
		for (int i = 0; i <= s.Length - sep.Length; i++)
		{
			if (string.Compare(s.Substring(i, sep.Length), sep, true) == 0)
			{
				yield return i;
				// Together with the loop's own increment this steps to the separator's end, so a
				// match can't overlap but may start right after another.
				i += sep.Length - 1;
			}
		}
	}

	/// <summary>
	/// Finds the separated value containing a given offset
	/// </summary>
	/// <param name="s">The string to be searched</param>
	/// <param name="o">The offset to be found</param>
	public static int IndexOfValue(string s, string sep, int o)
	{
		int n = 0;
		foreach (var i in FindSeparatorIndices(s, sep))
		{
			// An offset sitting on a separator belongs to the value before it.
			if (o <= i)
				return n;
			n++;
		}
		return n;
	}

	/// <summary>
	/// Splits a multi-value string
	/// </summary>
	public static IEnumerable<string> SplitValues(string s, string sep)
	{
		int ss = 0;
		foreach (var i in FindSeparatorIndices(s, sep))
		{
			yield return s.Substring(ss, i - ss);
			ss = i + sep.Length;
		}

		// Always yields the last segment, so an empty string gives one empty value and a trailing
		// separator gives an empty last value.
		yield return s.Substring(ss);
	}

	/// <summary>
	/// Converts the text of this field into an array of doubles
	/// </summary>
	public double[] GetValues()
	{
		// Each piece is trimmed because SetValues puts a space after every separator; text that
		// fails to parse becomes FallbackValue, clamped.
		return SplitValues(Text, GetListSeparator()).Select(x => ParseDouble(x.Trim())).ToArray();
	}

	/// <summary>
	/// Updates the text of this edit control to be a list of doubles
	/// </summary>
	/// <param name="values">The list of doubles</param>
	public void SetValues(double[] values)
	{
		// A null array clears the field rather than throwing.
		if (values == null)
		{
			Text = string.Empty;
			return;
		}

		Text = string.Join(GetListSeparator() + " ", values.Select(x => FormatDouble(x)));
	}

	public double GetValue()
	{
		return ParseDouble(Text);
	}

	public void SetValue(double d)
	{
		Text = FormatDouble(d);
	}

	string FormatDouble(double d)
	{
		// Clamp
		d = ClampValue(d);

		// Format
		return ParameterValueConverter.FormatValue(d, _numericValueType);
	}

	/// <summary>
	/// Converts a textual representation of a double value into a double based on our 
	/// own format type. Also clamps to min/max.
	/// </summary>
	/// <param name="s">String representation of a double</param>
	/// <returns>Clamped double value</returns>
	double ParseDouble(string s)
	{
		double d;
		if (!ParameterValueConverter.TryParseValue(s, _numericValueType, out d))
			d = FallbackValue;
		return ClampValue(d);
	}

	int GetMultiEditItemIndex()
	{
		var r = Selection;
		return IndexOfValue(Text, GetListSeparator(), r.End);
	}

	/// <summary>
	/// Gets the current value being edited
	/// </summary>
	public double GetCurrentValue()
	{
		if (!IsMultiValued())
			return GetValue();

		int n = GetMultiEditItemIndex();
		// Index comes from the caret's list position, so it matches the value array from the same
		// text.
		return GetValues()[n];
	}

	/// <summary>
	/// Sets the active single value being edited
	/// </summary>
	public void SetCurrentValue(double d)
	{
		if (!IsMultiValued())
		{
			SetValue(d);
			return;
		}

		int n = GetMultiEditItemIndex();
		var values = GetValues();
		values[n] = d;
		SetValues(values);

		// Rebuilds the selection offset from the same text SetValues wrote: each earlier value
		// plus separator plus one space. With values 1 and 2 and separator ",", item 1 starts at
		// offset 3.
		int start = 0;
		for (int i = 0; i < n; i++)
		{
			start += FormatDouble(values[i]).Length;
			start += GetListSeparator().Length + 1;
		}

		Selection = new TextRange(start, start + FormatDouble(values[n]).Length, false);
	}

	/// <summary>
	/// React to a spinner event
	/// </summary>
	/// <param name="inc">1 to increment, -1 to decrement</param>
	protected override void OnSpinner(int inc)
	{
		if (_numericValueType == ParameterValueType.GainLevel)
		{
			// Increment/decrement in db space
			double d = GetCurrentValue();
			// float.MaxValue stands for infinite gain; ClampValue lets it past the 30 dB maximum,
			// so it is handled before any dB conversion.
			if (d == float.MaxValue)
			{
				// Infinite gain
				if (inc < 0)
					SetCurrentValue(DecibelConverter.DbToGain(30));
				return;
			}
			// Zero gain is minus infinity in dB, so stepping up jumps straight to -79.9 dB instead
			// of taking a logarithm.
			if (d == 0)
			{
				// Zero gain (-inf db)
				if (inc == 1)
					SetCurrentValue(DecibelConverter.DbToGain(-79.9));
				else
					SetCurrentValue(0);
				return;
			}

			// Increment the db value
			double db = DecibelConverter.GainToDb(d) + inc * 0.1;
			// At or below -80 dB the value snaps to zero gain, and above 30 dB to infinite gain,
			// so both ends can be reached again.
			if (db <= -80)
				SetCurrentValue(0);
			else if (db > 30)
				SetCurrentValue(float.MaxValue);
			else
				SetCurrentValue(DecibelConverter.DbToGain(db));
		}
		else
		{
			SetCurrentValue(GetCurrentValue() + StepSize * inc);
		}
	}

	protected override void OnFocusPresenceChanged()
	{
		// On losing focus the text is reparsed and reformatted so what stays shown is clamped and
		// in canonical form.
		if (ActiveFocusPresence == Presence.Absent)
		{
			if (IsMultiValued())
				SetValues(GetValues());
			else
				SetValue(GetValue());
		}
		base.OnFocusPresenceChanged();
	}

	/// <summary>
	/// Clamps a value to min/max and special cases
	/// </summary>
	double ClampValue(double d)
	{
		// Handle special cases
		if (_numericValueType == ParameterValueType.GainLevel && d == float.MaxValue)
			return d;

		// Clamp
		if (MinimumValue.HasValue && d < MinimumValue.Value)
			d = MinimumValue.Value;
		if (MaximumValue.HasValue && d > MaximumValue.Value)
			d = MaximumValue.Value;
		return d;
	}
}
