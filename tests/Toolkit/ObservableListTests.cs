using System.Collections.Generic;
using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    public class ObservableListTests
    {
        [Fact]
        public void ReplacingTheItemsInABatchTellsOfEachItemAndOfTheBatchOnce()
        {
            // A view keeps its subviews in such a list: each removed item must be reported, so
            // that it can be detached, and a batch must be reported once however it nests
            var list = new ObservableList<string>();
            list.AddRange(new[] { "a", "b", "c" });

            var events = new List<string>();
            list.onItemRemoved = (pos, item) => events.Add($"-{pos}{item}");
            list.onItemAdded = (pos, item) => events.Add($"+{pos}{item}");
            list.onEnterBatch = () => events.Add("[");
            list.onLeaveBatch = () => events.Add("]");

            using (list.UpdateBatch())
            {
                Assert.True(list.IsInBatch);
                list.Clear();
                list.AddRange(new[] { "x", "y" });
            }

            Assert.False(list.IsInBatch);
            Assert.Equal(new[] { "[", "-2c", "-1b", "-0a", "+0x", "+1y", "]" }, events);
            Assert.Equal(new[] { "x", "y" }, list);
        }
    }
}
