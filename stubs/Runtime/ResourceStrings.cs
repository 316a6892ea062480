// Stand-in for the program's string resources (the classes Strings, R, Compatibility,
// ResourceStrings and Labels' Global and Panels, made from resource files that are not in the
// source; TR as well). The texts are not there and none is put in their place: each resource gives
// a neutral placeholder made from its own name (the same name, the same text), so that the code
// that uses them runs. Only the resources the code reads are here.
internal static class ResourceString
{
    public static string Placeholder(string name)
    {
        return "r:" + name;
    }

    public static string[] Placeholders(string name, int count)
    {
        var texts = new string[count];
        for (int i = 0; i < count; i++)
            texts[i] = Placeholder(name + "[" + i + "]");
        return texts;
    }
}

internal static class Strings
{
    public static string AmpResponseMixLevel => ResourceString.Placeholder("Strings.AmpResponseMixLevel");
    public static string AmpResponseMixLevelFadePlacement => ResourceString.Placeholder("Strings.AmpResponseMixLevelFadePlacement");
    public static string AmpResponseMixLevelPanPlacement => ResourceString.Placeholder("Strings.AmpResponseMixLevelPanPlacement");
    public static string AmpResponsePortChannel => ResourceString.Placeholder("Strings.AmpResponsePortChannel");
    public static string AmpResponsePortDevice => ResourceString.Placeholder("Strings.AmpResponsePortDevice");
    public static string AmpResponseSourceChannel => ResourceString.Placeholder("Strings.AmpResponseSourceChannel");
    public static string BindingSet_Enabled_Column_Title => ResourceString.Placeholder("Strings.BindingSet_Enabled_Column_Title");
    public static string BindingSet_Footnote => ResourceString.Placeholder("Strings.BindingSet_Footnote");
    public static string BindingSet_GroupEditor_Title => ResourceString.Placeholder("Strings.BindingSet_GroupEditor_Title");
    public static string BindingSet_SelectColumn_Title => ResourceString.Placeholder("Strings.BindingSet_SelectColumn_Title");
    public static string BindingSet_Title => ResourceString.Placeholder("Strings.BindingSet_Title");
    public static string Binding_Const => ResourceString.Placeholder("Strings.Binding_Const");
    public static string Button_Browse => ResourceString.Placeholder("Strings.Button_Browse");
    public static string Button_Format => ResourceString.Placeholder("Strings.Button_Format");
    public static string Channel => ResourceString.Placeholder("Strings.Channel");
    public static string ChannelNumFormat => ResourceString.Placeholder("Strings.ChannelNumFormat");
    public static string CheckBox_FixedPitch => ResourceString.Placeholder("Strings.CheckBox_FixedPitch");
    public static string CheckBox_HideInPerformanceMode => ResourceString.Placeholder("Strings.CheckBox_HideInPerformanceMode");
    public static string Checkbox_Bold => ResourceString.Placeholder("Strings.Checkbox_Bold");
    public static string DialogTitleAmpResponseEditor => ResourceString.Placeholder("Strings.DialogTitleAmpResponseEditor");
    public static string DropMenu_Center => ResourceString.Placeholder("Strings.DropMenu_Center");
    public static string DropMenu_Left => ResourceString.Placeholder("Strings.DropMenu_Left");
    public static string DropMenu_Right => ResourceString.Placeholder("Strings.DropMenu_Right");
    public static string ErrorMessage_InvalidCompositeEventMessage => ResourceString.Placeholder("Strings.ErrorMessage_InvalidCompositeEventMessage");
    public static string FilterString_HTMLDocument => ResourceString.Placeholder("Strings.FilterString_HTMLDocument");
    public static string FilterString_Image => ResourceString.Placeholder("Strings.FilterString_Image");
    public static string FilterString_PowerPointProjection => ResourceString.Placeholder("Strings.FilterString_PowerPointProjection");
    public static string FilterString_Text => ResourceString.Placeholder("Strings.FilterString_Text");
    public static string FormatBarBeat => ResourceString.Placeholder("Strings.FormatBarBeat");
    public static string FormatBarBeatLocation => ResourceString.Placeholder("Strings.FormatBarBeatLocation");
    public static string FormatTransportPositionJson => ResourceString.Placeholder("Strings.FormatTransportPositionJson");
    public static string Format_ControllerN => ResourceString.Placeholder("Strings.Format_ControllerN");
    public static string Format_ShowNoteFontSize => ResourceString.Placeholder("Strings.Format_ShowNoteFontSize");
    public static string General_Converter => ResourceString.Placeholder("Strings.General_Converter");
    public static string General_Source => ResourceString.Placeholder("Strings.General_Source");
    public static string General_Target => ResourceString.Placeholder("Strings.General_Target");
    public static string Menu_Copy => ResourceString.Placeholder("Strings.Menu_Copy");
    public static string Menu_Cut => ResourceString.Placeholder("Strings.Menu_Cut");
    public static string Menu_Delete => ResourceString.Placeholder("Strings.Menu_Delete");
    public static string Menu_Duplicate => ResourceString.Placeholder("Strings.Menu_Duplicate");
    public static string Menu_Paste => ResourceString.Placeholder("Strings.Menu_Paste");
    public static string MidiEventKey_ActiveSensing => ResourceString.Placeholder("Strings.MidiEventKey_ActiveSensing");
    public static string MidiEventKey_ChannelPressure => ResourceString.Placeholder("Strings.MidiEventKey_ChannelPressure");
    public static string MidiEventKey_Clock => ResourceString.Placeholder("Strings.MidiEventKey_Clock");
    public static string MidiEventKey_Continue => ResourceString.Placeholder("Strings.MidiEventKey_Continue");
    public static string MidiEventKey_ControllerNamed => ResourceString.Placeholder("Strings.MidiEventKey_ControllerNamed");
    public static string MidiEventKey_ControllerNumber => ResourceString.Placeholder("Strings.MidiEventKey_ControllerNumber");
    public static string MidiEventKey_EndOfSysEx => ResourceString.Placeholder("Strings.MidiEventKey_EndOfSysEx");
    public static string MidiEventKey_NoteOff => ResourceString.Placeholder("Strings.MidiEventKey_NoteOff");
    public static string MidiEventKey_NoteOn => ResourceString.Placeholder("Strings.MidiEventKey_NoteOn");
    public static string MidiEventKey_NoteOnUnpaired => ResourceString.Placeholder("Strings.MidiEventKey_NoteOnUnpaired");
    public static string MidiEventKey_NoteOnZeroVelocity => ResourceString.Placeholder("Strings.MidiEventKey_NoteOnZeroVelocity");
    public static string MidiEventKey_PitchBend => ResourceString.Placeholder("Strings.MidiEventKey_PitchBend");
    public static string MidiEventKey_PolyPressure => ResourceString.Placeholder("Strings.MidiEventKey_PolyPressure");
    public static string MidiEventKey_ProgramChange => ResourceString.Placeholder("Strings.MidiEventKey_ProgramChange");
    public static string MidiEventKey_QuarterFrame => ResourceString.Placeholder("Strings.MidiEventKey_QuarterFrame");
    public static string MidiEventKey_Reset => ResourceString.Placeholder("Strings.MidiEventKey_Reset");
    public static string MidiEventKey_SongPosition => ResourceString.Placeholder("Strings.MidiEventKey_SongPosition");
    public static string MidiEventKey_SongSelect => ResourceString.Placeholder("Strings.MidiEventKey_SongSelect");
    public static string MidiEventKey_Start => ResourceString.Placeholder("Strings.MidiEventKey_Start");
    public static string MidiEventKey_Stop => ResourceString.Placeholder("Strings.MidiEventKey_Stop");
    public static string MidiEventKey_SysEx => ResourceString.Placeholder("Strings.MidiEventKey_SysEx");
    public static string MidiEventKey_SystemLabel => ResourceString.Placeholder("Strings.MidiEventKey_SystemLabel");
    public static string MidiEventKey_Tick => ResourceString.Placeholder("Strings.MidiEventKey_Tick");
    public static string MidiEventKey_TuneRequest => ResourceString.Placeholder("Strings.MidiEventKey_TuneRequest");
    public static string MidiEventKey_UnknownStatus => ResourceString.Placeholder("Strings.MidiEventKey_UnknownStatus");
    public static string MidiIcon_MIDIEvent => ResourceString.Placeholder("Strings.MidiIcon_MIDIEvent");
    public static string MidiIcon_ParameterNumbers => ResourceString.Placeholder("Strings.MidiIcon_ParameterNumbers");
    public static string MidiIcon_ProgramChange => ResourceString.Placeholder("Strings.MidiIcon_ProgramChange");
    public static string MidiIcon_Song => ResourceString.Placeholder("Strings.MidiIcon_Song");
    public static string MidiIcon_SysEx => ResourceString.Placeholder("Strings.MidiIcon_SysEx");
    public static string MidiMacroMode_Balance => ResourceString.Placeholder("Strings.MidiMacroMode_Balance");
    public static string MidiMacroMode_BankedProgramChange => ResourceString.Placeholder("Strings.MidiMacroMode_BankedProgramChange");
    public static string MidiMacroMode_ChannelPressure => ResourceString.Placeholder("Strings.MidiMacroMode_ChannelPressure");
    public static string MidiMacroMode_Clock_Continue => ResourceString.Placeholder("Strings.MidiMacroMode_Clock_Continue");
    public static string MidiMacroMode_Clock_Start => ResourceString.Placeholder("Strings.MidiMacroMode_Clock_Start");
    public static string MidiMacroMode_Clock_Stop => ResourceString.Placeholder("Strings.MidiMacroMode_Clock_Stop");
    public static string MidiMacroMode_Controller => ResourceString.Placeholder("Strings.MidiMacroMode_Controller");
    public static string MidiMacroMode_ControllerButton => ResourceString.Placeholder("Strings.MidiMacroMode_ControllerButton");
    public static string MidiMacroMode_ControllerNonEdgeButton => ResourceString.Placeholder("Strings.MidiMacroMode_ControllerNonEdgeButton");
    public static string MidiMacroMode_ControllerSwitch => ResourceString.Placeholder("Strings.MidiMacroMode_ControllerSwitch");
    public static string MidiMacroMode_FineController => ResourceString.Placeholder("Strings.MidiMacroMode_FineController");
    public static string MidiMacroMode_MasterBalance => ResourceString.Placeholder("Strings.MidiMacroMode_MasterBalance");
    public static string MidiMacroMode_MasterCoarseTuning => ResourceString.Placeholder("Strings.MidiMacroMode_MasterCoarseTuning");
    public static string MidiMacroMode_MasterFineTuning => ResourceString.Placeholder("Strings.MidiMacroMode_MasterFineTuning");
    public static string MidiMacroMode_MasterVolume => ResourceString.Placeholder("Strings.MidiMacroMode_MasterVolume");
    public static string MidiMacroMode_Mmc_Chase => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_Chase");
    public static string MidiMacroMode_Mmc_Eject => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_Eject");
    public static string MidiMacroMode_Mmc_FastForward => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_FastForward");
    public static string MidiMacroMode_Mmc_Pause => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_Pause");
    public static string MidiMacroMode_Mmc_Play => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_Play");
    public static string MidiMacroMode_Mmc_PlayDeferred => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_PlayDeferred");
    public static string MidiMacroMode_Mmc_RecordPunchIn => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_RecordPunchIn");
    public static string MidiMacroMode_Mmc_RecordPunchOut => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_RecordPunchOut");
    public static string MidiMacroMode_Mmc_RecordReady => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_RecordReady");
    public static string MidiMacroMode_Mmc_Reset => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_Reset");
    public static string MidiMacroMode_Mmc_Rewind => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_Rewind");
    public static string MidiMacroMode_Mmc_Stop => ResourceString.Placeholder("Strings.MidiMacroMode_Mmc_Stop");
    public static string MidiMacroMode_NRpnCoarse => ResourceString.Placeholder("Strings.MidiMacroMode_NRpnCoarse");
    public static string MidiMacroMode_NRpnFine => ResourceString.Placeholder("Strings.MidiMacroMode_NRpnFine");
    public static string MidiMacroMode_None => ResourceString.Placeholder("Strings.MidiMacroMode_None");
    public static string MidiMacroMode_Note => ResourceString.Placeholder("Strings.MidiMacroMode_Note");
    public static string MidiMacroMode_NoteAll => ResourceString.Placeholder("Strings.MidiMacroMode_NoteAll");
    public static string MidiMacroMode_NoteAny => ResourceString.Placeholder("Strings.MidiMacroMode_NoteAny");
    public static string MidiMacroMode_NoteOff => ResourceString.Placeholder("Strings.MidiMacroMode_NoteOff");
    public static string MidiMacroMode_NoteSwitch => ResourceString.Placeholder("Strings.MidiMacroMode_NoteSwitch");
    public static string MidiMacroMode_NoteVelocity => ResourceString.Placeholder("Strings.MidiMacroMode_NoteVelocity");
    public static string MidiMacroMode_ParameterNumber => ResourceString.Placeholder("Strings.MidiMacroMode_ParameterNumber");
    public static string MidiMacroMode_PitchBend => ResourceString.Placeholder("Strings.MidiMacroMode_PitchBend");
    public static string MidiMacroMode_ProgramChange => ResourceString.Placeholder("Strings.MidiMacroMode_ProgramChange");
    public static string MidiMacroMode_RpnCoarse => ResourceString.Placeholder("Strings.MidiMacroMode_RpnCoarse");
    public static string MidiMacroMode_RpnFine => ResourceString.Placeholder("Strings.MidiMacroMode_RpnFine");
    public static string MidiMacroMode_SongSelect => ResourceString.Placeholder("Strings.MidiMacroMode_SongSelect");
    public static string MidiMacroMode_SysEx => ResourceString.Placeholder("Strings.MidiMacroMode_SysEx");
    public static string MidiMacroMode_UnitSuffix => ResourceString.Placeholder("Strings.MidiMacroMode_UnitSuffix");
    public static string MidiMacroMode_Volume => ResourceString.Placeholder("Strings.MidiMacroMode_Volume");
    public static string MidiMacroMode_ZeroNote => ResourceString.Placeholder("Strings.MidiMacroMode_ZeroNote");
    public static string Multiple_Channels => ResourceString.Placeholder("Strings.Multiple_Channels");
    public static string NoValue => ResourceString.Placeholder("Strings.NoValue");
    public static string NoValueFull => ResourceString.Placeholder("Strings.NoValueFull");
    public static string OSC_Channel_Number => ResourceString.Placeholder("Strings.OSC_Channel_Number");
    public static string OSC_Channel_Ranges => ResourceString.Placeholder("Strings.OSC_Channel_Ranges");
    public static string Para_AutoHideConditionExpression => ResourceString.Placeholder("Strings.Para_AutoHideConditionExpression");
    public static string Para_NoteText => ResourceString.Placeholder("Strings.Para_NoteText");
    public static string Para_TextAlignment => ResourceString.Placeholder("Strings.Para_TextAlignment");
    public static string Para_TextSize => ResourceString.Placeholder("Strings.Para_TextSize");
    public static string PreferencesPage_MidiFilterEditor_CCToNote_DisplayString => ResourceString.Placeholder("Strings.PreferencesPage_MidiFilterEditor_CCToNote_DisplayString");
    public static string PreferencesPage_MidiFilterEditor_CCToNote_DisplayStringNot => ResourceString.Placeholder("Strings.PreferencesPage_MidiFilterEditor_CCToNote_DisplayStringNot");
    public static string PreferencesPage_MidiFilterEditor_NoChannelsSelected => ResourceString.Placeholder("Strings.PreferencesPage_MidiFilterEditor_NoChannelsSelected");
    public static string PreferencesPage_MidiFilterEditor_StickyNote_DisplayString_Channels => ResourceString.Placeholder("Strings.PreferencesPage_MidiFilterEditor_StickyNote_DisplayString_Channels");
    public static string PreferencesPage_MidiFilterEditor_StickyNote_DisplayString_MaxPolyphony => ResourceString.Placeholder("Strings.PreferencesPage_MidiFilterEditor_StickyNote_DisplayString_MaxPolyphony");
    public static string PropertiesPage_Scene_Title => ResourceString.Placeholder("Strings.PropertiesPage_Scene_Title");
    public static string ShowNoteDialog_Title => ResourceString.Placeholder("Strings.ShowNoteDialog_Title");
    public static string SwitchTo => ResourceString.Placeholder("Strings.SwitchTo");
    public static string SwitchToCommandModeAction_IfFalse => ResourceString.Placeholder("Strings.SwitchToCommandModeAction_IfFalse");
    public static string SwitchToCommandModeAction_IfTrue => ResourceString.Placeholder("Strings.SwitchToCommandModeAction_IfTrue");
    public static string SwitchToCommandModeAction_OnEdge => ResourceString.Placeholder("Strings.SwitchToCommandModeAction_OnEdge");
    public static string SwitchToCommandModeAction_OnFalseEdge => ResourceString.Placeholder("Strings.SwitchToCommandModeAction_OnFalseEdge");
    public static string SwitchToCommandModeAction_OnTrueEdge => ResourceString.Placeholder("Strings.SwitchToCommandModeAction_OnTrueEdge");
    public static string SwitchToCommandModeAction_RepeatWhileFalse => ResourceString.Placeholder("Strings.SwitchToCommandModeAction_RepeatWhileFalse");
    public static string SwitchToCommandModeAction_RepeatWhileTrue => ResourceString.Placeholder("Strings.SwitchToCommandModeAction_RepeatWhileTrue");
    public static string SwitchToCommandMode_IfFalse => ResourceString.Placeholder("Strings.SwitchToCommandMode_IfFalse");
    public static string SwitchToCommandMode_IfTrue => ResourceString.Placeholder("Strings.SwitchToCommandMode_IfTrue");
    public static string SwitchToCommandMode_OnEdge => ResourceString.Placeholder("Strings.SwitchToCommandMode_OnEdge");
    public static string SwitchToCommandMode_OnFalseEdge => ResourceString.Placeholder("Strings.SwitchToCommandMode_OnFalseEdge");
    public static string SwitchToCommandMode_OnTrueEdge => ResourceString.Placeholder("Strings.SwitchToCommandMode_OnTrueEdge");
    public static string SwitchToCommandMode_RepeatWhileFalse => ResourceString.Placeholder("Strings.SwitchToCommandMode_RepeatWhileFalse");
    public static string SwitchToCommandMode_RepeatWhileTrue => ResourceString.Placeholder("Strings.SwitchToCommandMode_RepeatWhileTrue");
    public static string SwitchTo_If_False => ResourceString.Placeholder("Strings.SwitchTo_If_False");
    public static string SwitchTo_If_False_Tip => ResourceString.Placeholder("Strings.SwitchTo_If_False_Tip");
    public static string SwitchTo_If_True => ResourceString.Placeholder("Strings.SwitchTo_If_True");
    public static string SwitchTo_If_True_Tip => ResourceString.Placeholder("Strings.SwitchTo_If_True_Tip");
    public static string SwitchTo_On_Edge => ResourceString.Placeholder("Strings.SwitchTo_On_Edge");
    public static string SwitchTo_On_Edge_Tip => ResourceString.Placeholder("Strings.SwitchTo_On_Edge_Tip");
    public static string SwitchTo_On_False_Edge => ResourceString.Placeholder("Strings.SwitchTo_On_False_Edge");
    public static string SwitchTo_On_False_Edge_Tip => ResourceString.Placeholder("Strings.SwitchTo_On_False_Edge_Tip");
    public static string SwitchTo_On_True_Edge => ResourceString.Placeholder("Strings.SwitchTo_On_True_Edge");
    public static string SwitchTo_On_True_Edge_Tip => ResourceString.Placeholder("Strings.SwitchTo_On_True_Edge_Tip");
    public static string SwitchTo_Repeat_While_False => ResourceString.Placeholder("Strings.SwitchTo_Repeat_While_False");
    public static string SwitchTo_Repeat_While_False_Tip => ResourceString.Placeholder("Strings.SwitchTo_Repeat_While_False_Tip");
    public static string SwitchTo_Repeat_While_True => ResourceString.Placeholder("Strings.SwitchTo_Repeat_While_True");
    public static string SwitchTo_Repeat_While_True_Tip => ResourceString.Placeholder("Strings.SwitchTo_Repeat_While_True_Tip");
    public static string TimelineView_MidiEvents => ResourceString.Placeholder("Strings.TimelineView_MidiEvents");
    public static string TransportPositionJsonInvalid => ResourceString.Placeholder("Strings.TransportPositionJsonInvalid");
    public static string UndoUnitName_BindingGroups_Reorder => ResourceString.Placeholder("Strings.UndoUnitName_BindingGroups_Reorder");
    public static string Undo_Delete => ResourceString.Placeholder("Strings.Undo_Delete");
    public static string Undo_Duplicate => ResourceString.Placeholder("Strings.Undo_Duplicate");
    public static string Undo_Paste => ResourceString.Placeholder("Strings.Undo_Paste");
    public static string WaitWindow_DefaultText => ResourceString.Placeholder("Strings.WaitWindow_DefaultText");
    public static string mnemmicRangeEQ => ResourceString.Placeholder("Strings.mnemmicRangeEQ");
    public static string mnemmicRangeGT => ResourceString.Placeholder("Strings.mnemmicRangeGT");
    public static string mnemmicRangeGTE => ResourceString.Placeholder("Strings.mnemmicRangeGTE");
    public static string mnemmicRangeLT => ResourceString.Placeholder("Strings.mnemmicRangeLT");
    public static string mnemmicRangeLTE => ResourceString.Placeholder("Strings.mnemmicRangeLTE");
    public static string mnemmicRangeNE => ResourceString.Placeholder("Strings.mnemmicRangeNE");
    public static string symbolRangeEQ => ResourceString.Placeholder("Strings.symbolRangeEQ");
    public static string symbolRangeGT => ResourceString.Placeholder("Strings.symbolRangeGT");
    public static string symbolRangeGTE => ResourceString.Placeholder("Strings.symbolRangeGTE");
    public static string symbolRangeLT => ResourceString.Placeholder("Strings.symbolRangeLT");
    public static string symbolRangeLTE => ResourceString.Placeholder("Strings.symbolRangeLTE");
    public static string symbolRangeNE => ResourceString.Placeholder("Strings.symbolRangeNE");
    public static string symbolRangeUnknown => ResourceString.Placeholder("Strings.symbolRangeUnknown");

