using System.Collections.Generic;
using Xunit;

namespace Tests.Part001
{
    public class TranslationTests
    {
        [Fact]
        public void TTranslatesThroughTheLocalizerAndKeepsUnknownText()
        {
            var table = new Dictionary<string, string> { { "Cancel", "Abbrechen" } };
            // The override lasts only for this block, and disposing it restores the translations.
            using (Localizer.OverrideTranslations(table))
            {
                Assert.Equal("Abbrechen", Translation.T("Cancel"));
                // Both T methods read the same table.
                Assert.Equal("Abbrechen", Cantabile.Translation.T("Cancel"));
                // Text with no entry comes back unchanged.
                Assert.Equal("Live Mode", Translation.T("Live Mode"));
            }
        }
    }
}
