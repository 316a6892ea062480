/*
 * Wraps the Windows power plan functions in powrprof.dll. Plans are walked by index until
 * PowerEnumerate fails, and each name is read with a size query and then a second call into a
 * buffer of that size. UseTemporaryScheme records the active plan, activates the first plan whose
 * name matches, and returns an object whose Dispose restores the recorded plan once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The system's power plans (powrprof): their names, the active one, and a plan made active for a
/// while (the session's power plan while the engine runs), the earlier one restored on Dispose.
/// </summary>
static class PowerSchemeNative
{
    /// <summary>
    /// Makes PowerEnumerate list the power schemes themselves rather than subgroups or settings.
    /// </summary>
    const uint ACCESS_SCHEME = 16;

    [DllImport("powrprof.dll")]
    static extern uint PowerGetActiveScheme(IntPtr userRootPowerKey, out IntPtr activePolicyGuid);

    [DllImport("powrprof.dll")]
    static extern uint PowerSetActiveScheme(IntPtr userRootPowerKey, ref Guid schemeGuid);

    [DllImport("powrprof.dll")]
    static extern uint PowerEnumerate(IntPtr rootPowerKey, IntPtr schemeGuid, IntPtr subGroupOfPowerSettingsGuid, uint accessFlags, uint index, byte[] buffer, ref uint bufferSize);

    [DllImport("powrprof.dll")]
    static extern uint PowerReadFriendlyName(IntPtr rootPowerKey, ref Guid schemeGuid, IntPtr subGroupOfPowerSettingsGuid, IntPtr powerSettingGuid, byte[] buffer, ref uint bufferSize);

    [DllImport("kernel32.dll")]
    static extern IntPtr LocalFree(IntPtr hMem);

    static IEnumerable<Guid> EnumerateSchemes()
    {
        for (uint index = 0; ; index++)
        {
            // Sixteen bytes is the size of one GUID.
            var buffer = new byte[16];
            uint size = (uint)buffer.Length;
            // Any nonzero result ends the walk, both past the last plan and on any other failure.
            if (PowerEnumerate(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ACCESS_SCHEME, index, buffer, ref size) != 0)
                yield break;
            yield return new Guid(buffer);
        }
    }

    static string GetName(Guid scheme)
    {
        // The first call passes no buffer so that size is set to the byte count the name needs.
        uint size = 0;
        PowerReadFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, null, ref size);
        var buffer = new byte[size];
        // A size still 0 means the query failed, so no name is returned.
        if (size == 0 || PowerReadFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, buffer, ref size) != 0)
            return null;
        // The name is UTF-16 and carries its terminating null.
        return Encoding.Unicode.GetString(buffer).TrimEnd('\0');
    }

    static Guid? GetActiveScheme()
    {
        if (PowerGetActiveScheme(IntPtr.Zero, out IntPtr guid) != 0)
            return null;
        try
        {
            // The GUID is copied out before the system-allocated buffer is freed.
            return Marshal.PtrToStructure<Guid>(guid);
        }
        finally
        {
            LocalFree(guid);
        }
    }

    public static IEnumerable<string> GetSchemeNames()
    {
        foreach (var scheme in EnumerateSchemes())
            yield return GetName(scheme);
    }

    public static string GetActiveSchemeName()
    {
        var active = GetActiveScheme();
        return active.HasValue ? GetName(active.Value) : null;
    }

    /// <summary>
    /// Makes the plan of that name active; null when no plan has the name or it can't be made
    /// active. Disposing the result makes the earlier plan active again.
    /// </summary>
    public static IDisposable UseTemporaryScheme(string name)
    {
        var previous = GetActiveScheme();
        foreach (var scheme in EnumerateSchemes())
        {
            if (GetName(scheme) != name)
                continue;
            var guid = scheme;
            // A failure here returns null at once, without trying other plans of the same name.
            if (PowerSetActiveScheme(IntPtr.Zero, ref guid) != 0)
                return null;
            // The previous plan may be null if it couldn't be read; then Dispose restores nothing.
            return new TemporaryScheme(previous);
        }
        return null;
    }

    sealed class TemporaryScheme : IDisposable
    {
        Guid? _previous;

        public TemporaryScheme(Guid? previous)
        {
            _previous = previous;
        }

        public void Dispose()
        {
            if (!_previous.HasValue)
                return;
            var guid = _previous.Value;
            // Cleared before restoring, so a second Dispose does nothing.
            _previous = null;
            PowerSetActiveScheme(IntPtr.Zero, ref guid);
        }
    }
}