    public static class AssistantModal
    {
        public static string AddedNewParameterToInstrument => ResourceString.Placeholder("Strings.AssistantModal.AddedNewParameterToInstrument");
        public static string AddedNewParameterToManyInstruments => ResourceString.Placeholder("Strings.AssistantModal.AddedNewParameterToManyInstruments");
    }

    public static class AssistantView
    {
        public static string ApplyParamValuesSuppress => ResourceString.Placeholder("Strings.AssistantView.ApplyParamValuesSuppress");
        public static string ApplyParamValuesWhenChLabel => ResourceString.Placeholder("Strings.AssistantView.ApplyParamValuesWhenChLabel");
        public static string ControllerLabel => ResourceString.Placeholder("Strings.AssistantView.ControllerLabel");
        public static string ControllerNameLabel => ResourceString.Placeholder("Strings.AssistantView.ControllerNameLabel");
        public static string ControllerValueLabel => ResourceString.Placeholder("Strings.AssistantView.ControllerValueLabel");
        public static string CurrentControllerValueNone => ResourceString.Placeholder("Strings.AssistantView.CurrentControllerValueNone");
        public static string CurrentControllerValueUary => ResourceString.Placeholder("Strings.AssistantView.CurrentControllerValueUary");
        public static string EditSysexPatternButton => ResourceString.Placeholder("Strings.AssistantView.EditSysexPatternButton");
    }

