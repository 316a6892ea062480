/*
 * Publishes built-in variables to a script dispatcher: date and time parts, special folder paths
 * and process counters. Each variable is a named entry whose value comes from a callback and which
 * observers can attach to. The constructor creates the dispatcher, registers the store with it,
 * hooks the progress-began handler that sets _date, and registers every variable. Refresh samples
 * counters and the clock, compares them with the previous call, and notifies only the affected
 * names, all inside one dispatcher scope. Scripts read a variable through
 * IScriptRunner.TryGetValue.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;
using System.Collections;
using Topten.GuiKit;
using Topten.JsonKit;
using Topten.RichTextKit;


public sealed class SystemVariableStore : IScriptRunner
{
    private readonly BusyTracker _dispatcher;
    private readonly Expression2 _bindings;
    /// <summary>
    /// Optional supplier of the project audio CPU figure; Refresh uses 0 when it is null.
    /// </summary>
    public Func<double> ValueSource;
    private int _cpuCoreCount;
    private MemoryCounters _systemInfo;
    /// <summary>
    /// Holds the page-fault delta between the last two Refresh calls, not a running total.
    /// </summary>
    private uint _performanceWarningsDetected;
    private double _projectAudioCpu;
    /// <summary>
    /// The CPU time sample from the previous Refresh, kept so the next call can turn the two
    /// samples into _projectAudioLoad.
    /// </summary>
    private PerfCounterRange _cpuTimes;
    private PerfCounterRange _projectAudioLoad;
    /// <summary>
    /// Every date and time variable formats this value. Only the progress-began handler sets it;
    /// Refresh does not.
    /// </summary>
    private DateTime _date;
    /// <summary>
    /// Names compare case-insensitively, so registering a name that differs only in case from an
    /// existing one replaces that entry.
    /// </summary>
    private Dictionary<string, VariableEntry> _builtInVariables = new Dictionary<string, VariableEntry>(StringComparer.InvariantCultureIgnoreCase);
    /// <summary>
    /// Clock reading from the previous Refresh, seeded at construction so the first Refresh
    /// compares against creation time.
    /// </summary>
    private DateTime _dtLast = DateTime.Now;

    internal SystemVariableStore()
    {
        _dispatcher = new BusyTracker();
        GetDispatcher().RegisterScriptObject("", this, true);
        // Until this handler first runs, _date is default(DateTime), and the date and time
        // variables format that value.
        GetDispatcher().AddProgressBegan(() => _date = DateTime.Now);

        _bindings = new Expression2(GetDispatcher());

        Register("currentDate", () => _date.ToString(""));
        Register("currentDDD", () => _date.ToString(""));
        Register("currentD", () => _date.Day.ToString());
        Register("currentDD", () => _date.Day.ToString("D2"));
        Register("currentM", () => _date.Month.ToString());
        Register("currentMM", () => _date.Month.ToString("D2"));
        Register("currentMMM", () => _date.ToString(""));
        Register("currentMMMM", () => _date.ToString("MMMM"));
        // Year % 100 padded to two digits, so a year ending in 07 gives 7 and then "07".
        Register("currentYY", () => (_date.Year % 100).ToString("D2"));
        Register("currentYYYY", () => _date.Year.ToString("D4"));
        Register("currentWeek", () => CurrentWeekOfYear.ToString());
        Register("currentWeekIso", () => CurrentWeekOfYear.ToString("D2"));
        Register("currentWeekOfMonth", () => CurrentWeekOfMonth.ToString());
        Register("currentWeekOfMonthIso", () => CurrentWeekOfMonth.ToString("D2"));
        // Read live from the tick count rather than from _date, so Refresh notifies it on every
        // call without a comparison.
        Register("mappingBeatValue", () => Environment.TickCount64.ToString());
        Register("currentH", () => Current12Hour.ToString());
        Register("currentHH", () => Current12Hour.ToString("D2"));
        Register("currentHHHH", () => _date.Hour.ToString());
        Register("currentHHH", () => _date.Hour.ToString("D2"));
        Register("currentm", () => _date.Minute.ToString("D2"));
        Register("currents", () => _date.Second.ToString("D2"));
        Register("currentAMPM", () => _date.Hour >= 12 ? "PM" : "AM");

        Register("directory.applicationData", () => Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
        Register("directory.commonApplicationData", () => Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData));
        Register("directory.commonDesktop", () => Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDesktopDirectory));
        Register("directory.desktop", () => Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory));
        Register("directory.favorites", () => Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites));
        Register("directory.myDocuments", () => Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments));
        Register("directory.myMusic", () => Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic));
        Register("directory.myPictures", () => Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures));
        Register("directory.programFiles", () => Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles));
        Register("directory.programFilesX86", () => Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86));
        Register("directory.system", () => Environment.GetFolderPath(System.Environment.SpecialFolder.System));
        Register("directory.systemX86", () => Environment.GetFolderPath(System.Environment.SpecialFolder.SystemX86));
        Register("directory.temp", () => System.IO.Path.GetTempPath());
        Register("directory.windows", () => Environment.GetFolderPath(System.Environment.SpecialFolder.Windows));

        // Both values are byte counts from the memory counters divided by 2^20 and shown with two
        // decimals, e.g. 157286400 gives "150.00".
        Register("cantabile.cpuUsage", () => (_systemInfo.WorkingSetSize / 1048576.0).ToString("f2"));
        Register("cantabile.memoryAvailable", () => (_systemInfo.PagefileUsage / 1048576.0).ToString("f2"));
        Register("cantabile.performanceWarningCount", () => _performanceWarningsDetected.ToString());
        Register("cantabile.projectAudioCpuUsage", () => _projectAudioCpu.ToString("f2"));
        Register("cantabile.projectAudioCpuLoad", () => _projectAudioLoad.GetLoad().ToString("f2"));
        Register("cantabile.projectAudioCpuLoadPeak", () => _projectAudioLoad.GetPeak().ToString("f2"));
        // Reads the count live; _cpuCoreCount only lets Refresh decide whether to notify.
        Register("cantabile.cpuCores", () => NativeHost.Current.GetPendingCount().ToString());
        Register("cantabile.processId", () => "");

        // On this first call the previous counter samples are all default, so any non-zero memory
        // reading is notified. The warning count and the load are also measured against a zero
        // sample.
        Refresh();
    }

    public IEnumerable<string> GetVariableNames()
    {
        return this._builtInVariables.Keys;
    }

    public BusyTracker GetDispatcher()
    {
        return this._dispatcher;
    }

    public Expression2 GetBindings()
    {
        return this._bindings;
    }

    /// <summary>
    /// A null callback removes the name. Otherwise a new entry replaces any existing one, and
    /// observers attached to the old entry stay on that old object.
    /// </summary>
    public void Register(string name, Func<object> callback)
    {
        if (callback == null)
        {
            this._builtInVariables.Remove(name);
        }
        else
        {
            this._builtInVariables[name] = new VariableEntry(name, callback);
        }
    }

    /// <summary>
    /// Removing a name that isn't present does nothing.
    /// </summary>
    public void Unregister(string name)
    {
        this._builtInVariables.Remove(name);
    }

    /// <summary>
    /// Hands out the dispatcher's scope; the caller disposes it to end the scope, as NotifyChanged
    /// and Refresh do.
    /// </summary>
    public IDisposable BeginUpdate()
    {
        return this.GetDispatcher().BeginScope();
    }

    /// <summary>
    /// Unknown names are ignored. A scope is opened here even when the caller, such as Refresh,
    /// already holds one.
    /// </summary>
    public void NotifyChanged(string name)
    {
        using (GetDispatcher().BeginScope())
        {
            if (_builtInVariables.TryGetValue(name, out var variable))
            {
                variable.NotifySubscribers();
            }
        }
    }

    public void Refresh()
    {
        var dtNow = DateTime.Now;
        using (GetDispatcher().BeginScope())
        {
            // A change is detected by exact double comparison against the last stored figure.
            var audioCpu = ValueSource?.Invoke() ?? 0d;
            if (audioCpu != _projectAudioCpu)
            {
                _projectAudioCpu = audioCpu;
                NotifyChanged("cantabile.projectAudioCpuUsage");
            }

            var prev = _systemInfo;
            CounterHost.GetMemoryCounters(out _systemInfo);
            if (_systemInfo.WorkingSetSize != prev.WorkingSetSize)
            {
                NotifyChanged("cantabile.cpuUsage");
            }
            if (_systemInfo.PagefileUsage != prev.PagefileUsage)
            {
                NotifyChanged("cantabile.memoryAvailable");
            }
            {
                // Unsigned difference of successive fault counts: readings of 1200 then 1250 give
                // 50. It is notified only when this delta differs from the previous delta.
                uint index = _systemInfo.PageFaultCount - prev.PageFaultCount;
                if (index != _performanceWarningsDetected)
                {
                    _performanceWarningsDetected = index;
                    NotifyChanged("cantabile.performanceWarningCount");
                }
            }

            var pc = NativeHost.Current.GetPendingCount();
            if (pc != _cpuCoreCount)
            {
                _cpuCoreCount = pc;
                NotifyChanged("cantabile.cpuCores");
            }

            // A load range comes from every pair of samples, so both load variables are notified
            // on each call without a comparison.
            var prevTimes = _cpuTimes;
            CounterHost.GetCpuTimes(out _cpuTimes);
            _projectAudioLoad = PerfCounterRange.Difference(prevTimes, _cpuTimes);
            NotifyChanged("cantabile.projectAudioCpuLoad");
            NotifyChanged("cantabile.projectAudioCpuLoadPeak");

            NotifyChanged("mappingBeatValue");

            if (dtNow.Second != _dtLast.Second)
            {
                NotifyChanged("currents");
            }

            if (dtNow.Minute != _dtLast.Minute)
            {
                NotifyChanged("currentm");
            }

            if (dtNow.Hour != _dtLast.Hour)
            {
                NotifyChanged("currentH");
                NotifyChanged("currentHH");
                NotifyChanged("currentHHHH");
                NotifyChanged("currentHHH");
            }

            // Notified only when the hour crosses noon or midnight, e.g. 11 to 12 or 23 to 0.
            if ((dtNow.Hour < 12) != (_dtLast.Hour < 12))
            {
                NotifyChanged("currentAMPM");
            }

            // The week checks sit inside the day check, so a week or month boundary notifies the
            // week variables only on a call where the day also changed.
            if (dtNow.Day != _dtLast.Day)
            {
                NotifyChanged("currentDate");
                NotifyChanged("currentDDD");
                NotifyChanged("currentD");
                NotifyChanged("currentDD");

                // Week of month is notified when the week of year changes and also on the first
                // of a month, where it shifts as well.
                if (WeekOfYear(dtNow) != WeekOfYear(_dtLast) || dtNow.Month != _dtLast.Month)
                {
                    NotifyChanged("currentWeek");
                    NotifyChanged("currentWeekIso");
                    NotifyChanged("currentWeekOfMonth");
                    NotifyChanged("currentWeekOfMonthIso");
                }
            }

            if (dtNow.Month != _dtLast.Month)
            {
                NotifyChanged("currentM");
                NotifyChanged("currentMM");
                NotifyChanged("currentMMM");
                NotifyChanged("currentMMMM");
            }

            if (dtNow.Year != _dtLast.Year)
            {
                NotifyChanged("currentYY");
                NotifyChanged("currentYYYY");
            }

            // Updated last, so every comparison above uses the previous call's time.
            _dtLast = dtNow;
        }
    }

    /// <summary>
    /// Counts 7-day weeks from the Sunday on or before January 1 of d's year, starting at 1.
    /// DayOfWeek is 0 for Sunday, so subtracting it from the OLE date steps back to that Sunday. If
    /// January 1 is a Wednesday (3), that Sunday is 3 days earlier, and January 5 lies 7 days after
    /// it, giving 7/7 + 1 = 2.
    /// </summary>
    int WeekOfYear(System.DateTime d)
    {
        var dtJan1 = new DateTime(d.Year, 1, 1);
        var dtFirstSunday = (int)(dtJan1.ToOADate() - (int)(dtJan1.DayOfWeek));
        return (int)((d.ToOADate() - dtFirstSunday) / 7d) + 1;
    }

    int CurrentWeekOfYear => WeekOfYear(_date);

    /// <summary>
    /// Same counting as WeekOfYear, but it starts from the Sunday on or before the first of _date's
    /// month.
    /// </summary>
    int CurrentWeekOfMonth
    {
        get
        {
            var dtMonth = new DateTime(_date.Year, _date.Month, 1);
            var dtFirstSunday = (int)(dtMonth.ToOADate() - (int)(dtMonth.DayOfWeek));
            return (int)((_date.ToOADate() - dtFirstSunday) / 7d) + 1;
        }
    }

    /// <summary>
    /// Maps hour 0 to 12, 12 to 12 and 13 to 1.
    /// </summary>
    int Current12Hour
    {
        get
        {
            var hr = _date.Hour % 12;
            return hr == 0 ? 12 : hr;
        }
    }

    /// <summary>
    /// The store exposes no functions; every invocation fails with a null result.
    /// </summary>
    bool IScriptRunner.TryInvoke(string name, object[] args, out object result)
    {
        result = null;
        return false;
    }

    /// <summary>
    /// Returns the VariableEntry rather than a computed value, so the caller gets an
    /// IObservableValue it can both read and attach to.
    /// </summary>
    bool IScriptRunner.TryGetValue(string name, out object val)
    {
        if (!_builtInVariables.TryGetValue(name, out var variable))
        {
            val = null;
            return false;
        }
        val = variable;
        return true;
    }

    /// <summary>
    /// Value calls the factory on every read, so nothing is cached. Listeners go into a
    /// WeakReferenceList that is created on the first Attach.
    /// </summary>
    private sealed class VariableEntry : IObservableValue
    {
        public string name;
        public Func<object> valueFactory;
        private WeakReferenceList<IValueVisitor> _listeners;

        public VariableEntry(string name, Func<object> valueFactory)
        {
            this.name = name;
            this.valueFactory = valueFactory;
        }

        object IObservableValue.Value => valueFactory();

        /// <summary>
        /// Does nothing until a listener has attached. Otherwise each listener visits this entry
        /// and can read its fresh Value.
        /// </summary>
        public void NotifySubscribers()
        {
            if (_listeners != null)
            {
                EnumerableExtensions2.ForEachItem<IValueVisitor>(_listeners.Enumerate(), x => x.Visit(this));
            }
        }

        void IObservableValue.Attach(IValueVisitor l)
        {
            if (_listeners == null)
                _listeners = new WeakReferenceList<IValueVisitor>();
            _listeners.Add(l);
        }

        /// <summary>
        /// Detaching before any Attach is a no-op.
        /// </summary>
        void IObservableValue.Detach(IValueVisitor l)
        {
            if (_listeners != null)
            {
                _listeners.Remove(l);
            }
        }
    }
}
