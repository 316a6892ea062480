/*
 * Holds one MIDI event, as a kind, a channel, a value, a parameter and a message, and gathers
 * static lookups that map each MidiCompositeEventKind to display text, value ranges, limits,
 * formatting, parsing, categories and unit suffixes. Most lookups are independent switch
 * statements, but GetValueLabel and the default branch of TryParseValue call GetMaxValue, and
 * HasUnitSuffix calls GetUnitSuffix, so changing those two changes the callers too. Only Describe
 * reads the instance fields. Two arrays at the end list the kinds offered for selection, in a
 * fixed order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cantabile;
using Cantabile.Core;

/// <summary>
/// Mutable value type whose fields are public and set directly; Describe reads only Kind and Value,
/// and the static members take the kind as an argument instead of reading these fields.
/// </summary>
public struct MidiCompositeEvent2
{
    /// <summary>
    /// Selects the display name used by Describe; it is the same key every static lookup below
    /// switches on.
    /// </summary>
    public MidiCompositeEventKind Kind;
    public int Channel;
    /// <summary>
    /// Printed by Describe after the kind's name, as a plain decimal without any kind-specific
    /// formatting.
    /// </summary>
    public int Value;
    public int Parameter;

    public MidiMessage Details;

    /// <summary>
    /// Built once per process and shared by every instance; GetDisplayName is the only reader.
    /// BankedProgramChangeMask maps to the same resource as BankedProgramChange, so the two kinds
    /// show an identical name. A kind without an entry here falls back to the None label rather
    /// than failing.
    /// </summary>
    private static readonly Dictionary<MidiCompositeEventKind, string> Names = new Dictionary<MidiCompositeEventKind, string>
    {
        { MidiCompositeEventKind.None, Strings.MidiMacroMode_None },
        { MidiCompositeEventKind.Note, Strings.MidiMacroMode_Note },
        { MidiCompositeEventKind.Controller, Strings.MidiMacroMode_Controller },
        { MidiCompositeEventKind.ProgramChange, Strings.MidiMacroMode_ProgramChange},
        { MidiCompositeEventKind.PitchBend, Strings.MidiMacroMode_PitchBend },
        { MidiCompositeEventKind.ChannelPressure, Strings.MidiMacroMode_ChannelPressure },
        { MidiCompositeEventKind.NoteOff, Strings.MidiMacroMode_NoteOff },
        { MidiCompositeEventKind.NoteVelocity, Strings.MidiMacroMode_NoteVelocity },
        { MidiCompositeEventKind.NoteSwitch, Strings.MidiMacroMode_NoteSwitch },
        { MidiCompositeEventKind.ControllerButton, Strings.MidiMacroMode_ControllerButton },
        { MidiCompositeEventKind.ControllerNonEdgeButton, Strings.MidiMacroMode_ControllerNonEdgeButton },
        { MidiCompositeEventKind.ControllerSwitch, Strings.MidiMacroMode_ControllerSwitch },
        { MidiCompositeEventKind.FineController, Strings.MidiMacroMode_FineController },
        { MidiCompositeEventKind.BankedProgramChange, Strings.MidiMacroMode_BankedProgramChange },
        { MidiCompositeEventKind.BankedProgramChangeMask, Strings.MidiMacroMode_BankedProgramChange },
        { MidiCompositeEventKind.RpnCoarse, Strings.MidiMacroMode_RpnCoarse },
        { MidiCompositeEventKind.RpnFine, Strings.MidiMacroMode_RpnFine },
        { MidiCompositeEventKind.NRpnCoarse, Strings.MidiMacroMode_NRpnCoarse },
        { MidiCompositeEventKind.NRpnFine, Strings.MidiMacroMode_NRpnFine },
        { MidiCompositeEventKind.MasterVolume, Strings.MidiMacroMode_MasterVolume },
        { MidiCompositeEventKind.MasterBalance, Strings.MidiMacroMode_MasterBalance },
        { MidiCompositeEventKind.MasterFineTuning, Strings.MidiMacroMode_MasterFineTuning },
        { MidiCompositeEventKind.MasterCoarseTuning, Strings.MidiMacroMode_MasterCoarseTuning },
        { MidiCompositeEventKind.MmcStop, Strings.MidiMacroMode_Mmc_Stop },
        { MidiCompositeEventKind.MmcPlay, Strings.MidiMacroMode_Mmc_Play },
        { MidiCompositeEventKind.MmcDeferredPlay, Strings.MidiMacroMode_Mmc_PlayDeferred },
        { MidiCompositeEventKind.MmcFastForward, Strings.MidiMacroMode_Mmc_FastForward },
        { MidiCompositeEventKind.MmcRewind, Strings.MidiMacroMode_Mmc_Rewind },
        { MidiCompositeEventKind.MmcRecordPunchIn, Strings.MidiMacroMode_Mmc_RecordPunchIn },
        { MidiCompositeEventKind.MmcRecordPunchOut, Strings.MidiMacroMode_Mmc_RecordPunchOut },
        { MidiCompositeEventKind.MmcRecordReady, Strings.MidiMacroMode_Mmc_RecordReady },
        { MidiCompositeEventKind.MmcPause, Strings.MidiMacroMode_Mmc_Pause },
        { MidiCompositeEventKind.MmcEject, Strings.MidiMacroMode_Mmc_Eject },
        { MidiCompositeEventKind.MmcChase, Strings.MidiMacroMode_Mmc_Chase },
        { MidiCompositeEventKind.MmcReset, Strings.MidiMacroMode_Mmc_Reset },
        { MidiCompositeEventKind.SongSelect, Strings.MidiMacroMode_SongSelect },
        { MidiCompositeEventKind.ClockStart, Strings.MidiMacroMode_Clock_Start },
        { MidiCompositeEventKind.ClockContinue, Strings.MidiMacroMode_Clock_Continue },
        { MidiCompositeEventKind.ClockStop, Strings.MidiMacroMode_Clock_Stop },
        { MidiCompositeEventKind.SysEx, Strings.MidiMacroMode_SysEx },
        };


    /// <summary>
    /// Joins the display name and the raw value with a leading "#" and a space on each side; for
    /// Kind = Controller and Value = 7 the result is the controller name followed by " #7 ".
    /// Channel, Parameter and Details do not appear in the text.
    /// </summary>
    public string Describe()
    {
        var r = new StringBuilder();
        r.Append(GetDisplayName(Kind));
        r.AppendFormat(" #{0} ", Value);
        return r.ToString();
    }

    /// <summary>
    /// TryGetValue is used instead of the indexer so that a kind absent from Names returns the None
    /// label instead of throwing KeyNotFoundException.
    /// </summary>
    public static string GetDisplayName(MidiCompositeEventKind kind)
    {
        if (!Names.TryGetValue(kind, out var display))
            return Strings.MidiMacroMode_None;
        return display;
    }

    /// <summary>
    /// Returns the values a picker can list for a kind, or null when the kind has no fixed list, so
    /// callers must check for null. Enumerable.Range(start, count) yields count values from start:
    /// Range(0x00, 128) gives 0..127, Range(-1, 129) gives -1..127 and Range(0, 32) gives 0..31.
    /// </summary>
    public static IEnumerable<int> GetValueRange(MidiCompositeEventKind kind, bool isArm)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.NoteVelocity:
            case MidiCompositeEventKind.NoteSwitch:
            case MidiCompositeEventKind.ControllerButton:
            case MidiCompositeEventKind.ControllerNonEdgeButton:
            case MidiCompositeEventKind.ControllerSwitch:
                return Enumerable.Range(0x00,128);

            // The leading -1 is the entry that FormatValue turns into the "any" or "all" note
            // label, depending on its arm flag.
            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.NoteOff:
                return Enumerable.Range(-1, 129);

            case MidiCompositeEventKind.ProgramChange:
                // With isArm true a program change has no list at all, which matches FormatValue
                // returning the None label for every program change value when arm is true.
                return isArm ? null : Enumerable.Range(-1, 129);

            case MidiCompositeEventKind.SongSelect:
                return Enumerable.Range(-1, 129);
            
            case MidiCompositeEventKind.FineController:
                return Enumerable.Range(0, 32);

            // Every other kind has no list, including BankedProgramChange, PitchBend,
            // ChannelPressure and the RPN/NRPN kinds.
            default:
                return null;
        }
    }
   
    /// <summary>
    /// True for Note, NoteOff, the three program change kinds, master volume and balance, every MMC
    /// command and SongSelect. NoteVelocity, NoteSwitch, the controller kinds and the clock kinds
    /// return false.
    /// </summary>
    public static bool IsProgramOrTransport(MidiCompositeEventKind kind)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.ProgramChange:
            case MidiCompositeEventKind.NoteOff:
            case MidiCompositeEventKind.BankedProgramChange:
            case MidiCompositeEventKind.BankedProgramChangeMask:
            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
            case MidiCompositeEventKind.MmcStop:
            case MidiCompositeEventKind.MmcPlay:
            case MidiCompositeEventKind.MmcDeferredPlay:
            case MidiCompositeEventKind.MmcFastForward:
            case MidiCompositeEventKind.MmcRewind:
            case MidiCompositeEventKind.MmcRecordPunchIn:
            case MidiCompositeEventKind.MmcRecordPunchOut:
            case MidiCompositeEventKind.MmcRecordReady:
            case MidiCompositeEventKind.MmcPause:
            case MidiCompositeEventKind.MmcEject:
            case MidiCompositeEventKind.MmcChase:
            case MidiCompositeEventKind.MmcReset:
            case MidiCompositeEventKind.SongSelect:
                return true;
                
            default:
                return false;
        }
    }

    /// <summary>
    /// Gives the exclusive upper bound of a kind's value: the default branch of TryParseValue
    /// accepts only 0 &lt;= value &lt; this result. A result of 0 marks a kind with no editable
    /// value, which GetValueLabel treats as "no label". 0x200000 is 2,097,152, 0xFFFFFF is
    /// 16,777,215 and 16384 is 2^14.
    /// </summary>
    public static int GetMaxValue(MidiCompositeEventKind kind)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.ProgramChange:
            case MidiCompositeEventKind.NoteOff:
            case MidiCompositeEventKind.NoteVelocity:
            case MidiCompositeEventKind.NoteSwitch:
            case MidiCompositeEventKind.ControllerButton:
            case MidiCompositeEventKind.ControllerNonEdgeButton:
            case MidiCompositeEventKind.ControllerSwitch:
            case MidiCompositeEventKind.SongSelect:
                return 128;

            case MidiCompositeEventKind.FineController:
                return 32;

            case MidiCompositeEventKind.BankedProgramChange:
                return 0x200000;

            case MidiCompositeEventKind.BankedProgramChangeMask:
                return 0xFFFFFF;

            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                // All four parameter-number kinds share a bound of 16384, so accepted numbers run
                // from 0 to 16383.
                return 16384;

            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
            case MidiCompositeEventKind.MmcStop:
            case MidiCompositeEventKind.MmcPlay:
            case MidiCompositeEventKind.MmcDeferredPlay:
            case MidiCompositeEventKind.MmcFastForward:
            case MidiCompositeEventKind.MmcRewind:
            case MidiCompositeEventKind.MmcRecordPunchIn:
            case MidiCompositeEventKind.MmcRecordPunchOut:
            case MidiCompositeEventKind.MmcRecordReady:
            case MidiCompositeEventKind.MmcPause:
            case MidiCompositeEventKind.MmcEject:
            case MidiCompositeEventKind.MmcChase:
            case MidiCompositeEventKind.MmcReset:
                // Master volume, balance and the MMC commands share the same 128 bound as plain
                // 7-bit kinds, giving 0..127.
                return 128;
                
            default:
                // Reached for None, PitchBend, ChannelPressure, SysEx, the clock kinds and the
                // master tuning kinds, which makes every one of them parse-fail and label-less
                // downstream.
                return 0;
        }
    }

    /// <summary>
    /// Turns a value into display text for a kind; arm changes how negative notes and program or
    /// song numbers are shown. Kinds not listed, such as PitchBend, ChannelPressure, SysEx and the
    /// MMC commands, all return the None label whatever the value.
    /// </summary>
    public static string FormatValue(MidiCompositeEventKind kind, int value, bool arm)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.ControllerButton:
            case MidiCompositeEventKind.ControllerNonEdgeButton:
            case MidiCompositeEventKind.ControllerSwitch:
            case MidiCompositeEventKind.FineController:
                // The five controller kinds share one format string that receives the raw number,
                // so controller 7 is passed as 7 with no offset.
                return string.Format(Strings.Format_ControllerN, value);

            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                return RpnHelper.FormatRpn(value);

            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.NoteOff:
            case MidiCompositeEventKind.NoteSwitch:
                // A negative value is the "no specific note" entry (the -1 from GetValueRange); it
                // shows the "any" label when arm is false and the "all" label when arm is true.
                if (value < 0)
                {
                    if (!arm)
                        return Strings.MidiMacroMode_NoteAny;
                    else
                        return Strings.MidiMacroMode_NoteAll;
                }
                // Prints the number, two spaces, then the note name, so value 60 becomes "60", two
                // spaces and FormatNote(60).
                return string.Format("{0}  {1}", value, NoteNumbers.FormatNote(value));

            case MidiCompositeEventKind.NoteVelocity:
                // Unlike the note kinds above, there is no negative check here, so a value of -1
                // goes straight into FormatNote.
                return string.Format("{0}  {1}", value, NoteNumbers.FormatNote(value));

            case MidiCompositeEventKind.ProgramChange:
            case MidiCompositeEventKind.SongSelect:
                // When arm is true every program change or song select value shows the None label,
                // before the value is looked at.
                if (arm)
                    return Strings.MidiMacroMode_None;

                // A negative value reuses the "any note" resource; otherwise the number is shifted
                // by DisplayOffset before formatting, so stored 0 is shown as 0 + DisplayOffset.
                if (value < 0)
                    return Strings.MidiMacroMode_NoteAny;
                else
                    return string.Format(Strings.Format_ControllerN, value + OneBasedValueFormatter.DisplayOffset);

            case MidiCompositeEventKind.BankedProgramChange:
                return ProgramNumbers.Format(value);

            case MidiCompositeEventKind.BankedProgramChangeMask:
                return ProgramNumberText.FormatProgram(value, false);

            default:
                return Strings.MidiMacroMode_None;
        }
    }

    /// <summary>
    /// True only for the coarse and fine RPN and NRPN kinds, the same four that FormatValue,
    /// GetValueLabel and TryParseValue route through RpnHelper.
    /// </summary>
    public static bool IsRpnOrNrpn(MidiCompositeEventKind kind)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// True for the plain controller and its button and switch variants; FineController is not
    /// included, although FormatValue and GetCategoryName group it with them.
    /// </summary>
    public static bool IsContinuousController(MidiCompositeEventKind kind)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.ControllerButton:
            case MidiCompositeEventKind.ControllerNonEdgeButton:
            case MidiCompositeEventKind.ControllerSwitch:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Gives a compact value string: a Note of 0 gets its own resource, the two banked kinds go
    /// through the program formatters, and everything else, including a Note of -1, is int.ToString
    /// in the current culture.
    /// </summary>
    public static string ToValueString(MidiCompositeEventKind kind, int value)
    {
        if (kind == MidiCompositeEventKind.Note && value == 0)
            return Strings.MidiMacroMode_ZeroNote;

        if (kind == MidiCompositeEventKind.BankedProgramChange)
            return ProgramNumbers.Format(value);

        if (kind == MidiCompositeEventKind.BankedProgramChangeMask)
            return ProgramNumberText.FormatProgram(value, false);

        return value.ToString();
    }

    /// <summary>
    /// Gives how many distinct values a kind produces for a given first data byte; the sign of
    /// data1 flips the answer for NoteOff, ProgramChange and BankedProgramChange. Buttons give 0,
    /// switches give 1, 7-bit kinds give 128 and the 14-bit kinds give 0x4000 (16384).
    /// </summary>
    public static int GetValueCount(MidiCompositeEventKind kind, int data1)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.ControllerButton:
            case MidiCompositeEventKind.ControllerNonEdgeButton:
                return 0;

            case MidiCompositeEventKind.NoteSwitch:
            case MidiCompositeEventKind.ControllerSwitch:
                return 1;

            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.ChannelPressure:
            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.NRpnCoarse:
                return 128;

            case MidiCompositeEventKind.Note:
                return 128;

            case MidiCompositeEventKind.NoteVelocity:
                return 128;

            case MidiCompositeEventKind.NoteOff:
                // NoteOff with data1 = -1 counts 128 values; with a specific note such as 60 it
                // counts 0.
                return data1 < 0 ? 128 : 0;

            case MidiCompositeEventKind.ProgramChange:
                // Reversed from NoteOff: a program change with data1 = -1 counts 0 values, while
                // data1 = 5 counts 128.
                return data1 < 0 ? 0 : 128;

            case MidiCompositeEventKind.SongSelect:
                return 0;

            case MidiCompositeEventKind.PitchBend:
            case MidiCompositeEventKind.FineController:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnFine:
            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
                return 0x4000;

            case MidiCompositeEventKind.BankedProgramChange:
                // Same sign rule as ProgramChange, but with 0x200000 (2,097,152) values when data1
                // is zero or positive.
                return data1 < 0 ? 0 : 0x200000;

            case MidiCompositeEventKind.BankedProgramChangeMask:
                return 0xFFFFFF;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Names what the event's parameter stands for, or returns null when the kind has no labelled
    /// parameter, as for NoteOff, NoteVelocity, NoteSwitch, PitchBend, the program kinds and the
    /// MMC commands; callers must handle null.
    /// </summary>
    public static string GetParameterLabel(MidiCompositeEventKind kind)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.Note:
                return Strings.MidiMacroMode_Note;

            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.ChannelPressure:
            case MidiCompositeEventKind.ControllerButton:
            case MidiCompositeEventKind.ControllerNonEdgeButton:
            case MidiCompositeEventKind.ControllerSwitch:
            case MidiCompositeEventKind.FineController:
                return Strings.MidiMacroMode_Controller;

            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                return Strings.MidiMacroMode_ParameterNumber;

            case MidiCompositeEventKind.MasterVolume:
                return Strings.MidiMacroMode_Volume;

            case MidiCompositeEventKind.MasterBalance:
                return Strings.MidiMacroMode_Balance;

            default:
                return null;
        }
    }

    /// <summary>
    /// Gives a separate range size per kind, independent of GetMaxValue, so editing one does not
    /// change the other. Banked program kinds give 0x400000 (4,194,304), parameter-number kinds
    /// give 0x3FFF (16383), FineController gives 32 and most 7-bit kinds give 128; every other kind
    /// gives 0.
    /// </summary>
    public static int GetRangeSize(MidiCompositeEventKind kind)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.NoteOff:
            case MidiCompositeEventKind.NoteVelocity:
            case MidiCompositeEventKind.NoteSwitch:
                return 128;

            case MidiCompositeEventKind.ProgramChange:
            case MidiCompositeEventKind.SongSelect:
                return 128;

            case MidiCompositeEventKind.BankedProgramChange:
            case MidiCompositeEventKind.BankedProgramChangeMask:
                return 0x400000;

            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.ControllerButton:
            case MidiCompositeEventKind.ControllerNonEdgeButton:
            case MidiCompositeEventKind.ControllerSwitch:
                return 128;

            case MidiCompositeEventKind.FineController:
                return 32;

            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                return 0x3FFF;

            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
            case MidiCompositeEventKind.MmcStop:
            case MidiCompositeEventKind.MmcPlay:
            case MidiCompositeEventKind.MmcDeferredPlay:
            case MidiCompositeEventKind.MmcFastForward:
            case MidiCompositeEventKind.MmcRewind:
            case MidiCompositeEventKind.MmcRecordPunchIn:
            case MidiCompositeEventKind.MmcRecordPunchOut:
            case MidiCompositeEventKind.MmcRecordReady:
            case MidiCompositeEventKind.MmcPause:
            case MidiCompositeEventKind.MmcEject:
            case MidiCompositeEventKind.MmcChase:
            case MidiCompositeEventKind.MmcReset:
                return 128;

            default:
                return 0;

        }
    }

    /// <summary>
    /// Returns null for any kind whose GetMaxValue is 0, so PitchBend, ChannelPressure, SysEx and
    /// the clock kinds never get a label; otherwise it picks the formatter that matches the kind.
    /// </summary>
    public static string GetValueLabel(MidiCompositeEventKind kind, int value)
    {
        if (GetMaxValue(kind) == 0)
            return null;

        switch (kind)
        {
            case MidiCompositeEventKind.ProgramChange:
                // Goes through OneBasedValueFormatter.Format, a different path from FormatValue,
                // which adds DisplayOffset and uses the controller format string.
                return OneBasedValueFormatter.Format(value);

            case MidiCompositeEventKind.BankedProgramChange:
                return ProgramNumbers.Format(value);

            case MidiCompositeEventKind.BankedProgramChangeMask:
                return ProgramNumberText.FormatProgram(value, false);

            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.NoteOff:
            case MidiCompositeEventKind.NoteVelocity:
            case MidiCompositeEventKind.NoteSwitch:
                return NoteNumbers.FormatNumbered(value);

            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                return RpnHelper.FormatRpn(value);

            default:
                // Controller, FineController, the button and switch kinds, master volume and
                // balance, the MMC commands and SongSelect all fall here and show the plain
                // decimal value.
                return value.ToString();
        }
    }

    /// <summary>
    /// Parses user text back into a value for a kind; the listed kinds hand both parsing and the
    /// out value to their helpers, and only the default branch checks a range here.
    /// </summary>
    public static bool TryParseValue(MidiCompositeEventKind kind, string str, out int val)
    {
        switch(kind)
        {
            case MidiCompositeEventKind.ProgramChange:
                return OneBasedValueFormatter.TryParse(str, out val);

            case MidiCompositeEventKind.BankedProgramChange:
                return ProgramNumbers.TryParse(str, out val);

            case MidiCompositeEventKind.BankedProgramChangeMask:
                return ProgramNumberText.TryParseProgram(str, out val);

            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.NoteOff:
            case MidiCompositeEventKind.NoteVelocity:
            case MidiCompositeEventKind.NoteSwitch:
                return NoteNumbers.TryParseNoteText(str, out val);

            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                return RpnHelper.TryParseRpn(str, out val);

            default:
                // Accepts only integers in [0, GetMaxValue(kind)); for Controller "127" gives 127
                // and true, while "128" or "-1" fails. For a kind whose maximum is 0, such as
                // PitchBend, no input can pass.
                if (int.TryParse(str, out val) && val >= 0 && val < GetMaxValue(kind))
                    return true;
                else
                {
                    // int.TryParse leaves the parsed number in val even when the range check
                    // rejects it, so this resets it; on failure the caller always gets 0 rather
                    // than an out-of-range value.
                    val = 0;
                    return false;
                }
        }
    }

    /// <summary>
    /// True for Controller, PitchBend, ChannelPressure, FineController, the four RPN/NRPN kinds and
    /// master volume and balance; the controller button and switch variants and all note kinds
    /// return false.
    /// </summary>
    public static bool IsFineValued(MidiCompositeEventKind kind)
    {
        switch(kind)
        {
            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.PitchBend:
            case MidiCompositeEventKind.ChannelPressure:
            case MidiCompositeEventKind.FineController:
            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Groups kinds under a shared heading: note kinds, program kinds, song select, controller
    /// kinds, parameter numbers, master and MMC events, and SysEx. PitchBend, ChannelPressure, the
    /// clock kinds, the master tuning kinds and None return null.
    /// </summary>
    public static string GetCategoryName(MidiCompositeEventKind kind)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.NoteOff:
            case MidiCompositeEventKind.NoteVelocity:
            case MidiCompositeEventKind.NoteSwitch:
                return Strings.MidiMacroMode_Note;

            case MidiCompositeEventKind.ProgramChange:
            case MidiCompositeEventKind.BankedProgramChange:
            case MidiCompositeEventKind.BankedProgramChangeMask:
                return Strings.MidiIcon_ProgramChange;

            case MidiCompositeEventKind.SongSelect:
                return Strings.MidiIcon_Song;

            case MidiCompositeEventKind.Controller:
            case MidiCompositeEventKind.ControllerButton:
            case MidiCompositeEventKind.ControllerNonEdgeButton:
            case MidiCompositeEventKind.ControllerSwitch:
            case MidiCompositeEventKind.FineController:
                return Strings.MidiMacroMode_Controller;

            case MidiCompositeEventKind.RpnCoarse:
            case MidiCompositeEventKind.RpnFine:
            case MidiCompositeEventKind.NRpnCoarse:
            case MidiCompositeEventKind.NRpnFine:
                return Strings.MidiIcon_ParameterNumbers;

            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
            case MidiCompositeEventKind.MmcStop:
            case MidiCompositeEventKind.MmcPlay:
            case MidiCompositeEventKind.MmcDeferredPlay:
            case MidiCompositeEventKind.MmcFastForward:
            case MidiCompositeEventKind.MmcRewind:
            case MidiCompositeEventKind.MmcRecordPunchIn:
            case MidiCompositeEventKind.MmcRecordPunchOut:
            case MidiCompositeEventKind.MmcRecordReady:
            case MidiCompositeEventKind.MmcPause:
            case MidiCompositeEventKind.MmcEject:
            case MidiCompositeEventKind.MmcChase:
            case MidiCompositeEventKind.MmcReset:
                return Strings.MidiIcon_MIDIEvent;

            case MidiCompositeEventKind.SysEx:
                return Strings.MidiIcon_SysEx;

            default:
                return null;
        }
    }

    /// <summary>
    /// Works as an exclusion list: the listed kinds return null and every other kind, including
    /// None, Note, Controller, PitchBend and ChannelPressure, gets the same suffix resource.
    /// </summary>
    public static string GetUnitSuffix(MidiCompositeEventKind kind)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
            case MidiCompositeEventKind.MmcStop:
            case MidiCompositeEventKind.MmcPlay:
            case MidiCompositeEventKind.MmcDeferredPlay:
            case MidiCompositeEventKind.MmcFastForward:
            case MidiCompositeEventKind.MmcRewind:
            case MidiCompositeEventKind.MmcRecordPunchIn:
            case MidiCompositeEventKind.MmcRecordPunchOut:
            case MidiCompositeEventKind.MmcRecordReady:
            case MidiCompositeEventKind.MmcPause:
            case MidiCompositeEventKind.MmcEject:
            case MidiCompositeEventKind.MmcChase:
            case MidiCompositeEventKind.MmcReset:
            case MidiCompositeEventKind.SongSelect:
            case MidiCompositeEventKind.MasterFineTuning:
            case MidiCompositeEventKind.MasterCoarseTuning:
            case MidiCompositeEventKind.ClockStart:
            case MidiCompositeEventKind.ClockContinue:
            case MidiCompositeEventKind.ClockStop:
            case MidiCompositeEventKind.SysEx:
                return null;

            default:
                return Strings.MidiMacroMode_UnitSuffix;
        }
    }

    /// <summary>
    /// Relies on GetUnitSuffix returning null for excluded kinds, so the two answers stay in step
    /// through this single check.
    /// </summary>
    public static bool HasUnitSuffix(MidiCompositeEventKind kind)
    {
        return GetUnitSuffix(kind) != null;
    }


    /// <summary>
    /// Kinds offered for selection, in display order: 35 entries, with BankedProgramChangeMask as
    /// the banked program kind and without SysEx. None and the two master tuning kinds are absent.
    /// The field is a public, non-readonly array, so any code can replace or edit it.
    /// </summary>
    public static MidiCompositeEventKind[] SelectableKinds = {
        MidiCompositeEventKind.Controller,
        MidiCompositeEventKind.FineController,
        MidiCompositeEventKind.ControllerButton,
        MidiCompositeEventKind.ControllerNonEdgeButton,
        MidiCompositeEventKind.ControllerSwitch,
        MidiCompositeEventKind.ProgramChange,
        MidiCompositeEventKind.BankedProgramChangeMask,
        MidiCompositeEventKind.PitchBend,
        MidiCompositeEventKind.ChannelPressure,
        MidiCompositeEventKind.Note,
        MidiCompositeEventKind.NoteOff,
        MidiCompositeEventKind.NoteVelocity,
        MidiCompositeEventKind.NoteSwitch,
        MidiCompositeEventKind.RpnCoarse,
        MidiCompositeEventKind.RpnFine,
        MidiCompositeEventKind.NRpnCoarse,
        MidiCompositeEventKind.NRpnFine,
        MidiCompositeEventKind.MasterVolume,
        MidiCompositeEventKind.MasterBalance,
        MidiCompositeEventKind.MmcStop,
        MidiCompositeEventKind.MmcPlay,
        MidiCompositeEventKind.MmcDeferredPlay,
        MidiCompositeEventKind.MmcFastForward,
        MidiCompositeEventKind.MmcRewind,
        MidiCompositeEventKind.MmcRecordPunchIn,
        MidiCompositeEventKind.MmcRecordPunchOut,
        MidiCompositeEventKind.MmcRecordReady,
        MidiCompositeEventKind.MmcPause,
        MidiCompositeEventKind.MmcEject,
        MidiCompositeEventKind.MmcChase,
        MidiCompositeEventKind.MmcReset,
        MidiCompositeEventKind.SongSelect,
        MidiCompositeEventKind.ClockStart,
        MidiCompositeEventKind.ClockContinue,
        MidiCompositeEventKind.ClockStop
    };


    /// <summary>
    /// Has the same order as SelectableKinds but swaps in BankedProgramChange for
    /// BankedProgramChangeMask and adds SysEx after NoteSwitch, giving 36 entries; None and the
    /// master tuning kinds are still absent.
    /// </summary>
    public static MidiCompositeEventKind[] AllSelectableKinds = {
        MidiCompositeEventKind.Controller,
        MidiCompositeEventKind.FineController,
        MidiCompositeEventKind.ControllerButton,
        MidiCompositeEventKind.ControllerNonEdgeButton,
        MidiCompositeEventKind.ControllerSwitch,
        MidiCompositeEventKind.ProgramChange,
        MidiCompositeEventKind.BankedProgramChange,
        MidiCompositeEventKind.PitchBend,
        MidiCompositeEventKind.ChannelPressure,
        MidiCompositeEventKind.Note,
        MidiCompositeEventKind.NoteOff,
        MidiCompositeEventKind.NoteVelocity,
        MidiCompositeEventKind.NoteSwitch,
        MidiCompositeEventKind.SysEx,
        MidiCompositeEventKind.RpnCoarse,
        MidiCompositeEventKind.RpnFine,
        MidiCompositeEventKind.NRpnCoarse,
        MidiCompositeEventKind.NRpnFine,
        MidiCompositeEventKind.MasterVolume,
        MidiCompositeEventKind.MasterBalance,
        MidiCompositeEventKind.MmcStop,
        MidiCompositeEventKind.MmcPlay,
        MidiCompositeEventKind.MmcDeferredPlay,
        MidiCompositeEventKind.MmcFastForward,
        MidiCompositeEventKind.MmcRewind,
        MidiCompositeEventKind.MmcRecordPunchIn,
        MidiCompositeEventKind.MmcRecordPunchOut,
        MidiCompositeEventKind.MmcRecordReady,
        MidiCompositeEventKind.MmcPause,
        MidiCompositeEventKind.MmcEject,
        MidiCompositeEventKind.MmcChase,
        MidiCompositeEventKind.MmcReset,
        MidiCompositeEventKind.SongSelect,
        MidiCompositeEventKind.ClockStart,
        MidiCompositeEventKind.ClockContinue,
        MidiCompositeEventKind.ClockStop
    };

}