    public static class CommandId
    {
        public static string edit_delete => ResourceString.Placeholder("Strings.CommandId.edit_delete");
        public static string edit_deleteKeepConnections => ResourceString.Placeholder("Strings.CommandId.edit_deleteKeepConnections");
        public static string state_allRacksSetReset => ResourceString.Placeholder("Strings.CommandId.state_allRacksSetReset");
    }

    public static class Controls
    {
        public static string Continue => ResourceString.Placeholder("Strings.Controls.Continue");
        public static string Pause => ResourceString.Placeholder("Strings.Controls.Pause");
        public static string Restart => ResourceString.Placeholder("Strings.Controls.Restart");
        public static string Start => ResourceString.Placeholder("Strings.Controls.Start");
    }

    public static class CoreModel
    {

        public static class References
        {
            public static string RepeatTimeA => ResourceString.Placeholder("Strings.CoreModel.References.RepeatTimeA");
            public static string RepeatTimeB => ResourceString.Placeholder("Strings.CoreModel.References.RepeatTimeB");
            public static string SwitchToCommand => ResourceString.Placeholder("Strings.CoreModel.References.SwitchToCommand");
        }
    }

    public static class DataBundleFormats
    {
        public static string ConnectorList => ResourceString.Placeholder("Strings.DataBundleFormats.ConnectorList");
        public static string RackItems => ResourceString.Placeholder("Strings.DataBundleFormats.RackItems");
    }

