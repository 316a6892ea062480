// Stand-in for more of the program's string resources (the classes RS, SR, Localisation and
// StringCatalog, made from resource files that are not in the source), on the pattern of
// ResourceStrings.cs: no text is put in their place; each resource gives the neutral placeholder
// made from its own name. Only the resources the code reads are here.

internal static class RS
{
    public static string ActivationValidatingLicenseMessage => ResourceString.Placeholder("RS.ActivationValidatingLicenseMessage");
    public static string Cancel => ResourceString.Placeholder("RS.Cancel");
}

internal static class SR
{
    public static string OptionsPage_Button_Donate => ResourceString.Placeholder("SR.OptionsPage_Button_Donate");
    public static string OptionsPage_Heading_About => ResourceString.Placeholder("SR.OptionsPage_Heading_About");
    public static string OptionsPage_Misc => ResourceString.Placeholder("SR.OptionsPage_Misc");
    public static string OptionsPage_Misc_AboutIntro => ResourceString.Placeholder("SR.OptionsPage_Misc_AboutIntro");
    public static string OptionsPage_Misc_Credits_1 => ResourceString.Placeholder("SR.OptionsPage_Misc_Credits_1");
    public static string OptionsPage_Misc_Credits_2 => ResourceString.Placeholder("SR.OptionsPage_Misc_Credits_2");
    public static string OptionsPage_Misc_Credits_3 => ResourceString.Placeholder("SR.OptionsPage_Misc_Credits_3");
    public static string OptionsPage_Misc_DonateNowUrl => ResourceString.Placeholder("SR.OptionsPage_Misc_DonateNowUrl");
    public static string OptionsPage_Misc_VersionFormat => ResourceString.Placeholder("SR.OptionsPage_Misc_VersionFormat");
    public static string OptionsPage_Misc_WarrantyDisclaimer => ResourceString.Placeholder("SR.OptionsPage_Misc_WarrantyDisclaimer");
}

