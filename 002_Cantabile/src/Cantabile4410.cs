using System.Linq;

public sealed class LearnBindingDialog : Topten.GuiKit.Dialog {
    private static LearnBindingDialog instance;
    private SessionState state;
    private RackDocument currentSource;
    private System.Collections.Generic.List<System.Action> subscriptions;
    private Topten.GuiKit.LinearLayout sourceRow;
    private Topten.GuiKit.LinearLayout propertyRow;
    private bool isApplying;
    public LearnBindingDialog.BindingEntry SelectedEntry;
    private Topten.GuiKit.ListBox<LearnBindingDialog.BindingEntry> entryList;
    private Topten.GuiKit.ComboBox<RackDocument> sourceCombo;
    private Topten.GuiKit.ComboBox<IAliasable> objectCombo;
    private Topten.GuiKit.ComboBox<LearnBindingDialog.PropertyChoice> propertyCombo;

    public LearnBindingDialog() {
        subscriptions = new System.Collections.Generic.List<System.Action>();
        base.Title = Localizer.Translate(StringDecoder.GetString(1410059728), null);
        base.Topmost = true;

        var layout = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Vertical) {
            MinWidth = new System.Nullable<double>(480),
            MinHeight = new System.Nullable<double>(270),
            Padding = new Topten.GuiKit.EdgeInsets(10d),
            Spacing = 5d
        };

