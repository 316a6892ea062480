/*
 * Four unrelated pieces sit here: a numeric field that mirrors an int property through reflection,
 * an undoable action that inserts or removes rack objects and routes in a document, a toolbar
 * panel whose button runs a command and shows recording activity, and a store that keeps byte
 * arrays by content with reference counts. The field and the action share one pattern: a flag or a
 * sort step is set before the work so that a second pass does not repeat it. The blob store's hash
 * is the key callers hold, and every other call goes through that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed partial class TextPropertyBinding : SpinnerNumberField, IOptionBound
{
    private object target;
    private PropertyInfo property;
    private SourceLineAttribute sourceLine;
    /// <summary>
    /// While true, OnTextChanged writes nothing, so showing a value and storing a value cannot
    /// trigger each other.
    /// </summary>
    private bool updating;

    /// <summary>
    /// Refresh runs at once, so the field shows the current value. The property must hold an int,
    /// because Refresh casts the value it reads.
    /// </summary>
    public TextPropertyBinding(object target, PropertyInfo property, SourceLineAttribute sourceLine)
    {
        this.target = target;
        this.property = property;
        this.sourceLine = sourceLine;
        Refresh();
    }

    /// <summary>
    /// Writes the parsed text into the property. The flag stays set during the write, so a text
    /// change raised by the setter does not write again.
    /// </summary>
    protected override void OnTextChanged()
    {
        if (!updating)
        {
            updating = true;
            property.SetValue(target, ParseValue());
            updating = false;
        }
    }

    public void Refresh()
    {
        // Set while the field shows the property's value, so the text change does not write it
        // back.
        updating = true;
        SetValue((int)property.GetValue(target));
        updating = false;
    }
}

/// <summary>
/// One action serves both directions. insertOnRedo decides whether Redo inserts and Undo removes,
/// or the reverse. routeEntries pairs an object index in the document with an object. pendingRoutes
/// describes routes to attach to objects that already exist.
/// </summary>
internal class RouteListSync : UndoableAction<RackDocument>
{
    private bool insertOnRedo;
    /// <summary>
    /// Sorting is done once, on the first insert or remove, and both later passes reuse that order.
    /// </summary>
    private bool sorted;
    protected List<KeyValuePair<int, RoutableObject>> routeEntries;
    protected List<RouteInfo> pendingRoutes;

    public RouteListSync(bool insertOnRedo)
    {
        this.insertOnRedo = insertOnRedo;
        SetName(insertOnRedo
            ? Localizer.Translate(StringDecoder.GetString(1410059963), null)
            : Localizer.Translate(StringDecoder.GetString(1410044919), null));
    }

    /// <summary>
    /// Needs routeEntries to be set; Select on a null list throws.
    /// </summary>
    public IEnumerable<RoutableObject> GetRoutes()
    {
        return routeEntries.Select(entry => entry.Value);
    }

    /// <summary>
    /// Objects are sorted by ascending index, so inserting in order places each one at its recorded
    /// position. For indices 2 and 5, inserting 2 first shifts the list so that 5 lands correctly.
    /// Routes with equal indices keep their original relative order through the ThenBy on list
    /// position.
    /// </summary>
    private void EnsureSorted()
    {
        if (sorted)
            return;
        sorted = true;

        if (routeEntries != null)
        {
            routeEntries = routeEntries.OrderBy(entry => entry.Key).ToList();
        }

        if (pendingRoutes != null)
        {
            pendingRoutes = pendingRoutes
                .OrderBy(info => info.GetRouteIndex())
                .ThenBy(info => pendingRoutes.IndexOf(info))
                .ToList();
        }
    }

    /// <summary>
    /// Objects go in before routes. A route whose source cannot be found by kind and name is
    /// skipped.
    /// </summary>
    private void InsertRoutes(RackDocument document)
    {
        EnsureSorted();

        if (routeEntries != null)
        {
            routeEntries.ForEach(entry =>
            {
                document.GetObjects().Insert(entry.Key, entry.Value);
                document.SetStateLockFlag(entry.Key, true);
                document.AddStateBindings(entry.Value);
                EnumerableExtensions2.ForEachItem(entry.Value.GetRoutes(), route => document.AddStateBindings(route));
            });
        }

        if (pendingRoutes != null)
        {
            foreach (RouteInfo info in pendingRoutes)
            {
                RoutableObject source = document.FindObject(info.SourceKind, info.SourceName);
                if (source != null)
                {
                    // An index of -1 means append. A source with 3 routes gets index 3, and that
                    // value is stored back into the info so a later removal takes out the route at
                    // 3.
                    if (info.GetRouteIndex() == -1)
                    {
                        info.SetRouteIndex(source.GetRoutes().Count);
                    }
                    source.GetRoutes().Insert(info.GetRouteIndex(), info.Route);
                    document.AddStateBindings(info.Route);
                }
            }
        }
    }

    /// <summary>
    /// Undoes InsertRoutes in reverse order: routes first, then objects in descending index so no
    /// removal shifts one still pending. For indices 2 and 5, 5 is removed before 2.
    /// </summary>
    private void RemoveRoutes(RackDocument document)
    {
        EnsureSorted();

        if (pendingRoutes != null)
        {
            foreach (RouteInfo info in Enumerable.Reverse(pendingRoutes))
            {
                // The source is taken from the route itself here, not looked up by name as in
                // InsertRoutes.
                RoutableObject source = info.Route.GetRoute();
                if (source != null)
                {
                    source.GetRoutes().RemoveAt(info.GetRouteIndex());
                }
            }
        }

        if (routeEntries != null)
        {
            EnumerableExtensions2.ForEachItem(Enumerable.Reverse(routeEntries), entry =>
            {
                // The lock flag set during insertion is cleared before the object leaves the list.
                document.SetStateLockFlag(entry.Key, false);
                document.GetObjects().RemoveAt(entry.Key);
            });
        }
    }

    public override void Redo(RackDocument document)
    {
        if (insertOnRedo)
        {
            InsertRoutes(document);
            return;
        }
        RemoveRoutes(document);
    }

    public override void Undo(RackDocument document)
    {
        if (insertOnRedo)
        {
            RemoveRoutes(document);
            return;
        }
        InsertRoutes(document);
    }
}

internal sealed class CommandPanel : ToolbarPanel
{
    private Menu contextMenu;
    private Button actionButton;

    public CommandPanel()
    {
        // The panel starts hidden, at a width of 100 that may shrink to no less than 70.
        Gone = true;
        MinWidth = 70;
        Width = 100d;
        TooltipInfo = new ValueTooltipInfo(
            Localizer.Translate(StringDecoder.GetString(1409989106), null),
            Localizer.Translate(StringDecoder.GetString(1409989117), null));

        var label = new BoundTextView(null)
        {
            ThemeClass = StringDecoder.GetString(1410052082),
            Width = AutoSize.FillParent,
        };
        label.SetText(StringDecoder.GetString(1410068699));

        actionButton = new Button(string.Empty)
        {
            ThemeClass = StringDecoder.GetString(1409989065),
            Width = AutoSize.FillParent,
            Height = AutoSize.FillParent,
            TakesFocus = false,
        };
        // The click runs a command by name through the main window's command target.
        actionButton.Click = () => MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(StringDecoder.GetString(1410054799), null);

        InitSubViews = new View[] { label, actionButton };
        Tag = new KeyedValues(StringDecoder.GetString(1410047985), new string[]
        {
            StringDecoder.GetString(1409989244),
            StringDecoder.GetString(1409989270),
        });

        // The button's selected state follows the recording settings' busy state whenever those
        // settings change.
        AppHost.GetInstance().GetRecordingSettings().StateChanged.AddAction(UpdateButtonState, 0);
    }

    /// <summary>
    /// The menu is built on first use and reused. Hidden items are filtered out and surplus
    /// separators removed. With no pointer position, the menu opens at the centre of the visible
    /// bounds.
    /// </summary>
    protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
    {
        if (contextMenu == null)
        {
            contextMenu = new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409974373), null), StringDecoder.GetString(1410054766)),
                    new MenuSeparator(),
                    new BindingMenuItem(),
                },
            };
            contextMenu.FilterItems(item => !item.Hidden);
            contextMenu.RemoveUnnecessarySeparators();
        }

        TrackPopupMenu(contextMenu, position ?? VisibleBounds.Center, kind);
    }

    public Button GetActionButton()
    {
        return actionButton;
    }

    private void UpdateButtonState()
    {
        actionButton.StateSelected = AppHost.GetInstance().GetRecordingSettings().IsBusy();
    }
}

/// <summary>
/// Identical byte arrays share one entry keyed by a string derived from their SHA-256 digest.
/// Callers hold that key and balance AddReference with ReleaseReference.
/// </summary>
internal sealed class BlobStore
{
    private Dictionary<string, BlobEntry> entries = new Dictionary<string, BlobEntry>();

    /// <summary>
    /// Storing the same bytes twice returns the same key, raises the count to 2 and keeps the first
    /// array.
    /// </summary>
    public string Store(byte[] data)
    {
        if (data == null)
            return null;

        string hash = ComputeHash(data);
        BlobEntry entry;
        if (entries.TryGetValue(hash, out entry))
        {
            entry.refCount++;
            return hash;
        }

        entry = new BlobEntry
        {
            hash = hash,
            refCount = 1,
            data = data,
        };
        entries.Add(entry.hash, entry);
        return hash;
    }

    public void AddReference(string hash)
    {
        if (hash == null)
            return;

        BlobEntry entry;
        if (!entries.TryGetValue(hash, out entry))
            throw new InvalidOperationException(StringDecoder.GetString(1409902104));

        entry.refCount++;
    }

    /// <summary>
    /// When the count reaches zero, the entry is removed at once. An unknown key throws.
    /// </summary>
    public void ReleaseReference(string hash)
    {
        if (hash == null)
            return;

        BlobEntry entry;
        if (!entries.TryGetValue(hash, out entry))
            throw new InvalidOperationException(StringDecoder.GetString(1409902167));

        entry.refCount--;
        if (entry.refCount == 0)
        {
            entries.Remove(entry.hash);
        }
    }

    /// <summary>
    /// Returns null for a null key and for an unknown key.
    /// </summary>
    public byte[] GetBytes(string hash)
    {
        if (hash == null)
            return null;

        BlobEntry entry;
        if (!entries.TryGetValue(hash, out entry))
            return null;

        return entry.data;
    }

    public void PurgeUnreferenced()
    {
        // Keys are copied to a list first, because removing from a dictionary while enumerating it
        // throws.
        foreach (string key in entries.Where(x => x.Value.refCount == 0).Select(x => x.Key).ToList())
        {
            entries.Remove(key);
        }
    }

    private string ComputeHash(byte[] data)
    {
        byte[] hashBytes = SHA256.Create().ComputeHash(data);
        var sb = new StringBuilder();
        foreach (byte b in hashBytes)
        {
            sb.Append(b.ToString(StringDecoder.GetString(1409902220)));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Only entries still referenced are included. The dictionary points to the same arrays the
    /// store holds.
    /// </summary>
    public Dictionary<string, byte[]> Snapshot()
    {
        return entries
            .Where(x => x.Value.refCount > 0)
            .ToDictionary(x => x.Key, x => x.Value.data);
    }

    /// <summary>
    /// Restored entries start at zero references. A PurgeUnreferenced call before any AddReference
    /// would drop them all; one AddReference brings an entry to 1.
    /// </summary>
    public void Restore(Dictionary<string, byte[]> data)
    {
        entries.Clear();
        foreach (KeyValuePair<string, byte[]> pair in data)
        {
            entries.Add(pair.Key, new BlobEntry
            {
                hash = pair.Key,
                data = pair.Value,
                refCount = 0,
            });
        }
    }

    /// <summary>
    /// A class rather than a struct, so changing refCount on an entry fetched by TryGetValue
    /// updates the stored entry.
    /// </summary>
    private sealed class BlobEntry
    {
        public string hash;
        public int refCount;
        public byte[] data;
    }
}