    public static class General
    {
        public static string Cancel => ResourceString.Placeholder("Strings.General.Cancel");
    }

    public static class MidiFilter
    {

        public static class NewItemList
        {
            public static string DescriptionSeparator => ResourceString.Placeholder("Strings.MidiFilter.NewItemList.DescriptionSeparator");
        }

        public static class SuppressEvents
        {
            public static string AfterTouchEvents => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.AfterTouchEvents");
            public static string AllControllers => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.AllControllers");
            public static string ChannelPressureEvents => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.ChannelPressureEvents");
            public static string Description => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.Description");
            public static string DescriptionNothing => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.DescriptionNothing");
            public static string ExceptFor => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.ExceptFor");
            public static string MatchingAonly => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.MatchingAonly");
            public static string MatchingBonly => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.MatchingBonly");
            public static string MatchingBorA => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.MatchingBorA");
            public static string MatchingControllers => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.MatchingControllers");
            public static string MatchingNotes => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.MatchingNotes");
            public static string MidiClock => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.MidiClock");
            public static string NoteEvents => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.NoteEvents");
            public static string PitchBendEvents => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.PitchBendEvents");
            public static string ProgramChangeEvents => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.ProgramChangeEvents");
            public static string SysExEvents => ResourceString.Placeholder("Strings.MidiFilter.SuppressEvents.SysExEvents");
        }
    }
}

