// Stand-in for more of the program's string resources (the classes Text, CantabileEnUs and Resources, made from
// resource files that are not in the source), on the pattern of ResourceStrings.cs: no text is put in
// their place; each resource gives the neutral placeholder made from its own name. Only the resources
// the code reads are here.

internal static class Text
{
    /// <summary>
    /// Every property here returns the same placeholder each time. A resource class made from
    /// resource files looks its text up through a ResourceManager under the current UI culture, so
    /// a culture change alters nothing in this stub.
    /// </summary>
    public static string Add => ResourceString.Placeholder("Text.Add");
    public static string Adjust_slider_control_values_with_mouse_wheel => ResourceString.Placeholder("Text.Adjust_slider_control_values_with_mouse_wheel");
    public static string All_Set_List => ResourceString.Placeholder("Text.All_Set_List");
    public static string Capture_keyboard_mode => ResourceString.Placeholder("Text.Capture_keyboard_mode");
    public static string Change_until_after => ResourceString.Placeholder("Text.Change_until_after");
    public static string Disabled => ResourceString.Placeholder("Text.Disabled");
    public static string Display_quick_controller_menu => ResourceString.Placeholder("Text.Display_quick_controller_menu");
    public static string Enabled => ResourceString.Placeholder("Text.Enabled");
    public static string Fast_forward_rewind_speed => ResourceString.Placeholder("Text.Fast_forward_rewind_speed");
    public static string For_the_enter_key => ResourceString.Placeholder("Text.For_the_enter_key");
    public static string For_the_space_key => ResourceString.Placeholder("Text.For_the_space_key");
    public static string For_the_tab_key => ResourceString.Placeholder("Text.For_the_tab_key");
    public static string Format_secs => ResourceString.Placeholder("Text.Format_secs");
    public static string GainCurves => ResourceString.Placeholder("Text.GainCurves");
    public static string Go_to_next_set_list_entry => ResourceString.Placeholder("Text.Go_to_next_set_list_entry");
    public static string Individual_presses => ResourceString.Placeholder("Text.Individual_presses");
    public static string Initial => ResourceString.Placeholder("Text.Initial");
    public static string Keyboard => ResourceString.Placeholder("Text.Keyboard");
    public static string KeyboardCaptureMode_Application => ResourceString.Placeholder("Text.KeyboardCaptureMode_Application");
    public static string KeyboardCaptureMode_MainWindow => ResourceString.Placeholder("Text.KeyboardCaptureMode_MainWindow");
    public static string KeyboardCaptureMode_System => ResourceString.Placeholder("Text.KeyboardCaptureMode_System");
    public static string KeyboardCaptureMode_SystemCapturable => ResourceString.Placeholder("Text.KeyboardCaptureMode_SystemCapturable");
    public static string Keyboard_Key_Range => ResourceString.Placeholder("Text.Keyboard_Key_Range");
    public static string Keyboard_Show_MIDI_Note_Numbers => ResourceString.Placeholder("Text.Keyboard_Show_MIDI_Note_Numbers");
    public static string Level_meter_control => ResourceString.Placeholder("Text.Level_meter_control");
    public static string Mouse_wheel => ResourceString.Placeholder("Text.Mouse_wheel");
    public static string OnScreenVolumeControl_Gain_Response => ResourceString.Placeholder("Text.OnScreenVolumeControl_Gain_Response");
    public static string OnScreenVolumeControl_MIDI_Output_Response => ResourceString.Placeholder("Text.OnScreenVolumeControl_MIDI_Output_Response");
    public static string Onscreen_Keyboard => ResourceString.Placeholder("Text.Onscreen_Keyboard");
    public static string Quick_Controller => ResourceString.Placeholder("Text.Quick_Controller");
    public static string Range_ => ResourceString.Placeholder("Text.Range_");
    public static string Set_to_defaults => ResourceString.Placeholder("Text.Set_to_defaults");
    public static string To => ResourceString.Placeholder("Text.To");
    public static string When_holding_shift_key => ResourceString.Placeholder("Text.When_holding_shift_key");
    public static string With_individual_presses => ResourceString.Placeholder("Text.With_individual_presses");
    public static string With_measure_beat_position => ResourceString.Placeholder("Text.With_measure_beat_position");
    public static string and_change_faster => ResourceString.Placeholder("Text.and_change_faster");
    public static string With_time_position => ResourceString.Placeholder("Text.With_time_position");
    public static string Wrap_to_first_song => ResourceString.Placeholder("Text.Wrap_to_first_song");
    public static string Wrap_to_start_of_set_list => ResourceString.Placeholder("Text.Wrap_to_start_of_set_list");
}

internal static class CantabileEnUs
{
    public static string Rack_Config_Color => ResourceString.Placeholder("CantabileEnUs.Rack_Config_Color");
    public static string Rack_Config_Name => ResourceString.Placeholder("CantabileEnUs.Rack_Config_Name");
    public static string Rack_Config_NameInUse => ResourceString.Placeholder("CantabileEnUs.Rack_Config_NameInUse");
    public static string Rack_EditRack => ResourceString.Placeholder("CantabileEnUs.Rack_EditRack");
    public static string Rack_Notes_Placeholder => ResourceString.Placeholder("CantabileEnUs.Rack_Notes_Placeholder");
    public static string Rack_RackSettings_Clone => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_Clone");
    public static string Rack_RackSettings_CloneCopyAll => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_CloneCopyAll");
    public static string Rack_RackSettings_CloneCopyDelays => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_CloneCopyDelays");
    public static string Rack_RackSettings_CloneCopySettings => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_CloneCopySettings");
    public static string Rack_RackSettings_CloneCopySoundOnOff => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_CloneCopySoundOnOff");
    public static string Rack_RackSettings_EditFXP => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_EditFXP");
    public static string Rack_RackSettings_Jumps => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_Jumps");
    public static string Rack_RackSettings_Save => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_Save");
    public static string Rack_RackSettings_Sets => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_Sets");
    public static string Rack_RackSettings_Settings => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_Settings");
    public static string Rack_RackSettings_Title => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_Title");
    public static string Rack_RackSettings_TitleDetailed => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_TitleDetailed");
    public static string Rack_RackSettings_Tthru => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_Tthru");
    public static string Rack_RackSettings_ViewClone => ResourceString.Placeholder("CantabileEnUs.Rack_RackSettings_ViewClone");
    public static string Rack_SaveTips_NativeRack => ResourceString.Placeholder("CantabileEnUs.Rack_SaveTips_NativeRack");
    public static string Rack_SaveTips_Unsaved => ResourceString.Placeholder("CantabileEnUs.Rack_SaveTips_Unsaved");
}

internal static class Resources
{
    internal static class BindingTypes
    {
        public static string SuggDescription_ToggleInverted => ResourceString.Placeholder("Resources.BindingTypes.SuggDescription_ToggleInverted");
    }

    internal static class MidiTools
    {
        public static string MidiInputControllerWizardWindow_Title => ResourceString.Placeholder("Resources.MidiTools.MidiInputControllerWizardWindow_Title");
        public static string MidiSignalControllerWizardWindow_Title2 => ResourceString.Placeholder("Resources.MidiTools.MidiSignalControllerWizardWindow_Title2");
    }

    internal static class Strings
    {
        public static string WaitWindow_DefaultText => ResourceString.Placeholder("Resources.Strings.WaitWindow_DefaultText");
    }
}
