/*
 * Keeps a case-insensitive table of named values, each computed on demand by a factory: formatted
 * date and time parts, a tick count and special folder paths. Script lookups reach them through
 * IScriptRunner.TryGetValue, which hands out the entry itself so visitors can attach to it. The
 * date and time factories read the cached _now, which UpdateNow sets when the BusyTracker reports
 * that progress began. Refresh compares the current time with the previous refresh and raises only
 * the tokens whose time unit changed, so their subscribers re-read them.
 */
using System;
using System.Collections.Generic;
using System.IO;

sealed class TokenProvider : IScriptRunner
{
    public TokenProvider(BusyTracker busy)
    {
        // This runs before _busy is assigned, which works because SetToken never touches _busy and
        // the lambdas only capture this until they are read.
        RegisterTokens();
        _busy = busy;
        // Until the tracker first calls UpdateNow, _now stays default(DateTime), so the date and
        // time tokens read as year 1.
        _busy.AddProgressBegan(UpdateNow);
    }

    BusyTracker _busy;
    DateTime _now;
    /// <summary>
    /// Starting at construction time means the first Refresh raises only units that changed since
    /// then, plus the tick token, which is always raised.
    /// </summary>
    DateTime _lastRefresh = DateTime.Now;
    Dictionary<string, TokenEntry> _tokens = new Dictionary<string, TokenEntry>(StringComparer.InvariantCultureIgnoreCase);

    public IEnumerable<string> TokenNames()
    {
        return _tokens.Keys;
    }

    /// <summary>
    /// A null factory removes the token. Otherwise any existing entry is replaced by a new
    /// TokenEntry with no visitors, so visitors attached to the old entry are not notified through
    /// the new one.
    /// </summary>
    public void SetToken(string name, Func<object> valueFactory)
    {
        if (valueFactory == null)
        {
            _tokens.Remove(name);
            return;
        }

        _tokens[name] = new TokenEntry(name, valueFactory);
    }

    public void RemoveToken(string name)
    {
        _tokens.Remove(name);
    }

    /// <summary>
    /// An unknown name is ignored. Notification runs inside a Begin/EndBusy bracket.
    /// </summary>
    public void RaiseToken(string name)
    {
        _busy.BeginBusy();
        TokenEntry entry;
        if (_tokens.TryGetValue(name, out entry))
        {
            entry.NotifySubscribers();
        }
        _busy.EndBusy();
    }

    /// <summary>
    /// Each unit is compared on its own against _lastRefresh. For example, going from 10:59:59 to
    /// 11:00:00 raises the tick, second and minute tokens, the four hour tokens, and nothing for
    /// day, month or year.
    /// </summary>
    public void Refresh()
    {
        var now = DateTime.Now;
        // The outer busy bracket wraps all the nested RaiseToken calls in one busy span.
        _busy.BeginBusy();

        RaiseToken(StringDecoder.GetString(1409880044));

        if (now.Second != _lastRefresh.Second)
        {
            RaiseToken(StringDecoder.GetString(1409880001));
        }

        if (now.Minute != _lastRefresh.Minute)
        {
            RaiseToken(StringDecoder.GetString(1410029435));
        }

        if (now.Hour != _lastRefresh.Hour)
        {
            RaiseToken(StringDecoder.GetString(1409879926));
            RaiseToken(StringDecoder.GetString(1409879947));
            RaiseToken(StringDecoder.GetString(1409879954));
            RaiseToken(StringDecoder.GetString(1409879978));
        }

        // This catches a crossing of noon or midnight, for example hour 11 to 12, or 23 to 0.
        if ((now.Hour < 12) != (_lastRefresh.Hour < 12))
        {
            RaiseToken(StringDecoder.GetString(1409880025));
        }

        if (now.Day != _lastRefresh.Day)
        {
            RaiseToken(StringDecoder.GetString(1409879074));
            RaiseToken(StringDecoder.GetString(1409879103));
            RaiseToken(StringDecoder.GetString(1409879124));
            RaiseToken(StringDecoder.GetString(1409879132));

            // Week tokens are checked only on a day change. A month change counts too because
            // week-of-month restarts on the first of the month.
            if (WeekOfYear(now) != WeekOfYear(_lastRefresh) || now.Month != _lastRefresh.Month)
            {
                RaiseToken(StringDecoder.GetString(1409879265));
                RaiseToken(StringDecoder.GetString(1409879294));
                RaiseToken(StringDecoder.GetString(1409875985));
                RaiseToken(StringDecoder.GetString(1409879813));
            }
        }

        if (now.Month != _lastRefresh.Month)
        {
            RaiseToken(StringDecoder.GetString(1410013629));
            RaiseToken(StringDecoder.GetString(1409879159));
            RaiseToken(StringDecoder.GetString(1409879166));
            RaiseToken(StringDecoder.GetString(1409879203));
        }

        if (now.Year != _lastRefresh.Year)
        {
            RaiseToken(StringDecoder.GetString(1409879232));
            RaiseToken(StringDecoder.GetString(1409879252));
        }

        _busy.EndBusy();
        // Stored only after notification, so every comparison above used the previous refresh
        // time.
        _lastRefresh = now;
    }