internal static class R
{
    public static string _GlobalTranspose_ => ResourceString.Placeholder("R._GlobalTranspose_");
    public static string _NewChannelC1 => ResourceString.Placeholder("R._NewChannelC1");
    public static string __subtractGlobalTranspose_ => ResourceString.Placeholder("R.__subtractGlobalTranspose_");
    public static string __transposeByN1 => ResourceString.Placeholder("R.__transposeByN1");
    public static string _deleteOutOfRangeNotes => ResourceString.Placeholder("R._deleteOutOfRangeNotes");
    public static string _keyRange => ResourceString.Placeholder("R._keyRange");
    public static string _keyRangeN2n3nc4 => ResourceString.Placeholder("R._keyRangeN2n3nc4");
    public static string _notesOnly => ResourceString.Placeholder("R._notesOnly");
    public static string _passthroughOriginalEvents => ResourceString.Placeholder("R._passthroughOriginalEvents");
    public static string __firstBigFrogOSqueaks_ => ResourceString.Placeholder("R.__firstBigFrogOSqueaks_");
    public static string __youNoOutPeople => ResourceString.Placeholder("R.__youNoOutPeople");
    public static string __fBRF26029FwKatL1b38_ => ResourceString.Placeholder("R.__fBRF26029FwKatL1b38_");
    public static string __anD21677FONBhK1b38 => ResourceString.Placeholder("R.__anD21677FONBhK1b38");
}

