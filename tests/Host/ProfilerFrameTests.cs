using System.Collections.Generic;
using Xunit;

namespace Tests.Host
{
    public class ProfilerFrameTests
    {
        [Fact]
        public void MergedCopyJoinsTheChildrenByNameOneLevelDownAndPutsTheSlowestFirst()
        {
            // The "left out" entry (Index -1, the largest MaxTime) must not show up in the merged
            // children.
            var frame = new ItemTree()
            {
                Children = new List<TimingStatistics>()
                {
                    new TimingStatistics() { Name = "x", TotalTime = 30, CallCount = 3, MinTime = 5, MaxTime = 20 },
                    new TimingStatistics() { Name = "left out", Index = -1, MaxTime = 99 },
                    new TimingStatistics()
                    {
                        Name = "group",
                        Children = new List<TimingStatistics>()
                        {
                            new TimingStatistics() { Name = "x", TotalTime = 50, CallCount = 5, MinTime = 2, MaxTime = 15 },
                            new TimingStatistics() { Name = "y", TotalTime = 40, CallCount = 1, MinTime = 40, MaxTime = 40 },
                        },
                    },
                },
            };

            // Merging x: total 30 + 50 = 80, calls 3 + 5 = 8, min of 5 and 2 is 2, max of 20 and
            // 15 is 20.
            var merged = frame.BuildMergedCopy();

            // "group" is replaced by its children. y (40 in one call) sorts before x (80 over 8
            // calls), so the order is not by total time.
            Assert.Equal(new[] { "y", "x" }, merged.Children.ConvertAll(c => c.Name));
            var x = merged.Children[1];
            Assert.Equal(80u, x.TotalTime);
            Assert.Equal(8u, x.CallCount);
            Assert.Equal(2u, x.MinTime);
            Assert.Equal(20u, x.MaxTime);
            // The frame itself keeps its own children.
            Assert.Equal(3, frame.Children.Count);
        }
    }
}
