/*
 * Covers two parts of the profiler: ItemTree.BuildMergedCopy, which joins a frame's timing entries
 * by name, and ProfilerReader.ProcessEvents. The latter is reached by reflection, with its private
 * _context field replaced so that posted frames are captured rather than run.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Tests.Host
{
    public class ProfilerFrameTests
    {
        [Fact]
        public void MergedCopyJoinsTheChildrenByNameOneLevelDownAndPutsTheSlowestFirst()
        {
            // Worked merge: the two "x" entries join as total 30+50=80, calls 3+5=8, min of 5 and
            // 2 = 2, max of 20 and 15 = 20; "group" itself is not a child of the copy, and "left
            // out" (Index -1) is dropped despite its max of 99.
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

            var merged = frame.BuildMergedCopy();

            // y leads although its total of 40 is below x's 80: its one call of 40 beats x's max
            // of 20 and mean of 10.
            Assert.Equal(new[] { "y", "x" }, merged.Children.ConvertAll(c => c.Name));
            var x = merged.Children[1];
            Assert.Equal(80u, x.TotalTime);
            Assert.Equal(8u, x.CallCount);
            Assert.Equal(2u, x.MinTime);
            Assert.Equal(20u, x.MaxTime);
            // The frame itself keeps its own children.
            Assert.Equal(3, frame.Children.Count);
        }

        sealed class PostedFrames : SynchronizationContext
        {
            public readonly List<ItemTree> Frames = new List<ItemTree>();
            /// <summary>
            /// Keeps each posted frame without running the callback.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => Frames.Add((ItemTree)state);
        }

        [Fact]
        public unsafe void ACallStillOpenWhenAFrameIsPostedIsNotRecordedIntoThePostedFrame()
        {
            var reader = new ProfilerReader(new CounterHost());
            var posted = new PostedFrames();
            typeof(ProfilerReader).GetField("_context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(reader, posted);
            var events = new[]
            {
                new NativeEvent { Kind = EventKind.Thread, Param = 1 },
                new NativeEvent { Kind = EventKind.Frame, Time = 0, Param = 0 },
                new NativeEvent { Kind = EventKind.CallEnter, Time = 10, Param = 7 },
                // More than 1000 ticks on: the first frame is posted while the call is open.
                new NativeEvent { Kind = EventKind.Frame, Time = 20, Param = 2000 },
                new NativeEvent { Kind = EventKind.CallLeave, Time = 50, Param = 7 },
                new NativeEvent { Kind = EventKind.CallEnter, Time = 60, Param = 7 },
                new NativeEvent { Kind = EventKind.CallLeave, Time = 70, Param = 7 },
                new NativeEvent { Kind = EventKind.Frame, Time = 80, Param = 4000 },
            };
            // fixed pins the array so the pointer stays valid through the call; Pointer.Box wraps
            // it so reflection can pass an unmanaged pointer argument.
            fixed (NativeEvent* p = events)
            {
                typeof(ProfilerReader).GetMethod("ProcessEvents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(reader, new object[] { Pointer.Box(p, typeof(NativeEvent*)), events.Length });
            }

            Assert.Equal(2, posted.Frames.Count);
            // Call 7 entered at 10 and was still open when the first frame was posted, so that
            // frame shows it with no calls.
            Assert.Equal(0u, posted.Frames[0].Children[0].CallCount);
            // The thread's next call is recorded in the frame it runs in.
            Assert.Equal(1u, posted.Frames[1].Children[0].CallCount);
            // 10 is the 60-to-70 call alone; the 10-to-50 call that spanned the post adds nothing
            // to either frame.
            Assert.Equal(10u, posted.Frames[1].Children[0].TotalTime);
        }
    }
}
