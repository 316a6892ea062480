/*
 * Converts a flat, JSON-loaded description of a controller binding into a configured BindingSlot:
 * its source and target ids, their parameter dictionaries, its scheduler and a chosen mapper with
 * that mapper's settings. CreateBinding runs _ApplyBindingData, which calls SaveSourceStuff and
 * SaveTargetStuff. Those two translate legacy object and point names through ParseBindingPoint,
 * then swap SpecialParam placeholders for this object's field values. SaveMapperStuff then
 * resolves both points and narrows the candidate mapper types to one. Stored snapshots are
 * replayed by _ApplySavedBinding, which overwrites this object's fields before each rebuild, so
 * the fields are shared, changing state and the order of passes decides what each saved state
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cantabile;
using Cantabile.Bindings;
using Cantabile.Core;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// One instance is the deserialized form of a single binding. Its public fields are read many times
/// while one slot is built, and _ApplySavedBinding and CreateBinding also write to them. Calls to
/// CreateBinding or ApplyStateToRecord therefore leave the instance changed.
/// </summary>
public sealed class MidiBinding
{
    /// <summary>
    /// Bit flags tested against BindingSnapshot.SavedBehaviour and StateManager2.Behaviour. Each
    /// section of a snapshot is applied only when its bit is set, so a mask of 24 (8 | 16) restores
    /// the target and the delays but leaves enabled state, notes, colour and curve as they were.
    /// </summary>
    const long SavedEnabled = 1;
    const long SavedUserNotes = 2;
    const long SavedSlotColor = 4;
    const long SavedTarget = 8;
    const long SavedDelays = 16;
    const long SavedCurve = 32;

    /// <summary>
    /// Copied into the slot by SetEnabled on every _ApplyBindingData pass. A snapshot changes it
    /// only when the SavedEnabled bit is set.
    /// </summary>
    [Json("enabled")]
    public bool Enabled = true;

    [Json("groupId")]
    public int GroupId;

    /// <summary>
    /// _ApplyBindingData makes the slot bidirectional for any value other than Disabled. The
    /// FullBidiMode placeholder is true only for Full.
    /// </summary>
    [Json("bidiBindingMode")]
    public BindingBidiMode BidiMode;

    [Json("slotColor")]
    public BasicColor SlotColor;

    [Json("userNotes")]
    public string UserNotes;

    [Json("sourceObject")]
    public string SourceObject;

    [Json("sourceParameter")]
    public string SourceParameter;

    /// <summary>
    /// Read by MergeSourceParamsInto for the Index0 and Index1 placeholders. A missing or short
    /// array gives 0 for the absent position.
    /// </summary>
    [Json("sourceIndicies")]
    public object[] SourceIndices;

    [Json("sourceBindingPointName")]
    public string SourceBindingPointName;

    /// <summary>
    /// NotSet (-1) means no scheduler was stored. _ApplyBindingData then chooses between Event and
    /// None from IsEventBindingPoint.
    /// </summary>
    [Json("scheduler")]
    public BindingSchedulerKinds Scheduler = BindingSchedulerKinds.NotSet;

    MidiCompositeEventKind _sourceMidiEventKind;

    /// <summary>
    /// The getter never returns BankedProgramChange; it reports BankedProgramChangeMask in its
    /// place. Every reader therefore sees the mask value, including the MidiEvent placeholder and
    /// GetMidiController, and so does a JSON write that goes through this getter. The setter stores
    /// the raw value unchanged.
    /// </summary>
    [Json("sourceMidiEventKind")]
    public MidiCompositeEventKind SourceMidiEventKind
    {
        get
        {
            if (_sourceMidiEventKind == MidiCompositeEventKind.BankedProgramChange)
                return MidiCompositeEventKind.BankedProgramChangeMask;
            return _sourceMidiEventKind;
        }
        set
        {
            _sourceMidiEventKind = value;
        }
    }

    [Json("sourceController")]
    public int SourceController;

    /// <summary>
    /// Supplies the RoutingMode placeholder on the source side. _ApplyBindingData later turns a
    /// Blocking value into Suppress.
    /// </summary>
    [Json("routingMode")]
    public MidiHookRoutingMode RoutingMode2;

    /// <summary>
    /// Target counterpart of SourceIndices, read for Index0 and Index1 by MergeTargetParamsInto
    /// with the same default of 0.
    /// </summary>
    [Json("targetIndicies")]
    public object[] TargetIndices;

    [Json("targetBindingPointName")]
    public string TargetBindingPointName;

    [Json("targetMidiEventKind")]
    public MidiCompositeEventKind TargetMidiEventKind;

    [Json("targetParameter")]
    public int TargetParameter;

    [Json("targetObject")]
    public string TargetObject;

    /// <summary>
    /// Holds several kinds of text. GetCommandString and GetWorkingDirectory read it as
    /// newline-separated lines, and GetSysexString reads it as sysex text.
    /// </summary>
    [Json("stringParameter")]
    public string StringParameter;

    [Json("preDelay")]
    public int PreDelay;

    [Json("postDelay")]
    public int PostDelay;

    [Json("blockingDelay")]
    public bool BlockingDelay;

    [Json("triggerPeriod")]
    public int TriggerPeriod;

    /// <summary>
    /// Defaults to Toggle. It becomes the mapper parameter only when Action_CommandToSwitch is the
    /// chosen mapper.
    /// </summary>
    [Json("latchMode")]
    public LatchMode LatchMode = LatchMode.Toggle;

    [Json("switchMode")]
    public SwitchModes SwitchMode;

    /// <summary>
    /// The order of the enum values matters: SaveMapperStuff treats every value below RelativeMode1
    /// as absolute.
    /// </summary>
    [Json("controllerEncoding")]
    public ControllerEncodings ControllerEncoding = ControllerEncodings.Absolute;

    /// <summary>
    /// SourceRangeMin and SourceRangeMax are written together as one Range2 for the RangeMapping
    /// and RelativeValueEncoder mappers.
    /// </summary>
    [Json("sourceRangeMin")]
    public float SourceRangeMin = 0;

    [Json("sourceRangeMax")]
    public float SourceRangeMax;

    /// <summary>
    /// Defaults to 1. It is passed through unchanged as the scaling parameter of both relative
    /// encoders.
    /// </summary>
    [Json("relativeScaling")]
    public float RelativeScaling = 1;

    [Json("outOfRangeMode")]
    public OutOfRangeMode OutOfRangeMode;

    [Json("curveKind")]
    public CurveKind CurveKind;

    [Json("curveAmount")]
    public double CurveAmount;

    [Json("targetRangeMin")]
    public float TargetRangeMin;

    [Json("targetRangeMax")]
    public float TargetRangeMax;

    /// <summary>
    /// When set, it replaces TargetRangeMax as the list of values for CommandToValueMapping. Each
    /// float is widened to double.
    /// </summary>
    [Json("targetSequence")]
    public float[] TargetSequence;

    /// <summary>
    /// Copied straight into the slot's uniqueId on every pass.
    /// </summary>
    [Json("uniqueID")]
    public int UniqueId;

    /// <summary>
    /// Has no Json attribute and is set only by _ApplySavedBinding. When true, the two range
    /// mappers take their target range from the target point's route rather than from
    /// TargetRangeMin and TargetRangeMax.
    /// </summary>
    public bool UseLegacyTarget;

    /// <summary>
    /// Reads a deprecated boolean key into SwitchMode. Writing false always gives Normal, even if
    /// an auto-repeat mode was set before, and reading reports true only for Inverted.
    /// </summary>
    [Json("inverted", Deprecated = true)]
    bool _InvertedDeprecated
    {
        get { return SwitchMode == SwitchModes.Inverted; }
        set { SwitchMode = value ? SwitchModes.Inverted : SwitchModes.Normal; }
    }


    /// <summary>
    /// KeepInstance keeps the existing object during loading. CreateBinding reads its masks,
    /// snapshots and reset state, and it also rewrites Behaviour in place.
    /// </summary>
    [Json("stateManager", KeepInstance=true)]
    public StateManager2 StateManager;

    /// <summary>
    /// When IsActive reports true, SaveMapperStuff forces ValueConditionToValue whenever that type
    /// is among the candidates. It is also written as the condition parameter of the three
    /// condition-based mappers.
    /// </summary>
    [Json("condition")]
    public OperandCondition Condition;

    /// <summary>
    /// Controls whether curve kind and amount reach the mapper data. CreateBinding sets it to true
    /// for the first pass, then takes it from the SavedCurve bit for the snapshot passes.
    /// </summary>
    public bool IsFullState = true;

    /// <summary>
    /// Maps the deprecated "targetTangeMax" key onto TargetRangeMax. The aliases below do the same
    /// for other key names.
    /// </summary>
    [Json("targetTangeMax", Deprecated = true)]
    float TargetRangeMax_deprecated
    {
        get { return TargetRangeMax; }
        set { TargetRangeMax = value; }
    }

    /// <summary>
    /// Goes through the SourceMidiEventKind property rather than the field, so reading it also maps
    /// BankedProgramChange to the mask value.
    /// </summary>
    [Json("eventKind", Deprecated = true)]
    MidiCompositeEventKind _eventKindDeprecated
    {
        get { return SourceMidiEventKind; }
        set { SourceMidiEventKind = value; }
    }

    [Json("controller", Deprecated = true)]
    int _controllerDeprecated
    {
        get { return SourceController; }
        set { SourceController = value; }
    }

    [Json("parameter", Deprecated = true)]
    int _parameterDeprecated
    {
        get { return TargetParameter; }
        set { TargetParameter = value; }
    }

    [Json("rangeMin", Deprecated = true)]
    float _rangeMinDeprecated
    {
        get { return TargetRangeMin; }
        set { TargetRangeMin = value; }
    }

    [Json("rangeMax", Deprecated = true)]
    float _rangeMaxDeprecated
    {
        get { return TargetRangeMax; }
        set { TargetRangeMax = value; }
    }

    [Json("useTargetRange", Deprecated = true)]
    bool _useTargetRangeDeprecated
    {
        get { return _useTargetRange; }
        set { _useTargetRange = value; }
    }

    [Json("useSourceRange", Deprecated = true)]
    bool _useSourceRangeDeprecated
    {
        get { return _useSourceRange; }
        set { _useSourceRange = value; }
    }

    bool _useTargetRange = true;
    bool _useSourceRange = true;

    static Regex _legacyMidiPortRegex = new Regex(StringDecoder.GetString(1410071677));
    static Regex _legacyMidiObjectRegex = new Regex(StringDecoder.GetString(1410071800));

    /// <summary>
    /// Copies one snapshot's sections onto this object, each gated by its SavedBehaviour bit and
    /// some also by Version. UseLegacyTarget is cleared first so a flag from an earlier snapshot
    /// cannot carry over. For SavedBehaviour 8 and Version 1 with UseLegacyTargetRange false, the
    /// target fields are copied, TargetMidiEventKind and StringParameter are left alone, and
    /// UseLegacyTarget ends up true.
    /// </summary>
    private void _ApplySavedBinding(BindingSnapshot src)
    {
        UseLegacyTarget = false;

        if ((src.SavedBehaviour & SavedEnabled) != 0)
            Enabled = src.Enabled;

        if ((src.SavedBehaviour & SavedUserNotes) != 0)
            UserNotes = src.UserNotes;

        if ((src.SavedBehaviour & SavedSlotColor) != 0)
            SlotColor = src.SlotColor;

        // Curve kind and amount travel together. Whether they reach the mapper still depends on
        // IsFullState.
        if ((src.SavedBehaviour & SavedCurve) != 0)
        {
            CurveKind = src.CurveKind;
            CurveAmount = src.CurveAmount;
        }

        // Snapshots at version 0 never touch the target, even when the SavedTarget bit is set.
        // Version 0 is the default when the key is absent.
        if ((src.SavedBehaviour & SavedTarget) != 0 && src.Version >= 1)
        {
            TargetBindingPointName = src.TargetBindingPoint;
            TargetObject = src.TargetObject;
            TargetIndices = src.TargetIndicies;
            TargetParameter = src.TargetParameter;
            LatchMode = src.LatchMode;
            SwitchMode = src.SwitchMode;
            TargetRangeMin = src.TargetRangeMin;
            TargetRangeMax = src.TargetRangeMax;
            TargetSequence = src.TargetSequence;

            // The target event kind and string parameter exist only from version 2 onward. Older
            // snapshots keep whatever values this object already holds.
            if (src.Version >= 2)
            {
                TargetMidiEventKind = src.TargetMidiEventKind;
                StringParameter = src.StringParameter;
            }

            // Only version 1 can turn on the legacy target-range path, and only when the stored
            // flag is false.
            if (src.Version == 1 && !src.UseLegacyTargetRange)
                UseLegacyTarget = true;
        }

        // With the SavedDelays bit set, a version 1 snapshot still resets Scheduler to NotSet but
        // keeps the current delays. Version 2 copies the delays and also resets the scheduler.
        // Version 3 and later copy both.
        if ((src.SavedBehaviour & SavedDelays) != 0)
        {
            if (src.Version >= 2)
            {
                PreDelay = src.PreDelay;
                PostDelay = src.PostDelay;
                BlockingDelay = src.BlockingDelay;
            }

            if (src.Version >= 3)
                Scheduler = src.Scheduler;
            else
                Scheduler = BindingSchedulerKinds.NotSet;
        }
    }

    /// <summary>
    /// Returns a throwaway binding-point instance that SaveMapperStuff inspects for its kind and
    /// value type. Returns null when either id is null or no bindable object is found. Several
    /// object kinds are built directly with null arguments, and the rest come from the first
    /// bindable provider that exists. Sources are found through FindAlias and targets through
    /// ResolveHandler.
    /// </summary>
    private IBindingPoint ResolveBindingPoint(string objectId, string pointId, bool isSource)
    {
        if (objectId == null || pointId == null)
            return null;

        // One object id, or any point id with one prefix, is answered without a bindable object:
        // sources get a MidiHookBinding and targets get a MidiEventTrigger.
        if (objectId == StringDecoder.GetString(1410072389) || pointId.StartsWith(StringDecoder.GetString(1410072405)))
        {
            if (isSource)
                return new MidiHookBinding(null);
            return new MidiEventTrigger(null, null);
        }

        IAliasable bindable;
        if (objectId.StartsWith(StringDecoder.GetString(1410072417)))
        {
            bindable = new RackChannelNode();
        }
        else if (objectId.StartsWith(StringDecoder.GetString(1410072438)))
        {
            bindable = new SlotSelection();
        }
        else if (objectId.StartsWith(StringDecoder.GetString(1410072448)) || objectId.StartsWith(StringDecoder.GetString(1410072460)) || objectId == StringDecoder.GetString(1410072476))
        {
            bindable = new RackIndexModule();
        }
        else if (objectId.StartsWith(StringDecoder.GetString(1410072489)))
        {
            // Within this object kind, one point id gets a GainParameter and every other point id
            // gets a TransposeBinding.
            if (pointId == StringDecoder.GetString(1410072500))
                bindable = new GainParameter(null);
            else
                bindable = new TransposeBinding(null);
        }
        else
        {
            // Tries the active provider first, then the fallback provider, and finally the AppHost
            // instance itself.
            IBindableObjectProvider provider = AppHost.GetInstance().GetActiveBindableProvider()
                ?? AppHost.GetInstance().GetFallbackBindableProvider()
                ?? AppHost.GetInstance();
            bindable = provider?.GetBindableObject(objectId);
        }

        if (bindable == null)
            return null;

        // The bindable may return null for an unknown point. That null then stops SaveMapperStuff.
        if (isSource)
            return bindable.FindAlias(pointId);
        return bindable.ResolveHandler(pointId);
    }

    /// <summary>
    /// Writes this object's settings into a slot in a fixed order. Slot-level flags come first,
    /// then the scheduler, then the rebuilt source and target data, then the routing rewrite, and
    /// the mapper comes last. The rewrite needs the RoutingMode entry that SaveSourceStuff puts in
    /// place, and SaveMapperStuff resolves the ids that the two save steps have just set. When a
    /// save flag is false, the slot's existing data for that side is kept.
    /// </summary>
    void _ApplyBindingData(BindingSlot j, bool saveSource, bool saveTarget)
    {
        j.SetEnabled(Enabled);
        j.SetBidirectional(BidiMode != BindingBidiMode.Disabled);
        j.GroupID = GroupId;
        j.uniqueId = UniqueId;
        j.Color = SlotColor;
        j.SetUserNotes(UserNotes);
        j.SetPreDelay(PreDelay);
        j.SetPostDelay(PostDelay);
        j.SetBlockingDelay(BlockingDelay);

        // NotSet is resolved from the source point. For a non-event source the delays set just
        // above are zeroed and no scheduler is used. For an event source the delays stay and the
        // Event scheduler runs. The Trigger kind also maps to Event.
        switch (Scheduler)
        {
            case BindingSchedulerKinds.NotSet:
                if (!IsEventBindingPoint())
                {
                    j.SetPreDelay(0);
                    j.SetPostDelay(0);
                    j.SetScheduler(BindingSchedulerKind.None);
                }
                else
                {
                    j.SetScheduler(BindingSchedulerKind.Event);
                }
                break;

            case BindingSchedulerKinds.None:
                j.SetScheduler(BindingSchedulerKind.None);
                break;

            case BindingSchedulerKinds.Global:
                j.SetScheduler(BindingSchedulerKind.Global);
                break;

            case BindingSchedulerKinds.Rack:
                j.SetScheduler(BindingSchedulerKind.Rack);
                break;

            case BindingSchedulerKinds.Trigger:
                j.SetScheduler(BindingSchedulerKind.Event);
                break;
        }

        if (saveSource)
            SaveSourceStuff(j);

        if (saveTarget)
            SaveTargetStuff(j);

        object tmpOut;
        // The RoutingMode value is a boxed enum when it comes from MergeSourceParamsInto. It is a
        // string when the slot has been through JSON, as in ApplyStateToRecord. A string is parsed
        // case-insensitively, and text that does not parse counts as Continue.
        if (j.SourceBindingPointData != null && j.SourceBindingPointData.TryGetValue("RoutingMode", out tmpOut))
        {
            var routingMode = tmpOut as string;
            MidiHookRoutingMode mode;
            if (routingMode != null)
            {
                if (!Enum.TryParse<MidiHookRoutingMode>(routingMode, true, out mode))
                    mode = MidiHookRoutingMode.Continue;
            }
            else
            {
                mode = (MidiHookRoutingMode)tmpOut;
            }

            // Blocking is rewritten as Suppress on the source point, and the target point data
            // gets a true "Suppress" entry.
            if (mode == MidiHookRoutingMode.Blocking)
            {
                j.SourceBindingPointData["RoutingMode"] = MidiHookRoutingMode.Suppress;
                j.TargetBindingPointData["Suppress"] = true;
            }
        }

        // Runs last so that mapper selection sees the final source and target point data,
        // including the routing rewrite.
        SaveMapperStuff(j);
    }

    /// <summary>
    /// Applies one stored state to a reparsed BindingSlot rather than to the slot passed in, and
    /// returns the resulting state from that object's sequence. The source side is never rebuilt.
    /// The target is rebuilt only when the snapshot has the SavedTarget bit. The snapshot's values
    /// also stay on this MidiBinding afterwards.
    /// </summary>
    public BindingSlot.SlotState ApplyStateToRecord(BindingSlot slot, object state)
    {
        BindingSlot copy = Json.Reparse<BindingSlot>(slot);
        // The reparsed slot is given the original slot's owner.
        copy.SetOwner(slot.GetOwner());
        ISequence sequence = ((ISourceBundle)copy).GetSequence();

        // The state object is parsed as a BindingSnapshot, so absent keys take the snapshot
        // defaults. For example, SavedBehaviour defaults to 4095, which means every section is
        // applied.
        var saved = Json.Reparse<BindingSnapshot>(state);
        _ApplySavedBinding(saved);
        _ApplyBindingData(copy, false, (saved.SavedBehaviour & SavedTarget) != 0);

        return (BindingSlot.SlotState)sequence.GetState();
    }

    /// <summary>
    /// Builds the slot in passes. The first pass uses this object's own fields with curve data
    /// included. Its JSON form is kept, and the stored behaviour masks are written into the slot's
    /// sequence. The reset state and then each stored state are applied, rebuilt into the same slot
    /// and saved into the sequence. Finally the kept JSON, minus one entry, is read back into the
    /// slot.
    /// </summary>
    public BindingSlot CreateBinding(ConfigurableNode owner)
    {
        BindingSlot saved = new BindingSlot();
        saved.SetOwner(owner);

        IsFullState = true;
        _ApplyBindingData(saved, true, true);

        // Captured before any snapshot is applied, so the final restore brings back the first
        // pass's configuration and not the last snapshot's.
        var doc = Json.Reparse<Dictionary<string, object>>(saved);
        ISequence sequence = ((ISourceBundle)saved).GetSequence();

        // Changes StateManager.Behaviour in place. If Behaviour is 33 (1 | 32), IsFullState
        // becomes true and Behaviour becomes 9 (1 | 8). A second call would then find the
        // SavedCurve bit cleared, set IsFullState to false and leave curve data out of every
        // snapshot pass.
        IsFullState = (StateManager.Behaviour & SavedCurve) != 0;
        if (IsFullState)
        {
            StateManager.Behaviour &= ~SavedCurve;
            StateManager.Behaviour |= SavedTarget;
        }

        var kvs = new Dictionary<string, object>();
        kvs.Add("behaviour", StateManager.Behaviour);
        kvs.Add("externalBehaviour", StateManager.ExternalBehaviour);
        kvs.Add("nonLinkedBehaviour", StateManager.NonLinkedBehaviour);
        kvs.Add("resetBehaviour", StateManager.ResetBehaviour);
        // The four masks go into the sequence under these fixed keys, after the curve bit has been
        // adjusted.
        Json.ReparseInto(sequence, kvs);

        // The reset state is applied before the numbered states. Its values stay on this object,
        // so a later snapshot that lacks a section inherits that section from the reset state or
        // from the previous snapshot.
        if (StateManager.ResetState != null)
        {
            _ApplySavedBinding(StateManager.ResetState);
            _ApplyBindingData(saved, true, true);
            ((ObjectStateCache<BindingSlot.SlotState>)sequence).SaveResetState();
        }

        // Each state is saved under its dictionary key right after the slot has been rebuilt from
        // it. The states are applied one after another in the order the dictionary enumerates
        // them.
        foreach (var kv in StateManager.States)
        {
            _ApplySavedBinding(kv.Value);
            _ApplyBindingData(saved, true, true);
            sequence.SaveState(kv.Key);
        }

        // This one entry is dropped from the kept JSON so that the final reparse does not apply
        // it. The restored slot therefore keeps whatever value the state passes left for that
        // entry.
        doc.Remove(StringDecoder.GetString(1410072122));
        Json.ReparseInto(saved, doc);

        return saved;
    }

    /// <summary>
    /// Chooses the slot's mapper type and fills its MapperData. If either point cannot be resolved,
    /// it returns before touching the mapper, and the slot keeps its previous mapper settings.
    /// </summary>
    void SaveMapperStuff(BindingSlot slot)
    {
        // MapperData is replaced with a new dictionary before any of these local helpers runs. No
        // branch adds the same key twice, so Add never finds a duplicate.
        void AddMapperParam(string key, object value)
        {
            slot.MapperData.Add(key, value);
        }

        // Normal fires on the true edge and Inverted on the false edge. Both auto-repeat modes
        // repeat while true, with a delay and an interval taken from the system keyboard-repeat
        // settings and multiplied by 1000. If those settings were 0.25 and 0.04, Fast would give
        // 250 and 40, and Slow would give 250 and 120, because Slow triples the interval.
        void AddSwitchToCommandParams()
        {
            switch (SwitchMode)
            {
                case SwitchModes.Normal:
                    AddMapperParam(StringDecoder.GetString(1410071091), SwitchToCommandMode.OnTrueEdge);
                    break;

                case SwitchModes.Inverted:
                    AddMapperParam(StringDecoder.GetString(1410071091), SwitchToCommandMode.OnFalseEdge);
                    break;

                case SwitchModes.AutoRepeatSlow:
                    AddMapperParam(StringDecoder.GetString(1410071091), SwitchToCommandMode.RepeatWhileTrue);
                    AddMapperParam(StringDecoder.GetString(1410068363), 1000d * SystemMetrics.KeyboardAutoRepeatDelay);
                    AddMapperParam(StringDecoder.GetString(1410068377), 1000d * SystemMetrics.KeyboardAutoRepeatInterval * 3d);
                    break;

                case SwitchModes.AutoRepeatFast:
                    AddMapperParam(StringDecoder.GetString(1410071091), SwitchToCommandMode.RepeatWhileTrue);
                    AddMapperParam(StringDecoder.GetString(1410068363), 1000d * SystemMetrics.KeyboardAutoRepeatDelay);
                    AddMapperParam(StringDecoder.GetString(1410068377), 1000d * SystemMetrics.KeyboardAutoRepeatInterval);
                    break;
            }
        }

        // Maps the three relative encodings to their encoder modes, and any other encoding to
        // two's complement. It always adds the mode and RelativeScaling.
        void AddRelativeEncodingParams()
        {
            RelativeEncodingMode mode;
            switch (ControllerEncoding)
            {
                case ControllerEncodings.RelativeMode1:
                    mode = RelativeEncodingMode.TwosComplement;
                    break;

                case ControllerEncodings.RelativeMode2:
                    mode = RelativeEncodingMode.Offset;
                    break;

                case ControllerEncodings.RelativeMode3:
                    mode = RelativeEncodingMode.SignBit;
                    break;

                default:
                    mode = RelativeEncodingMode.TwosComplement;
                    break;
            }

            AddMapperParam(StringDecoder.GetString(1410068399), mode);
            AddMapperParam(StringDecoder.GetString(1410068412), RelativeScaling);
        }

        var source = (IBindingSource)ResolveBindingPoint(slot.GetSourceBindableId(), slot.GetSourceBindingPointId(), true);
        if (source == null)
            return;

        var target = (IBindingTarget)ResolveBindingPoint(slot.GetTargetBindableId(), slot.GetTargetBindingPointId(), false);
        if (target == null)
            return;

        // The stored point data is read onto the throwaway instances so that GetKind and
        // GetValueType reflect the configured options.
        if (slot.SourceBindingPointData != null)
            Json.ReparseInto(source, slot.SourceBindingPointData);

        if (slot.TargetBindingPointData != null)
            Json.ReparseInto(target, slot.TargetBindingPointData);

        // ExpressionTrigger is never chosen here, even when it matches.
        var types = BindingPointBase.GetMatchingTypes(source.GetKind(), source.GetValueType(), target.GetKind(), target.GetValueType()).ToList();
        types.Remove(typeof(ExpressionTrigger));

        // Narrows the candidates while more than one is left. When the condition is active,
        // ValueConditionToValue wins outright; otherwise it is removed. Without it, the encoding
        // removes either the relative encoders or the absolute mappers. For example, with
        // [RangeMapping, RelativeValueEncoder, ValueConditionToValue], an inactive condition and
        // Absolute encoding, pass 1 drops the condition mapper and pass 2 drops
        // RelativeValueEncoder.
        while (types.Count > 1)
        {
            int count = types.Count;
            if (types.Contains(typeof(ValueConditionToValue)))
            {
                if (Condition.IsActive())
                {
                    types.Clear();
                    types.Add(typeof(ValueConditionToValue));
                    break;
                }
                types.Remove(typeof(ValueConditionToValue));
            }
            else
            {
                if (ControllerEncoding < ControllerEncodings.RelativeMode1)
                {
                    types.Remove(typeof(RelativeIndexEncoder));
                    types.Remove(typeof(RelativeValueEncoder));
                }
                else
                {
                    types.Remove(typeof(RangeMapping));
                    types.Remove(typeof(CommandToCommandBinding));
                }

                // A pass that removes nothing ends the loop, so the first of several remaining
                // types is taken. Their order comes from GetMatchingTypes.
                if (types.Count == count)
                    break;
            }
        }

        Type mapperType = types[0];
        slot.SetMapperType(mapperType);
        // The same type is set as both the mapper type and the user mapper type.
        slot.SetUserMapperType(mapperType);
        slot.MapperData = new Dictionary<string, object>();

        if (mapperType == typeof(Action_CommandToSwitch))
        {
            AddMapperParam(StringDecoder.GetString(1410071091), LatchMode);
            return;
        }

        if (mapperType == typeof(CommandToValueMapping))
        {
            // The list of values comes from TargetSequence when it is set. Otherwise it is a
            // single value, TargetRangeMax, so TargetRangeMin is not used by this mapper.
            if (TargetSequence != null)
                AddMapperParam(StringDecoder.GetString(1410072143), TargetSequence.Select(x => (double)x).ToArray());
            else
                AddMapperParam(StringDecoder.GetString(1410072143), new double[] { TargetRangeMax });
            return;
        }

        if (mapperType == typeof(CommandToCommandBinding))
            return;

        if (mapperType == typeof(SwitchToCommandSettings))
        {
            AddSwitchToCommandParams();
            return;
        }

        if (mapperType == typeof(SwitchToSwitchAction))
        {
            // The only setting for this mapper is a boolean that is true for Inverted. The
            // auto-repeat modes count as not inverted.
            AddMapperParam(StringDecoder.GetString(1410072154), SwitchMode == SwitchModes.Inverted);
            return;
        }

        if (mapperType == typeof(SwitchToValueAction))
        {
            AddMapperParam(StringDecoder.GetString(1410072171), TargetRangeMin);
            AddMapperParam(StringDecoder.GetString(1410072180), TargetRangeMax);
            return;
        }

        if (mapperType == typeof(RelativeValueEncoder))
        {
            AddRelativeEncodingParams();
            // Source range and source route are written first. The target range comes from the
            // target's route when UseLegacyTarget is true, or from the stored min and max
            // otherwise, and the target route follows.
            AddMapperParam(StringDecoder.GetString(1410072198), new Range2(SourceRangeMin, SourceRangeMax));
            AddMapperParam(StringDecoder.GetString(1410072212), source.GetRoute());
            if (UseLegacyTarget)
                AddMapperParam(StringDecoder.GetString(1410072238), target.GetRoute());
            else
                AddMapperParam(StringDecoder.GetString(1410072238), new Range2(TargetRangeMin, TargetRangeMax));
            AddMapperParam(StringDecoder.GetString(1410072252), target.GetRoute());
            // Curve kind and amount are added only while IsFullState is true, which depends on the
            // CreateBinding pass in progress.
            if (IsFullState)
            {
                AddMapperParam(StringDecoder.GetString(1410072278), CurveKind);
                AddMapperParam(StringDecoder.GetString(1410072294), CurveAmount);
            }
            return;
        }

        if (mapperType == typeof(RelativeIndexEncoder))
        {
            AddRelativeEncodingParams();
            return;
        }

        if (mapperType == typeof(RangeMapping))
        {
            // Jump prevention is turned on only when that encoding is chosen and the target point
            // can be read back.
            AddMapperParam(StringDecoder.GetString(1410072308), ControllerEncoding == ControllerEncodings.AbsoluteWithJumpPrevention && target.CanRead());
            AddMapperParam(StringDecoder.GetString(1410072198), new Range2(SourceRangeMin, SourceRangeMax));
            AddMapperParam(StringDecoder.GetString(1410072212), source.GetRoute());
            if (UseLegacyTarget)
                AddMapperParam(StringDecoder.GetString(1410072238), target.GetRoute());
            else
                AddMapperParam(StringDecoder.GetString(1410072238), new Range2(TargetRangeMin, TargetRangeMax));
            AddMapperParam(StringDecoder.GetString(1410072252), target.GetRoute());
            AddMapperParam(StringDecoder.GetString(1410068751), OutOfRangeMode);
            if (IsFullState)
            {
                AddMapperParam(StringDecoder.GetString(1410072278), CurveKind);
                AddMapperParam(StringDecoder.GetString(1410072294), CurveAmount);
            }
            return;
        }

        // Condition-based mappers always receive Condition, whether or not it is active, because
        // they can also come out of the narrowing loop with no condition at all.
        if (mapperType == typeof(ValueConditionToValue))
        {
            AddMapperParam(StringDecoder.GetString(1410068770), Condition);
            AddMapperParam(StringDecoder.GetString(1410072171), TargetRangeMin);
            AddMapperParam(StringDecoder.GetString(1410072180), TargetRangeMax);
            return;
        }

        if (mapperType == typeof(ValueToCommandItem))
        {
            AddMapperParam(StringDecoder.GetString(1410068770), Condition);
            AddSwitchToCommandParams();
            return;
        }

        if (mapperType == typeof(SettingsPanel))
        {
            AddMapperParam(StringDecoder.GetString(1410068770), Condition);
            AddMapperParam(StringDecoder.GetString(1410072154), SwitchMode == SwitchModes.Inverted);
            return;
        }
    }

    /// <summary>
    /// Create the source object, bindable data and binding data Json structures
    /// </summary>
    void SaveSourceStuff(BindingSlot slot)
    {
        // ParseBindingPoint's SourceParams become the bindable-object data and its TargetParams
        // become the binding-point data. Their names refer to object versus point, not to the
        // source and target sides. Both are filled from the source-side fields.
        var ui = ParseBindingPoint(SourceObject, SourceBindingPointName, true);
        slot.SetSourceBindableId(ui.ObjectKind);
        slot.SourceBindableData = new Dictionary<string, object>();
        MergeSourceParamsInto(slot.SourceBindableData, ui.SourceParams);
        slot.SetSourceBindingPointId(ui.PointName);
        slot.SourceBindingPointData = new Dictionary<string, object>();
        MergeSourceParamsInto(slot.SourceBindingPointData, ui.TargetParams);
    }

    /// <summary>
    /// Mirrors SaveSourceStuff for the target side, with isSource false and the target field
    /// values.
    /// </summary>
    void SaveTargetStuff(BindingSlot slot)
    {
        var ui = ParseBindingPoint(TargetObject, TargetBindingPointName, false);
        slot.SetTargetBindableId(ui.ObjectKind);
        slot.TargetBindableData = new Dictionary<string, object>();
        MergeTargetParamsInto(slot.TargetBindableData, ui.SourceParams);
        slot.SetTargetBindingPointId(ui.PointName);
        slot.TargetBindingPointData = new Dictionary<string, object>();
        MergeTargetParamsInto(slot.TargetBindingPointData, ui.TargetParams);
    }

    /// <summary>
    /// Reports whether the source point name is one of a fixed list of eighteen names. A null name
    /// counts as not an event. _ApplyBindingData uses this only when Scheduler is NotSet.
    /// </summary>
    public bool IsEventBindingPoint()
    {
        string name = SourceBindingPointName;
        if (name == null)
            return false;

        return name == StringDecoder.GetString(1410068786)
            || name == StringDecoder.GetString(1410068804)
            || name == StringDecoder.GetString(1410068830)
            || name == StringDecoder.GetString(1410068848)
            || name == StringDecoder.GetString(1410068869)
            || name == StringDecoder.GetString(1410068890)
            || name == StringDecoder.GetString(1410068907)
            || name == StringDecoder.GetString(1410068924)
            || name == StringDecoder.GetString(1410068946)
            || name == StringDecoder.GetString(1410068960)
            || name == StringDecoder.GetString(1410068982)
            || name == StringDecoder.GetString(1410068484)
            || name == StringDecoder.GetString(1410068507)
            || name == StringDecoder.GetString(1410068527)
            || name == StringDecoder.GetString(1410068547)
            || name == StringDecoder.GetString(1410068569)
            || name == StringDecoder.GetString(1410068592)
            || name == StringDecoder.GetString(1410068631);
    }

    /// <summary>
    /// Returns the text before the first newline, or the whole string when it has no newline. Only
    /// '\n' splits, so a "\r\n" break leaves a trailing '\r' on the first part. For "cmd\nwork" the
    /// result is "cmd".
    /// </summary>
    private string GetCommandString()
    {
        if (StringParameter == null)
            return null;

        string[] parts = StringParameter.Split('\n', StringSplitOptions.None);
        if (parts.Length != 0)
            return parts[0];
        return null;
    }

    /// <summary>
    /// Returns the second line, or null when there is only one. For "cmd\nwork" the result is
    /// "work". Any further lines are ignored.
    /// </summary>
    private string GetWorkingDirectory()
    {
        if (StringParameter == null)
            return null;

        string[] parts = StringParameter.Split('\n', StringSplitOptions.None);
        if (parts.Length > 1)
            return parts[1];
        return null;
    }

    private string GetSysexString()
    {
        if (StringParameter == null)
            return null;

        // When the text starts with this marker, everything after the first sixteen characters is
        // returned without parsing.
        if (StringParameter.StartsWith(StringDecoder.GetString(1410068663)))
            return StringParameter.Substring(16);

        string sysexText, remainder;
        byte[] data;
        string error;
        // The text must split into a sysex part and parse into at least one byte. The bytes are
        // then formatted each on its own and joined. Any failure returns null.
        if (SysexParser.TrySplitSysex(StringParameter, out sysexText, out remainder) &&
            SysexParser.TryParseBytes(sysexText, out data, out error) &&
            data != null && data.Length != 0)
        {
            return string.Format(StringDecoder.GetString(1410068680),
                string.Join(StringDecoder.GetString(1410068699), data.Select(x => x.ToString(StringDecoder.GetString(1410057075)))));
        }

        return null;
    }

    /// <summary>
    /// Parses SourceParameter as one position. On failure it returns the default ObjectOrNumber.
    /// The start and end helpers below do the same, but for a range.
    /// </summary>
    private ObjectOrNumber GetTransportPosition()
    {
        ObjectOrNumber position;
        if (ObjectOrNumber.TryParse(SourceParameter, out position))
            return position;
        return default(ObjectOrNumber);
    }

    private ObjectOrNumber GetTransportStartPosition()
    {
        RangeSpec range;
        if (RangeSpec.TryParse(SourceParameter, out range))
            return range.Start;
        return default(ObjectOrNumber);
    }

    private ObjectOrNumber GetTransportEndPosition()
    {
        RangeSpec range;
        if (RangeSpec.TryParse(SourceParameter, out range))
            return range.End;
        return default(ObjectOrNumber);
    }

    /// <summary>
    /// Translates a legacy object name and point name into a new object kind, a point id and two
    /// parameter dictionaries. Parameter values may be SpecialParam placeholders that the merge
    /// methods resolve later. The checks run in sequence, and each one sees the name and point as
    /// earlier checks rewrote them, so reordering them changes results. Several checks deliberately
    /// test the untouched objectName or pointName instead. If either input is null, the result has
    /// all members null.
    /// </summary>
    public static ResolvedBinding ParseBindingPoint(string objectName, string pointName, bool isSource)
    {
        if (objectName == null || pointName == null)
            return new ResolvedBinding();

        // One legacy prefix is swapped for another object prefix. The text from character 9 onward
        // is kept.
        if (objectName.StartsWith(StringDecoder.GetString(1410068707)))
            objectName = StringDecoder.GetString(1410072460) + objectName.Substring(9);

        Dictionary<string, object> sourceParams = null;
        Dictionary<string, object> targetParams = null;

        // The dictionaries are created only on the first Add, so a binding without parameters
        // reports null, which the merge methods skip.
        void AddSourceParam(string key, object value)
        {
            if (sourceParams == null)
                sourceParams = new Dictionary<string, object>();
            sourceParams.Add(key, value);
        }

        void AddTargetParam(string key, object value)
        {
            if (targetParams == null)
                targetParams = new Dictionary<string, object>();
            targetParams.Add(key, value);
        }

        string name = objectName;
        string point = pointName;

        // Strip the prefix
        if (name.StartsWith(StringDecoder.GetString(1410068723)))
            name = name.Substring(7);

        if (name == StringDecoder.GetString(1410068733))
            name = StringDecoder.GetString(1410072476);

        if (name == StringDecoder.GetString(1410069267) || name == StringDecoder.GetString(1410069278))
            name = StringDecoder.GetString(1410069293);

        // For this object, one point is renamed, and another takes the string parameter as its
        // target option.
        if (name == StringDecoder.GetString(1410069306))
        {
            if (point == StringDecoder.GetString(1410069317))
                point = StringDecoder.GetString(1410069365);
            else if (point == StringDecoder.GetString(1410069340))
                AddTargetParam(StringDecoder.GetString(1410069385), SpecialParam.String);
        }

        if (name == StringDecoder.GetString(1410069400))
        {
            if (point == StringDecoder.GetString(1410069427))
            {
                AddTargetParam(StringDecoder.GetString(1410069453), SpecialParam.CommandString);
                AddTargetParam(StringDecoder.GetString(1410069471), SpecialParam.WorkingDirectory);
            }
            else if (point == StringDecoder.GetString(1410069437))
            {
                AddTargetParam(StringDecoder.GetString(1410069453), SpecialParam.String);
            }
        }

        // Either of two suffixes is cut off as seven characters. It selects instant or delayed
        // loading.
        if (point.EndsWith(StringDecoder.GetString(1410069488)))
        {
            point = point.Substring(0, point.Length - 7);
            AddTargetParam(StringDecoder.GetString(1410071091), LoadMode.Instant);
        }
        else if (point.EndsWith(StringDecoder.GetString(1410068994)))
        {
            point = point.Substring(0, point.Length - 7);
            AddTargetParam(StringDecoder.GetString(1410071091), LoadMode.Delayed);
        }

        // This object is folded into another object with a fixed point. It carries the integer
        // parameter when a marker appears after the start of the original point name, and -1
        // otherwise.
        if (name == StringDecoder.GetString(1410069004))
        {
            name = StringDecoder.GetString(1410069306);
            point = StringDecoder.GetString(1410069021);
            if (pointName.IndexOf(StringDecoder.GetString(1410069043)) > 0)
                AddTargetParam(StringDecoder.GetString(1410069053), SpecialParam.Integer);
            else
                AddTargetParam(StringDecoder.GetString(1410069053), -1);
        }

        // Key press triggers
        if (name == StringDecoder.GetString(1410069073))
        {
            // The point is chosen by whether a marker appears past position 0 in the original
            // point name. The window scope comes from its suffix, and the main window is the
            // fallback. The key and text-field flag stay placeholders until MergeSourceParamsInto
            // parses SourceParameter.
            point = pointName.IndexOf(StringDecoder.GetString(1410069088)) > 0 ? StringDecoder.GetString(1410069123) : StringDecoder.GetString(1410069100);

            if (pointName.EndsWith(StringDecoder.GetString(1410069132)))
                AddTargetParam(StringDecoder.GetString(1410069151), WindowScope.AnyWindow);
            else if (pointName.EndsWith(StringDecoder.GetString(1410058968)))
                AddTargetParam(StringDecoder.GetString(1410069151), WindowScope.SystemWide);
            else
                AddTargetParam(StringDecoder.GetString(1410069151), WindowScope.MainWindow);

            AddTargetParam(StringDecoder.GetString(1410069163), SpecialParam.KeyInfoKey);
            AddTargetParam(StringDecoder.GetString(1410069169), SpecialParam.KeyInfoIgnoreInTextFields);
        }

        // This object becomes a key-press binding. The key name is looked up from the original
        // point name, and it is an empty string when no entry matches.
        if (name == StringDecoder.GetString(1410069192))
        {
            name = StringDecoder.GetString(1410069073);
            point = StringDecoder.GetString(1410069215);

            string keyName;
            if (pointName == StringDecoder.GetString(1410069225))
                keyName = StringDecoder.GetString(1410069990);
            else if (pointName == StringDecoder.GetString(1410069244))
                keyName = StringDecoder.GetString(1410070006);
            else if (pointName == StringDecoder.GetString(1410069783))
                keyName = StringDecoder.GetString(1410069650);
            else if (pointName == StringDecoder.GetString(1410069802))
                keyName = StringDecoder.GetString(1410069510);
            else if (pointName == StringDecoder.GetString(1410069820))
                keyName = StringDecoder.GetString(1410069525);
            else if (pointName == StringDecoder.GetString(1410069841))
                keyName = StringDecoder.GetString(1410069543);
            else if (pointName == StringDecoder.GetString(1410069859))
                keyName = StringDecoder.GetString(1410069584);
            else if (pointName == StringDecoder.GetString(1410069869))
                keyName = StringDecoder.GetString(1410069597);
            else if (pointName == StringDecoder.GetString(1410069887))
                keyName = StringDecoder.GetString(1410069548);
            else if (pointName == StringDecoder.GetString(1410069898))
                keyName = StringDecoder.GetString(1410069562);
            else if (pointName == StringDecoder.GetString(1410069915))
                keyName = StringDecoder.GetString(1410069638);
            else if (pointName == StringDecoder.GetString(1410069924))
                keyName = StringDecoder.GetString(1410069573);
            else if (pointName == StringDecoder.GetString(1410069940))
                keyName = StringDecoder.GetString(1410069627);
            else if (pointName == StringDecoder.GetString(1410069956))
                keyName = StringDecoder.GetString(1410069610);
            else if (pointName == StringDecoder.GetString(1410069978))
                keyName = StringDecoder.GetString(1410069671);
            else
                keyName = string.Empty;

            AddTargetParam(StringDecoder.GetString(1410069163), keyName);
        }

        // Handle MIDI stuff
        bool isMidi = false;
        // The port pattern decides between two object kinds based on group 4. Group 1 and group 4
        // choose a point prefix, and group 5 is appended to it. A group that did not take part
        // adds an empty string.
        var match = _legacyMidiPortRegex.Match(name);
        if (match.Success)
        {
            string kind = match.Groups[4].ToString();
            if (kind == StringDecoder.GetString(1410069678) || kind == StringDecoder.GetString(1410069689))
            {
                name = StringDecoder.GetString(1410072476);
                point = StringDecoder.GetString(1410072405);
            }
            else
            {
                name = StringDecoder.GetString(1410072389);
                point = string.Empty;
            }

            if (match.Groups[1].ToString() == StringDecoder.GetString(1410057523))
                point += StringDecoder.GetString(1410069715);
            else if (kind.StartsWith(StringDecoder.GetString(1410069721)))
                point += StringDecoder.GetString(1410069737);
            else
                point += StringDecoder.GetString(1410069753);

            point += match.Groups[5]?.ToString();
            isMidi = true;
        }

        // Runs on the name as the port pattern may have left it. Group 1 picks the object prefix,
        // which is empty for an unknown kind, and group 2 is appended. Group 3 picks the point,
        // and group 4 is appended.
        match = _legacyMidiObjectRegex.Match(name);
        if (match.Success)
        {
            string kind = match.Groups[1].ToString();
            if (kind == StringDecoder.GetString(1410070278))
                name = StringDecoder.GetString(1410072438);
            else if (kind == StringDecoder.GetString(1410070289))
                name = StringDecoder.GetString(1410072417);
            else if (kind == StringDecoder.GetString(1410070311))
                name = StringDecoder.GetString(1410072460);
            else
                name = string.Empty;

            name += match.Groups[2].ToString();
            point = match.Groups[3].ToString() == StringDecoder.GetString(1410070320) ? StringDecoder.GetString(1410070352) : StringDecoder.GetString(1410070343);
            point += match.Groups[4]?.ToString();
            isMidi = true;
        }

        if (isMidi)
        {
            // A two-character prefix followed by a number gives a zero-based channel, so a suffix
            // of 10 becomes 9. One exact name leaves the channel as a placeholder, and anything
            // else gives -1.
            if (pointName.StartsWith(StringDecoder.GetString(1410070368)))
                AddTargetParam(StringDecoder.GetString(1410070383), int.Parse(pointName.Substring(2)) - 1);
            else if (pointName == StringDecoder.GetString(1410070393))
                AddTargetParam(StringDecoder.GetString(1410070383), SpecialParam.MidiChannel);
            else
                AddTargetParam(StringDecoder.GetString(1410070383), -1);

            // These placeholders are resolved differently by each side's merge. Some stay
            // placeholders there and are then left out.
            AddTargetParam(StringDecoder.GetString(1410070418), SpecialParam.MidiEvent);
            AddTargetParam(StringDecoder.GetString(1410070430), SpecialParam.MidiController);
            AddTargetParam("RoutingMode", SpecialParam.RoutingMode);
            AddTargetParam(StringDecoder.GetString(1410070445), SpecialParam.FullBidiMode);
            AddTargetParam(StringDecoder.GetString(1410070466), SpecialParam.MidiSysex);
        }

        // If this is a MIDI event then fix the parameter
        if (name.StartsWith(StringDecoder.GetString(1410072438)) || name == StringDecoder.GetString(1410070482))
        {
            // Old point names are mapped to current ones. Two old names share one new name, and
            // one point instead gains the integer parameter.
            if (point == StringDecoder.GetString(1410070502))
                point = StringDecoder.GetString(1410070133);
            else if (point == StringDecoder.GetString(1410070018))
                point = StringDecoder.GetString(1410070163);
            else if (point == StringDecoder.GetString(1410070041))
                point = StringDecoder.GetString(1410070184);
            else if (point == StringDecoder.GetString(1410070057))
                point = StringDecoder.GetString(1410070202);
            else if (point == StringDecoder.GetString(1410070072) || point == StringDecoder.GetString(1410070094))
                point = StringDecoder.GetString(1410070219);
            else if (point == StringDecoder.GetString(1410070104))
                AddTargetParam(StringDecoder.GetString(1410070235), SpecialParam.Integer);
        }

        if (name == StringDecoder.GetString(1410072476) || name == StringDecoder.GetString(1410070246) ||
            name.StartsWith(StringDecoder.GetString(1410072448)) || name.StartsWith(StringDecoder.GetString(1410072460)))
        {
            // For the first three points, the new id depends on whether this is the source or the
            // target side.
            if (point == StringDecoder.GetString(1410070260))
                point = isSource ? StringDecoder.GetString(1410066838) : StringDecoder.GetString(1410066815);
            else if (point == StringDecoder.GetString(1410066705))
                point = isSource ? StringDecoder.GetString(1410066884) : StringDecoder.GetString(1410066867);
            else if (point == StringDecoder.GetString(1410066728))
                point = isSource ? StringDecoder.GetString(1410066933) : StringDecoder.GetString(1410066915);
            else if (point == StringDecoder.GetString(1410066752))
                point = StringDecoder.GetString(1410066451);
            else if (point == StringDecoder.GetString(1410066776))
                point = StringDecoder.GetString(1410066474);
            else if (point == StringDecoder.GetString(1410068946))
                point = StringDecoder.GetString(1410066503);
            else if (point == StringDecoder.GetString(1410068507))
                point = StringDecoder.GetString(1410066514);
            else if (point == StringDecoder.GetString(1410072500))
                point = StringDecoder.GetString(1410066531);
            else if (point == StringDecoder.GetString(1410070041))
                point = StringDecoder.GetString(1410070184);
            else if (point == StringDecoder.GetString(1410070072))
                point = StringDecoder.GetString(1410070219);

            // Checked after the renaming, so a point that was just renamed to this id also gets
            // the integer parameter.
            if (point == StringDecoder.GetString(1410066544))
                AddTargetParam(StringDecoder.GetString(1410066565), SpecialParam.Integer);
        }

        if (name.StartsWith(StringDecoder.GetString(1410072438)) || name == StringDecoder.GetString(1410070482) ||
            name.StartsWith(StringDecoder.GetString(1410072460)) || name == StringDecoder.GetString(1410070246))
        {
            if (point == StringDecoder.GetString(1410066576) || point == StringDecoder.GetString(1410066596) ||
                point == StringDecoder.GetString(1410066623) || point == StringDecoder.GetString(1410066643))
            {
                AddTargetParam(StringDecoder.GetString(1410066662), SpecialParam.Integer);
            }
        }

        if (name.StartsWith(StringDecoder.GetString(1410072417)) || name == StringDecoder.GetString(1410066676))
        {
            // Any point ending in either suffix collapses to one point id. The untouched original
            // point name is kept as the mode parameter.
            if (point.EndsWith(StringDecoder.GetString(1410067219)) || point.EndsWith(StringDecoder.GetString(1410067230)))
            {
                point = StringDecoder.GetString(1410067241);
                AddTargetParam(StringDecoder.GetString(1410071091), pointName);
            }

            if (point == StringDecoder.GetString(1410067258))
                point = StringDecoder.GetString(1410067406);
            else if (point == StringDecoder.GetString(1410067278))
                point = StringDecoder.GetString(1410067430);
            else if (point == StringDecoder.GetString(1410067302))
                point = StringDecoder.GetString(1410066946);
            else if (point == StringDecoder.GetString(1410067326))
                point = StringDecoder.GetString(1410066970);
            else if (point == StringDecoder.GetString(1410067351))
                point = StringDecoder.GetString(1410066993);
            else if (point == StringDecoder.GetString(1410067379))
                point = StringDecoder.GetString(1410067027);

            if (point == StringDecoder.GetString(1410067052))
                AddTargetParam(StringDecoder.GetString(1410067077), SpecialParam.Integer);
        }

        // Tests the objectName before prefix stripping, and the original point name, so it
        // overrides whatever point the earlier steps chose.
        if (objectName == StringDecoder.GetString(1410068733) || objectName == StringDecoder.GetString(1410067088))
        {
            if (pointName == StringDecoder.GetString(1410068946))
                point = StringDecoder.GetString(1410067108);
            if (pointName == StringDecoder.GetString(1410068507))
                point = StringDecoder.GetString(1410067130);
        }

        // Transport positions
        if (name == StringDecoder.GetString(1410067150))
        {
            // Five points take a single position, and one takes a start and end position. Only
            // MergeSourceParamsInto can resolve these placeholders. MergeTargetParamsInto throws
            // for them.
            if (point == StringDecoder.GetString(1410067166) || point == StringDecoder.GetString(1410067195) ||
                point == StringDecoder.GetString(1410067735) || point == StringDecoder.GetString(1410067756) ||
                point == StringDecoder.GetString(1410067781))
            {
                AddTargetParam(StringDecoder.GetString(1410067826), SpecialParam.TransportPosition);
            }
            else if (point == StringDecoder.GetString(1410067807))
            {
                AddTargetParam(StringDecoder.GetString(1410067843), SpecialParam.TransportStartPosition);
                AddTargetParam(StringDecoder.GetString(1410067863), SpecialParam.TransportEndPosition);
            }
        }

        if (name == StringDecoder.GetString(1410067877))
        {
            if (point == StringDecoder.GetString(1410067895))
                point = StringDecoder.GetString(1410067944);
            else if (point == StringDecoder.GetString(1410067912))
                point = StringDecoder.GetString(1410067456);
        }

        // This object kind reuses the renames applied to rack points above.
        if (name == StringDecoder.GetString(1410069293))
        {
            if (point == StringDecoder.GetString(1410068946))
                point = StringDecoder.GetString(1410066503);
            else if (point == StringDecoder.GetString(1410068507))
                point = StringDecoder.GetString(1410066514);
            else if (point == StringDecoder.GetString(1410066752))
                point = StringDecoder.GetString(1410066451);
            else if (point == StringDecoder.GetString(1410066776))
                point = StringDecoder.GetString(1410066474);
        }

        if (name == StringDecoder.GetString(1410069293) || name.StartsWith(StringDecoder.GetString(1410072489)))
        {
            string adjustPrefix = StringDecoder.GetString(1410067486);
            // Any point that starts with the adjust prefix, other than the bare prefix itself,
            // becomes one point. The direction comes from the original point name, and None is the
            // fallback.
            if (point != adjustPrefix && point.StartsWith(adjustPrefix))
            {
                point = StringDecoder.GetString(1410067502);

                PitchAdjuster.AdjustMode adjustMode;
                if (pointName == StringDecoder.GetString(1410067520))
                    adjustMode = PitchAdjuster.AdjustMode.Up;
                else if (pointName == StringDecoder.GetString(1410067542))
                    adjustMode = PitchAdjuster.AdjustMode.Down;
                else if (pointName == StringDecoder.GetString(1410067562))
                    adjustMode = PitchAdjuster.AdjustMode.OctaveUp;
                else if (pointName == StringDecoder.GetString(1410067586))
                    adjustMode = PitchAdjuster.AdjustMode.OctaveDown;
                else if (pointName == StringDecoder.GetString(1410067608))
                    adjustMode = PitchAdjuster.AdjustMode.OctaveUpSnapped;
                else if (pointName == StringDecoder.GetString(1410067641))
                    adjustMode = PitchAdjuster.AdjustMode.OctaveDownSnapped;
                else
                    adjustMode = PitchAdjuster.AdjustMode.None;

                AddTargetParam(StringDecoder.GetString(1410071091), adjustMode);
            }
        }

        // Both checks use the same prefix with different suffixes. Each adds its own integer
        // parameter key.
        if (point.StartsWith(StringDecoder.GetString(1410067672)) && point.EndsWith(StringDecoder.GetString(1410067685)))
            AddTargetParam(StringDecoder.GetString(1410067701), SpecialParam.Integer);

        if (point.StartsWith(StringDecoder.GetString(1410067672)) && point.EndsWith(StringDecoder.GetString(1410068225)))
            AddTargetParam(StringDecoder.GetString(1410068247), SpecialParam.Integer);

        // These object kinds carry their index placeholders in the bindable-level dictionary
        // instead of the point dictionary.
        if (name == StringDecoder.GetString(1410068257))
        {
            AddSourceParam(StringDecoder.GetString(1410068286), SpecialParam.Index0);
            AddSourceParam(StringDecoder.GetString(1410068302), SpecialParam.Index1);
        }

        if (name == StringDecoder.GetString(1410066676))
        {
            AddSourceParam(StringDecoder.GetString(1410068286), SpecialParam.Index0);
            AddSourceParam(StringDecoder.GetString(1410068316), SpecialParam.Index1);
        }

        if (name == StringDecoder.GetString(1410070482))
        {
            AddSourceParam(StringDecoder.GetString(1410068286), SpecialParam.Index0);
            AddSourceParam(StringDecoder.GetString(1410068341), SpecialParam.Index1);
        }

        if (name == StringDecoder.GetString(1410070246))
        {
            AddSourceParam(StringDecoder.GetString(1410068286), SpecialParam.Index0);
        }

        // A final rename hook runs after all the legacy rules. It can change both the name and the
        // point.
        TrackCollection.TryMigrateLegacyName(ref name, ref point);

        var result = new ResolvedBinding();
        result.ObjectKind = name;
        result.SourceParams = sourceParams;
        result.PointName = point;
        result.TargetParams = targetParams;
        return result;
    }

    /// <summary>
    /// Copies each parameter into dest. Placeholders are swapped for this object's source-side
    /// values. MidiChannel and MidiSysex stay placeholders and are left out of dest, and any other
    /// unhandled placeholder throws. dest is new and the keys come from one dictionary, so Add sees
    /// no duplicates.
    /// </summary>
    private void MergeSourceParamsInto(Dictionary<string, object> dest, Dictionary<string, object> src)
    {
        if (src == null)
            return;

        foreach (var kv in src)
        {
            object value = kv.Value;
            if (kv.Value is SpecialParam special)
            {
                switch (special)
                {
                    case SpecialParam.Index0:
                        // With SourceIndices null or empty this gives 0, and with a single entry
                        // Index1 also gives 0.
                        value = (SourceIndices?.Length ?? 0) > 0 ? SourceIndices[0] : 0;
                        break;

                    case SpecialParam.Index1:
                        value = (SourceIndices?.Length ?? 0) > 1 ? SourceIndices[1] : 0;
                        break;

                    case SpecialParam.String:
                        value = SourceParameter;
                        break;

                    case SpecialParam.Integer:
                        value = SourceController;
                        break;

                    case SpecialParam.MidiEvent:
                        value = SourceMidiEventKind;
                        break;

                    case SpecialParam.MidiController:
                        value = GetMidiController();
                        break;

                    case SpecialParam.TransportPosition:
                        value = GetTransportPosition();
                        break;

                    case SpecialParam.TransportStartPosition:
                        value = GetTransportStartPosition();
                        break;

                    case SpecialParam.TransportEndPosition:
                        value = GetTransportEndPosition();
                        break;

                    case SpecialParam.KeyInfoKey:
                        // KeyInfo.Parse splits SourceParameter into a key name and a text-field
                        // flag, so both entries come from the same string.
                        value = KeyInfo.Parse(SourceParameter).KeyName;
                        break;

                    case SpecialParam.KeyInfoIgnoreInTextFields:
                        value = KeyInfo.Parse(SourceParameter).IgnoreInTextFields;
                        break;

                    case SpecialParam.RoutingMode:
                        value = RoutingMode2;
                        break;

                    case SpecialParam.FullBidiMode:
                        value = BidiMode == BindingBidiMode.Full;
                        break;

                    case SpecialParam.MidiChannel:
                    case SpecialParam.MidiSysex:
                        break;

                    default:
                        throw new InvalidOperationException($"{StringDecoder.GetString(1410068438)}{special}{StringDecoder.GetString(1410068458)}");
                }
            }

            if (!(value is SpecialParam))
                dest.Add(kv.Key, value);
        }
    }

    /// <summary>
    /// Returns -1 for event kinds in this list, and SourceController for every other kind.
    /// </summary>
    private int GetMidiController()
    {
        switch (SourceMidiEventKind)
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
                return -1;

            default:
                return SourceController;
        }
    }

    /// <summary>
    /// Same as MergeSourceParamsInto but for the target fields. MidiChannel, RoutingMode and FullBidiMode
    /// stay placeholders here, so they are left out of target data.
    /// </summary>
    private void MergeTargetParamsInto(Dictionary<string, object> dest, Dictionary<string, object> src)
    {
        // Unlike the source side, both Integer and MidiController take TargetParameter, and
        // transport or key placeholders fall to the throwing default.
        if (src == null)
            return;

        foreach (var kv in src)
        {
            object value = kv.Value;
            if (kv.Value is SpecialParam special)
            {
                switch (special)
                {
                    case SpecialParam.Index0:
                        // With TargetIndices null or empty this gives 0, and with a single entry
                        // Index1 also gives 0.
                        value = (TargetIndices?.Length ?? 0) > 0 ? TargetIndices[0] : 0;
                        break;

                    case SpecialParam.Index1:
                        value = (TargetIndices?.Length ?? 0) > 1 ? TargetIndices[1] : 0;
                        break;

                    case SpecialParam.String:
                        value = StringParameter;
                        break;

                    case SpecialParam.Integer:
                        value = TargetParameter;
                        break;

                    case SpecialParam.MidiEvent:
                        value = TargetMidiEventKind;
                        break;

                    case SpecialParam.MidiController:
                        value = TargetParameter;
                        break;

                    case SpecialParam.MidiChannel:
                    case SpecialParam.RoutingMode:
                    case SpecialParam.FullBidiMode:
                        break;

                    case SpecialParam.CommandString:
                        value = GetCommandString();
                        break;

                    case SpecialParam.WorkingDirectory:
                        value = GetWorkingDirectory();
                        break;

                    case SpecialParam.MidiSysex:
                        value = GetSysexString();
                        break;

                    default:
                        throw new InvalidOperationException($"{StringDecoder.GetString(1410068438)}{special}{StringDecoder.GetString(1410067989)}");
                }
            }

            if (!(value is SpecialParam))
                dest.Add(kv.Key, value);
        }
    }

    /// <summary>
    /// Result of ParseBindingPoint. ObjectKind and PointName become the slot ids. SourceParams
    /// holds bindable-level options and TargetParams holds point-level options, and either may be
    /// null.
    /// </summary>
    public sealed class ResolvedBinding
    {
        public string ObjectKind;
        public Dictionary<string, object> SourceParams;
        public string PointName;
        public Dictionary<string, object> TargetParams;
    }

    public sealed class BindingPlaceholder
    {
    }

    /// <summary>
    /// A key name with an optional flag that is marked by a fixed suffix on the stored string.
    /// </summary>
    private struct KeyInfo
    {
        public string KeyName;
        public bool IgnoreInTextFields;

        /// <summary>
        /// Returns the code only when the key name parses to exactly one token. Otherwise, or when
        /// the name is null, it returns 0.
        /// </summary>
        public int GetKeyCode()
        {
            if (KeyName == null)
                return 0;

            int[] tokens = ShortcutKey.ParseKeyToTokens(KeyName);
            if (tokens.Length == 1)
                return tokens[0];
            return 0;
        }

        /// <summary>
        /// Adds the same suffix back that Parse removes, so the two round-trip.
        /// </summary>
        public string GetDisplayName()
        {
            if (IgnoreInTextFields)
                return KeyName + StringDecoder.GetString(1410071644);
            return KeyName;
        }

        /// <summary>
        /// A null input gives a null name and a false flag. When the suffix is present, the last
        /// twenty-four characters are cut off to get the key name.
        /// </summary>
        public static KeyInfo Parse(string str)
        {
            var info = default(KeyInfo);
            if (str == null)
                return info;

            info.IgnoreInTextFields = str.EndsWith(StringDecoder.GetString(1410071644));
            if (info.IgnoreInTextFields)
                info.KeyName = str.Substring(0, str.Length - 24);
            else
                info.KeyName = str;
            return info;
        }
    }

    /// <summary>
    /// The stored behaviour masks together with the reset snapshot and the numbered snapshots that
    /// CreateBinding replays.
    /// </summary>
    public sealed class StateManager2
    {
        [Json("behaviour")]
        public long Behaviour;

        [Json("externalBehaviour")]
        public long ExternalBehaviour;

        [Json("nonLinkedBehaviour")]
        public long NonLinkedBehaviour;

        [Json("resetState")]
        public BindingSnapshot ResetState;

        [Json("resetBehaviour")]
        public long ResetBehaviour;

        /// <summary>
        /// Snapshots are keyed by a long, and CreateBinding uses that key to save each state into
        /// the sequence.
        /// </summary>
        [Json("states")]
        public Dictionary<long, BindingSnapshot> States = new Dictionary<long, BindingSnapshot>();
    }

    public sealed class BindingSnapshot
    {
        /// <summary>
        /// 4095 sets the twelve low bits, which cover every Saved* flag. A snapshot that has no
        /// mask in its JSON therefore restores every section.
        /// </summary>
        [Json("savedBehaviour")]
        public long SavedBehaviour = 4095;

        /// <summary>
        /// Defaults to 0, which blocks the target section. Versions 2 and 3 unlock the delay fields
        /// and then the scheduler.
        /// </summary>
        [Json("version")]
        public int Version;

        [Json("enabled")]
        public bool Enabled;

        [Json("userNotes")]
        public string UserNotes;

        [Json("slotColor")]
        public BasicColor SlotColor;

        [Json("targetObject")]
        public string TargetObject;

        [Json("targetBindingPoint")]
        public string TargetBindingPoint;

        [Json("latchMode")]
        public LatchMode LatchMode;

        [Json("switchMode")]
        public SwitchModes SwitchMode;

        [Json("targetRangeMin")]
        public float TargetRangeMin;

        [Json("targetRangeMax")]
        public float TargetRangeMax;

        [Json("targetSequence")]
        public float[] TargetSequence;

        [Json("curveKind")]
        public CurveKind CurveKind = CurveKind.None;

        [Json("curveAmount")]
        public double CurveAmount;

        [Json("useTargetRange", Deprecated = true)]
        public bool UseLegacyTargetRange;

        [Json("targetMidiEventKind")]
        public MidiCompositeEventKind TargetMidiEventKind;

        [Json("targetParameter")]
        public int TargetParameter;

        object[] _targetIndicies;

        [Json("stringParameter")]
        public string StringParameter;

        [Json("scheduler")]
        public BindingSchedulerKinds Scheduler;

        [Json("preDelay")]
        public int PreDelay;

        [Json("postDelay")]
        public int PostDelay;

        [Json("blockingDelay")]
        public bool BlockingDelay;

        /// <summary>
        /// Writing this deprecated key, with any value, sets Version to 1. Reading it always gives
        /// false.
        /// </summary>
        [Json("targetSaved", Deprecated = true)]
        public bool _targetSaved
        {
            get { return false; }
            set { Version = 1; }
        }

        /// <summary>
        /// The setter normalizes the incoming array in place before storing it.
        /// </summary>
        [Json("targetIndicies")]
        public object[] TargetIndicies
        {
            get { return _targetIndicies; }
            set { _targetIndicies = NormalizeIndices(value); }
        }

        [Json("parameter", Deprecated = true)]
        public int _parameterDeprecated
        {
            get { return TargetParameter; }
            set { TargetParameter = value; }
        }

        [Json("inverted", Deprecated = true)]
        public bool _invertedDeprecated
        {
            get { return SwitchMode == SwitchModes.Inverted; }
            set { SwitchMode = value ? SwitchModes.Inverted : SwitchModes.Normal; }
        }

        /// <summary>
        /// Every non-null, non-string entry becomes an Int32 in the same array. For example, a
        /// numeric 3.0 becomes 3. Convert.ToInt32 rounds halves to even, so 2.5 becomes 2. String
        /// entries and nulls are kept as they are.
        /// </summary>
        static object[] NormalizeIndices(object[] indices)
        {
            if (indices == null)
                return null;

            for (int i = 0; i < indices.Length; i++)
            {
                if (indices[i] != null && !(indices[i] is string))
                    indices[i] = Convert.ToInt32(indices[i]);
            }
            return indices;
        }
    }

    /// <summary>
    /// Half and Full both make the slot bidirectional. Only Full sets the FullBidiMode parameter.
    /// </summary>
    public enum BindingBidiMode
    {
        Disabled,
        Half,
        Full,
    }

    /// <summary>
    /// NotSet is -1, so None, the first real kind, is 0.
    /// </summary>
    public enum BindingSchedulerKinds
    {
        NotSet = -1,
        None,
        Global,
        Rack,
        Trigger,
    }

    /// <summary>
    /// Values below RelativeMode1 are treated as absolute in mapper selection, so these entries
    /// must keep their order.
    /// </summary>
    public enum ControllerEncodings
    {
        Absolute,
        AbsoluteWithJumpPrevention,
        RelativeMode1,
        RelativeMode2,
        RelativeMode3,
    }

    /// <summary>
    /// Markers stored in parameter dictionaries by ParseBindingPoint. The merge methods swap them
    /// for field values, or leave them out when the side has no value for them.
    /// </summary>
    public enum SpecialParam
    {
        Index0,
        Index1,
        String,
        Integer,
        MidiChannel,
        MidiEvent,
        MidiController,
        TransportPosition,
        TransportStartPosition,
        TransportEndPosition,
        KeyInfoKey,
        KeyInfoIgnoreInTextFields,
        RoutingMode,
        FullBidiMode,
        CommandString,
        WorkingDirectory,
        MidiSysex,
    }

    /// <summary>
    /// Fast and Slow differ only in the repeat interval passed to the mapper. Slow uses three times
    /// the system interval.
    /// </summary>
    public enum SwitchModes
    {
        Normal,
        Inverted,
        AutoRepeatFast,
        AutoRepeatSlow,
    }
}
