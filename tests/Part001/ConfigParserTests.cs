using System.IO;
using Xunit;

namespace Tests.Part001
{
    public class ConfigParserTests
    {
        [Fact]
        public void ParsesValuesAndNestedBlocks()
        {
            // Quoted strings decode \" and \n. Numbers are stored as text, so gain is compared
            // with "3".
            var root = new ConfigParser(
                "name = \"Main \\\"rack\\\"\\n\";\n" +
                "gain = -1.5;\n" +
                "plugin { id = 7; ports { in = 2; out = 2; } }\n" +
                "plugin { id = 8; }\n" +
                "gain = 3;").GetRoot();

            Assert.Equal("Main \"rack\"\n", root.Values["name"]);
            // A repeated key keeps the last value; repeated blocks are all kept.
            Assert.Equal("3", root.Values["gain"]);
            Assert.Equal(2, root.Children.Count);
            Assert.Equal("7", root.Children[0].Values["id"]);
            Assert.Equal("8", root.Children[1].Values["id"]);
            var ports = root.Children[0].FindOrAddChild("ports", false);
            // Converts the stored text "2" to an int. 0 is used only when the key is missing.
            Assert.Equal(2, ports.GetValueAs("out", 0));
        }

        /// <summary>
        /// In order: unclosed string, missing semicolon, unclosed block, unknown escape, bad token,
        /// stray closing brace.
        /// </summary>
        [Theory]
        [InlineData("name = \"open")]
        [InlineData("name = 1")]
        [InlineData("block { a = 1;")]
        [InlineData("name = \"bad \\q escape\";")]
        [InlineData("name = #;")]
        [InlineData("a = 1; } b = 2;")]
        public void MalformedTextRaisesInvalidDataException(string text)
        {
            Assert.Throws<InvalidDataException>(() => new ConfigParser(text));
        }
    }
}
