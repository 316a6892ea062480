/*
 * Runs a singleton "learn" dialog that records incoming binding events from a chosen source
 * document and writes the one the user picks into a binding slot. Show creates or reuses the
 * single instance and hands it a SessionState. SetState fills the source and property combos and
 * subscribes to events through SelectSource. Each event becomes a BindingEntry that AddEntry
 * merges into the list. OnOK applies the chosen entry and optional target property to the slot.
 * OnDidClose clears the state and the singleton so the next Show builds a fresh dialog.
 */
using System.Linq;

public sealed class LearnBindingDialog : Topten.GuiKit.Dialog {
    /// <summary>
    /// The only live dialog; Show reuses it while it is set, and OnDidClose sets it back to null.
    /// </summary>
    private static LearnBindingDialog instance;
    private SessionState state;
    private RackDocument currentSource;
    /// <summary>
    /// Unsubscribe callbacks returned by each bindable's Subscribe; Unsubscribe calls them all and
    /// empties the list.
    /// </summary>
    private System.Collections.Generic.List<System.Action> subscriptions;
    private Topten.GuiKit.LinearLayout sourceRow;
    private Topten.GuiKit.LinearLayout propertyRow;
    /// <summary>
    /// Set only while OnOK writes to the slot, so OnClose calls made during that work are ignored
    /// instead of closing the dialog mid-apply.
    /// </summary>
    private bool isApplying;
    /// <summary>
    /// Holds the entry that OnOK applied, or null if OnOK returned early with a message.
    /// </summary>
    public LearnBindingDialog.BindingEntry SelectedEntry;
    private Topten.GuiKit.ListBox<LearnBindingDialog.BindingEntry> entryList;
    private Topten.GuiKit.ComboBox<RackDocument> sourceCombo;
    private Topten.GuiKit.ComboBox<IAliasable> objectCombo;
    private Topten.GuiKit.ComboBox<LearnBindingDialog.PropertyChoice> propertyCombo;

    public LearnBindingDialog() {
        subscriptions = new System.Collections.Generic.List<System.Action>();
        base.Title = Localizer.Translate(StringDecoder.GetString(1410059728), null);
        base.Topmost = true;

        // Vertical stack of prompt label, entry list, object row, property row, source row and
        // OK/Cancel buttons; the property and source rows are kept in fields so SetState can hide
        // the property row.
        var layout = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Vertical) {
            MinWidth = new System.Nullable<double>(480),
            MinHeight = new System.Nullable<double>(270),
            Padding = new Topten.GuiKit.EdgeInsets(10d),
            Spacing = 5d
        };