    /// <summary>
    /// start is the OLE date of the Sunday on or before 1 January, since DayOfWeek has Sunday as 0.
    /// Weeks are counted from that day. If 1 January is a Wednesday (3), start is three days
    /// earlier: 4 January gives 6/7 = 0, so week 1, and Sunday 5 January gives 7/7 = 1, so week 2.
    /// The time-of-day fraction in date.ToOADate() never moves a result across a week boundary.
    /// </summary>
    int WeekOfYear(DateTime date)
    {
        var firstDay = new DateTime(date.Year, 1, 1);
        int start = (int)(firstDay.ToOADate() - (int)firstDay.DayOfWeek);
        return (int)((date.ToOADate() - start) / 7d) + 1;
    }

    int WeekOfYear()
    {
        return WeekOfYear(_now);
    }

    /// <summary>
    /// This uses the same Sunday-anchored count as WeekOfYear, but from the first of _now's month.
    /// </summary>
    int WeekOfMonth()
    {
        var firstDay = new DateTime(_now.Year, _now.Month, 1);
        int start = (int)(firstDay.ToOADate() - (int)firstDay.DayOfWeek);
        return (int)((_now.ToOADate() - start) / 7d) + 1;
    }

    /// <summary>
    /// Maps 0 to 12 and 13 to 1, while 12 stays 12.
    /// </summary>
    int Hour12()
    {
        int hour = _now.Hour % 12;
        if (hour != 0)
            return hour;
        return 12;
    }

