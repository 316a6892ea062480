/*
 * Base class for MIDI filter items. Each item wraps a native object created for its item type and
 * keeps its parent filter, its enabled flag and free-text user notes. Changes made through
 * SetAndNotify are pushed to the native object under a numeric id, and then the parent filter is
 * told. Saving and loading form a pair: OnJsonWriting writes the type name under "type", and the
 * factory from RegisterJsonType reads that key back and uses GetFilterType to create the matching
 * subclass. Parent notification only starts once SetParent has run, so earlier changes reach the
 * native object alone.
 */
using System;
using Cantabile.Core;
using Topten.JsonKit;

public abstract class FilterItemBase : NativeHandleObject, IJsonWriting
{
    /// <summary>
    /// The native object is built from the item type before any field is set. Enabling the item
    /// here already sends native id 0, but no parent exists yet, so nothing else is notified.
    /// </summary>
    public FilterItemBase(MidiFilterItemType type) : base(NativeInterop.Interop_Construct((NativeFunction)32, (int)type))
    {
        _type = type;
        Enabled = true;
    }

    MidiFilter _parent;
    MidiFilterItemType _type;
    bool _enabled;

    // Some handy access methods
    public MidiFilter GetParent()
    {
        return _parent;
    }
    /// <summary>
    /// Keeps the managed reference and also hands the parent's native handle to the native object
    /// under id 1, so both sides agree on the owner. After this, NotifyChanged reaches the parent.
    /// </summary>
    internal void SetParent(MidiFilter parent)
    {
        _parent = parent;
        InvokeNative(1, HandleExtensions2.GetNativeHandle(parent));
    }
    /// <summary>
    /// Thin internal wrappers, so only this assembly decides when subclasses get their virtual
    /// setup and teardown hooks.
    /// </summary>
    internal void Initialize()
    {
        OnInitialize();
    }
    internal void Uninitialize()
    {
        OnUninitialize();
    }

    /// <summary>
    /// Both hooks are empty by default. Subclasses override only the one they need.
    /// </summary>
    protected virtual void OnInitialize()
    {
    }
    protected virtual void OnUninitialize()
    {
    }

    // Handle globals
    static internal void RegisterJsonType() 
    {
        // The factory is consulted per key while the base type is being read. It claims only the
        // "type" key and returns null for any other key, which leaves that key to normal handling.
        Json.RegisterTypeFactory(typeof(FilterItemBase), (r, key) =>
        {
            if (key != "type")
                return null;

            // The literal must be an enum member name. Enum.TryParse also accepts numeric strings,
            // so a value such as "3" resolves by number. A failed parse aborts the load with
            // InvalidDataException.
            return r.ReadLiteral((o) =>
            {
                if (!Enum.TryParse((string)o, out MidiFilterItemType type))
                    throw new System.IO.InvalidDataException(string.Format(Localizer.Translate("Failed to parse MidiFilter `{0}`", null), o));
                
                // Activator needs a public parameterless constructor on the mapped class. An enum
                // value that parses but has no case in GetFilterType throws ArgumentException from
                // there.
                return Activator.CreateInstance(GetFilterType(type));
            });
        });
    }

    /// <summary>
    /// Writes the enum name, which is exactly what the factory parses back, so a renamed enum
    /// member breaks loading of saved data.
    /// </summary>
    void IJsonWriting.OnJsonWriting(IJsonWriter writer)
    {
        writer.WriteKey("type");
        writer.WriteStringLiteral(_type.ToString());
    }

