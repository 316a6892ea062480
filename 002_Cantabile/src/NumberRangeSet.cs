/*
 * Stores a set of integers as inclusive From–To ranges and converts it to and from comma-separated
 * text such as 1-4,7, reading and writing values as plain integers or as note names. Add and
 * Normalize keep the list sorted with no touching or overlapping ranges. Parse only appends in
 * text order, merging just a range that starts right after the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.GuiKit;

sealed class NumberRangeSet
{
    public sealed class Range2
    {
        public int From;
        public int To;
    }

    public bool IsEmpty()
    {
        return Ranges.Count == 0;
    }

    public int TotalCount()
    {
        int n = 0;
        foreach (var r in Ranges)
        {
            // Bounds are inclusive, so a range 3–5 adds 3.
            n += r.To - r.From + 1;
        }
        return n;
    }
    
    public bool Contains(int n)
    {
        for (int i = Ranges.Count - 1; i >= 0; i--)
        {
            var x = Ranges[i];
            if (n >= x.From && n <= x.To)
                return true;
        }

        return false;
    }

    public void Add(int v)
    {
        // Work out if it's already contained
        if (Contains(v))
            return;

        // Find some range that this fits on the boundary of
        bool bFound = false;
        // With ranges 1–3 and 5–7, Add(4) extends the first to 1–4, and Normalize then joins it
        // with 5–7 into 1–7.
        for (int i=0; i<Ranges.Count; i++)
        {
            var r = Ranges[i];
            if (r.From - 1 == v)
            {
                r.From = v;
                bFound = true;
                break;
            }
            else if (r.To + 1 == v)
            {
                r.To = v;
                bFound = true;
                break;
            }
        }

        // Not found, insert a new one
        if (!bFound)
            Ranges.Add(new Range2 { From = v, To = v });

        Normalize();
    }

    public void Normalize()
    {
        // Sorting first is required because the loop below only compares neighbours.
        Ranges = Ranges.OrderBy(x => x.From).ToList();
        for (int i=0; i<Ranges.Count-1; i++)
        {
            var r = Ranges[i];
            var next = Ranges[i + 1];
            // Touching ranges merge as well as overlapping ones, so 1–4 and 5–9 give 1–9. The i--
            // makes the merged range be compared again with its new neighbour.
            if (r.To >= next.From - 1)
            {
                r.To = Math.Max(r.To, next.To);
                Ranges.RemoveAt(i + 1);
                i--;
            }
        }
    }

    public bool TryParseValue(StringPointer t, bool bNoteNames, out int result)
    {
        if (bNoteNames)
        {
            return NoteNumbers.TryParseNote(t, out result);
        }
        else
        {
            return t.ParseInt(out result);
        }
    }

    public void Parse(string s, bool bNoteNames )
    {
        Ranges.Clear();

        if (string.IsNullOrWhiteSpace(s))
            return;

        StringPointer t = new StringPointer(s);
        // Runs until the pointer reads a zero character; a character that starts no value, such as
        // a comma, is skipped one at a time.
        while (t[0] != 0)
        {
            int from;
            if (TryParseValue(t, bNoteNames, out from))
            {
                int to = from;
                t.SkipWhiteSpace();
                if (t[0]=='-')
                {
                    t++;
                    t.SkipWhiteSpace();
                    // If nothing valid follows the dash, the entry becomes the single value from.
                    if (!TryParseValue(t, bNoteNames, out to))
                        to = from;
                }

                // Reversed bounds are swapped, so 9-5 becomes 5–9.
                if (from > to)
                {
                    var temp = from;
                    from = to;
                    to = temp;
                }

                // Only the last range is checked: 1-3,4-6 becomes 1–6, but 5,1-9 stays as two
                // ranges.
                if (Ranges.Count > 0 && from == Ranges[Ranges.Count - 1].To + 1)
                {
                    Ranges[Ranges.Count - 1] = new Range2 { From = Ranges[Ranges.Count - 1].From, To = to };
                }
                else
                {
                    Ranges.Add(new Range2 { From = from, To = to });
                }
            }
            else
            {
                t++;
            }
        }

    }

    public string FormatRanges(bool bNoteNames)
    {
        StringBuilder sb = new StringBuilder();
        for (int i=0; i<Ranges.Count; i++)
        {
            if (i > 0)
                sb.Append(',');

            var r = Ranges[i];

            if (bNoteNames)
            {
                if (r.From == r.To)
                    sb.Append(NoteNumbers.FormatNote(r.From));
                else
                {
                    sb.AppendFormat("{0}-{1}" , NoteNumbers.FormatNote(r.From), NoteNumbers.FormatNote(r.To));
                }
            }
            else
            {
                if (r.From == r.To)
                    sb.Append(r.From.ToString());
                else
                {
                    sb.AppendFormat("{0}-{1}", r.From , r.To );
                }
            }
        }

        return sb.ToString();
    }

    List<Range2> Ranges = new List<Range2>();
}
