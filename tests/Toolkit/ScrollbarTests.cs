using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    public class ScrollbarTests
    {
        [Fact]
        public void APageSizeSetBeforeTheRangeIsKeptWhenTheRangeGrows()
        {
            // A list view sizes its page before its content is known: the page shows as the empty
            // range at first, then as asked once the range is 1000, so the last position is 900
            var bar = new Scrollbar(Orientation.Vertical) { PageSize = 100 };
            Assert.Equal(0, bar.PageSize);

            bar.Range = 1000;
            Assert.Equal(100, bar.PageSize);
            Assert.Equal(900, bar.MaxPosition);
        }
    }
}
