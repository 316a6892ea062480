/*
 * Converts between MIDI note numbers 0–127, a pitch class plus an octave, note text such as "C#3"
 * or "60", and frequencies in hertz. The static OctaveOffset is read by both ToMidiNote and
 * OctaveOf, so changing it shifts every parsed and formatted octave. All parsing goes through
 * TryParseNote on a StringPointer. The string helpers wrap it and fall back to defaults when it
 * fails.
 */
using System;
using Topten.GuiKit;

static class NoteNumbers
{
	/// <summary>
	/// The octave shifts by OctaveOffset - 2. With OctaveOffset 1, octave 3 starts at (3 - 1 + 2) *
	/// 12 = 48. OctaveOf is the inverse: note 60 gives 60 / 12 + 1 - 2 = 4.
	/// </summary>
	public static int ToMidiNote(PitchClass pc, int octave)
	{
		return (octave - OctaveOffset + 2) * 12 + (int)pc;
	}

	public static int OctaveOf(int noteNumber)
	{
		return noteNumber / 12 + OctaveOffset - 2;
	}

	public static PitchClass NoteOf(int noteNumber)
	{
		return (PitchClass)(noteNumber % 12);
	}

	public static bool TryParseNoteText(string s, out int note)
	{
		try
		{
			note = ParseNote(s);
			return true;
		}
		catch
		{
			note = 0;
			return false;
		}
	}

	public static bool TryParseNote(StringPointer sp, out int note)
	{
		sp.SkipWhiteSpace();
		PitchClass pc;
		int noteNumber;
		int p1 = sp.Position;
		if (!sp.ParseInt(out noteNumber))
		{
			// The text is not a plain number, so it must start with a note letter; case is
			// ignored.
			switch (char.ToUpper(sp[0]))
			{
				case 'A':
					pc = PitchClass.A;
					break;
				case 'B':
					pc = PitchClass.B;
					break;
				case 'C':
					pc = PitchClass.C;
					break;
				case 'D':
					pc = PitchClass.D;
					break;
				case 'E':
					pc = PitchClass.E;
					break;
				case 'F':
					pc = PitchClass.F;
					break;
				case 'G':
					pc = PitchClass.G;
					break;

				default:
					sp.Position = p1;
					note = 0;
					return false;
			}

			sp++;

			// '#' and lowercase 'b' each move the pitch class by one step. An uppercase 'B' here
			// is not read as a flat.
			if (sp[0] == '#')
			{
				pc++;
				sp++;
			}
			if (sp[0] == 'b')
			{
				pc--;
				sp++;
			}

			int sign = 1;
			if (sp[0] == '-')
			{
				sign = -1;
				sp++;
			}
			if (sp[0] == '+')
			{
				sp++;
			}
			int octave;
			// Once a letter has been read, a missing octave throws instead of returning false.
			// TryParseNoteText catches this; a direct caller of this method does not.
			if (!sp.ParseInt(out octave))
				throw new InvalidOperationException(Localizer.Translate("Can't parse value as note", null));

			noteNumber = ToMidiNote(pc, octave * sign);
		}

		// The range check covers numeric and named input alike. On failure the pointer is rewound
		// so the caller can try another parse.
		if (noteNumber < 0 || noteNumber > 127)
		{
			sp.Position = p1;
			note = 0;
			return false;
		}

		note = noteNumber;
		return true;
	}

	public static int ParseNote(string s)
	{
		int note;
		if (!TryParseNote(new StringPointer(s), out note))
			throw new InvalidOperationException(Localizer.Translate("Can't parse value as note", null));
		return note;
	}

	public static string GetName(int value)
	{
		return NoteNames[(int)NoteOf(value)];
	}

	public static string FormatNote(int value)
	{
		if (value < 0 || value > 127)
			return string.Empty;

		return string.Format("{0}{1}", NoteNames[(int)NoteOf(value)], OctaveOf(value));
	}

	public static string FormatNumbered(int value)
	{
		return string.Format("{0}\t{1}", value, FormatNote(value));
	}

	/// <summary>
	/// If the text fails to parse, the exception skips the addition, so n stays 60 and the delta is
	/// not applied. The result is then clamped, so "120" with a delta of 10 gives 130, which
	/// becomes 127.
	/// </summary>
	public static string TransposeNote(string s, int deltaValue)
	{
		int n = 60;
		try
		{
			n = NoteNumbers.ParseNote(s) + deltaValue;
		}
		catch
		{
		}

		if (n < 0)
			n = 0;
		if (n > 127)
			n = 127;

		return FormatNumbered(n);
	}

	/// <summary>
	/// Empty text or the "*value" token starts from -1. A delta of 3 then gives note 2, while any
	/// result below 0 returns the "*value" token instead of clamping to 0.
	/// </summary>
	public static string TransposeNoteText(string s, int deltaValue)
	{
		int n = 60;

		// Special case for "value" token
		if (string.Compare(s, Localizer.Translate("*value", null), true) == 0 || string.IsNullOrEmpty(s))
		{
			n = -1;
		}
		else
		{
			try
			{
				n = NoteNumbers.ParseNote(s);
			}
			catch
			{
			}
		}

		n += deltaValue;
		if (n < 0)
			return Localizer.Translate("*value", null);

		if (n > 127)
			n = 127;

		return FormatNumbered(n);
	}

	public static double FrequencyOf(string note)
	{
		return FrequencyOf(ParseNote(note));
	}

	public static double FrequencyOf(double note)
	{
		// Equal temperament with note 69 at 440 Hz. Twelve notes up doubles the frequency, so note
		// 81 gives 880 Hz.
		return 440.0 * Math.Pow(2, (note - 69.0) / 12.0);
	}

	public static int OctaveOffset = 1;

	/// <summary>
	/// Indexed by the NoteOf result, which is 0–11; each black key lists both its sharp and flat
	/// spelling.
	/// </summary>
	static string[] NoteNames = {
		"C",
		"C#/Db",
		"D",
		"D#/Eb",
		"E",
		"F",
		"F#/Gb",
		"G",
		"G#/Ab",
		"A",
		"A#/Bb",
		"B"
	};
}
