using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    public class AnimationTests
    {
        [Fact]
        public void FinishingAnAnimationKeepsItsTimeForTheLastUpdate()
        {
            // Set up without its timer (the period is set after the constructor's start), so no
            // Win32 timer is needed
            var anim = new ValueAnimation { Period = 2 };
            anim.AnimationTime = 1.5;
            double seen = -1;
            anim.Update += () => seen = anim.AnimationTime;

            anim.Finish();

            Assert.Equal(1.5, seen);
        }
    }
}
