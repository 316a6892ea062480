using System;
using Xunit;

namespace Tests.Engine
{
    // The test audio driver (NativeProcessor) on the engine stand-in.
    public class TestDriverTests
    {
        /// <summary>
        /// Channel numbers run from 0 to inputs - 1, so inputs is the first number out of range.
        /// </summary>
        [Fact]
        public void BlocksGoOnlyToTheDriversInputChannels()
        {
            var processor = new NativeProcessor(4, 4);
            int inputs = processor.GetInputChannels().Length;

            processor.ProcessBlock(new[] { 0 }, new float[64]);
            Assert.Throws<ArgumentOutOfRangeException>(() => processor.ProcessBlock(new[] { inputs }, new float[64]));
            // An empty channel list is refused as an argument, not as a range.
            Assert.Throws<ArgumentException>(() => processor.ProcessBlock(new int[0], new float[64]));
            Assert.Throws<ArgumentOutOfRangeException>(() => processor.ProcessBlockAt(new[] { 0 }, new float[64], -1));
            processor.Dispose();
        }
    }
}
