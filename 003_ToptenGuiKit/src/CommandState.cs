using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Combinable bits describing a command; Unsupported is zero, so it is the absence of all bits.
    /// </summary>
    public enum CommandState
    {
        /// <summary>
        /// The command doesn't exist
        /// </summary>
        Unsupported = 0,

        /// <summary>
        /// The command exists
        /// </summary>
        Supported = 1 << 0,

        /// <summary>
        /// The command is disabled
        /// </summary>
        Disabled = 1 << 1,

        /// <summary>
        /// Indicates the command is checked
        /// </summary>
        Checked = 1 << 2,

        /// <summary>
        /// Flags that the command state may change based on context
        /// </summary>
        ContextSensitive = 1 << 3,

        /// <summary>
        /// The command should not be shown to the user
        /// </summary>
        Hidden = 1 << 4,

        // The same states under the other names the application's command handlers return
        None = Unsupported,
        Enabled = Supported,
        Normal = Supported,
        Default = Supported,
        Available = Supported,
        Allowed = Supported,
        SupportedAndEnabled = Supported,
        Unchecked = Supported,
        Off = Supported,
        On = Supported | Checked,
        NormalOn = Supported | Checked,
        Ticked = Supported | Checked,
        TickedDisabled = Supported | Checked | Disabled,
        IsDisabled = Disabled,
        ReadOnly = Disabled,
        Invisible = Hidden,
        Hide = Hidden,
    }
}
