using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// State bits used when drawing controls.
    /// </summary>
    [Flags]
    public enum ControlState : uint
    {
        /// <summary>
        /// State is the same as the default
        /// </summary>
        None = 0,

        Normal = None,

        Disabled = (1u<<0),

        Focused = (1u<<1),

        ContainsFocus = (1u<<2),

        CurrentItem = (1u<<3),

        Selected = (1u<<4),

        Pressed = (1u<<5),

        Checked = (1u<<6),

        InactiveFocused = (1u<<7),

        ContainsInactiveFocus = (1U<<8),

        ContainerFocused = (1u<<9),

        /// <summary>
        /// A status waiting on the user (the rack status dialog's unsaved-rack tip)
        /// </summary>
        kStatePending = (1u<<10),

        /// <summary>
        /// ShowFocus and ShowMnemonics sit inside SharedMask, so shared drawing code owns them.
        /// </summary>
        LocalFocus=(1u<<11),

        Default=(1u<<12),

        Indeterminate=(1u<<13),

        Hover=(1u<<14),

        ContainsHover=(1u<<15),

        ReadOnly=(1u<<16),

        Error=(1u<<17),

        Inactive=(1u<<18),

        Collapsed=(1u<<19),

        Alternate=(1u<<20),

        Alternate2=(1u<<21),

        Alternate3=(1u<<22),

        Alternate4=(1u<<23),

        // The application's names for the alternate states: a loop button's loop mode
        Auto = Alternate,
        Loop = Alternate2,
        LoopOnce = Alternate3,
        Break = Alternate4,
        LoopMask = Alternate | Alternate2 | Alternate3 | Alternate4,

        UserHidden=(1u<<24),

        ShowFocus=(1u<<28),

        ShowMnemonics=(1u<<29),

        Custom2=(1u<<30),

        /// <summary>
        /// A mask of bits reserved for use at the shared drawing level
        /// </summary>
        SharedMask = 0xF0000000,

        /// <summary>
        /// Every bit set, including unassigned and shared ones.
        /// </summary>
        All = 0xFFFFFFFF,
    }
}
