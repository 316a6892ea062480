/*
 * Mnemonic display style marked as flags, with values 0, 1 and 2.
 */
using System;

namespace Topten.GuiKit
{
    [Flags]
    public enum MnemonicTextStyle
    {
        None,
        Shown,
        Hidden
    }
}
