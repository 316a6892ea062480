/*
 * Builds a dialog filled from a LoopRegion with its name, colour, start, end and loop count,
 * showing the range as musical time or as whole seconds depending on the time format passed in. On
 * OK, each range field is converted back through the tempo map only if its text changed. The
 * resulting range is swapped into order, rejected if empty or overlapping another region, and
 * confirmed by prompt when under two seconds; only then are all values written to the region and
 * base.OnOK called.
 */
using System.Collections.Generic;
using Cantabile;
using Topten.GuiKit;

/// <summary>
/// Dialog for editing a loop region's name, colour, range and loop count
/// </summary>
public sealed class TimeRangeDialog : Dialog
{
    public TimeRangeDialog(LoopRegion region, IEnumerable<LoopRegion> otherRegions, TempoMap tempoMap, TimeFormat timeFormat)
    {
        Title = Localizer.Translate(StringDecoder.GetString(1410023190), null);
        _Region = region;
        _TempoMap = tempoMap;
        _TimeFormat = timeFormat;
        _OtherRegions = otherRegions;

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews = new View[]
            {
                new GridLayout()
                {
                    // Two auto-sized columns pair each label with the control after it in
                    // InitSubViews order.
                    Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410012568), null)),
                        _NameField = new TextField() { Text = _Region.GetRegionName() },

                        new Label(Localizer.Translate(StringDecoder.GetString(1410023208), null)),
                        _ColorCombo = new ColorComboBox() { SelectedItem = _Region.Color, Width = AutoSize.FillParent },

                        new Label(Localizer.Translate(StringDecoder.GetString(1410023226), null)),
                        _StartField = new ParsedTextField(),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410023251), null)),
                        _EndField = new ParsedTextField(),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410023270), null)),
                        new LinearLayout(Orientation.Horizontal)
                        {
                            Gravity = Gravity.Left | Gravity.CenterVertical,
                            Spacing = 10,
                            InitSubViews = new View[]
                            {
                                _LoopCountField = new OptionalIntegerField()
                                {
                                    Width = AutoSize.FillParent,
                                    MinValue = 0,
                                    Value = _Region.GetLoopCount(),
                                },
                                new TextView(Localizer.Translate(StringDecoder.GetString(1410023291), null)),
                            },
                        },
                    },
                },
                new OKCancelButtons(Orientation.Horizontal),
            },
        };

        // Show the current range
        if (timeFormat == TimeFormat.Musical)
        {
            _StartField.SetParsedValue(new ObjectOrNumber(_TempoMap.PositionToMusicalTime(_Region.GetStartPosition())));
            _EndField.SetParsedValue(new ObjectOrNumber(_TempoMap.PositionToMusicalTime(_Region.GetEndPosition())));
        }
        else
        {
            // Integer division shows whole seconds only: a start at 2,750,000 microseconds
            // displays as 2, which is why unchanged text is never parsed back and the exact
            // position is kept.
            _StartField.SetParsedValue(new ObjectOrNumber(_TempoMap.PositionToMicroseconds(_Region.GetStartPosition()) / 1000000L));
            _EndField.SetParsedValue(new ObjectOrNumber(_TempoMap.PositionToMicroseconds(_Region.GetEndPosition()) / 1000000L));
        }

        // Remember the original text so unedited values aren't re-parsed
        _OriginalStartText = _StartField.Text;
        _OriginalEndText = _EndField.Text;
    }

    protected override void OnOK()
    {
        long start = _Region.GetStartPosition();
        long end = _Region.GetEndPosition();

        if (_OriginalStartText != _StartField.Text)
        {
            // A number is taken as seconds and scaled to microseconds, so 1.5 becomes 1,500,000
            // before conversion to a position; anything else is treated as a musical time
            // reference.
            if (_StartField.GetParsedValue().IsNumber)
                start = _TempoMap.MicrosecondsToPosition((long)(_StartField.GetParsedValue().Number * 1e6));
            else
                start = _TempoMap.MusicalTimeToPosition(_StartField.GetParsedValue().Reference);
        }

        if (_OriginalEndText != _EndField.Text)
        {
            if (_EndField.GetParsedValue().IsNumber)
                end = _TempoMap.MicrosecondsToPosition((long)(_EndField.GetParsedValue().Number * 1e6));
            else
                end = _TempoMap.MusicalTimeToPosition(_EndField.GetParsedValue().Reference);
        }

        // Make sure the range is in order
        if (start > end)
        {
            // A reversed entry is accepted and swapped, so a start of 800 and end of 200 becomes
            // 200 to 800.
            long temp = start;
            start = end;
            end = temp;
        }

        if (start == end)
        {
            // A zero-length range shows an error and returns without calling base.OnOK or changing
            // the region.
            MessageBox.Error(StringDecoder.GetString(1410023310));
            return;
        }

        // Check for overlaps with other regions
        if (_OtherRegions != null)
        {
            foreach (var other in _OtherRegions)
            {
                // Half-open overlap test that skips the region itself: another region ending
                // exactly where this one starts, such as 0–100 against 100–200, does not count.
                if (other != _Region && other.GetStartPosition() < end && other.GetEndPosition() > start)
                {
                    MessageBox.Error(StringDecoder.GetString(1410023359));
                    return;
                }
            }
        }

        // Confirm very short ranges
        if (_TempoMap.PositionToMicroseconds(end) - _TempoMap.PositionToMicroseconds(start) < 2000000L && !MessageBox.PromptYesNo(StringDecoder.GetString(1410023409)))
            return;

        // The region is changed only after every check passed and any short-range prompt was
        // accepted; the check above compares microseconds, so 2,000,000 means two seconds under
        // the tempo map.
        _Region.SetStartPosition(start);
        _Region.SetEndPosition(end);
        _Region.SetRegionName(_NameField.Text);
        _Region.Color = _ColorCombo.SelectedItem;
        _Region.SetLoopCount(_LoopCountField.Value);

        base.OnOK();
    }

    LoopRegion _Region;
    TempoMap _TempoMap;
    IEnumerable<LoopRegion> _OtherRegions;
    TimeFormat _TimeFormat;
    string _OriginalStartText;
    string _OriginalEndText;
    TextField _NameField;
    ColorComboBox _ColorCombo;
    ParsedTextField _StartField;
    ParsedTextField _EndField;
    /// <summary>
    /// Declared as IntegerField but holds an OptionalIntegerField; its Value, zero for an empty
    /// entry, goes straight to SetLoopCount.
    /// </summary>
    IntegerField _LoopCountField;

    /// <summary>
    /// Integer field that shows zero as a word and accepts an empty entry as zero
    /// </summary>
    sealed class OptionalIntegerField : IntegerField
    {
        public override bool OnParse(string text, out int value)
        {
            // An empty entry or the exact translated zero word both parse as 0; anything else,
            // including that word in another case, goes to base parsing.
            if (text == Localizer.Translate(StringDecoder.GetString(1410023173), null) || string.IsNullOrEmpty(text))
            {
                value = 0;
                return true;
            }
            return base.OnParse(text, out value);
        }

        public override string OnFormat(int value)
        {
            // Zero formats as the same translated word that OnParse accepts, so a displayed zero
            // parses back to 0.
            if (value == 0)
                return Localizer.Translate(StringDecoder.GetString(1410023173), null);
            return base.OnFormat(value);
        }
    }
}
