/*
 * Holds note ranges, each tied to a channel, and keeps them normalised through SortAndMerge:
 * ordered by channel and then start, with overlapping or touching ranges on the same channel
 * joined. Add grows the set one note at a time, Parse rebuilds it from text, and Format writes it
 * back in the same form. A channel of -1 stands for ranges with no channel prefix or an explicit
 * star prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

internal sealed class ChannelRangeSet
{
    /// <summary>
    /// Kept sorted and merged after each Add and Parse. ChannelRange is a class, so editing a
    /// fetched range changes the stored entry in place.
    /// </summary>
    private System.Collections.Generic.List<ChannelRangeSet.ChannelRange> _ranges = new();

    public bool IsEmpty()
    {
        return _ranges.Count == 0;
    }

    /// <summary>
    /// Ends are inclusive: a range 60-64 counts 5 notes, and an empty set gives 0.
    /// </summary>
    public int TotalLength()
    {
        int total = 0;
        foreach (ChannelRangeSet.ChannelRange item in _ranges)
        {
            total += item.End - item.Start + 1;
        }

        return total;
    }

    public IEnumerable<ChannelRangeSet.ChannelRange> GetRanges()
    {
        return _ranges;
    }

    public bool Contains(int channel, int note)
    {
        // The channel must match exactly, so a range stored with channel -1 does not match a
        // lookup for channel 3.
        for (int i = _ranges.Count - 1; i >= 0; i += -1)
        {
            ChannelRangeSet.ChannelRange range = _ranges[i];
            if (range.Channel == channel && note >= range.Start && note <= range.End)
            {
                return true;
            }
        }

        return false;
    }

    public void Add(int channel, int note)
    {
        // A note already covered is ignored, so duplicates never create a new range.
        if (Contains(channel, note))
        {
            return;
        }

        // A note one below a range's start or one above its end widens that range in place, e.g.
        // adding 59 or 65 to 60-64 gives 59-64 or 60-65. Otherwise the note becomes a new one-note
        // range. The SortAndMerge call then joins ranges that now touch: with 60-64 and 66-70,
        // adding 65 makes 60-65, and the merge turns it into 60-70.
        bool extended = false;
        for (int i = 0; i < _ranges.Count; i += 1)
        {
            ChannelRangeSet.ChannelRange range = _ranges[i];
            if (range.Channel == channel)
            {
                if (range.Start - 1 == note)
                {
                    range.Start = note;
                    extended = true;
                    break;
                }
                else if (range.End + 1 == note)
                {
                    range.End = note;
                    extended = true;
                    break;
                }
            }
        }

        if (!extended)
        {
            _ranges.Add(new ChannelRange
            {
                Start = note,
                End = note,
                Channel = channel
            });
        }

        SortAndMerge();
    }

    public void SortAndMerge()
    {
        _ranges = _ranges.OrderBy((ChannelRange a) => a.Channel).ThenBy((ChannelRange a) => a.Start).ToList();
        // Ranges merge when they overlap or sit next to each other (End >= next Start - 1), e.g.
        // 60-64 and 65-70 become 60-70. The i-- keeps the grown range as the current one, so it is
        // checked against its new neighbour too.
        for (int i = 0; i < _ranges.Count - 1; i++)
        {
            ChannelRangeSet.ChannelRange range = _ranges[i];
            ChannelRangeSet.ChannelRange nextRange = _ranges[i + 1];
            if (range.Channel == nextRange.Channel && range.End >= nextRange.Start - 1)
            {
                range.End = Math.Max(range.End, nextRange.End);
                _ranges.RemoveAt(i + 1);
                i--;
            }
        }
    }

    public void Parse(string text)
    {
        // The set is cleared first, so null or blank text leaves it empty.
        _ranges.Clear();
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        StringPointer stringPointer = new StringPointer(text);
        // A channel prefix stays in force for every note after it until another prefix appears.
        int channel = -1;
        while (stringPointer[0] != '\0')
        {
            stringPointer.SkipWhiteSpace();
            // Digits followed by ':' are a 1-based channel, turned into 0-based and clamped to
            // 0..15: "10:" gives 9, "0:" gives 0, "20:" gives 15. Without the colon the pointer
            // rewinds, so the digits are read as a note.
            if (char.IsDigit(stringPointer[0]))
            {
                int digitsStart = stringPointer.Position;
                while (char.IsDigit(stringPointer[0]))
                {
                    stringPointer++;
                }

                int digitsEnd = stringPointer.Position;
                stringPointer.SkipWhiteSpace();
                if (stringPointer[0] == ':')
                {
                    channel = int.Parse(stringPointer.Extract(digitsStart, digitsEnd)) - 1;
                    if (channel < 0)
                    {
                        channel = 0;
                    }

                    if (channel > 15)
                    {
                        channel = 15;
                    }

                    stringPointer++;
                }
                else
                {
                    stringPointer.Position = digitsStart;
                }
            }

            // "*:" sets the channel back to -1. A star without a colon is rewound and left to the
            // note parser.
            if (stringPointer[0] == '*')
            {
                int starPosition = stringPointer.Position;
                stringPointer++;
                stringPointer.SkipWhiteSpace();
                if (stringPointer[0] == ':')
                {
                    channel = -1;
                }
                else
                {
                    stringPointer.Position = starPosition;
                }
            }

            int start;
            int end;
            // A note may be followed by '-' and a second note. If the second note fails to parse,
            // the range is the single note. Reversed bounds are swapped, so "64-60" stores 60-64.
            if (NoteNumbers.TryParseNote(stringPointer, out start))
            {
                end = start;
                stringPointer.SkipWhiteSpace();
                if (stringPointer[0] == '-')
                {
                    stringPointer++;
                    stringPointer.SkipWhiteSpace();
                    if (!NoteNumbers.TryParseNote(stringPointer, out end))
                    {
                        end = start;
                    }
                }

                if (start > end)
                {
                    int oldStart = start;
                    start = end;
                    end = oldStart;
                }

                _ranges.Add(new ChannelRange
                {
                    Channel = channel,
                    Start = start,
                    End = end
                });
            }
            else
            {
                // Any character that does not start a note is skipped one at a time, so
                // unrecognised text is dropped.
                stringPointer++;
            }
        }

        SortAndMerge();
    }

    public string Format()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        // No range that Parse produces has channel -2, so the first range always writes its
        // channel prefix.
        int lastChannel = -2;
        for (int i = 0; i < _ranges.Count; i += 1)
        {
            if (i > 0)
            {
                stringBuilder.Append(StringDecoder.GetString(1410061829));
            }

            ChannelRangeSet.ChannelRange range = _ranges[i];
            // Because the list is sorted by channel, each channel's prefix is written once, before
            // its first range. Channels are written 1-based: a stored 9 appears as "10:".
            if (range.Channel != lastChannel)
            {
                if (range.Channel == -1)
                {
                    stringBuilder.Append(StringDecoder.GetString(1409880835));
                }
                else
                {
                    stringBuilder.Append((range.Channel + 1).ToString());
                    stringBuilder.Append(':');
                }

                lastChannel = range.Channel;
            }

            // A one-note range is written as the single note. Otherwise a format string joins the
            // start and end notes.
            if (range.Start == range.End)
            {
                stringBuilder.Append(NoteNumbers.FormatNote(range.Start));
            }
            else
            {
                stringBuilder.AppendFormat(StringDecoder.GetString(1410030778), NoteNumbers.FormatNote(range.Start),
                    NoteNumbers.FormatNote(range.End));
            }
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Start and End are inclusive note numbers. The fields are public and mutable, and Add and
    /// SortAndMerge edit them in place.
    /// </summary>
    public sealed class ChannelRange
    {
        public int Start;
        public int End;
        public int Channel;
    }
}