    // Run through filters to find one to create
    public static Type GetFilterType(MidiFilterItemType type)
    {
        // Every enum value the factory can create must have a case here. A value with no case
        // falls to the default and throws ArgumentException.
        switch (type)
        {
            case MidiFilterItemType.CCMap:                 return typeof(ChannelControllerMapFilterItem);
            case MidiFilterItemType.VelocityCurve:         return typeof(VelocityCurveFilter);
            case MidiFilterItemType.ChannelMap:            return typeof(ChannelMapFilterItem);
            case MidiFilterItemType.Transpose:             return typeof(ChannelMappingSettings);
            case MidiFilterItemType.ParameterAutomation:   return typeof(ParameterAutomationFilterItem);
            case MidiFilterItemType.NoteAsController:      return typeof(NoteToControllerFilter);
            case MidiFilterItemType.CCToNote:              return typeof(CcToNoteFilter);
            case MidiFilterItemType.Split:                 return typeof(ChannelSettings2);
            case MidiFilterItemType.ChannelSelect:         return typeof(ChannelSelectFilter);
            case MidiFilterItemType.SuppressEvents:        return typeof(MidiSuppressEventsFilter);
            case MidiFilterItemType.ButtonBank:            return typeof(ButtonBankFilterItem);
            case MidiFilterItemType.KeyRange:              return typeof(KeyRangeFilter);
            case MidiFilterItemType.VelocityGate:          return typeof(VelocityGateFilterItem);
            case MidiFilterItemType.PitchedVelocityRamp:   return typeof(PitchedVelocityRampFilter);
            case MidiFilterItemType.CCLatch:               return typeof(CcLatchFilter);
            case MidiFilterItemType.CCToProgramMap:        return typeof(CcToProgramMapFilter);
            case MidiFilterItemType.AfterTouchToController: return typeof(AfterTouchFilterItem);
            case MidiFilterItemType.HuiSwitchDecoder:      return typeof(HuiSwitchDecoderItem);
            case MidiFilterItemType.ProgramMap:            return typeof(ProgramChangeSettings);
            case MidiFilterItemType.Sostenuto:             return typeof(SostenutoFilterItem);
            case MidiFilterItemType.SysexEncoder:          return typeof(MidiMapping);
            case MidiFilterItemType.SysexDecoder:          return typeof(SysexDecoderItem);
            case MidiFilterItemType.KeyRangeToNote:        return typeof(KeyRangeToNoteFilter);
            case MidiFilterItemType.StickyNote:            return typeof(StickyNoteFilter);
            case MidiFilterItemType.SysexPatcher:          return typeof(SysexPatcherItem);
            case MidiFilterItemType.VoiceAllocator:        return typeof(VoiceAllocatorFilter);
            case MidiFilterItemType.NoteMap:               return typeof(NoteMapFilter);
            case MidiFilterItemType.ControllerToSwitch:    return typeof(ControllerToSwitchFilter);
            case MidiFilterItemType.NoteToProgram:         return typeof(NoteToProgramFilter);
            case MidiFilterItemType.NoteOnDeduper:         return typeof(NoteDeduperFilter);
            case MidiFilterItemType.NoteOffConverter:      return typeof(NoteOffConverter2);
            case MidiFilterItemType.NoteRouter:            return typeof(NoteMapFilter2);
            default:
                throw new ArgumentException();
        }
    }

    // Get the UI name for a filter
    public static string GetDisplayName(MidiFilterItemType type)
    {
        // Must be kept in step with GetFilterType. A type added there without a name here throws
        // ArgumentException when the UI asks for its label.
        switch (type)
        {
            case MidiFilterItemType.CCMap:                 return Localizer.Translate("CC Remap", null);
            case MidiFilterItemType.VelocityCurve:         return Localizer.Translate("Velocity Curve", null);
            case MidiFilterItemType.ChannelMap:            return Localizer.Translate("Channel Map", null);
            case MidiFilterItemType.Transpose:             return Localizer.Translate("Transpose", null);
            case MidiFilterItemType.ParameterAutomation:   return Localizer.Translate("Parameter / Breath Controller", null);
            case MidiFilterItemType.NoteAsController:      return Localizer.Translate("Note On/Off To Controller", null);
            case MidiFilterItemType.CCToNote:              return Localizer.Translate("Controller To Note On/Off", null);
            case MidiFilterItemType.Split:                 return Localizer.Translate("Split Point", null);
            case MidiFilterItemType.ChannelSelect:         return Localizer.Translate("Channel Select", null);
            case MidiFilterItemType.SuppressEvents:        return Localizer.Translate("Filter Events", null);
            case MidiFilterItemType.ButtonBank:            return Localizer.Translate("Program Select Tap Button", null);
            case MidiFilterItemType.KeyRange:              return Localizer.Translate("Key Range Pass-Thru", null);
            case MidiFilterItemType.VelocityGate:          return Localizer.Translate("Velocity Gate", null);
            case MidiFilterItemType.PitchedVelocityRamp:   return Localizer.Translate("Pitched Velocity Ramp", null);
            case MidiFilterItemType.CCLatch:               return Localizer.Translate("Controller Latch", null);
            case MidiFilterItemType.CCToProgramMap:        return Localizer.Translate("Controller To Program Map", null);
            case MidiFilterItemType.AfterTouchToController: return Localizer.Translate("After Touch To Controller", null);
            case MidiFilterItemType.HuiSwitchDecoder:      return Localizer.Translate("HUI Switch Decoder", null);
            case MidiFilterItemType.ProgramMap:            return Localizer.Translate("Program Map", null);
            case MidiFilterItemType.Sostenuto:             return Localizer.Translate("Sostenuto Controller Mode", null);
            case MidiFilterItemType.SysexEncoder:          return Localizer.Translate("Sysex to Controller Encoder", null);
            case MidiFilterItemType.SysexDecoder:          return Localizer.Translate("Controller to Sysex Decoder", null);
            case MidiFilterItemType.KeyRangeToNote:        return Localizer.Translate("Key Range Map", null);
            case MidiFilterItemType.StickyNote:            return Localizer.Translate("Sticky Note", null);
            case MidiFilterItemType.SysexPatcher:          return Localizer.Translate("Sysex Patcher", null);
            case MidiFilterItemType.VoiceAllocator:        return Localizer.Translate("Voice Allocator", null);
            case MidiFilterItemType.NoteMap:               return Localizer.Translate("Note Map", null);
            case MidiFilterItemType.ControllerToSwitch:    return Localizer.Translate("Controller To Switches", null);
            case MidiFilterItemType.NoteToProgram:         return Localizer.Translate("Note To Program Change", null);
            case MidiFilterItemType.NoteOnDeduper:         return Localizer.Translate("Note On De-Duper", null);
            case MidiFilterItemType.NoteOffConverter:      return Localizer.Translate("Note Off Converter", null);
            case MidiFilterItemType.NoteRouter:            return Localizer.Translate("Note Router", null);
            default:
                throw new ArgumentException();
        }
    }

