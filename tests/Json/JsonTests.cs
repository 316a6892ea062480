/*
 * Exercises JsonKit features: per-name sections of a JsonObjectMap written to disk and restored
 * into live objects, ObjectOrNumber's text form, an old tab name that still parses, parse errors
 * that report their position, atomic writes with an optional previous version, and string quoting.
 * Each test gets its own GUID-named folder, removed recursively in Dispose.
 */
using System;
using System.IO;
using Topten.JsonKit;
using Xunit;

namespace Tests.JsonFiles
{
    public class JsonTests : IDisposable
    {
        readonly string _folder = Path.Combine(Path.GetTempPath(), "json-tests-" + Guid.NewGuid().ToString("N"));

        public JsonTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ASongsLayoutSettingsSaveToAFileAndLoadBackEqual()
        {
            var settings = new LayoutSettings
            {
                SortMode = LayoutSettings.SortModes.AudioThenMidi,
                Spacing = LayoutSettings.Spacings.Loose,
                GroupGaps = false,
                ArrangeSharedPorts = false,
            };
            // SetCurrentName picks the section that the following typed and plain values go into.
            var map = new JsonObjectMap();
            map.SetCurrentName("Song 1");
            map.SetTypedValue("layout", settings);
            map.SetValue("zoom", 1.25);

            var path = Path.Combine(_folder, "viewstate.json");
            Json.WriteFileAtomic(path, map);
            var loaded = Json.ParseFile<JsonObjectMap>(path);

            // Restoring writes the saved values into the live object.
            loaded.SetCurrentName("Song 1");
            var back = new LayoutSettings();
            // UpdateTypedValue writes the saved values into an existing object; the members the
            // test never set are compared too, so they must come back equal.
            loaded.UpdateTypedValue("layout", back);
            Assert.Equal(settings.SortMode, back.SortMode);
            Assert.Equal(settings.Spacing, back.Spacing);
            Assert.Equal(settings.GroupGaps, back.GroupGaps);
            Assert.Equal(settings.ArrangeInputsAndOutput, back.ArrangeInputsAndOutput);
            Assert.Equal(settings.ArrangeSharedPorts, back.ArrangeSharedPorts);
            Assert.Equal(settings.ArrangeRackPorts, back.ArrangeRackPorts);
            Assert.Equal(1.25, loaded["Song 1"].GetValueAs<double>("zoom"));

            // A song with nothing saved leaves the live object as it was.
            loaded.SetCurrentName("Song 2");
            // Medium is set so that any change made by UpdateTypedValue would show.
            var untouched = new LayoutSettings { Spacing = LayoutSettings.Spacings.Medium };
            loaded.UpdateTypedValue("layout", untouched);
            Assert.Equal(LayoutSettings.Spacings.Medium, untouched.Spacing);
        }

        [Fact]
        public void ObjectOrNumberIsSavedAsTextAndRefusesAJsonNumber()
        {
            // Its static constructor registers the parser and formatter; nothing else touches it first.
            var duration = Json.Reparse<ObjectOrNumber>(new ObjectOrNumber(3723));
            // 3723 seconds is 1 h 2 min 3 s, so the number is written as the text "01:02:03" and
            // read back as a number.
            Assert.True(duration.IsNumber);
            Assert.Equal(3723, duration.Number);
            Assert.Equal("\"01:02:03\"", Json.Format(new ObjectOrNumber(3723)));

            // A bare JSON number is refused; ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => Json.Parse<ObjectOrNumber>("12"));
        }

        [Fact]
        public void ARemovedSidePanelTabLoadsAsTheSetList()
        {
            Assert.Equal(Cantabile.SidePanelTab.States, Json.Parse<Cantabile.SidePanelTab>("\"States\""));
            // The old name "Playlists" and the number 7 both map to SetList.
            Assert.Equal(Cantabile.SidePanelTab.SetList, Json.Parse<Cantabile.SidePanelTab>("\"Playlists\""));
            Assert.Equal(Cantabile.SidePanelTab.SetList, Json.Parse<Cantabile.SidePanelTab>("7"));
        }

        [Fact]
        public void AProductFileWithAFaultSaysWhereAndLeavesUnmarkedMembersAlone()
        {
            // Only "applicationName" binds; "Ports" stays null although present, and EditionName
            // keeps "Performer" since none is given.
            var info = Json.Parse<ProductInfo>("{\"applicationName\": \"App\", \"Ports\": \"x\"}");
            Assert.Equal("App", info.ApplicationName);
            Assert.Equal("Performer", info.EditionName);
            Assert.Null(info.Ports);

            var x = Assert.Throws<JsonParseException>(() => Json.Parse<ProductInfo>("{\n  \"helpLinks\": [\n    {\"url\": }\n  ]\n}"));
            Assert.Equal(3, x.Line);
            Assert.Equal(13, x.Column);
        }

        [Fact]
        public void AnAtomicWriteKeepsThePreviousVersionOnlyWhenAskedTo()
        {
            var path = Path.Combine(_folder, "layout.json");
            var first = new LayoutSettings { Spacing = LayoutSettings.Spacings.Medium };
            Json.WriteFileAtomic(path, first, JsonOptions.AutoSavePreviousVersion, null);
            Json.SavePreviousVersions = true;
            try
            {
                // With both the option and the static switch on, Medium is kept in .bak; the Tight
                // write without the option leaves that .bak alone.
                Json.WriteFileAtomic(path, new LayoutSettings { Spacing = LayoutSettings.Spacings.Loose }, JsonOptions.AutoSavePreviousVersion, null);
                Json.WriteFileAtomic(path, new LayoutSettings { Spacing = LayoutSettings.Spacings.Tight }, JsonOptions.None, null);
            }
            finally
            {
                // The switch is static, so it is reset even on failure to keep it from reaching
                // other tests.
                Json.SavePreviousVersions = false;
            }

            Assert.Equal(LayoutSettings.Spacings.Tight, Json.ParseFile<LayoutSettings>(path).Spacing);
            Assert.Equal(LayoutSettings.Spacings.Medium, Json.ParseFile<LayoutSettings>(path + ".bak").Spacing);
            var files = Array.ConvertAll(Directory.GetFiles(_folder), Path.GetFileName);
            Array.Sort(files, StringComparer.Ordinal);
            // Exactly two files means the atomic writes left no other files behind.
            Assert.Equal(new[] { "layout.json", "layout.json.bak" }, files);
        }

        [Fact]
        public void AQuotedStringWithAGreaterThanParsesAsJson()
        {
            // QuoteString escapes the > as well as the quotes, yet a standard JSON reader decodes
            // the result back to the original text.
            var quoted = ValueHelpers.QuoteString("a > \"b\"");
            Assert.Equal("a > \"b\"", System.Text.Json.JsonSerializer.Deserialize<string>(quoted));
            Assert.DoesNotContain(">", quoted);
        }
    }
}
