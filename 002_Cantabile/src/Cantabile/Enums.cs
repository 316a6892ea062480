/*
 * Declares the enumerations used across the program, plus one project-wide alias. Those before the
 * first namespace sit in the global namespace, so any file uses them without a using directive;
 * the rest live in Cantabile, Cantabile.Bindings and Cantabile.Core. None has behaviour of its
 * own: the explicit numbers fix the integer each name reads and writes as, and three types carry
 * [Flags] so their members combine with bitwise OR. The global using here lets every file in the
 * compilation use BindingPointKind from Cantabile.Bindings without qualification, not only this
 * file.
 */
global using BindingPointKind = Cantabile.Bindings.BindingPointKind;

public enum ParameterValueType : int
{
    /// <summary>
    /// Any is -1 so it stays apart from the real kinds; a zero-initialised field or
    /// default(ParameterValueType) reads as None, not Any.
    /// </summary>
    Any = -1,
    None = 0,
    Float = 1,
    Integer = 2,
    Index = 3,
    ProgramNumber = 4,
    BankedProgramNumber = 5,
    BankedProgramMask = 6,
    GainLevel = 7,
    PitchBend = 8,
}

public enum ActivationState : int
{
    Disabled = 0,
    Active = 1,
    Inactive = 2,
    Error = 3,
}

public enum PluginCategory : int
{
    Unknown = 0,
    Effect = 1,
    Synth = 2,
    Analysis = 3,
    Mastering = 4,
    Spacializer = 5,
    RoomFx = 6,
    SurroundFx = 7,
    Restoration = 8,
    OfflineProcess = 9,
    Shell = 10,
    Generator = 11,
    /// <summary>
    /// The two negative members are declared last but are lower than Unknown, so sorting by value
    /// puts them first, ahead of every real category.
    /// </summary>
    NotAPlugin = -1,
    PresetOrBank = -2,
}

public enum WindowScope : int
{
    MainWindow = 0,
    AnyWindow = 1,
    SystemWide = 2,
}

public enum PluginFormat : int
{
    Vst2 = 0,
    Vst3 = 1,
}

public enum ParameterEditorKind : int
{
    Auto = 0,
    Numeric = 1,
    NumericRange = 2,
    String = 3,
    VariableString = 4,
    ExpressionString = 5,
    FilePicker = 6,
    DirectoryPicker = 7,
    KeyCode = 8,
    Boolean = 9,
    Popup = 10,
    PopupAndValue = 11,
    ControllerAndChannel = 12,
    Velocity = 13,
    IndexOrProgramNumber = 14,
    TransportPosition = 15,
    TriggerNumber = 16,
    SpecialString = 17,
    CurveShape = 18,
}

internal enum ExpressionOperator : int
{
    /// <summary>
    /// The @ only escapes the identifier; the member's name, as ToString and Enum.Parse see it, is
    /// add.
    /// </summary>
    @add = 0,
    subtract = 1,
    multiply = 2,
    divide = 3,
    modulus = 4,
    compare = 5,
    compare_lt = 6,
    compare_le = 7,
    compare_gt = 8,
    compare_ge = 9,
    compare_eq = 10,
    compare_ne = 11,
    bitwise_and = 12,
    bitwise_or = 13,
    bitwise_xor = 14,
    logical_and = 15,
    logical_or = 16,
    shl = 17,
    shr = 18,
    negate = 19,
    bitwise_not = 20,
    logical_not = 21,
    NotApplicable = 22,
}

internal enum AudioSampleFormat : int
{
    Pcm16 = 0,
    Pcm24 = 1,
    Pcm32 = 2,
    Float32 = 3,
    Float64 = 4,
}

public enum AudioBackendKind : int
{
    Null = 0,
    OfflineRender = 1,
    Multi = 2,
    Asio = 3,
    WASAPIOut = 4,
    Mock = 5,
    Test = 6,
}

namespace Cantabile
{
    public enum AutoScrollBehaviour : int
    {
        NearTop = 0,
        NearMiddle = 1,
        AwayFromEdges = 2,
        Visible = 3,
    }

    public enum BasicColor : int
    {
        /// <summary>
        /// Auto is -1 and Default is 0, so an unset BasicColor field holds Default, and Auto has to
        /// be assigned explicitly.
        /// </summary>
        Auto = -1,
        Default = 0,
        Red = 1,
        Maroon = 2,
        Green = 3,
        Lime = 4,
        Blue = 5,
        Navy = 6,
        Yellow = 7,
        Olive = 8,
        Fuscia = 9,
        Purple = 10,
        Cyan = 11,
        Teal = 12,
        Orange = 13,
        Brown = 14,
    }

    public enum ControllerKind : int
    {
        /// <summary>
        /// The non-negative members come in coarse/fine pairs, with the coarse member even and the
        /// fine one next to it (0/1, 2/3, 4/5); the other message kinds are negative, with None at
        /// -1.
        /// </summary>
        CCCoarse = 0,
        CCFine = 1,
        NRPNCoarse = 2,
        NRPNFine = 3,
        RPNCoarse = 4,
        RPNFine = 5,
        SongSelect = -5,
        ChannelPressure = -4,
        PitchBend = -3,
        ProgramNumber = -2,
        None = -1,
    }

    public enum FadePlacement : int
    {
        None = 0,
        RearBalance = 1,
        FrontBalance = 2,
        RearPan = 3,
        FrontPan = 4,
    }

    public enum KeyboardCaptureMode : int
    {
        Application = 0,
        MainWindow = 1,
        System = 2,
        SystemCapturable = 3,
    }

    public enum LoadMode : int
    {
        Delayed = 0,
        Instant = 1,
        InstantWithPopup = 2,
    }

