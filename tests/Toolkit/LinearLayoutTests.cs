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
            // 94 = 10 + 24 + 5 + 30 + 5 + 10 + 10. 60 = 40 + 10 + 10, because c's 5 top margin
            // makes it only 15 tall.
            Assert.Equal(new SizeI(94, 60), size);

            // In 200 x 100 the run of 74 pixels ends at the right padding, each child centred
            // vertically in its slot less its margins
            layout.FramePixels = new RectangleI(0, 0, 200, 100);
            layout.LayoutSubviewsImmediate();

            // The run starts at 200 − 10 − 74 = 116, and a's left margin moves it to 118.
            // Vertically, (80 − 14) / 2 + 10 padding + 2 margin = 45.
            Assert.Equal(new RectangleI(118, 45, 20, 10), a.FramePixels);
            Assert.Equal(new RectangleI(145, 30, 30, 40), b.FramePixels);
            // c's slot is 15 tall. (80 − 15) / 2 rounds down to 32, and adding 10 padding and 5
            // margin gives 47.
            Assert.Equal(new RectangleI(180, 47, 10, 10), c.FramePixels);
        }

        [Fact]
        public void AColumnWithNoSizeBesideAFixedWidthViewTakesTheWidthItsRowLeaves()
        {
            // The plugin picker's shape: a fixed-width list, then a column with no size of its own
            // whose children fill; a column sized to its content (-2) keeps its content's width
            View field, plugins, button;
            LinearLayout column, buttons;
            var row = new LinearLayout(Orientation.Horizontal)
            {
                Spacing = 10,
                InitSubViews = new View[]
                {
                    new View() { Width = 140, Height = -1 },
                    column = new LinearLayout(Orientation.Vertical)
                    {
                        Spacing = 10,
                        InitSubViews = new View[]
                        {
                            field = new View() { Width = -1, Height = 20 },
                            plugins = new View() { Width = -1, Height = -1 },
                        },
                    },
                    buttons = new LinearLayout(Orientation.Vertical)
                    {
                        Width = -2,
                        InitSubViews = new View[] { button = new View() { Width = -1, Height = 20, MinWidth = 80 } },
                    },
                },
            };

            row.FramePixels = new RectangleI(0, 0, 714, 390);
            row.LayoutSubviewsImmediate();
            // The nested layouts are laid out here as well, so field, plugins and button get their
            // frames.
            column.LayoutSubviewsImmediate();
            buttons.LayoutSubviewsImmediate();

            // 474 = 714 − 140 − 80 − two 10-pixel spacings. The column starts at 140 + 10 and,
            // with no height of its own, takes the full 390.
            Assert.Equal(new RectangleI(150, 0, 474, 390), column.FramePixels);
            Assert.Equal(new RectangleI(0, 0, 474, 20), field.FramePixels);
            // The plugins view starts at 20 + 10 and fills the rest: 390 − 30 = 360.
            Assert.Equal(new RectangleI(0, 30, 474, 360), plugins.FramePixels);
            // -2 sizes the buttons column to its content. The button itself fills (-1), so the
            // width comes from its MinWidth of 80. 634 = 150 + 474 + 10.
            Assert.Equal(new RectangleI(634, 0, 80, 390), buttons.FramePixels);
            Assert.Equal(new RectangleI(0, 0, 80, 20), button.FramePixels);
        }

        [Fact]
        public void ALayoutGivenNoOrientationStacksItsChildrenOneUnderAnother()
        {
            // The Edit Shortcut Key box's shape: a label, a field as wide as the box, a button row
            View label, field, buttons;
            var layout = new LinearLayout()
            {
                Spacing = 8,
                InitSubViews = new View[]
                {
                    label = new View() { Width = 60, Height = 15 },
                    field = new View() { Width = -1, Height = 20 },
                    buttons = new View() { Width = 100, Height = 25 },
                },
            };

            layout.FramePixels = new RectangleI(0, 0, 300, 200);
            layout.LayoutSubviewsImmediate();

            Assert.Equal(new RectangleI(0, 0, 60, 15), label.FramePixels);
            // 23 = 15 + 8 spacing. Width -1 fills the full 300.
            Assert.Equal(new RectangleI(0, 23, 300, 20), field.FramePixels);
            // 51 = 23 + 20 + 8. A fixed width of 100 is kept, not stretched.
            Assert.Equal(new RectangleI(0, 51, 100, 25), buttons.FramePixels);
        }
    }
}
