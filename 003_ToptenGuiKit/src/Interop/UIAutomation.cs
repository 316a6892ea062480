using System;
using System.Runtime.InteropServices;

// UI Automation provider interfaces, ids and api (UIAutomationCore)
namespace Topten.GuiKit.Interop.UIAutomation
{
    [Flags]
    public enum ProviderOptions
    {
        ClientSideProvider = 0x0001,
        ServerSideProvider = 0x0002,
        NonClientAreaProvider = 0x0004,
        OverrideProvider = 0x0008,
        ProviderOwnsSetFocus = 0x0010,
        UseComThreading = 0x0020,
    }

    public enum NavigateDirection
    {
        Parent = 0,
        NextSibling = 1,
        PreviousSibling = 2,
        FirstChild = 3,
        LastChild = 4,
    }

    public enum ToggleState
    {
        Off = 0,
        On = 1,
        Indeterminate = 2,
    }

    public enum ScrollAmount
    {
        LargeDecrement = 0,
        SmallDecrement = 1,
        NoAmount = 2,
        LargeIncrement = 3,
        SmallIncrement = 4,
    }

    public enum RowOrColumnMajor
    {
        RowMajor = 0,
        ColumnMajor = 1,
        Indeterminate = 2,
    }

    public enum ExpandCollapseState
    {
        Collapsed = 0,
        Expanded = 1,
        PartiallyExpanded = 2,
        LeafNode = 3,
    }

    public enum StructureChangeType
    {
        ChildAdded = 0,
        ChildRemoved = 1,
        ChildrenInvalidated = 2,
        ChildrenBulkAdded = 3,
        ChildrenBulkRemoved = 4,
        ChildrenReordered = 5,
    }

    // UIA_*PatternId
    public enum AutomationPatternId
    {
        Invoke = 10000,
        Selection = 10001,
        Value = 10002,
        RangeValue = 10003,
        Scroll = 10004,
        ExpandCollapse = 10005,
        Grid = 10006,
        GridItem = 10007,
        SelectionItem = 10010,
        Table = 10012,
        TableItem = 10013,
        Toggle = 10015,
    }

    // UIA_*PropertyId
    public enum AutomationPropertyId
    {
        ControlType = 30003,
        Name = 30005,
        AcceleratorKey = 30006,
        AccessKey = 30007,
        HasKeyboardFocus = 30008,
        IsKeyboardFocusable = 30009,
        IsEnabled = 30010,
        AutomationId = 30011,
        ClassName = 30012,
        HelpText = 30013,
        IsControlElement = 30016,
        IsContentElement = 30017,
        LabeledBy = 30018,
        IsPassword = 30019,
        ItemType = 30021,
        IsOffscreen = 30022,
        FrameworkId = 30024,
        ItemStatus = 30026,
        IsExpandCollapsePatternAvailable = 30028,
        IsGridItemPatternAvailable = 30029,
        IsGridPatternAvailable = 30030,
        IsInvokePatternAvailable = 30031,
        IsRangeValuePatternAvailable = 30033,
        IsScrollPatternAvailable = 30034,
        IsSelectionItemPatternAvailable = 30036,
        IsSelectionPatternAvailable = 30037,
        IsTablePatternAvailable = 30038,
        IsTableItemPatternAvailable = 30039,
        IsTogglePatternAvailable = 30041,
        IsValuePatternAvailable = 30043,
    }

    // UIA_*ControlTypeId
    public enum AutomationControlTypeId
    {
        Button = 50000,
        Calendar = 50001,
        CheckBox = 50002,
        ComboBox = 50003,
        Edit = 50004,
        Hyperlink = 50005,
        Image = 50006,
        ListItem = 50007,
        List = 50008,
        Menu = 50009,
        MenuBar = 50010,
        MenuItem = 50011,
        ProgressBar = 50012,
        RadioButton = 50013,
        ScrollBar = 50014,
        Slider = 50015,
        Spinner = 50016,
        StatusBar = 50017,
        Tab = 50018,
        TabItem = 50019,
        Text = 50020,
        ToolBar = 50021,
        ToolTip = 50022,
        Tree = 50023,
        TreeItem = 50024,
        Custom = 50025,
        Group = 50026,
        Thumb = 50027,
        DataGrid = 50028,
        DataItem = 50029,
        Document = 50030,
        SplitButton = 50031,
        Window = 50032,
        Pane = 50033,
        Header = 50034,
        HeaderItem = 50035,
        Table = 50036,
        TitleBar = 50037,
        Separator = 50038,
    }

    // UiaRect: a rectangle in screen pixels
    [StructLayout(LayoutKind.Sequential)]
    public struct Rectangle
    {
        public double Left;
        public double Top;
        public double Width;
        public double Height;