        var label1 = new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410008468), null));

        var bindingsList = new Topten.GuiKit.ListBox<LearnBindingDialog.BindingEntry>() {
            Width = -1d,
            Height = -1d,
            FormatItem = LearnBindingDialog.Formatters.Instance.FormatEntry,
            DoubleClick = () => OnOK()
        };
        entryList = bindingsList;

        var layout1 = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal) {
            Spacing = 5d,
            Height = -2d,
            Width = -1d,
            Gravity = Topten.GuiKit.Gravity.CenterVertical
        };
        Topten.GuiKit.View[] array = new Topten.GuiKit.View[2] {
            new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410008495), null)) {
                Width = 120d
            },
            null
        };
        var combo1 = new Topten.GuiKit.ComboBox<IAliasable>() {
            Width = -1d
        };
        combo1.FormatItem = new System.Func<IAliasable, string>((IAliasable a) => {
            if (a != null) {
                return a.Description();
            }
            return Localizer.Translate(StringDecoder.GetString(1410008456), null);
        });
        var combo2 = combo1;
        objectCombo = combo1;
        array[1] = combo2;
        layout1.InitSubViews = array;

        var layout2 = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal) {
            Spacing = 5d,
            Height = -2d,
            Width = -1d,
            Gravity = Topten.GuiKit.Gravity.CenterVertical
        };
        Topten.GuiKit.View[] array1 = new Topten.GuiKit.View[2] {
            new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410008508), null)) {
                Width = 120d
            },
            null
        };
        var combo3 = (propertyCombo = new Topten.GuiKit.ComboBox<LearnBindingDialog.PropertyChoice>() {
            Width = -1d,
            FormatItem = FormatProperty
        });
        array1[1] = combo3;
        layout2.InitSubViews = array1;
        propertyRow = layout2;

        var label2 = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal) {
            Spacing = 5d,
            Height = -2d,
            Width = -1d,
            Gravity = Topten.GuiKit.Gravity.CenterVertical
        };
        Topten.GuiKit.View[] array2 = new Topten.GuiKit.View[2] {
            new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410008524), null)) {
                Width = 120d
            },
            null
        };
        var combo4 = new Topten.GuiKit.ComboBox<RackDocument>() {
            Width = -1d,
            FormatItem = LearnBindingDialog.Formatters.formatSourceCache ?? (LearnBindingDialog.Formatters.formatSourceCache = new System.Func<RackDocument, string>(LearnBindingDialog.Formatters.Instance.FormatSource)),
            SelectionChanged = () => SelectSource(sourceCombo.SelectedItem)
        };
        sourceCombo = combo4;
        array2[1] = combo4;
        label2.InitSubViews = array2;
        sourceRow = label2;

        layout.InitSubViews = new Topten.GuiKit.View[6] {
            label1,
            bindingsList,
            layout1,
            layout2,
            label2,
            new Topten.GuiKit.OKCancelButtons(Topten.GuiKit.Orientation.Horizontal)
        };
        base.Content = layout;
    }

    public static void Show(RackDocument a, ConfigurableNode b, BindingSlot o) {
        var a1 = new SessionState() {
            Model = b,
            Sources = new System.Collections.Generic.List<RackDocument>() { a },
            PatchStore = o
        };
        Show(a1);
    }

    public static void Show(SessionState a) {
        // Only one dialog exists at a time. A second Show reuses it and replaces its state.
        if (instance != null) {
            instance.Open();
            instance.Activate();
        } else {
            instance = new LearnBindingDialog();
            instance.Owner = MainWindow2.Instance;
            instance.Open();
            // The saved placement is applied after Open. OnWillClose writes it back.
            instance.Placement = MainWindow2.Instance.LearnBindingDialogPlacement;
        }
        instance.SetState(a);
    }

    public static void CloseIfOpen() {
        if (instance != null) {
            instance.OnClose();
        }
    }

    private void LoadProperties() {
        propertyCombo.Items.Clear();
        var items = new System.Collections.Generic.Dictionary<string, ResourceEntry>();
        foreach (var value in state.ProjectContext.GetChildren()) {
            // Dictionary.Add throws if two children share a name.
            items.Add(value.name, value);
        }
        foreach (var key in state.RoutingTable.Values) {
            // Splits each routing key into a base key and a JSON brace suffix. Only keys whose
            // base matches a child name appear in the list.
            var valueTuple = KeyedValues.SplitBraceSuffix(key);
            var item = valueTuple.Item1;
            var item2 = valueTuple.Item2;
            var choice = new LearnBindingDialog.PropertyChoice();
            if (items.TryGetValue(item, out choice.property)) {
                choice.key = item;
                choice.displayName = choice.property.path;
                choice.valueJson = item2;
                if (item2 != null) {
                    var parsed = state.ProjectContext.ResolveHandler(item);
                    // The suffix is parsed into the resolved handler so a name format on it can
                    // replace the placeholder in the property path.
                    Topten.JsonKit.Json.ParseInto(choice.valueJson, parsed);
                    if (parsed is INameHolder nameHolder) {
                        choice.displayName = nameHolder.GetName().Replace(StringDecoder.GetString(1410071829), choice.displayName);
                    }
                }
                propertyCombo.Items.Add(choice);
            }
        }
        propertyCombo.SelectedIndex = 0;
    }

    private void SetState(SessionState a) {
        if (state != null && state.RoutingTable != null) {
            // Detaches the change callback from the previous routing table so it no longer reloads
            // this dialog's property list.
            state.RoutingTable.Changed = null;
        }
        state = a;
        sourceCombo.Items.Clear();
        propertyCombo.Items.Clear();
        // With no sources, the old subscriptions are dropped and both combos stay empty.
        if (state == null || state.Sources == null || state.Sources.Count == 0) {
            Unsubscribe();
            return;
        }
        if (state.RoutingTable != null && state.ProjectContext != null) {
            LoadProperties();
            propertyRow.Gone = false;
            // Automatic reloading is wired up only for a routing table that reports itself
            // modified.
            if (state.RoutingTable.IsModified) {
                state.RoutingTable.Changed = LoadProperties;
            }
        } else {
            propertyRow.Gone = true;
        }
        Topten.GuiKit.IListExtensions.AddRange<RackDocument>(sourceCombo.Items, state.Sources);
        SelectSource(state.Sources[0]);
        // SelectSource has already set currentSource, and it returns early for the same document,
        // so this assignment does not rebuild the subscriptions.
        sourceCombo.SelectedItem = currentSource;
    }

    private void OnBindingEvent(IBindingSource a) {
        var item = new LearnBindingDialog.BindingEntry(a);
        AddEntry(item);
    }

    private void SelectSource(RackDocument a) {
        // Reselecting the same source keeps the existing subscriptions and the object list as they
        // are.
        if (currentSource == a) {
            return;
        }
        // The old source's subscriptions are released before the new ones are added. Each
        // Subscribe returns the action that undoes it.
        Unsubscribe();
        currentSource = a;
        var hashSet = new System.Collections.Generic.HashSet<IAliasable>();
        IBindableObjectProvider provider = currentSource;
        if (provider != null) {
            foreach (var a2 in provider.BindableObjects()) {
                System.Action a3 = a2.Subscribe(OnBindingEvent);
                subscriptions.Add(a3);
            }
        }
        objectCombo.Items.Clear();
        // The object list always starts with a null entry, which shows the "none" text. The set it
        // sorts is never filled here, so only the null entry is added.
        Topten.GuiKit.IListExtensions.AddRange<IAliasable>(objectCombo.Items, System.Linq.Enumerable.Concat<IAliasable>(System.Linq.Enumerable.Repeat<IAliasable>(null, 1), (from item in hashSet
                                                                                                                                                                             orderby LearnBindingDialog.Formatters.Instance.FormatMemberName(item)
                                                                                                                                                                             select item))
                                                                                                                                                                             );
        objectCombo.SelectedItem = null;
    }

    private void Unsubscribe() {
        subscriptions.ForEach(delegate (System.Action a) {
            a();
        });
        subscriptions.Clear();
    }

    protected override void OnWillOpen() {
        // Adds a null placeholder so the list shows the formatter's null text until the first
        // event arrives. OnOK relies on this to tell "nothing received" apart from "nothing
        // selected".
        entryList.Items.Add(null);
        entryList.TakeFocus(false);
    }

    public override void OnClose() {
        if (!isApplying) {
            base.OnClose();
        }
    }

    protected override void OnOK() {
        SelectedEntry = entryList.SelectedItem;
        if (SelectedEntry == null) {
            // With exactly one real entry, OK uses it without a selection. A lone null means no
            // event has arrived yet, which gets its own message.
            if (entryList.Items.Count == 1 && entryList.Items[0] != null) {
                SelectedEntry = entryList.Items[0];
            } else {
                if (entryList.Items.Count == 1 && entryList.Items[0] == null) {
                    Topten.GuiKit.MessageBox.Information(Localizer.Translate(StringDecoder.GetString(1410008554), null));
                    return;
                }
                Topten.GuiKit.MessageBox.Information(Localizer.Translate(StringDecoder.GetString(1410008572), null));
                return;
            }
        }
        // OnClose is ignored while this flag is set, so a close request raised while the binding
        // is applied cannot tear the dialog down. The finally clears it before the dialog closes
        // itself.
        isApplying = true;
        try {
            // Without an existing slot, a new one is made and inserted at index -1 in the current
            // source's binding manager before the entry is applied to it.
            if (state.PatchStore == null) {
                state.PatchStore = new BindingSlot();
                currentSource.GetBindingManager().InsertClip(state.Model, -1, state.PatchStore);
            }
            SelectedEntry.ApplyTo(state.PatchStore);
            // The target is set only when a property is chosen. LoadProperties selects index 0, so
            // with any properties loaded a target is always written.
            if (propertyCombo.SelectedIndex >= 0) {
                state.PatchStore.SetTargetBindableId(state.ProjectContext.Title());
                state.PatchStore.SetTargetBindingPointId(propertyCombo.SelectedItem.key);
                // The target data comes from the brace suffix that LoadProperties split off the
                // routing key, and it may be null.
                state.PatchStore.TargetBindingPointData = BindingSlot.ParseDictionary(propertyCombo.SelectedItem.valueJson);
            }
            RackStatusDialog.Show(state.PatchStore, ActivationMode.Default);
        } finally {
            isApplying = false;
        }
        OnClose();
    }

    protected override void OnWillClose() {
        MainWindow2.Instance.LearnBindingDialogPlacement = base.Placement;
        // When closing, the weakly referenced window is brought to the front again, but only if it
        // is still alive, open and not hidden.
        if (state.WindowRef != null && state.WindowRef.TryGetTarget(out var window) && window != null && window.IsOpen && !window.Hidden) {
            window.Activate();
        }
        base.OnWillClose();
    }

    protected override void OnDidClose() {
        base.OnDidClose();
        // Clearing state unsubscribes from all sources and detaches the routing-table callback
        // before the singleton is released.
        SetState(null);
        instance = null;
    }

    private string FormatProperty(LearnBindingDialog.PropertyChoice a) {
        if (state.ProjectContext == null) {
            return StringDecoder.GetString(1410034335);
        }
        return state.ProjectContext.Description() + StringDecoder.GetString(1410044274) + a.displayName;
    }

    private void AddEntry(LearnBindingDialog.BindingEntry a) {
        var matcher = new LearnBindingDialog.EntryMatcher() {
            entry = a
        };
        // An entry equal on source id, source JSON, property name and value JSON is not added
        // twice. Matches refreshes its tick count instead.
        if (!entryList.Items.Any(matcher.MatchesEntry)) {
            entryList.Items.Add(matcher.entry);
        }
        // Runs after every event, so the list only holds entries close in time to the latest one.
        // The null placeholder added on open is dropped at the first event.
        entryList.Items.RemoveAll(matcher.IsStale);
    }

    public sealed class BindingEntry {
        public uint createdTicks;

        public string sourceId;

        public string sourceJson;

        public string propertyName;

        public string valueJson;

        public string displayText;

        public BindingEntry(IBindingSource a) {
            createdTicks = Clock.GetTickCount();
            sourceId = a.GetTarget().Title();
            sourceJson = Topten.JsonKit.Json.Format(a.GetTarget(), Topten.JsonKit.JsonOptions.None);
            propertyName = a.GetName();
            valueJson = Topten.JsonKit.Json.Format(a, Topten.JsonKit.JsonOptions.None);
            // First throws unless the target has a Property child named after the source.
            string text = a.GetTarget().GetChildren().First(delegate (ResourceEntry entry)
            {
                if ((entry.data & ItemKind.Property) == ItemKind.Property) {
                    return entry.name == propertyName;
                }
                return false;
            })
            .path;
            if (a is INameHolder nameHolder) {
                text = nameHolder.GetName().Replace(StringDecoder.GetString(1410071829), text);
            }
            displayText = a.GetTarget().Description() + StringDecoder.GetString(1410044274) + text;
        }

        public bool Matches(LearnBindingDialog.BindingEntry a) {
            if (sourceId != a.sourceId) {
                return false;
            }
            if (sourceJson != a.sourceJson) {
                return false;
            }
            if (propertyName != a.propertyName) {
                return false;
            }
            if (valueJson != a.valueJson) {
                return false;
            }
            // A match also takes the newer entry's tick count, so an event that keeps repeating
            // stays in the list and is not aged out by IsStale.
            createdTicks = a.createdTicks;
            return true;
        }

        public void ApplyTo(BindingSlot a) {
            a.LoadSource(sourceId, sourceJson, propertyName, valueJson);
        }

        public override string ToString() {
            return displayText;
        }
    }

    private sealed class EntryMatcher {
        public LearnBindingDialog.BindingEntry entry;

        internal bool MatchesEntry(LearnBindingDialog.BindingEntry a) {
            return a != null && a.Matches(entry);
        }

        internal bool IsStale(LearnBindingDialog.BindingEntry a) {
            // Keeps null (the placeholder row) out and drops entries more than 2000 ticks older
            // than the newest one. The subtraction is unsigned, so a wrap of the tick counter
            // still gives the right gap: 5 minus 4294967290 is 11.
            return a == null || entry.createdTicks - a.createdTicks > 2000u;
        }
    }

    private sealed class PropertyChoice {
        public ResourceEntry property;

        public string key;

        public string valueJson;

        public string displayName;
    }

    [System.Serializable]
    private sealed class Formatters {
        public static readonly LearnBindingDialog.Formatters Instance = new LearnBindingDialog.Formatters();

        public static System.Func<LearnBindingDialog.BindingEntry, string> formatEntryCache;

        public static System.Func<IAliasable, string> formatMemberCache;

        public static System.Func<RackDocument, string> formatSourceCache;

        public static System.Func<IAliasable, string> memberSortKeyCache;

        public static System.Action<System.Action> invokeAction;

        public string FormatEntry(LearnBindingDialog.BindingEntry a) {
            if (a != null) {
                return a.ToString();
            }
            return Localizer.Translate(StringDecoder.GetString(1410008396), null);
        }

        public string FormatMember(IAliasable a) {
            if (a != null) {
                return a.Description();
            }
            return Localizer.Translate(StringDecoder.GetString(1410008456), null);
        }

        public string FormatSource(RackDocument a) {
            return a.GetDisplayName();
        }

        public string FormatMemberName(IAliasable a) {
            return a.Description();
        }
    }
}

