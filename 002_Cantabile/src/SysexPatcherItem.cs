/*
 * MIDI filter item holding a decode and an encode bit pattern, whose compiled handles and variable
 * count it publishes through SetAndNotify. Setting either pattern recompiles both through
 * SetPatterns, which passes in the other pattern's current text. Variables first met while
 * compiling decode are numbered and defined in both matchers. Matcher errors feed
 * DescribePatterns, and through it UIText.
 */
using Cantabile.Core;
using Topten.JsonKit;

internal sealed class SysexPatcherItem : FilterItemBase
{
    BitPatternMatcher _decodeMatcher;
    InitialLoader _decodeLoader;
    BitPatternMatcher _encodeMatcher;
    InitialLoader _encodeLoader;

    public SysexPatcherItem() : base(MidiFilterItemType.SysexPatcher)
    {
    }

    void SetPatterns(string decodePattern, string encodePattern)
    {
        // Numbering starts at 1, and the published count is one past the last index. For example,
        // two new names in decode become 1 and 2, and 3 is published.
        byte variableIndex = 1;
        _decodeMatcher = new BitPatternMatcher();
        _encodeMatcher = new BitPatternMatcher();
        _decodeMatcher.VariableNotFoundHandler = (name) =>
        {
            _decodeMatcher.DefineVariable(name, variableIndex);
            _encodeMatcher.DefineVariable(name, variableIndex);
            variableIndex++;
        };
        _decodeMatcher.SetPattern(decodePattern);
        _decodeLoader = new InitialLoader(_decodeMatcher);
        SetAndNotify(88, _decodeLoader.GetHandle3());
        _encodeMatcher.SetPattern(encodePattern);
        _encodeLoader = new InitialLoader(_encodeMatcher);
        SetAndNotify(89, _encodeLoader.GetHandle3());
        SetAndNotify(90, variableIndex);
        // The handler exists only during SetPatterns, so later matcher activity does not define
        // variables.
        _decodeMatcher.VariableNotFoundHandler = null;
    }

    [Json("decodePattern")]
    public string DecodePattern
    {
        get
        {
            if (_decodeMatcher != null)
                return _decodeMatcher.GetPatternText();
            return null;
        }
        set
        {
            // On first load the other pattern is still null, and both matchers are rebuilt anyway.
            SetPatterns(value, EncodePattern);
        }
    }

    [Json("encodePattern")]
    public string EncodePattern
    {
        get
        {
            if (_encodeMatcher != null)
                return _encodeMatcher.GetPatternText();
            return null;
        }
        set
        {
            SetPatterns(DecodePattern, value);
        }
    }

    public string GetDecodeText()
    {
        if (_decodeMatcher == null)
            return null;
        return _decodeMatcher.GetError();
    }

    public string GetEncodeText()
    {
        if (_encodeMatcher == null)
            return null;
        return _encodeMatcher.GetError();
    }

    public string DescribePatterns()
    {
        // A decode error takes precedence; an encode error is reported only when decode has none.
        if (!string.IsNullOrEmpty(GetDecodeText()))
            return string.Format(StringDecoder.GetString(1410037192), GetDecodeText());
        if (!string.IsNullOrEmpty(GetEncodeText()))
            return string.Format(StringDecoder.GetString(1410037216), GetEncodeText());
        return null;
    }

    public override string UIText()
    {
        if (DecodePattern == null && EncodePattern == null)
            return Localizer.Translate(StringDecoder.GetString(1410037240), null);

        // A marker is appended whenever DescribePatterns finds an error.
        return string.Format(Localizer.Translate(StringDecoder.GetString(1410036764), null), DecodePattern, EncodePattern, DescribePatterns() != null ? StringDecoder.GetString(1410037112) : string.Empty);
    }
}
