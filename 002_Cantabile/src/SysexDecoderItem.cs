/*
 * A MIDI filter item that matches sysex messages against a bit pattern. It carries the channel,
 * controller kind, controller number and value, each serialised through a Json attribute. Every
 * setter stores its value and then passes it with a numeric slot to SetAndNotify. Setting
 * SysexPattern rebuilds the matcher with three defined variables, loads the pattern and publishes
 * a handle from a loader. UIText falls back to a fixed message when no pattern has been set.
 */
using Topten.JsonKit;

internal sealed class SysexDecoderItem : FilterItemBase
{
	BitPatternMatcher _matcher;
	InitialLoader _loader;
	Cantabile.ControllerKind _controllerKind;
	int _controller;
	int _value;
	int _channel = -1;
	bool _suppress = true;

	public SysexDecoderItem() : base(Cantabile.Core.MidiFilterItemType.SysexDecoder)
	{
	}

	[Json("sysexPattern")]
	public string SysexPattern
	{
		get
		{
			if (_matcher != null)
				return _matcher.GetPatternText();
			return null;
		}
		set
		{
			// Each assignment creates a fresh matcher, so the previous pattern and its variables
			// are discarded. The variables are defined before SetPattern is called.
			_matcher = new BitPatternMatcher();
			_matcher.DefineVariable(StringDecoder.GetString2(1410037017), 1);
			_matcher.DefineVariable(StringDecoder.GetString2(1410037024), 2);
			_matcher.DefineVariable(StringDecoder.GetString2(1410037038), 3);
			_matcher.SetPattern(value);
			_loader = new InitialLoader(_matcher);
			// The loader is built from the matcher only after the pattern is set, and the handle
			// it returns is what gets published.
			SetAndNotify(80, _loader.GetHandle3());
		}
	}

	public string GetPatternSummary()
	{
		if (_matcher == null)
			return null;
		// Returns the matcher's error text, not a summary. UIText adds a marker to its output when
		// this is not null.
		return _matcher.GetError();
	}

	[Json("channel")]
	public int Channel
	{
		get { return _channel; }
		set { SetAndNotify(53, _channel = value); }
	}

	[Json("controllerKind")]
	public Cantabile.ControllerKind ControllerKind
	{
		get { return _controllerKind; }
		// The enum is stored and then cast to int for the notification.
		set { SetAndNotify(72, (int)(_controllerKind = value)); }
	}

	[Json("controller")]
	public int Controller
	{
		get { return _controller; }
		set { SetAndNotify(3, _controller = value); }
	}

	[Json("value")]
	public int Value
	{
		get { return _value; }
		set { SetAndNotify(81, _value = value); }
	}

	[Json("suppress")]
	public bool Suppress
	{
		get { return _suppress; }
		set
		{
			_suppress = value;
			// The notified value is the inverse of the stored flag: setting Suppress to true sends
			// false.
			SetAndNotify(6, !value);
		}
	}

	public override string UIText()
	{
		{
			if (SysexPattern == null)
				return Localizer.Translate(StringDecoder.GetString2(1410037045), null);

			return string.Format(Localizer.Translate(StringDecoder.GetString2(1410037081), null),
				GetPatternSummary() != null ? StringDecoder.GetString2(1410037112) : string.Empty,
				SysexPattern);
		}
	}
}
