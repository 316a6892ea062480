/*
 * Shows a dialog of checkable items, one per bit of ChannelArrangement, and edits a mask as they
 * are toggled. The checks are read from and written to m_Channels, which GetSelectedFlags returns.
 * The extra button clears the mask.
 */
using System;
using System.Linq;

using Topten.GuiKit;

internal sealed class FlagSelectDialog : Dialog
{
    ListBox<ChannelArrangement> m_ListChannels;
    ChannelArrangement m_Channels;

    public FlagSelectDialog(ChannelArrangement channels)
    {
        m_Channels = channels;

        Title = Localizer.Translate(StringDecoder.GetString(1409992865), null);

        // Create controls
        var buttons = new OKCancelButtons(Orientation.Horizontal);
        ListExtensions.InsertItems(buttons.SubViews, 0, new View[] {
                new Button(Localizer.Translate(StringDecoder.GetString(1409992895), null)) { Click = ClearAll },
                new View() { Width=AutoSize.FillParent },
            });

        // The list loads bits 0 to 63 as 1UL shifts, since an int shift wraps after bit 31.
        // Setting a check clears that bit and then ORs it back only if checked, so a mask of 0b101
        // with 0b100 unchecked becomes 0b001.
        var layout = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 10,
            InitSubViews = new View[] {
                    new Label(StringDecoder.GetString(1409992911)),
                    m_ListChannels = new ListBox<ChannelArrangement>() {
                        Width = 480,
                        Height = 320,
                        MultiSelect = true,
                        GetItemCheck = item => (m_Channels & item) != 0,
                        SetItemCheck = (item, c) => m_Channels = (m_Channels & ~item) | (c ? item : 0),
                        FormatItem = item => BitmaskDescriber.DescribeBitPosition(item),
                        LoadItems = Enumerable.Range(0, 64).Select(x => (ChannelArrangement)(1UL << x)),
                    },
                    buttons,
                }
        };

        Content = layout;
    }

    public ChannelArrangement GetSelectedFlags()
    {
        return m_Channels;
    }

    void ClearAll()
    {
        m_Channels = 0;
        // The checks come from m_Channels through GetItemCheck, so the rows must be refreshed to
        // show the cleared mask.
        m_ListChannels.UpdateAllItems();
    }
}