        var label1 = new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410008468), null));

        var bindingsList = new Topten.GuiKit.ListBox<LearnBindingDialog.BindingEntry>() {
            Width = Topten.GuiKit.AutoSize.FillParent,
            Height = Topten.GuiKit.AutoSize.FillParent,
            FormatItem = LearnBindingDialog.Formatters.Instance.FormatEntry,
            DoubleClick = () => OnOK()
        };
        entryList = bindingsList;

        var objectLayout = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal) {
            Spacing = 5d,
            Height = Topten.GuiKit.AutoSize.WrapContent,
            Width = Topten.GuiKit.AutoSize.FillParent,
            Gravity = Topten.GuiKit.Gravity.CenterVertical
        };
        Topten.GuiKit.View[] objectRowViews = new Topten.GuiKit.View[2] {
            new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410008495), null)) {
                Width = 120d
            },
            null
        };
        var objectComboBox = new Topten.GuiKit.ComboBox<IAliasable>() {
            Width = Topten.GuiKit.AutoSize.FillParent
        };
        // The null item that SelectSource puts first in the object list is shown with a translated
        // fallback text instead of a description.
        objectComboBox.FormatItem = new System.Func<IAliasable, string>((IAliasable a) => {
            if (a != null) {
                return a.Description();
            }
            return Localizer.Translate(StringDecoder.GetString(1410008456), null);
        });
        objectCombo = objectComboBox;
        objectRowViews[1] = objectComboBox;
        objectLayout.InitSubViews = objectRowViews;

        var propertyLayout = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal) {
            Spacing = 5d,
            Height = Topten.GuiKit.AutoSize.WrapContent,
            Width = Topten.GuiKit.AutoSize.FillParent,
            Gravity = Topten.GuiKit.Gravity.CenterVertical
        };
        Topten.GuiKit.View[] propertyRowViews = new Topten.GuiKit.View[2] {
            new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410008508), null)) {
                Width = 120d
            },
            null
        };
        var propertyComboBox = (propertyCombo = new Topten.GuiKit.ComboBox<LearnBindingDialog.PropertyChoice>() {
            Width = Topten.GuiKit.AutoSize.FillParent,
            FormatItem = FormatProperty
        });
        propertyRowViews[1] = propertyComboBox;
        propertyLayout.InitSubViews = propertyRowViews;
        propertyRow = propertyLayout;

        var sourceLayout = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal) {
            Spacing = 5d,
            Height = Topten.GuiKit.AutoSize.WrapContent,
            Width = Topten.GuiKit.AutoSize.FillParent,
            Gravity = Topten.GuiKit.Gravity.CenterVertical
        };
        Topten.GuiKit.View[] sourceRowViews = new Topten.GuiKit.View[2] {
            new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410008524), null)) {
                Width = 120d
            },
            null
        };
        var sourceComboBox = new Topten.GuiKit.ComboBox<RackDocument>() {
            Width = Topten.GuiKit.AutoSize.FillParent,
            FormatItem = LearnBindingDialog.Formatters.formatSourceCache ?? (LearnBindingDialog.Formatters.formatSourceCache = new System.Func<RackDocument, string>(LearnBindingDialog.Formatters.Instance.FormatSource)),
            SelectionChanged = () => SelectSource(sourceCombo.SelectedItem)
        };
        sourceCombo = sourceComboBox;
        sourceRowViews[1] = sourceComboBox;
        sourceLayout.InitSubViews = sourceRowViews;
        sourceRow = sourceLayout;

        layout.InitSubViews = new Topten.GuiKit.View[6] {
            label1,
            bindingsList,
            objectLayout,
            propertyLayout,
            sourceLayout,
            new Topten.GuiKit.OKCancelButtons(Topten.GuiKit.Orientation.Horizontal)
        };
        base.Content = layout;
    }

    /// <summary>
    /// Convenience overload that wraps a single source document, model and slot in a new
    /// SessionState; a null slot makes OnOK create and insert one.
    /// </summary>
    public static void Show(RackDocument source, ConfigurableNode model, BindingSlot patchStore) {
        var sessionState = new SessionState() {
            Model = model,
            Sources = new System.Collections.Generic.List<RackDocument>() { source },
            PatchStore = patchStore
        };
        Show(sessionState);
    }

    /// <summary>
    /// A second call while the dialog is open reopens and activates the existing window and
    /// replaces its state, so any subscriptions to the previous source are released by
    /// SelectSource.
    /// </summary>
    public static void Show(SessionState newState) {
        if (instance != null) {
            instance.Open();
            instance.Activate();
        } else {
            instance = new LearnBindingDialog();
            instance.Owner = MainWindow2.Instance;
            instance.Open();
            // Placement is restored after Open from the value OnWillClose saved on the main
            // window.
            instance.Placement = MainWindow2.Instance.LearnBindingDialogPlacement;
        }
        instance.SetState(newState);
    }

    /// <summary>
    /// Goes through OnClose, so a request made while OnOK is applying has no effect.
    /// </summary>
    public static void CloseIfOpen() {
        if (instance != null) {
            instance.OnClose();
        }
    }

    /// <summary>
    /// Builds the property choices from the routing table values that name an existing child of the
    /// project context. Each value is split into a base key and an optional brace suffix, for
    /// example a base key plus a JSON suffix. The suffix is parsed into the handler resolved for
    /// that key, and if that handler has a name, its placeholder is replaced by the property path
    /// to form the display name. Values whose base key has no child are skipped.
    /// </summary>
    private void LoadProperties() {
        propertyCombo.Items.Clear();
        var items = new System.Collections.Generic.Dictionary<string, ResourceEntry>();
        foreach (var value in state.ProjectContext.GetChildren()) {
            // Dictionary.Add throws if two children share a name.
            items.Add(value.name, value);
        }
        foreach (var key in state.RoutingTable.Values) {
            var valueTuple = KeyedValues.SplitBraceSuffix(key);
            var baseKey = valueTuple.Item1;
            var jsonSuffix = valueTuple.Item2;
            var choice = new LearnBindingDialog.PropertyChoice();
            if (items.TryGetValue(baseKey, out choice.property)) {
                choice.key = baseKey;
                choice.displayName = choice.property.path;
                choice.valueJson = jsonSuffix;
                if (jsonSuffix != null) {
                    var parsed = state.ProjectContext.ResolveHandler(baseKey);
                    Topten.JsonKit.Json.ParseInto(choice.valueJson, parsed);
                    if (parsed is INameHolder nameHolder) {
                        choice.displayName = nameHolder.GetName().Replace(StringDecoder.GetString(1410071829), choice.displayName);
                    }
                }
                propertyCombo.Items.Add(choice);
            }
        }
        // The first choice is preselected, so OnOK applies a target property unless the user
        // clears the selection.
        propertyCombo.SelectedIndex = 0;
    }

    /// <summary>
    /// Swaps in a new session. The Changed handler is detached from the old routing table first so
    /// it cannot reload this dialog's combos after the state changes. A null state or one with no
    /// sources only drops event subscriptions and leaves the combos empty.
    /// </summary>
    private void SetState(SessionState newState) {
        if (state != null && state.RoutingTable != null) {
            state.RoutingTable.Changed = null;
        }
        state = newState;
        sourceCombo.Items.Clear();
        propertyCombo.Items.Clear();
        if (state == null || state.Sources == null || state.Sources.Count == 0) {
            Unsubscribe();
            return;
        }
        if (state.RoutingTable != null && state.ProjectContext != null) {
            LoadProperties();
            propertyRow.Gone = false;
            // The routing table's Changed hook reloads the property choices only when the table
            // reports IsModified at the time the state is set.
            if (state.RoutingTable.IsModified) {
                state.RoutingTable.Changed = LoadProperties;
            }
        } else {
            propertyRow.Gone = true;
        }
        Topten.GuiKit.IListExtensions.AddRange<RackDocument>(sourceCombo.Items, state.Sources);
        // The first source is selected directly, then shown in the combo; the combo's
        // SelectionChanged calls SelectSource again, which returns at once because the source is
        // already current.
        SelectSource(state.Sources[0]);
        sourceCombo.SelectedItem = currentSource;
    }

    /// <summary>
    /// Called by each subscribed bindable when an event arrives; the event is snapshotted into a
    /// BindingEntry right away.
    /// </summary>
    private void OnBindingEvent(IBindingSource source) {
        var item = new LearnBindingDialog.BindingEntry(source);
        AddEntry(item);
    }

    /// <summary>
    /// Drops subscriptions to the previous source, then subscribes OnBindingEvent on every bindable
    /// object the new source provides, keeping each unsubscribe callback. The object combo is
    /// rebuilt with a leading null item followed by the set's members sorted by their description,
    /// and the null item is selected.
    /// </summary>
    private void SelectSource(RackDocument source) {
        if (currentSource == source) {
            return;
        }
        Unsubscribe();
        currentSource = source;
        var hashSet = new System.Collections.Generic.HashSet<IAliasable>();
        IBindableObjectProvider provider = currentSource;
        if (provider != null) {
            foreach (var bindable in provider.BindableObjects()) {
                System.Action unsubscribe = bindable.Subscribe(OnBindingEvent);
                subscriptions.Add(unsubscribe);
            }
        }
        objectCombo.Items.Clear();
        // Repeat(null, 1) puts the null placeholder first so it always sorts ahead of the named
        // objects.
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

    /// <summary>
    /// A null placeholder entry is added each time the dialog opens; OnOK treats a list holding
    /// only that placeholder as "nothing learned yet", and AddEntry removes it once a real entry
    /// arrives.
    /// </summary>
    protected override void OnWillOpen() {
        entryList.Items.Add(null);
        entryList.TakeFocus(false);
    }

    public override void OnClose() {
        if (!isApplying) {
            base.OnClose();
        }
    }

    /// <summary>
    /// Picks the entry to apply: the selected one, or else the only entry when exactly one real
    /// entry exists. A list holding only the null placeholder and a list with several unselected
    /// entries each get their own message, and the dialog stays open.
    /// </summary>
    protected override void OnOK() {
        SelectedEntry = entryList.SelectedItem;
        if (SelectedEntry == null) {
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
        isApplying = true;
        try {
            if (state.PatchStore == null) {
                state.PatchStore = new BindingSlot();
                // With no slot given, a new BindingSlot is created and inserted for the model
                // through the current source's binding manager, passing -1 as the index, and kept
                // in the state so later applies reuse it.
                currentSource.GetBindingManager().InsertClip(state.Model, -1, state.PatchStore);
            }
            SelectedEntry.ApplyTo(state.PatchStore);
            // The target property is written only when a property choice is selected; the slot
            // keeps its source data either way.
            if (propertyCombo.SelectedIndex >= 0) {
                state.PatchStore.SetTargetBindableId(state.ProjectContext.Title());
                state.PatchStore.SetTargetBindingPointId(propertyCombo.SelectedItem.key);
                state.PatchStore.TargetBindingPointData = BindingSlot.ParseDictionary(propertyCombo.SelectedItem.valueJson);
            }
            RackStatusDialog.Show(state.PatchStore, ActivationMode.Default);
        } finally {
            isApplying = false;
        }
        // Runs after the finally block so isApplying is already false and the close goes through.
        OnClose();
    }

    /// <summary>
    /// Saves the placement for the next Show, then re-activates the window held by the weak
    /// reference if it still exists, is open and is not hidden.
    /// </summary>
    protected override void OnWillClose() {
        MainWindow2.Instance.LearnBindingDialogPlacement = base.Placement;
        if (state.WindowRef != null && state.WindowRef.TryGetTarget(out var window) && window != null && window.IsOpen && !window.Hidden) {
            window.Activate();
        }
        base.OnWillClose();
    }

    /// <summary>
    /// SetState(null) detaches the routing table handler and drops all event subscriptions before
    /// the singleton is cleared.
    /// </summary>
    protected override void OnDidClose() {
        base.OnDidClose();
        SetState(null);
        instance = null;
    }

    /// <summary>
    /// Display text is the project context's description, a separator and the choice's display
    /// name; a fixed string is used when there is no project context.
    /// </summary>
    private string FormatProperty(LearnBindingDialog.PropertyChoice choice) {
        if (state.ProjectContext == null) {
            return StringDecoder.GetString(1410034335);
        }
        return state.ProjectContext.Description() + StringDecoder.GetString(1410044274) + choice.displayName;
    }

    /// <summary>
    /// Adds the new entry unless an equal one is already listed; in that case Matches refreshes the
    /// listed entry's tick count to the new event's. Then every entry more than 2000 ticks older
    /// than the new event is removed, along with the null placeholder. Example: a new event at tick
    /// 10000 keeps an entry last seen at 8500 (difference 1500) but removes one seen at 7500
    /// (difference 2500).
    /// </summary>
    private void AddEntry(LearnBindingDialog.BindingEntry newEntry) {
        var matcher = new LearnBindingDialog.EntryMatcher() {
            entry = newEntry
        };
        if (!entryList.Items.Any(matcher.MatchesEntry)) {
            entryList.Items.Add(matcher.entry);
        }
        entryList.Items.RemoveAll(matcher.IsStale);
    }

    /// <summary>
    /// Snapshot of one binding event: target id and JSON, property name, event JSON and the text
    /// shown in the list. Equality in Matches uses the four identity fields only.
    /// </summary>
    public sealed class BindingEntry {
        public uint createdTicks;

        public string sourceId;

        public string sourceJson;

        public string propertyName;

        public string valueJson;

        public string displayText;

        public BindingEntry(IBindingSource source) {
            // Tick count of the event, used by EntryMatcher.IsStale to age entries out.
            createdTicks = Clock.GetTickCount();
            sourceId = source.GetTarget().Title();
            sourceJson = Topten.JsonKit.Json.Format(source.GetTarget(), Topten.JsonKit.JsonOptions.None);
            propertyName = source.GetName();
            valueJson = Topten.JsonKit.Json.Format(source, Topten.JsonKit.JsonOptions.None);
            // First throws InvalidOperationException if the target has no property child whose
            // name equals the event name.
            string text = source.GetTarget().GetChildren().First(delegate (ResourceEntry entry)
            {
                if ((entry.data & ItemKind.Property) == ItemKind.Property) {
                    return entry.name == propertyName;
                }
                return false;
            })
            .path;
            // A named source's name has its placeholder replaced by the property path, as
            // LoadProperties does for property choices.
            if (source is INameHolder nameHolder) {
                text = nameHolder.GetName().Replace(StringDecoder.GetString(1410071829), text);
            }
            displayText = source.GetTarget().Description() + StringDecoder.GetString(1410044274) + text;
        }

        /// <summary>
        /// Compares target id, target JSON, property name and event JSON; on a match this entry
        /// takes the other entry's tick count, so a repeated event keeps the listed entry from
        /// aging out.
        /// </summary>
        public bool Matches(LearnBindingDialog.BindingEntry other) {
            if (sourceId != other.sourceId) {
                return false;
            }
            if (sourceJson != other.sourceJson) {
                return false;
            }
            if (propertyName != other.propertyName) {
                return false;
            }
            if (valueJson != other.valueJson) {
                return false;
            }
            createdTicks = other.createdTicks;
            return true;
        }

        /// <summary>
        /// Writes the recorded source id, target JSON, property name and event JSON into the slot
        /// through LoadSource.
        /// </summary>
        public void ApplyTo(BindingSlot slot) {
            slot.LoadSource(sourceId, sourceJson, propertyName, valueJson);
        }

        public override string ToString() {
            return displayText;
        }
    }

    /// <summary>
    /// Holds the newly arrived entry so AddEntry can pass its matching and staleness tests as
    /// predicates over the list.
    /// </summary>
    private sealed class EntryMatcher {
        public LearnBindingDialog.BindingEntry entry;

        internal bool MatchesEntry(LearnBindingDialog.BindingEntry other) {
            return other != null && other.Matches(entry);
        }

        internal bool IsStale(LearnBindingDialog.BindingEntry other) {
            // Unsigned subtraction: an entry with a later tick than the new one wraps to a very
            // large difference and is removed as well.
            return other == null || entry.createdTicks - other.createdTicks > 2000u;
        }
    }

    /// <summary>
    /// One choice in the property combo: the matching child resource, the key written as the target
    /// binding point id, the optional JSON suffix parsed into the target data, and the display
    /// name.
    /// </summary>
    private sealed class PropertyChoice {
        public ResourceEntry property;

        public string key;

        public string valueJson;

        public string displayName;
    }

    /// <summary>
    /// Shared formatting callbacks for the combos and the list; formatSourceCache is filled lazily
    /// by the constructor the first time a dialog is built.
    /// </summary>
    [System.Serializable]
    private sealed class Formatters {
        public static readonly LearnBindingDialog.Formatters Instance = new LearnBindingDialog.Formatters();

        public static System.Func<LearnBindingDialog.BindingEntry, string> formatEntryCache;

        public static System.Func<IAliasable, string> formatMemberCache;

        public static System.Func<RackDocument, string> formatSourceCache;

        public static System.Func<IAliasable, string> memberSortKeyCache;

        public static System.Action<System.Action> invokeAction;

        /// <summary>
        /// The null placeholder entry is shown with a translated fallback text.
        /// </summary>
        public string FormatEntry(LearnBindingDialog.BindingEntry entry) {
            if (entry != null) {
                return entry.ToString();
            }
            return Localizer.Translate(StringDecoder.GetString(1410008396), null);
        }

        public string FormatMember(IAliasable member) {
            if (member != null) {
                return member.Description();
            }
            return Localizer.Translate(StringDecoder.GetString(1410008456), null);
        }

        public string FormatSource(RackDocument document) {
            return document.GetDisplayName();
        }

        /// <summary>
        /// Used as the sort key for the object combo; unlike FormatMember it has no null case.
        /// </summary>
        public string FormatMemberName(IAliasable member) {
            return member.Description();
        }
    }
}

/// <summary>
/// Converts between DateTime and milliseconds since the Unix epoch. The epoch value is built with
/// unspecified kind, so no time zone conversion happens in either direction.
/// </summary>
internal static class TimeConverter {
    /// <summary>
    /// Example: 86400000 milliseconds gives a time exactly one day after the epoch.
    /// </summary>
    public static System.DateTime FromUnixMilliseconds(long milliseconds) {
        return new System.DateTime(1970, 1, 1).AddMilliseconds(milliseconds);
    }

    public static long ToUnixMilliseconds(System.DateTime time) {
        // The cast truncates any fractional milliseconds toward zero.
        return (long)(time - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
    }
}

/// <summary>
/// Managed wrapper over a native binding node. The constructor creates the native object and sends
/// the holder's and item's handles through native slots 0 and 1. Threshold and retries are cached
/// in fields: each setter stores the value and then sends it through slots 2 and 3. The getters
/// return the cached field rather than asking the native side.
/// </summary>
internal sealed class BindingNode : NativeHandleObject {
    /// <summary>
    /// Keeps a reference to the holder passed in so it stays reachable for as long as this node
    /// does.
    /// </summary>
    private IHandleHolder owner;

    /// <summary>
    /// Cached value returned by GetThreshold; 50 is only the managed value until SetThreshold is
    /// first called, and is not sent to the native side at construction.
    /// </summary>
    private int threshold = 50;

    private int retries = 4;

    public BindingNode(IHandleHolder holder, RegisteredListItem item) : base(NativeInterop.Interop_Construct(NativeFunction.CreateBindingNode, 0)) {
        owner = holder;
        InvokeNative(0, holder.GetHandle());
        InvokeNative(1, item.GetHandle3());
    }

    public int GetThreshold() {
        return threshold;
    }

    public void SetThreshold(int value) {
        InvokeNative(2, threshold = value);
    }

    public int GetRetries() {
        return retries;
    }

    public void SetRetries(int value) {
        InvokeNative(3, retries = value);
    }

    /// <summary>
    /// Asks the native node for a collection handle through slot 4; a zero handle throws
    /// InvalidOperationException, otherwise the handle is wrapped in a NativeCollection.
    /// </summary>
    public NativeCollection CreateHandle(bool a) {
        nint handle = InvokeNative(4, a);
        if (handle == System.IntPtr.Zero) {
            throw new System.InvalidOperationException(StringDecoder.GetString(1410027809));
        }
        return new NativeCollection(handle);
    }
}