        public Rectangle(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("d6dd68d1-86fd-4332-8666-9abedea2d24c")]
    public interface IRawElementProviderSimple
    {
        ProviderOptions ProviderOptions { get; }
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetPatternProvider(AutomationPatternId patternId);
        object GetPropertyValue(AutomationPropertyId propertyId);
        IRawElementProviderSimple HostRawElementProvider { get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("f7063da8-8359-439c-9297-bbc5299a7d87")]
    public interface IRawElementProviderFragment
    {
        IRawElementProviderFragment Navigate(NavigateDirection direction);
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
        int[] GetRuntimeId();
        Rectangle BoundingRectangle { get; }
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)]
        IRawElementProviderSimple[] GetEmbeddedFragmentRoots();
        void SetFocus();
        IRawElementProviderFragmentRoot FragmentRoot { get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("620ce2a5-ab8f-40a9-86cb-de3c75599b58")]
    public interface IRawElementProviderFragmentRoot
    {
        IRawElementProviderFragment ElementProviderFromPoint(double x, double y);
        IRawElementProviderFragment GetFocus();
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("54fcb24b-e18e-47a2-b4d3-eccbe77599a2")]
    public interface IInvokeProvider
    {
        void Invoke();
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("c7935180-6fb3-4201-b174-7df73adbf64a")]
    public interface IValueProvider
    {
        void SetValue([MarshalAs(UnmanagedType.LPWStr)] string value);
        string Value { get; }
        bool IsReadOnly { [return: MarshalAs(UnmanagedType.Bool)] get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("56d00bd0-c4f4-433c-a836-1a52a57e0892")]
    public interface IToggleProvider
    {
        void Toggle();
        ToggleState ToggleState { get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("fb8b03af-3bdf-48d4-bd36-1a65793be168")]
    public interface ISelectionProvider
    {
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)]
        IRawElementProviderSimple[] GetSelection();
        bool CanSelectMultiple { [return: MarshalAs(UnmanagedType.Bool)] get; }
        bool IsSelectionRequired { [return: MarshalAs(UnmanagedType.Bool)] get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("2acad808-b2d4-452d-a407-91ff1ad167b2")]
    public interface ISelectionItemProvider
    {
        void Select();
        void AddToSelection();
        void RemoveFromSelection();
        bool IsSelected { [return: MarshalAs(UnmanagedType.Bool)] get; }
        IRawElementProviderSimple SelectionContainer { get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("36dc7aef-33e6-4691-afe1-2be7274b3d33")]
    public interface IRangeValueProvider
    {
        void SetValue(double value);
        double Value { get; }
        bool IsReadOnly { [return: MarshalAs(UnmanagedType.Bool)] get; }
        double Maximum { get; }
        double Minimum { get; }
        double LargeChange { get; }
        double SmallChange { get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("b38b8077-1fc3-42a5-8cae-d40c2215055a")]
    public interface IScrollProvider
    {
        void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount);
        void SetScrollPercent(double horizontalPercent, double verticalPercent);
        double HorizontalScrollPercent { get; }
        double VerticalScrollPercent { get; }
        double HorizontalViewSize { get; }
        double VerticalViewSize { get; }
        bool HorizontallyScrollable { [return: MarshalAs(UnmanagedType.Bool)] get; }
        bool VerticallyScrollable { [return: MarshalAs(UnmanagedType.Bool)] get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("d02541f1-fb81-4d64-ae32-f520f8a6dbd1")]
    public interface IGridItemProvider
    {
        int Row { get; }
        int Column { get; }
        int RowSpan { get; }
        int ColumnSpan { get; }
        IRawElementProviderSimple ContainingGrid { get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("b17d6187-0907-464b-a168-0ef17a1572b1")]
    public interface IGridProvider
    {
        IRawElementProviderSimple GetItem(int row, int column);
        int RowCount { get; }
        int ColumnCount { get; }
    }

    // In UIAutomationCore ITableItemProvider derives from IGridItemProvider; the peers
    // implement both, so only the table members are declared here.
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("b9734fa6-771f-4d78-9c90-2517999349cd")]
    public interface ITableItemProvider
    {
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)]
        IRawElementProviderSimple[] GetRowHeaderItems();
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)]
        IRawElementProviderSimple[] GetColumnHeaderItems();
    }

    // In UIAutomationCore ITableProvider derives from IGridProvider (see ITableItemProvider)
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("9c860395-97b3-490a-b52a-858cc22af166")]
    public interface ITableProvider
    {
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)]
        IRawElementProviderSimple[] GetRowHeaders();
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)]
        IRawElementProviderSimple[] GetColumnHeaders();
        RowOrColumnMajor RowOrColumnMajor { get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("d847d3a5-cab0-4a98-8c32-ecb45c59ad24")]
    public interface IExpandCollapseProvider
    {
        void Expand();
        void Collapse();
        ExpandCollapseState ExpandCollapseState { get; }
    }

    // UIAutomationCore functions
    public static class Api
    {
        [DllImport("UIAutomationCore.dll", PreserveSig = false)]
        public static extern void UiaRaiseAutomationEvent(IRawElementProviderSimple provider, int eventId);

        [DllImport("UIAutomationCore.dll", PreserveSig = false)]
        public static extern void UiaRaiseAutomationPropertyChangedEvent(IRawElementProviderSimple provider, int propertyId, object oldValue, object newValue);

        [DllImport("UIAutomationCore.dll", PreserveSig = false)]
        public static extern void UiaRaiseStructureChangedEvent(IRawElementProviderSimple provider, StructureChangeType structureChangeType,
            [MarshalAs(UnmanagedType.LPArray)] int[] runtimeId, int runtimeIdLen);
    }
}
