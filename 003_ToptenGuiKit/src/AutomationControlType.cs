/*
 * Control kinds reported for accessibility. Values follow declaration order, from Button at 0 to
 * Header at 38, so inserting a member anywhere shifts the number of every later member and any
 * stored numeric value.
 */
namespace Topten.GuiKit
{
    public enum AutomationControlType
    {
        Button,
        Separator,
        Slider,
        Spinner,
        SplitButton,
        StatusBar,
        Tab,
        TabItem,
        ScrollBar,
        Table,
        Thumb,
        TitleBar,
        ToolBar,
        ToolTip,
        Tree,
        TreeItem,
        Window,
        Text,
        ProgressBar,
        RadioButton,
        MenuItem,
        Calendar,
        CheckBox,
        ComboBox,
        Custom,
        DataGrid,
        DataItem,
        Document,
        Pane,
        Group,
        Edit,
        HeaderItem,
        Hyperlink,
        Image,
        List,
        ListItem,
        Menu,
        MenuBar,
        Header,
    }
}