public static partial class Labels
{
    public static class Global
    {
        public static class Buttons
        {
            public static string Apply => ResourceString.Placeholder("Labels.Global.Buttons.Apply");
        }

        public static class SPR
        {
            public static string GlobalFindPath => ResourceString.Placeholder("Labels.Global.SPR.GlobalFindPath");
            public static string GlobalFindPlaceholder => ResourceString.Placeholder("Labels.Global.SPR.GlobalFindPlaceholder");
            public static string GlobalFindTitle => ResourceString.Placeholder("Labels.Global.SPR.GlobalFindTitle");
            public static string GlobalFindType => ResourceString.Placeholder("Labels.Global.SPR.GlobalFindType");
            public static string ItemMediaPlayer => ResourceString.Placeholder("Labels.Global.SPR.ItemMediaPlayer");
            public static string ItemMidiMapEntry => ResourceString.Placeholder("Labels.Global.SPR.ItemMidiMapEntry");
            public static string ItemPlugin => ResourceString.Placeholder("Labels.Global.SPR.ItemPlugin");
            public static string ItemPreset => ResourceString.Placeholder("Labels.Global.SPR.ItemPreset");
            public static string ItemRackContainer => ResourceString.Placeholder("Labels.Global.SPR.ItemRackContainer");
            public static string ItemScriptSignal => ResourceString.Placeholder("Labels.Global.SPR.ItemScriptSignal");
            public static string ItemSetListItem => ResourceString.Placeholder("Labels.Global.SPR.ItemSetListItem");
            public static string ItemSongState => ResourceString.Placeholder("Labels.Global.SPR.ItemSongState");
        }

