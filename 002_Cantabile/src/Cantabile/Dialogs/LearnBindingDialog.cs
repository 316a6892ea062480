/*
 * Learns one binding by listening to the bindable source objects of a rack for MIDI controller
 * events and on-screen value changes, and by showing the recent distinct events in a list. The
 * user picks one, and it is written into a new or existing Binding. Present reuses the open dialog
 * or creates it, then SetContext fills the rack and binding-point combos, and AttachSources hooks
 * each source's callback. DetachSources clears those callbacks again. Incoming events pass the
 * "Learn From" port filter and merge with matching rows through AddEvent, and rows more than two
 * seconds older than the newest event are pruned. OnOK writes the chosen event, and closing clears
 * the context and the static instance.
 */
using Cantabile.Bindings.Serialization;
using Cantabile.Core;
using Cantabile.Racks;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class LearnBindingDialog : Dialog
    {
        /// <summary>
        /// Wraps a single rack as the only binding location. TargetObjectClass and BindingPoints
        /// stay unset, so SetContext hides the "Bind To" row. The presenting window is kept through
        /// a WeakReference and is reactivated on close only if it still exists.
        /// </summary>
        public static void Present(RackBase rackBase, BindingGroup targetGroup, Binding bindingToUpdate, Window presentingWindow=null)
        {
            LearnBindingDialog.Present(new LearnBindingContext()
            {
                TargetGroup = targetGroup,
                BindingLocations = new List<RackBase>() { rackBase },
                EditBinding = bindingToUpdate,
                PresentingWindow = new WeakReference<Window>(presentingWindow)
            });
        }


        public static void Present(LearnBindingContext context)
        {
            // A dialog that is already open is brought forward and handed the new context. If the
            // new context's first location is the rack already attached, AttachSources keeps the
            // existing hooks.
            if (_instance != null)
            {
                _instance.Open();
                _instance.Activate();
            }
            else
            {
                _instance = new LearnBindingDialog();
                _instance.Owner = MainWindow.Instance;
                _instance.Open();
                // Placement is applied after Open, using the value that OnWillClose saved on the
                // main window.
                _instance.Placement = MainWindow.Instance.LearnBindingDialogPlacement;
            }

            _instance.SetContext(context);
        }

        /// <summary>
        /// Goes through OnClose, so a Cancel that arrives while OnOK is writing the binding is
        /// ignored.
        /// </summary>
        public static void Cancel()
        {
            if (_instance != null)
                _instance.OnClose();
        }

        /// <summary>
        /// The one live dialog; OnDidClose resets it to null so the next Present builds a fresh
        /// one.
        /// </summary>
        static LearnBindingDialog _instance;
        LearnBindingContext _context;

        /// <summary>
        /// Created from the context's TargetObjectClass; it supplies the binding points listed in
        /// "Bind To" and the target class name written in OnOK.
        /// </summary>
        IBindable _targetObjectInstance;

        RackBase _attachedRackBase;
        /// <summary>
        /// Every hook whose callback points back at this dialog is recorded here so DetachSources
        /// can null them all.
        /// </summary>
        List<MidiControllerHook> _hookedMidiSources = new List<MidiControllerHook>();
        List<BindingValueChangeSource> _hookedEventSources = new List<BindingValueChangeSource>();

        public LearnBindingDialog()
		{
            Title = T("Learn Binding");
            Topmost = true;

            var rootLayout = new LinearLayout(Orientation.Vertical)
            {
                MinWidth = 480,
                MinHeight = 270,
                Padding = 10,
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(T("&Source Event:")),
                    (_list = new ListBox<ControllerEvent>() {
                        Width = -1,
                        Height = -1,
                        FormatItem = x => x == null ? Translation.T("(Waiting - move MIDI controller or on-screen setting)") : x.ToString(),
                        DoubleClick = () => OnOK(),
                    }),

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Height = -2,
                        Width = -1,
                        Gravity = Gravity.CenterV,
                        InitSubViews = new View[]
                        {
                            new Label(T("Learn &From:")) { Width = 120 },
                            (_portCombo = new ComboBox<IBindable>() {
                                Width = -1,
                                FormatItem = x => x == null ? Translation.T("(All)") : x.DisplayName,
                            }),
                        }
                    },

                    (_bindingPointFields = new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Height = -2,
                        Width = -1,
                        Gravity = Gravity.CenterV,
                        InitSubViews = new View[]
                        {
                            new Label(T("&Bind To:")) { Width = 120 },
                            (_bindingPoints = new ComboBox<BindingPoint>() {
                                Width = -1,
                                FormatItem = FormatBindingPoint,
                            }),
                        }
                    }),

                    (_rackFields = new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Height = -2,
                        Width = -1,
                        Gravity = Gravity.CenterV,
                        InitSubViews = new View[]
                        {
                            new Label(T("&Create Binding In:")) { Width = 120 },
                            (_rackCombo = new ComboBox<RackBase>() {
                                Width = -1,
                                FormatItem = (x) => x.DisplayName,
                                SelectionChanged = () => {
                                    // Choosing another rack rehooks the sources from that rack;
                                    // reselecting the attached rack does nothing because
                                    // AttachSources returns early.
                                    AttachSources(_rackCombo.SelectedItem);
                                },
                            }),
                        }
                    }),

                    new OKCancelButtons(Orientation.Horizontal),
                }
            };

            Content = rootLayout;
		}

        /// <summary>
        /// Each point is shown prefixed by the target's name, for example "Target - Point"; with no
        /// target instance every item reads "N/A".
        /// </summary>
        string FormatBindingPoint (BindingPoint bp)
        {
            if (_targetObjectInstance == null)
                return "N/A";

            return _targetObjectInstance.DisplayName + " - " + bp.DisplayName;
        }

        /// <summary>
        /// Lists points in the order the context gives their ids, keeping only ids the target
        /// instance reports, so unknown ids are skipped. Dictionary.Add throws if the instance
        /// reports the same Id twice. The first point is then selected.
        /// </summary>
        void UpdateBindingPointList()
        {
            _bindingPoints.Items.Clear();

            var includedPoints = new Dictionary<long, BindingPoint>();
            foreach (var bp in _targetObjectInstance.GetBindingPoints(false, true))
            {
                includedPoints.Add(bp.Id, bp);
            }

            foreach (var id in _context.BindingPoints.Points)
            {
                BindingPoint bp;
                if (includedPoints.TryGetValue(id, out bp))
                    _bindingPoints.Items.Add(bp);
            }
            _bindingPoints.SelectedIndex = 0;
        }

        void SetContext(LearnBindingContext ctx)
        {
            // The previous context's dynamic point set must stop calling UpdateBindingPointList
            // before the context is replaced.
            if (_context != null && _context.BindingPoints != null)
            {
                _context.BindingPoints.OnUpdate = null;
            }

            _context = ctx;
            if (_context != null && _context.TargetObjectClass != null)
                _targetObjectInstance = _context.TargetObjectClass.CreateInstance();

            _rackCombo.Items.Clear();
            _bindingPoints.Items.Clear();
            // A null context, or one without locations, leaves both combos empty and only unhooks
            // sources; OnDidClose relies on this path with SetContext(null).
            if (_context == null || _context.BindingLocations == null || _context.BindingLocations.Count == 0)
            {
                DetachSources();
                return;
            }

            if (_context.BindingPoints != null && _targetObjectInstance != null)
            {
                UpdateBindingPointList();
                _bindingPointFields.Gone = false;

                // For a dynamic point set, the list is rebuilt whenever it reports an update; the
                // next SetContext clears that callback.
                if (_context.BindingPoints.Dynamic)
                {
                    _context.BindingPoints.OnUpdate = () => UpdateBindingPointList();
                }
            }
            else
            {
                _bindingPointFields.Gone = true;
            }

            _rackCombo.Items.AddRange(ctx.BindingLocations);
            // The first location is attached before the combo selection is set. If setting
            // SelectedItem fires SelectionChanged, AttachSources sees the same rack and returns
            // early.
            AttachSources(_context.BindingLocations[0]);
            _rackCombo.SelectedItem = _attachedRackBase;
        }

        void AttachSources(RackBase rackBase)
        {
            if (_attachedRackBase == rackBase)
                return;

            DetachSources();
            _attachedRackBase = rackBase;

            var availPorts = new HashSet<IBindable>();

            // Only source objects with an index count of zero are considered, and the target's own
            // class is excluded.
            foreach (var bo in _attachedRackBase.GetBindableObjects(true)
                .Where(x => x.IsSource && x.GetIndexCount() == 0 && x != _context.TargetObjectClass))
            {
                var bindable = bo.CreateInstance();

                var midiSource = bindable as IBindableMidiSource;
                if (midiSource != null)
                {
                    // A MIDI source appears in the port combo only when it supplies a controller
                    // hook. Value-change sources are hooked but never listed as ports.
                    var hook = midiSource.GetMidiControllerHook();
                    if (hook != null)
                    {
                        _hookedMidiSources.Add(hook);
                        availPorts.Add(midiSource);
                        hook.OnControllerEvent = (mce) => OnControllerEvent(midiSource, mce);
                    }
                }

                var valueSource = bindable as IBindableValueChangeSource;
                if (valueSource != null)
                {
                    _hookedEventSources.Add(valueSource.ValueChangeSource);
                    valueSource.ValueChangeSource.LearnListener = (id) => OnValueEvent(valueSource, id);
                }
            }

            _portCombo.Items.Clear();
            // The leading null entry is shown as "(All)" and is selected, so events from every
            // source pass the filter until the user picks a port. Ports are sorted by display
            // name.
            _portCombo.Items.AddRange(Enumerable.Repeat<IBindable>(null, 1).Concat(availPorts.OrderBy(x => x.DisplayName)));
            _portCombo.SelectedItem = null;
        }

        /// <summary>
        /// Clears each callback instead of removing the hooks, then forgets them, so later events
        /// no longer reach this dialog.
        /// </summary>
        void DetachSources()
        {
            _hookedMidiSources.ForEach(x => x.OnControllerEvent = null);
            _hookedMidiSources.Clear();

            _hookedEventSources.ForEach(x => x.LearnListener = null);
            _hookedEventSources.Clear();
        }


        protected override void OnWillOpen()
        {
            // The null row renders as the waiting text and is dropped by the first pruning after
            // an event arrives.
            _list.Items.Add(null);
            _list.TakeFocus();
        }

        public override void OnClose()
        {
            // _creatingBinding is true only while OnOK writes the binding; a close request during
            // that write is ignored.
            if (_creatingBinding)
                return;

            base.OnClose();
        }

        protected override void OnOK()
        {
            SelectedEvent = _list.SelectedItem;
            if (SelectedEvent == null)
            {
                // With no selection, a single real event is used as is. A lone placeholder means
                // nothing was learned. Any other case, including an empty list, asks the user to
                // pick a row.
                if (_list.Items.Count == 1 && _list.Items[0] != null)
                {
                    // Only one, use that
                    SelectedEvent = _list.Items[0];
                }
                else if (_list.Items.Count == 1 && _list.Items[0] == null)
                {
                    MessageBox.Information(Translation.T("No MIDI events found"));
                    return;
                }
                else
                {
                    MessageBox.Information(Translation.T("Please select which controller to bind from the list of learned events"));
                    return;
                }
            }

            _creatingBinding = true;
            try
            {
                // Only when no binding is being edited is a new one created and inserted into the
                // target group of the currently attached rack.
                if (_context.EditBinding == null)
                {
                    // Add the binding
                    _context.EditBinding = new Binding();
                    _attachedRackBase.Bindings.InsertBinding(_context.TargetGroup, -1, _context.EditBinding);
                }

                var sourceObject = SelectedEvent.source;
                _context.EditBinding.SourceObject = sourceObject.Class.Name;
                // For MIDI events the id passed here is the MIDI channel stored in bindingPointId.
                _context.EditBinding.SourceBindingPoint = sourceObject.UniqueFromId(false, SelectedEvent.bindingPointId);
                _context.EditBinding.SourceMidiEventKind = SelectedEvent.kind;
                _context.EditBinding.SourceController = SelectedEvent.controller;

                // The target fields are written only when a binding point is selected; otherwise
                // they keep their previous values.
                if (_bindingPoints.SelectedIndex >= 0)
                {
                    _context.EditBinding.TargetObject = _targetObjectInstance.Class.Name;
                    _context.EditBinding.TargetBindingPoint = _bindingPoints.SelectedItem.UniqueName;
                }

            }
            finally
            {
                _creatingBinding = false;
            }
            // Called after the flag is reset, so this close is not suppressed.
            OnClose();
        }

        protected override void OnWillClose()
        {
            MainWindow.Instance.LearnBindingDialogPlacement = Placement;
            Window owner;
            // The presenting window is activated only if the weak reference still resolves to a
            // window.
            if (_context.PresentingWindow != null && _context.PresentingWindow.TryGetTarget(out owner) && owner != null)
                owner.Activate();
            base.OnWillClose();
        }

        protected override void OnDidClose()
        {
            base.OnDidClose();
            // Unhooks all sources and the dynamic point callback before the static instance is
            // dropped.
            SetContext(null); 
            _instance = null;
        }

        /// <summary>
        /// One row of the learned list. Two rows count as the same event when source,
        /// bindingPointId, kind, controller and midi all match.
        /// </summary>
        public class ControllerEvent
        {
            public uint timeStamp;
            public IBindable source;
            public long bindingPointId;
            public MidiControllerEventKind kind;
            public int controller;
            public bool midi;

            public ControllerEvent()
            {
            }

            public ControllerEvent (ControllerEvent other)
            {
                timeStamp = other.timeStamp;
                source = other.source;
                bindingPointId = other.bindingPointId;
                kind = other.kind;
                controller = other.controller;
                midi = other.midi;
            }

            /// <summary>
            /// On a match only the timestamp is refreshed, so moving the same control repeatedly
            /// updates one row instead of adding rows.
            /// </summary>
            public bool Replace (ControllerEvent other)
            {
                if (source != other.source)
                    return false;
                if (bindingPointId != other.bindingPointId)
                    return false;
                if (kind != other.kind)
                    return false;
                if (controller != other.controller)
                    return false;
                if (midi != other.midi)
                    return false;

                timeStamp = other.timeStamp;
                return true;
            }

            public override string ToString()
            {
                if (midi)
                {
                    var name = MidiControllerEvent.FormatControllerNumber(kind, controller);
                    // A "-" controller name is shown as no name; any other name is prefixed by a
                    // space.
                    if (name == "-")
                        name = "";
                    else
                        name = " " + name;

                    return string.Format(Translation.T("{0}{1} on {2} ch {3}"),
                        MidiControllerEvent.EventKindToDisplayString(kind),
                        name,
                        source.DisplayName, bindingPointId + 1);
                }
                else
                {
                    // Non-MIDI rows are named from the source's binding point whose Id matches
                    // bindingPointId.
                    var bp = source.GetBindingPoints(true, false).FirstOrDefault(x => x.Id == bindingPointId);
                    return string.Format("{0} {1}", source.DisplayName, bp.DisplayName);
                }
            }
        }

        public ControllerEvent SelectedEvent;


        void OnValueEvent(IBindable source, long bindingPointID)
        {
            // Does the event source match
            if (_portCombo.SelectedItem != null && _portCombo.SelectedItem != source)
                return;

            // Add it
            var ce = new ControllerEvent()
            {
                timeStamp = Cantabile.Core.CoreEngine.SystemTimeMS(),
                source = source,
                bindingPointId = bindingPointID,
                kind = MidiControllerEventKind.None,
                controller = 0,
                midi = false,
            };
            AddEvent(ce);

            // Removes the placeholder and any row more than 2000 ms older than this event. For an
            // event at 10500, a row stamped 8400 (difference 2100) goes and one stamped 8600
            // stays. A row stamped later than this event wraps in the unsigned subtraction and is
            // removed too.
            _list.Items.RemoveAll(x => x == null || ce.timeStamp - x.timeStamp > 2000);
        }

        void OnControllerEvent(IBindableMidiSource source, Cantabile.Core.MidiControllerEvent mce)
        {
            // Does the event source match
            if (_portCombo.SelectedItem != null && _portCombo.SelectedItem != source)
                return;

            // Add it
            var ce = new ControllerEvent()
            {
                timeStamp = mce.TimeStampMS,
                source = source,
                bindingPointId = mce.Channel,
                kind = mce.Kind,
                controller = mce.Controller,
                midi = true,
            };

            // Add top level..
            ControllerEvent tce = null;
            // Some kinds also add a broader row: NoteOn and ProgramChange add a copy with
            // controller -1, and ProgramChange first stores the program value as the controller.
            // Batch packs three 7-bit fields of Value into one byte each. For example, fields 1, 2
            // and 3 give 0x010203, and the broader copy uses 0x808080.
            switch (mce.Kind)
            {
                case MidiControllerEventKind.NoteOn:
                    tce = new ControllerEvent(ce)
                    {
                        controller = -1,
                    };
                    break;

                case MidiControllerEventKind.ProgramChange:
                    ce.controller = mce.Value;
                    tce = new ControllerEvent(ce)
                    {
                        controller = -1,
                    };
                    break;

                case MidiControllerEventKind.Batch:
                    // Sort of a virtual controller number
                    ce.controller = ((mce.Value >> 14) & 0x7F) << 16 | ((mce.Value >> 7) & 0x7F) << 8 | (mce.Value & 0x7F);
                    tce = new ControllerEvent(ce)
                    {
                        controller = 0x808080,
                    };
                    break;
            }
            // The broader row is added before the specific one, so a new pair appears broad row
            // first.
            if (tce != null)
                AddEvent(tce);

            AddEvent(ce);
            _list.Items.RemoveAll(x => x == null || ce.timeStamp - x.timeStamp > 2000);
        }

        void AddEvent(ControllerEvent ce)
        {
            // Any stops at the first row that accepts the event, so at most one row is refreshed;
            // otherwise the event is appended.
            if (_list.Items.Any(x => x != null && x.Replace(ce)))
                return;

            _list.Items.Add(ce);
        }


        ListBox<ControllerEvent> _list;
        ComboBox<RackBase> _rackCombo;
        LinearLayout _rackFields;
        bool _creatingBinding;
        ComboBox<IBindable> _portCombo;
        ComboBox<BindingPoint> _bindingPoints;
        LinearLayout _bindingPointFields;
    }
}
