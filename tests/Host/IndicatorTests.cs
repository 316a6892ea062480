using Xunit;

namespace Tests.Host
{
    public class IndicatorTests
    {
        /// <summary>
        /// Always active and always an input, so only the name, the aliases and Enabled decide each
        /// lookup.
        /// </summary>
        sealed class Port : IndicatorDefinition
        {
            public Port(string name, string aliases, bool enabled)
            {
                SetName(name);
                Aliases = aliases;
                Enabled = enabled;
            }

            public override bool IsActive() => true;
            public override bool IsInput() => true;
        }

        [Fact]
        public void AnEnabledExactNameWinsOverAnAliasAndDisabledOnesAreNeverFound()
        {
            var byAlias = new Port("Piano", "keys, synth", true);
            var disabled = new Port("Keys", null, false);
            var exact = new Port("Keys", null, true);
            var all = new IndicatorDefinition[] { byAlias, disabled, exact };

            // byAlias comes first and lists "keys", but the enabled exact name still wins. Alias
            // matching ignores case: "SYNTH" finds "synth".
            Assert.Same(exact, IndicatorDefinition.FindByName(all, "Keys"));
            Assert.Same(byAlias, IndicatorDefinition.FindByName(all, "SYNTH"));
            // A disabled port is not found even by its exact name.
            Assert.Null(IndicatorDefinition.FindByName(new IndicatorDefinition[] { disabled }, "Keys"));
        }
    }
}
