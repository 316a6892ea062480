using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    public class GravityTests
    {
        [Fact]
        public void ARectanglePlacesAnItemByItsGravityAlongEachAxis()
        {
            // Whole pixels, as layouts place their children: right and middle, then centre and
            // bottom, then filling the slot
            var slot = new RectangleI(10, 10, 100, 50);
            Assert.Equal(new RectangleI(90, 30, 20, 10), slot.ApplyGravity(new SizeI(20, 10), Gravity.Right | Gravity.Middle));
            Assert.Equal(new RectangleI(50, 50, 20, 10), slot.ApplyGravity(new SizeI(20, 10), Gravity.Center | Gravity.Bottom));
            Assert.Equal(slot, slot.ApplyGravity(new SizeI(20, 10), Gravity.Fill));

            // In points: centred across 0..100 a 40 wide item starts at 30; an item larger than
            // the rectangle keeps its size and overhangs it
            Assert.Equal(new Rectangle(30, 0, 40, 20), new Rectangle(0, 0, 100, 100).ApplyGravity(new Size(40, 20), Gravity.Center | Gravity.Top));
            Assert.Equal(new Rectangle(-10, -10, 20, 20), new Rectangle(0, 0, 10, 10).ApplyGravity(new Size(20, 20), Gravity.Right | Gravity.Bottom));
        }
    }
}
