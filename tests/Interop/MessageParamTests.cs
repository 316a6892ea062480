using System;
using Topten.GuiKit.Interop;
using Xunit;

namespace Tests.Interop
{
    public class MessageParamTests
    {
        // Mouse positions left of or above the primary monitor arrive as negative 16-bit values
        // in lParam, and a wheel turned towards the user arrives as a negative high word.
        [Fact]
        public void MessageParametersUnpackSignedWords()
        {
            var pt = WinApi.PointFromLParam((IntPtr)unchecked((int)0xFFF6000A));
            Assert.Equal(10, pt.X);
            Assert.Equal(-10, pt.Y);

            Assert.Equal(-120, WinApi.WheelDeltaFromWParam((IntPtr)unchecked((int)0xFF880004)));
            Assert.Equal(0x1234, WinApi.LoWordFromIntPtr((IntPtr)0x56781234));
        }
    }
}
