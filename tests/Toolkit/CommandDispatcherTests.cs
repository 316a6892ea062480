using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    public class CommandDispatcherTests
    {
        class BaseTarget
        {
            public string Ran;

            [Command("edit.go")]
            void BaseGo() => Ran = "base";
        }

        class DerivedTarget : BaseTarget
        {
            [Command("edit.go")]
            void DerivedGo() => Ran = "derived";
        }

        // A derived class and its base each mark a method with one id: the derived one runs
        [Fact]
        public void ADerivedHandlerWinsOverItsBaseForTheSameId()
        {
            var target = new DerivedTarget();
            Assert.True(new CommandDispatcher(target).ExecuteCommand("edit.go", null));
            Assert.Equal("derived", target.Ran);
        }
    }
}
