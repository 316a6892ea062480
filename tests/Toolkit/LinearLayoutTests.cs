using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    public class LinearLayoutTests
    {
        [Fact]
        public void AHorizontalLayoutMeasuresAndArrangesItsChildrenWithMarginsSpacingAndGravity()
        {
            View a, b, c;
            var layout = new LinearLayout(Orientation.Horizontal)
            {
                Padding = new EdgeInsets(10),
                Spacing = 5,
                Gravity = Gravity.Right | Gravity.Middle,
                InitSubViews = new View[]
                {
                    a = new View() { Width = 20, Height = 10, Margins = new EdgeInsets(2) },
                    b = new View() { Width = 30, Height = 40 },
                    c = new View() { Width = 10, Height = 10, Margins = new EdgeInsets(0, 5, 0, 0) },
                },
            };

            // Along: 24 + 5 + 30 + 5 + 10; across: the tallest, 40; plus 10 padding all round
            var size = layout.Measure(1, MeasureKind.Preferred, int.MaxValue, int.MaxValue);
            Assert.Equal(new SizeI(94, 60), size);

            // In 200 x 100 the run of 74 pixels ends at the right padding, each child centred
            // vertically in its slot less its margins
            layout.FramePixels = new RectangleI(0, 0, 200, 100);
            layout.LayoutSubviewsImmediate();

            Assert.Equal(new RectangleI(118, 45, 20, 10), a.FramePixels);
            Assert.Equal(new RectangleI(145, 30, 30, 40), b.FramePixels);
            Assert.Equal(new RectangleI(180, 47, 10, 10), c.FramePixels);
        }
    }
}