internal static class TimeConverter {
    public static System.DateTime FromUnixMilliseconds(long a) {
        // The epoch is built with Kind Unspecified, so no time-zone conversion is applied. 0 gives
        // 1970-01-01 00:00.
        return new System.DateTime(1970, 1, 1).AddMilliseconds(a);
    }

    public static long ToUnixMilliseconds(System.DateTime a) {
        // Truncates toward zero, so 1.9 ms becomes 1.
        return (long)(a - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
    }
}

internal sealed class BindingNode : NativeHandleObject {
    private IHandleHolder owner;

    private int threshold = 50;

    private int retries = 4;

    /// <summary>
    /// The defaults of 50 and 4 are stored here only. They reach native code only when the setters
    /// are called.
    /// </summary>
    public BindingNode(IHandleHolder a, RegisteredListItem b) : base(NativeInterop.Interop_Construct(NativeFunction.CreateBindingNode, 0)) {
        owner = a;
        InvokeNative(0, a.GetHandle());
        InvokeNative(1, b.GetHandle3());
    }

    public int GetThreshold() {
        return threshold;
    }

    public void SetThreshold(int a) {
        // The cached value is updated before the native call, so the getter returns the new value
        // even if that call fails.
        InvokeNative(2, threshold = a);
    }

    public int GetRetries() {
        return retries;
    }

    public void SetRetries(int a) {
        InvokeNative(3, retries = a);
    }

    public NativeCollection CreateHandle(bool a) {
        nint b = InvokeNative(4, a);
        // A zero handle from native code means failure and is never wrapped.
        if (b == System.IntPtr.Zero) {
            throw new System.InvalidOperationException(StringDecoder.GetString(1410027809));
        }
        return new NativeCollection(b);
    }
}