namespace Cantabile.Resources
{
    internal static class Localisation
    {
        public static string ButtonBrowse => ResourceString.Placeholder("Localisation.ButtonBrowse");
        public static string FlacFile => ResourceString.Placeholder("Localisation.FlacFile");
        public static string MPEGAudioLayer3File => ResourceString.Placeholder("Localisation.MPEGAudioLayer3File");
        public static string NAudioWaveForm => ResourceString.Placeholder("Localisation.NAudioWaveForm");
        public static string OptionAlways => ResourceString.Placeholder("Localisation.OptionAlways");
        public static string OptionDefault => ResourceString.Placeholder("Localisation.OptionDefault");
        public static string OptionLanguageAuto => ResourceString.Placeholder("Localisation.OptionLanguageAuto");
        public static string OptionLanguageEnglish => ResourceString.Placeholder("Localisation.OptionLanguageEnglish");
        public static string OptionLanguageLabel => ResourceString.Placeholder("Localisation.OptionLanguageLabel");
        public static string OptionMetronomeClassic => ResourceString.Placeholder("Localisation.OptionMetronomeClassic");
        public static string OptionMetronomeCustom => ResourceString.Placeholder("Localisation.OptionMetronomeCustom");
        public static string OptionMetronomeModern => ResourceString.Placeholder("Localisation.OptionMetronomeModern");
        public static string OptionMetronomeSounds => ResourceString.Placeholder("Localisation.OptionMetronomeSounds");
        public static string OptionMetronomeStrongBeatWave => ResourceString.Placeholder("Localisation.OptionMetronomeStrongBeatWave");
        public static string OptionMetronomeWeakBeatWave => ResourceString.Placeholder("Localisation.OptionMetronomeWeakBeatWave");
        public static string OptionNever => ResourceString.Placeholder("Localisation.OptionNever");
        public static string OptionThemeLabel => ResourceString.Placeholder("Localisation.OptionThemeLabel");
        public static string OptionsAppearanceGroup => ResourceString.Placeholder("Localisation.OptionsAppearanceGroup");
        public static string OptionsAutoSaveGroup => ResourceString.Placeholder("Localisation.OptionsAutoSaveGroup");
        public static string OptionsAutoSaveSetLists => ResourceString.Placeholder("Localisation.OptionsAutoSaveSetLists");
        public static string OptionsAutoSaveSongFromMidi => ResourceString.Placeholder("Localisation.OptionsAutoSaveSongFromMidi");
        public static string OptionsAutoSaveSongFromSetList => ResourceString.Placeholder("Localisation.OptionsAutoSaveSongFromSetList");
        public static string OptionsAutoSaveSongs => ResourceString.Placeholder("Localisation.OptionsAutoSaveSongs");
        public static string OptionsDpSpmAuto => ResourceString.Placeholder("Localisation.OptionsDpSpmAuto");
        public static string OptionsDpSpmDP0 => ResourceString.Placeholder("Localisation.OptionsDpSpmDP0");
        public static string OptionsDpSpmDP1 => ResourceString.Placeholder("Localisation.OptionsDpSpmDP1");
        public static string OptionsDpSpmDP2 => ResourceString.Placeholder("Localisation.OptionsDpSpmDP2");
        public static string OptionsDpSpmDP3 => ResourceString.Placeholder("Localisation.OptionsDpSpmDP3");
        public static string OptionsDpSpmFormat => ResourceString.Placeholder("Localisation.OptionsDpSpmFormat");
        public static string OptionsDpiModeLabel => ResourceString.Placeholder("Localisation.OptionsDpiModeLabel");
        public static string OptionsDpiModePerMonitor => ResourceString.Placeholder("Localisation.OptionsDpiModePerMonitor");
        public static string OptionsDpiModePerMonitorV2 => ResourceString.Placeholder("Localisation.OptionsDpiModePerMonitorV2");
        public static string OptionsDpiModeSystem => ResourceString.Placeholder("Localisation.OptionsDpiModeSystem");
        public static string OptionsEnableVersionHistory => ResourceString.Placeholder("Localisation.OptionsEnableVersionHistory");
        public static string OptionsGeneralPageTitle => ResourceString.Placeholder("Localisation.OptionsGeneralPageTitle");
        public static string OptionsMetronomeGroup => ResourceString.Placeholder("Localisation.OptionsMetronomeGroup");
        public static string OptionsMidiBaseProgramNumber => ResourceString.Placeholder("Localisation.OptionsMidiBaseProgramNumber");
        public static string OptionsMidiBaseProgramNumberOne => ResourceString.Placeholder("Localisation.OptionsMidiBaseProgramNumberOne");
        public static string OptionsMidiBaseProgramNumberZero => ResourceString.Placeholder("Localisation.OptionsMidiBaseProgramNumberZero");
        public static string OptionsMidiHandlingGroup => ResourceString.Placeholder("Localisation.OptionsMidiHandlingGroup");
        public static string OptionsMidiOctaveOffset => ResourceString.Placeholder("Localisation.OptionsMidiOctaveOffset");
        public static string OptionsMidiOctaveOffsetMiddleC => ResourceString.Placeholder("Localisation.OptionsMidiOctaveOffsetMiddleC");
        public static string OptionsMidiProgramNumberFormat => ResourceString.Placeholder("Localisation.OptionsMidiProgramNumberFormat");
        public static string OptionsMidiProgramNumberFormatCombinedBanks => ResourceString.Placeholder("Localisation.OptionsMidiProgramNumberFormatCombinedBanks");
        public static string OptionsMidiProgramNumberFormatPlain => ResourceString.Placeholder("Localisation.OptionsMidiProgramNumberFormatPlain");
        public static string OptionsMidiProgramNumberFormatSeparateBanks => ResourceString.Placeholder("Localisation.OptionsMidiProgramNumberFormatSeparateBanks");
        public static string OptionsMidiProgramNumberFormatZeroPadded => ResourceString.Placeholder("Localisation.OptionsMidiProgramNumberFormatZeroPadded");
        public static string OptionsMidiRpnFormat => ResourceString.Placeholder("Localisation.OptionsMidiRpnFormat");
        public static string OptionsMidiRpnFormatCombined => ResourceString.Placeholder("Localisation.OptionsMidiRpnFormatCombined");
        public static string OptionsMidiRpnFormatSeparate => ResourceString.Placeholder("Localisation.OptionsMidiRpnFormatSeparate");
        public static string OptionsMidiRpnFormatZeroPadded => ResourceString.Placeholder("Localisation.OptionsMidiRpnFormatZeroPadded");
        public static string OptionsMinimizeToTray => ResourceString.Placeholder("Localisation.OptionsMinimizeToTray");
        public static string OptionsPortOrientation => ResourceString.Placeholder("Localisation.OptionsPortOrientation");
        public static string OptionsPortOrientationHorizontal => ResourceString.Placeholder("Localisation.OptionsPortOrientationHorizontal");
        public static string OptionsPortOrientationVertical => ResourceString.Placeholder("Localisation.OptionsPortOrientationVertical");
        public static string OptionsShowTrayIcon => ResourceString.Placeholder("Localisation.OptionsShowTrayIcon");
        public static string OptionsUIScaleLabel => ResourceString.Placeholder("Localisation.OptionsUIScaleLabel");
        public static string OptionsUseOpenGLRendering => ResourceString.Placeholder("Localisation.OptionsUseOpenGLRendering");
    }
}

