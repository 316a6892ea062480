using System;
using System.Runtime.InteropServices;

namespace Topten.GuiKit
{
    /// <summary>
    /// The system's colour picker
    /// </summary>
    public class ColorDialog
    {
        /// <summary>
        /// The colour shown first, and the one chosen once Prompt returns true (the picker has no
        /// alpha: the chosen colour is opaque)
        /// </summary>
        public Color Value { get; set; } = Color.Black;

        /// <summary>
        /// The picker's 16 custom colours, kept for the rest of the session
        /// </summary>
        static int[] _customColors = new int[16];

        /// <summary>
        /// Shows the picker over the active window; false if cancelled
        /// </summary>
        public bool Prompt()
        {
            var custom = Marshal.AllocHGlobal(sizeof(int) * _customColors.Length);
            try
            {
                Marshal.Copy(_customColors, 0, custom, _customColors.Length);
                var cc = new CHOOSECOLOR()
                {
                    lStructSize = Marshal.SizeOf<CHOOSECOLOR>(),
                    hwndOwner = Window.Active?.Handle ?? IntPtr.Zero,
                    // COLORREF is 0x00BBGGRR
                    rgbResult = Value.R | (Value.G << 8) | (Value.B << 16),
                    lpCustColors = custom,
                    Flags = CC_RGBINIT | CC_FULLOPEN,
                };
                if (!ChooseColor(ref cc))
                    return false;

                Marshal.Copy(custom, _customColors, 0, _customColors.Length);
                Value = new Color((byte)cc.rgbResult, (byte)(cc.rgbResult >> 8), (byte)(cc.rgbResult >> 16));
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(custom);
            }
        }

        const int CC_RGBINIT = 0x00000001;
        const int CC_FULLOPEN = 0x00000002;

        [StructLayout(LayoutKind.Sequential)]
        struct CHOOSECOLOR
        {
            public int lStructSize;
            public IntPtr hwndOwner;
            public IntPtr hInstance;
            public int rgbResult;
            public IntPtr lpCustColors;
            public int Flags;
            public IntPtr lCustData;
            public IntPtr lpfnHook;
            public IntPtr lpTemplateName;
        }

        [DllImport("comdlg32.dll", CharSet = CharSet.Unicode)]
        static extern bool ChooseColor(ref CHOOSECOLOR lpcc);
    }
}