    public enum MetronomeSoundsKind : int
    {
        Classic = 0,
        Modern = 1,
        Custom = 2,
    }

    /// <summary>
    /// The underlying type is uint because EnableFiltering uses bit 31 (2147483648), which a
    /// positive int cannot hold.
    /// </summary>
    [System.Flags]
    public enum MidiMonitorFlags : uint
    {
        IncludeControllers = 1u,
        ExcludeControllers = 2u,
        NoteOn = 4u,
        NoteOff = 8u,
        AfterTouch = 16u,
        ProgramChange = 32u,
        ChannelPressure = 64u,
        PitchBend = 128u,
        SysEx = 256u,
        IncludeFineControllers = 65536u,
        ExcludeFineControllers = 131072u,
        BankedProgramChanges = 262144u,
        RPNFineParameters = 524288u,
        RPNCoarseParameters = 1048576u,
        NRPNFineParameters = 2097152u,
        NRPNCoarseParameters = 4194304u,
        MasterVolumeBalance = 8388608u,
        MMCEvents = 16777216u,
        MidiClockEvents = 33554432u,
        Keyboard = 536870912u,
        ChannelState = 1073741824u,
        EnableFiltering = 2147483648u,
        /// <summary>
        /// Defaults is 0xFFAEFFFE: every bit is set except IncludeControllers,
        /// IncludeFineControllers, RPNCoarseParameters and NRPNCoarseParameters. It therefore also
        /// sets ExcludeControllers, EnableFiltering and bits that no named member uses.
        /// </summary>
        Defaults = 4289658878u,
    }

    public enum MouseWheelMode : int
    {
        Disabled = 0,
        Enabled = 1,
        OnlyWithKey = 2,
    }

    public enum PanPlacement : int
    {
        None = 0,
        LeftBalance = 1,
        RightBalance = 2,
        LeftPan = 3,
        RightPan = 4,
    }

    public enum PluginGroup : int
    {
        LastUsed = 0,
        SearchResults = 1,
        Favourites = 2,
        Hidden = 3,
        Recent = 4,
        AllPlugins = 5,
        Instruments = 6,
        Effects = 7,
        Other = 8,
        Presets = 9,
        ByFolder = 10,
        ByTag = 11,
        ByVendor = 12,
    }

    public enum ProgramNumberFormat : int
    {
        SeparateBanks = 0,
        CombinedBanks = 1,
        Plain = 2,
        ZeroPadded = 3,
    }

    public enum RpnFormat : int
    {
        Combined = 0,
        Separate = 1,
        ZeroPadded = 2,
    }

    public enum RunMode : int
    {
        Unloaded = 0,
        Suspended = 1,
        Running = 2,
    }

    public enum ShortcutKeyScheme : int
    {
        Classic = 0,
        Modern = 1,
    }

    /// <summary>
    /// JsonKit's JsonUnknown attribute names SetList as the value to use when the JSON holds a tab
    /// this enum does not define.
    /// </summary>
    [Topten.JsonKit.JsonUnknown(SidePanelTab.SetList)]
    public enum SidePanelTab : int
    {
        Recordings = 0,
        SetList = 1,
        States = 2,
        Monitor = 3,
    }

    public enum SplitMode : int
    {
        None = 0,
        LeftRight = 1,
        TopBottom = 2,
        Either = 3,
    }

    public enum TimeFormat : int
    {
        Musical = 0,
        Realtime = 1,
    }

    [System.Flags]
    public enum TipFlag : int
    {
        Routing = 1,
        Bindings = 2,
        Recordings = 8,
        SetList = 16,
        States = 32,
        ShowNotes = 64,
        RoutingDiagram = 128,
        /// <summary>
        /// All is 251, the OR of every named flag (1+2+8+16+32+64+128); the bit value 4 has no
        /// member and is left out.
        /// </summary>
        All = 251,
    }

    public enum TooltipsMode : int
    {
        None = 0,
        Values = 1,
        Full = 2,
    }

    [System.Flags]
    public enum UserWarnings : int
    {
        /// <summary>
        /// None is the zero value, so HasFlag(None) returns true for any value; test for no
        /// warnings with == None instead.
        /// </summary>
        None = 0,
        WasapiIsInputOnly = 1,
        UseAltToShowMenu = 2,
    }
}

namespace Cantabile.Bindings
{
    public enum BindingPointKind : int
    {
        /// <summary>
        /// As in ParameterValueType, Any is -1 and None is 0, so default(BindingPointKind) is None.
        /// </summary>
        Any = -1,
        None = 0,
        Command = 1,
        Switch = 2,
        Value = 3,
        Object = 4,
        Count = 5,
    }

    public enum BindingSchedulerKind : int
    {
        None = 0,
        Global = 1,
        Rack = 2,
        Event = 3,
    }
}

namespace Cantabile.Core
{
    internal enum AudioPeaksSaveMode : int
    {
        Disabled = 0,
        WithAudioFile = 1,
        InTempFolder = 2,
    }

    public enum ComparisonOperator : int
    {
        None = 0,
        NotEqual = 1,
        Equal = 2,
        LessThan = 3,
        LessThanOrEqual = 4,
        GreaterThan = 5,
        GreaterThanOrEqual = 6,
    }

    public enum CurveKind : int
    {
        None = -1,
        ExpandCompress = 0,
        Enhance = 1,
        InverseExpandCompress = 2,
        InverseEnhance = 3,
        Select = 4,
        InverseSelect = 5,
    }

    internal enum DedupMode : int
    {
        SuppressNoteOn = 0,
        InsertNoteOff = 1,
        Hold = 2,
        Retrigger = 3,
    }
}