namespace Cantabile.Resources.Strings
{
    internal static class StringCatalog
    {
        public static string Global_Close => ResourceString.Placeholder("StringCatalog.Global_Close");
        public static string Global_Copy => ResourceString.Placeholder("StringCatalog.Global_Copy");
        public static string Global_Pause => ResourceString.Placeholder("StringCatalog.Global_Pause");
        public static string Global_SelectAll => ResourceString.Placeholder("StringCatalog.Global_SelectAll");
        public static string MidiMonitorWindow_ClearLogAndReset => ResourceString.Placeholder("StringCatalog.MidiMonitorWindow_ClearLogAndReset");
        public static string MidiMonitorWindow_PleaseSelectAPort => ResourceString.Placeholder("StringCatalog.MidiMonitorWindow_PleaseSelectAPort");
        public static string MidiMonitorWindow_Settings => ResourceString.Placeholder("StringCatalog.MidiMonitorWindow_Settings");
        public static string MidiMonitorWindow_TitlePort => ResourceString.Placeholder("StringCatalog.MidiMonitorWindow_TitlePort");
        public static string PauseMidiMonitor_Caption => ResourceString.Placeholder("StringCatalog.PauseMidiMonitor_Caption");
        public static string PauseMidiMonitor_Tooltip => ResourceString.Placeholder("StringCatalog.PauseMidiMonitor_Tooltip");
        public static string Select_Select => ResourceString.Placeholder("StringCatalog.Select_Select");
    }
}

namespace Cantabile
{
    internal static class Locale
    {
        public static string All => ResourceString.Placeholder("Locale.All");
        public static string DiskFilePickerDlgChooseFolder => ResourceString.Placeholder("Locale.DiskFilePickerDlgChooseFolder");
        public static string DiskFilePickerDlgIntro => ResourceString.Placeholder("Locale.DiskFilePickerDlgIntro");
        public static string VST3RoutingDlgExtraOutputsLabel => ResourceString.Placeholder("Locale.VST3RoutingDlgExtraOutputsLabel");
        public static string VST3RoutingDlgHeading => ResourceString.Placeholder("Locale.VST3RoutingDlgHeading");
        public static string Zero => ResourceString.Placeholder("Locale.Zero");
    }
}