    #region Properties
    public MidiFilterItemType GetItemType()
    {
        return _type;
    }

    [Json("enabled")]
    public bool Enabled
    {
        get => _enabled;
        // The assignment expression stores the field first and passes the same bool on, so the
        // getter already returns the new value when native id 0 and the parent are updated.
        set => SetAndNotify(0, _enabled = value);
    }

    /// <summary>
    /// The fallback label is a translated "?". Subclasses override it to describe their settings.
    /// </summary>
    public virtual string UIText()
    {
        return Localizer.Translate("?", null);
    }

    #endregion

    #region Utility
    public static string FormatUnits(uint units)
    {
        // Takes a bit mask of units and three localized strings and leaves the actual formatting
        // to ChannelMaskFormatter.
        return ChannelMaskFormatter.Format(units,
            Localizer.Translate(StringDecoder.GetString(1410070383), null),
            Localizer.Translate(StringDecoder.GetString(1410025291), null),
            Localizer.Translate(StringDecoder.GetString(1410025300), null));
    }
    #endregion

    // Anything to do when settings changed
    protected void NotifyChanged()
    {
        // Items not yet attached to a filter have no parent, so a change is silently kept local
        // rather than failing.
        var parent = GetParent();
        if (parent != null)
        {
            parent.OnSettingsChanged();
        }
    }

    /// <summary>
    /// All overloads share one order: the native call comes first, then the parent is notified.
    /// This way the native side already holds the new value when the parent reacts. Each overload
    /// only selects the matching InvokeNative type.
    /// </summary>
    protected void SetAndNotify(int id, int value)
    {
        InvokeNative(id, value);
        NotifyChanged();
    }
    protected void SetAndNotify(int id, long value)
    {
        InvokeNative(id, value);
        NotifyChanged();
    }
    protected void SetAndNotify(int id, uint value)
    {
        InvokeNative(id, value);
        NotifyChanged();
    }
    protected void SetAndNotify(int id, bool value)
    {
        InvokeNative(id, value);
        NotifyChanged();
    }
    protected void SetAndNotify(int id, string value)
    {
        InvokeNative(id, value);
        NotifyChanged();
    }
    protected void SetAndNotify(int id, float value)
    {
        InvokeNative(id, value);
        NotifyChanged();
    }
    protected void SetAndNotify(int id, double value)
    {
        InvokeNative(id, value);
        NotifyChanged();
    }

    protected void SetAndNotify(int id, IntPtr value)
    {
        InvokeNative(id, value);
        NotifyChanged();
    }

    /// <summary>
    /// Stored on the managed side only and saved under "userNotes". A null value leaves the key out
    /// of the JSON.
    /// </summary>
    [Json("userNotes", ExcludeIfNull = true)]
    string _userNotes;

    public string GetUserNotes()
    {
        return _userNotes;
    }

    public void SetUserNotes(string notes)
    {
        // Unlike the SetAndNotify paths, notes never go to the native object. Only the parent is
        // notified, so changes still propagate once the item is attached.
        _userNotes = notes;
        NotifyChanged();
    }
}