    void RegisterTokens()
    {
        // Date
        SetToken(StringDecoder.GetString(1409879074), () => _now.ToString(StringDecoder.GetString(1409875992)));
        SetToken(StringDecoder.GetString(1409879103), () => _now.ToString(StringDecoder.GetString(1409876006)));
        SetToken(StringDecoder.GetString(1409879124), () => _now.Day.ToString());
        SetToken(StringDecoder.GetString(1409879132), () => _now.Day.ToString(StringDecoder.GetString(1410013912)));
        SetToken(StringDecoder.GetString(1410013629), () => _now.Month.ToString());
        SetToken(StringDecoder.GetString(1409879159), () => _now.Month.ToString(StringDecoder.GetString(1410013912)));
        SetToken(StringDecoder.GetString(1409879166), () => _now.ToString(StringDecoder.GetString(1409876019)));
        SetToken(StringDecoder.GetString(1409879203), () => _now.ToString(StringDecoder.GetString(1409876025)));
        // Takes the last two digits of the year, for example 2026 gives 26, and formats them with
        // the same format string the padded day and month tokens use.
        SetToken(StringDecoder.GetString(1409879232), () => (_now.Year % 100).ToString(StringDecoder.GetString(1410013912)));
        SetToken(StringDecoder.GetString(1409879252), () => _now.Year.ToString(StringDecoder.GetString(1409876038)));
        SetToken(StringDecoder.GetString(1409879265), () => WeekOfYear().ToString());
        SetToken(StringDecoder.GetString(1409879294), () => WeekOfYear().ToString(StringDecoder.GetString(1410013912)));
        SetToken(StringDecoder.GetString(1409875985), () => WeekOfMonth().ToString());
        SetToken(StringDecoder.GetString(1409879813), () => WeekOfMonth().ToString(StringDecoder.GetString(1410013912)));

        // Time
        SetToken(StringDecoder.GetString(1409880044), () => Environment.TickCount64.ToString());
        SetToken(StringDecoder.GetString(1409879926), () => Hour12().ToString(StringDecoder.GetString(1410058902)));
        SetToken(StringDecoder.GetString(1409879947), () => Hour12().ToString(StringDecoder.GetString(1410013912)));
        SetToken(StringDecoder.GetString(1409879954), () => _now.Hour.ToString(StringDecoder.GetString(1410058902)));
        SetToken(StringDecoder.GetString(1409879978), () => _now.Hour.ToString(StringDecoder.GetString(1410013912)));
        SetToken(StringDecoder.GetString(1410029435), () => _now.Minute.ToString(StringDecoder.GetString(1410013912)));
        SetToken(StringDecoder.GetString(1409880001), () => _now.Second.ToString(StringDecoder.GetString(1410013912)));
        // Yields one string from hour 12 onward. Otherwise it yields the same string as the
        // token's own name.
        SetToken(StringDecoder.GetString(1409880025), () =>
        {
            if (_now.Hour >= 12)
                return StringDecoder.GetString(1409876051);
            return StringDecoder.GetString(1409880025);
        });

        // Folders
        SetToken(StringDecoder.GetString(1409878764), () => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        SetToken(StringDecoder.GetString(1409878782), () => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        SetToken(StringDecoder.GetString(1409879314), () => Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory));
        SetToken(StringDecoder.GetString(1409879334), () => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        SetToken(StringDecoder.GetString(1409879344), () => Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
        SetToken(StringDecoder.GetString(1409879360), () => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        SetToken(StringDecoder.GetString(1409879382), () => Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
        SetToken(StringDecoder.GetString(1409879392), () => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
        SetToken(StringDecoder.GetString(1409879415), () => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
        SetToken(StringDecoder.GetString(1409879428), () => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
        SetToken(StringDecoder.GetString(1410058968), () => Environment.GetFolderPath(Environment.SpecialFolder.System));
        SetToken(StringDecoder.GetString(1409879454), () => Environment.GetFolderPath(Environment.SpecialFolder.SystemX86));
        SetToken(StringDecoder.GetString(1409879470), () => Path.GetTempPath());
        SetToken(StringDecoder.GetString(1409879483), () => Environment.GetFolderPath(Environment.SpecialFolder.Windows));
    }

    /// <summary>
    /// No callable functions are exposed, so every invocation reports not found with a null result.
    /// </summary>
    bool IScriptRunner.TryInvoke(string name, object[] args, out object result)
    {
        result = null;
        return false;
    }

    /// <summary>
    /// The TokenEntry itself is returned, not its current value, so the caller gets an
    /// IObservableValue it can read and attach to.
    /// </summary>
    bool IScriptRunner.TryGetValue(string name, out object value)
    {
        TokenEntry entry;
        if (!_tokens.TryGetValue(name, out entry))
        {
            value = null;
            return false;
        }

        value = entry;
        return true;
    }

    void UpdateNow()
    {
        _now = DateTime.Now;
    }

    /// <summary>
    /// The observable wrapper for one token. Each read of Value runs the factory again.
    /// </summary>
    sealed class TokenEntry : IObservableValue
    {
        public TokenEntry(string name, Func<object> valueFactory)
        {
            this.name = name;
            this.valueFactory = valueFactory;
        }

        public string name;
        public Func<object> valueFactory;
        /// <summary>
        /// Created lazily on the first Attach and holding visitors through weak references.
        /// </summary>
        WeakReferenceList<IValueVisitor> _visitors;

        object IObservableValue.Value
        {
            get
            {
                return valueFactory();
            }
        }

        /// <summary>
        /// Does nothing when no visitor has ever attached.
        /// </summary>
        public void NotifySubscribers()
        {
            if (_visitors != null)
            {
                EnumerableExtensions2.ForEachItem(_visitors.Enumerate(), visitor => visitor.Visit(this));
            }
        }

        void IObservableValue.Attach(IValueVisitor visitor)
        {
            if (_visitors == null)
                _visitors = new WeakReferenceList<IValueVisitor>();
            _visitors.Add(visitor);
        }

        /// <summary>
        /// A Detach that arrives before any Attach is ignored.
        /// </summary>
        void IObservableValue.Detach(IValueVisitor visitor)
        {
            if (_visitors != null)
                _visitors.Remove(visitor);
        }
    }
}
