using Xunit;

namespace Tests.Logic
{
    public class SysexTests
    {
        [Fact]
        public void ASysexTemplateBuildsItsBytesFromExpressionsAndArguments()
        {
            var arguments = new DebugLog();
            arguments.SetVariable("value", 5);
            // "var n = 3" emits nothing. n * 2 gives 6, [1, value] gives 1 and 5, and "AB" gives
            // 0x41 0x42.
            var builder = new ByteSequenceBuilder("0xF0, 0x41; var n = 3, n * 2, [1, value], \"AB\", 0xF7");
            Assert.Equal(new byte[] { 0xF0, 0x41, 6, 1, 5, 0x41, 0x42, 0xF7 }, builder.ToBytes(arguments));
        }

        [Fact]
        public void AValueOutsideAByteIsRefused()
        {
            // 256 is one past the largest byte.
            var builder = new ByteSequenceBuilder("0xF0, 256");
            Assert.Throws<System.OverflowException>(() => builder.ToBytes(new DebugLog()));
        }
    }
}
