using Topten.JsonKit;
using Xunit;

namespace Tests.Logic
{
    public class MidiFilterTests
    {
        [Fact]
        public void AFilterChainLoadsItsItemsByKindAndSavesThemBack()
        {
            // "type" picks the item class, so "Transpose" loads as ChannelMappingSettings.
            var settings = Json.Parse<MidiPortSettings>(
                "{ \"portName\": \"Keys\", \"midiFilter\": { \"items\": [" +
                "{ \"type\": \"Transpose\", \"transpose\": 12, \"keyRangeMin\": 36 }," +
                "{ \"type\": \"KeyRange\", \"keyRangeLow\": 48, \"keyRangeHigh\": 72, \"enabled\": false }" +
                "] } }");

            var items = settings.GetMidiFilter().GetItems();
            Assert.Equal(2, items.Count);
            var transpose = Assert.IsType<ChannelMappingSettings>(items[0]);
            Assert.Equal(12, transpose.Transpose);
            Assert.Equal(36, transpose.KeyRangeMin);
            var keyRange = Assert.IsType<KeyRangeFilter>(items[1]);
            Assert.Equal(48, keyRange.KeyRangeLow);
            Assert.Equal(72, keyRange.KeyRangeHigh);
            Assert.False(keyRange.Enabled);
            // Loaded items get the filter that holds them as their parent.
            Assert.Same(settings.GetMidiFilter(), keyRange.GetParent());

            // Disabled items and their ranges survive a save and load.
            var again = Json.Parse<MidiPortSettings>(Json.Format(settings));
            var keyRangeAgain = Assert.IsType<KeyRangeFilter>(again.GetMidiFilter().GetItems()[1]);
            Assert.Equal(72, keyRangeAgain.KeyRangeHigh);
            Assert.False(keyRangeAgain.Enabled);
        }

        [Fact]
        public void AnUnknownItemKindIsRefused()
        {
            var ex = Assert.Throws<JsonParseException>(() => Json.Parse<MidiPortSettings>(
                "{ \"midiFilter\": { \"items\": [ { \"type\": \"NoSuchFilter\" } ] } }"));
            // The unknown type comes out as a JsonParseException with the InvalidDataException
            // inside it.
            Assert.IsType<System.IO.InvalidDataException>(ex.InnerException);
        }

        [Fact]
        public void ChangingAnItemTellsItsFilter()
        {
            var filter = new MidiFilter();
            int changes = 0;
            filter.AnythingChanged = () => changes++;
            var item = new KeyRangeFilter();
            filter.GetItems().Add(item);
            // Cleared after Add, so only the property change below is counted.
            changes = 0;
            item.KeyRangeHigh = 96;
            Assert.Equal(1, changes);
            filter.GetItems().Remove(item);
            changes = 0;
            // Once removed, the item no longer reports to the filter.
            item.KeyRangeHigh = 100;
            Assert.Equal(0, changes);
        }

        // The voice allocator page's source picker (one channel, no All button): clicking Zero
        // gives the filter no channel, not all sixteen.
        [Fact]
        public void ClickingZeroOnTheSingleChannelPickerGivesNoChannel()
        {
            var picker = new ChannelMaskPicker();
            picker.SetMultiSelect(false);
            picker.SetAllowsAll(false);
            // Starts from a non-zero mask so the test shows that Zero clears it.
            picker.SetChannelMask(1);

            ((Topten.GuiKit.Button)picker.SubViews[0]).OnClick();

            // 0 is no channel. It does not stand for all sixteen.
            Assert.Equal(0u, picker.GetChannelMask());
        }
    }
}
