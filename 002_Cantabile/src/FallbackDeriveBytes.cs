using System;
using System.Security.Cryptography;
using System.Text;

// Wraps Rfc2898DeriveBytes and, if that fails, falls back to a managed
// implementation.  Always returns the same interface.
/// <excludeDocs />
internal sealed class FallbackDeriveBytes : DeriveBytes
{
    /// <summary>
    /// Shared by every instance: once one construction or derivation fails, all later instances go
    /// straight to the managed implementation.
    /// </summary>
    static volatile bool s_useFallback = false;

    DeriveBytes _impl = null;
    readonly byte[] _password;
    readonly byte[] _salt;
    readonly int _iterations;

    public FallbackDeriveBytes(byte[] password, byte[] salt, int iterations)
    {
        _password = password;
        _salt = salt;
        _iterations = iterations;

        // A failure here is swallowed and only flips the shared flag; the managed implementation
        // below then takes over.
        if (!s_useFallback)
        {
            try
            {
                _impl = new Rfc2898DeriveBytes(password, salt, iterations);
            } catch
            {
                s_useFallback = true;
            }
        }

        if (_impl == null)
            _impl = new ManagedDeriveBytes(password, salt, iterations);
    }

    public override byte[] GetBytes(int cb)
    {
        byte[] rc = null;
        if (!s_useFallback)
        {
            try
            {
                rc = _impl.GetBytes(cb);
            } catch
            {
                s_useFallback = true;
            }
        }

        // Reached when the flag was already set or the call above threw; unless a managed instance
        // is already in use, a fresh one starts from the stored password, salt and iteration count.
        if (rc == null)
        {
            if (!(_impl is ManagedDeriveBytes))
                _impl = new ManagedDeriveBytes(_password, _salt, _iterations);
            rc = _impl.GetBytes(cb);
        }

        return rc;        
    }

    /// <summary>
    /// Reset is not supported because the wrapped implementation can be swapped mid-stream.
    /// </summary>
    public override void Reset()
    {
        throw new NotSupportedException();
    }
}
