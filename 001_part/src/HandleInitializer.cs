/*
 * Creates a shared default instance on the first GetDefault call and reuses it after that; each
 * Initialize overload passes that instance's abw() value on, either to dna or to IdHasher.gbe.
 */
using System;

internal class HandleInitializer : qo
{
    private static DefaultInstance defaultInstance;

    public void Initialize(string hWnd, uint styleMask, uint exMask, bool notFoundValue) {
        dna(GetDefault().abw(), hWnd, styleMask, exMask, notFoundValue);
    }

    public void Initialize() {
        Initialize(GetDefault().abw());
    }

    public void Initialize(IntPtr window) {
        IdHasher.gbe(abw(), window);
    }


    private static qo GetDefault() {
        if (defaultInstance == null) defaultInstance = new DefaultInstance();
        return defaultInstance;
    }

    /// <summary>
    /// Its constructor calls dna with fixed masks and true as the not-found value.
    /// </summary>
    private sealed class DefaultInstance : qo
    {
        public DefaultInstance() {
            dna(IdHasher.buz(), rn.dxs(), 0xCF0000u, 0u, true);
        }
    }
}