        public static class SignalTypes
        {
            public static string SwitchToSwitch => ResourceString.Placeholder("Labels.Global.SignalTypes.SwitchToSwitch");
            public static string SwitchToSwitchInverted => ResourceString.Placeholder("Labels.Global.SignalTypes.SwitchToSwitchInverted");
        }
    }

    public static class Panels
    {
        public static class SPR
        {
            public static string SongHistory => ResourceString.Placeholder("Labels.Panels.SPR.SongHistory");
        }
    }
}

internal static class ResourceStrings
{
    public static string AddClause => ResourceString.Placeholder("ResourceStrings.AddClause");
    public static string Cancel => ResourceString.Placeholder("ResourceStrings.Cancel");
    public static string NewParameter => ResourceString.Placeholder("ResourceStrings.NewParameter");
    public static string ProgressDialogDefaultText => ResourceString.Placeholder("ResourceStrings.ProgressDialogDefaultText");
}

internal static class Compatibility
{
    public static readonly string[] S__N67 = ResourceString.Placeholders("Compatibility.S__N67", 5);
    public static readonly string[] S__N68 = ResourceString.Placeholders("Compatibility.S__N68", 1);
    public static readonly string[] S__N69 = ResourceString.Placeholders("Compatibility.S__N69", 5);
    public static readonly string[] S__N70 = ResourceString.Placeholders("Compatibility.S__N70", 20);
}

