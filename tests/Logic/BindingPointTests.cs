using System.Collections.Generic;
using System.Linq;
using Cantabile.Core;
using Topten.JsonKit;
using Xunit;

namespace Tests.Logic
{
    public class BindingPointTests
    {
        [Fact]
        public void ALoopModeCommandTakesItsModeFromTheBindingsDataAndSendsItWhenFired()
        {
            var sent = new List<LoopMode>();
            var point = new LoopModeCommandBinding(m => sent.Add(m));
            // The data has not been loaded yet, so this fire sends the default, Auto.
            point.SetValue(1);

            Json.ReparseInto(point, new Dictionary<string, object> { { "loopMode", "LoopOnce" } });
            // A value of 0 still fires the command.
            point.SetValue(0);

            Assert.Equal(new[] { LoopMode.Auto, LoopMode.LoopOnce }, sent);
            Assert.Contains("\"loopMode\"", Json.Format(point));
        }

        [Fact]
        public void NamesWithANumberTooLargeForAnIntSortInNumberOrder()
        {
            // 99999999999 is above int.MaxValue (2147483647), so the digits must compare without
            // parsing them as an int.
            var names = new[] { "Song 99999999999", "Song 10", "Song 2" };
            Assert.Equal(new[] { "Song 2", "Song 10", "Song 99999999999" }, names.OrderBy(x => x, NaturalStringComparer.CaseInsensitive));
        }
    }
}