// The text ids some dialogs read through TextIDs.X.ManagedText(): the same stand-in, each id gives a
// placeholder made from its own name.
internal enum TextIDs
{
    T0G_ADD_NEW_PRESET, T0G_AUTO, T0G_CC, T0G_EDIT_PRESET, T0G_INCLUDE_WINDOW_PLACEMENT, T0G_MIDI_CHANNEL, T0G_NOTE, T0G_NOTE_OR_CC, T0G_OFF, T0G_PRESET_MUST_HAVE_A_NAME, T0G_PRESET_NAME, T0G_PRESET_PROGRAM, T0G_PRESET_PROGRAM_CHANGE, T0G_REPLACE, T0G_REPLACE_NAME_REQUIRED, T0G_REPLACE_NO_SUITABLE_MATCH_FOUND, T0G_REPLACE_WITH
}

internal static class TextIDsExtensions
{
    public static string ManagedText(this TextIDs id)
    {
        return ResourceString.Placeholder("TextIDs." + id);
    }
}

internal static class TR
{
    public static class VSTHost
    {
        public static class ScopeUi
        {
            public static class TransformConfig
            {
                const string P = "TR.VSTHost.ScopeUi.TransformConfig.";
                public static string Title => ResourceString.Placeholder(P + "Title");

                public static class SmoothingValueX
                {
                    public static string Text => ResourceString.Placeholder(P + "SmoothingValueX.Text");
                }

                public static class SmoothingLabel
                {
                    public static string Text => ResourceString.Placeholder(P + "SmoothingLabel.Text");
                }

                public static class ColorStopsLabel
                {
                    public static string Text => ResourceString.Placeholder(P + "ColorStopsLabel.Text");
                }

                public static class ColorStopsColumns
                {
                    public static string Position => ResourceString.Placeholder(P + "ColorStopsColumns.Position");
                    public static string Color => ResourceString.Placeholder(P + "ColorStopsColumns.Color");
                }

                public static class Edit
                {
                    public static string Position => ResourceString.Placeholder(P + "Edit.Position");
                }

                public static class ResetToDefault
                {
                    public static string Button => ResourceString.Placeholder(P + "ResetToDefault.Button");
                    public static string ConfirmMessage => ResourceString.Placeholder(P + "ResetToDefault.ConfirmMessage");
                }
            }
        }
    }
}
