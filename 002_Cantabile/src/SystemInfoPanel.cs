/*
 * Supplies several UI and data helpers. A vertical panel lists label/value rows in a virtual list
 * and rebuilds them whenever persisted state loads. A dialog picks a template file, a menu
 * provider builds context menus for devices or a rack, and a provider maps port names to stored
 * wiring positions. Also present are value-equality holders with one or two fields, a
 * program-number text field that rewrites its text on focus change, percent and decibel
 * formatting, and a JSON-mapped plugin description. The dialog's last placement is static and
 * shared by every dialog instance; other state stays per instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Immutable one-value holder whose equality and hash follow the wrapped value through the default
/// comparer, so boxes holding equal values match as dictionary keys or set members.
/// </summary>
internal sealed class ValueBox3<T0> {
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  private readonly T0 indexValue;

  [DebuggerHidden]
  public ValueBox3 (T0 index) {
    this.indexValue = index;
  }

  public T0 index {
    get {
      return this.indexValue;
    }
  }

  [DebuggerHidden]
  public override bool Equals (object obj) {
    ValueBox3<T0> other = obj as ValueBox3<T0>;
    // Reference equality short-circuits; otherwise a null or differently typed obj fails the
    // as-cast and the result is false.
    return this == other || other != null && EqualityComparer<T0>.Default.Equals(this.indexValue, other.indexValue);
  }

  [DebuggerHidden]
  public override int GetHashCode () {
    // Only the wrapped value varies the result, so equal values always give equal hashes.
    return 1150930566 + EqualityComparer<T0>.Default.GetHashCode(this.indexValue);
  }

  [DebuggerHidden]
  public override string ToString () {
    T0 obj = this.indexValue;
    // A null value becomes a null format argument, which string.Format renders as empty text.
    return string.Format(null, StringDecoder.GetString(1410062445), new object[] { obj != null ? obj.ToString() : null });
  }
}

internal static class Percent {
  /// <summary>
  /// Turns percent text into a fraction, e.g. "25" gives 0.25; parsing follows the current culture
  /// and throws on text that isn't a number.
  /// </summary>
  public static double ParsePercent (string txt) {
    return double.Parse(txt) / 100.0;
  }

  public static string FormatPercent (double val) {
    // Zero has its own translated text and skips the decibel conversion.
    if (val == 0.0)
      return Localizer.Translate(StringDecoder.GetString(1409962066), null);
    // Both signs convert one minus the magnitude to decibels and differ only in the format string:
    // -0.25 and 0.25 both hand a gain of 0.75 to GainToDb.
    return val < 0.0 ? string.Format(Localizer.Translate(StringDecoder.GetString(1409962082), null), DecibelConverter.FormatDecibels(DecibelConverter.GainToDb(1.0 - -val), StringDecoder.GetString(1410065903))) : string.Format(Localizer.Translate(StringDecoder.GetString(1409962097), null), DecibelConverter.FormatDecibels(DecibelConverter.GainToDb(1.0 - val), StringDecoder.GetString(1410065903)));
  }
}

/// <summary>
/// Feeds a layout with enabled MIDI port names as sources and enabled audio port names as targets
/// for one direction, and reads or writes each name's wiring position in the main window.
/// </summary>
internal sealed class MidiPortProvider : ILayoutTarget {
  private MainWindow2 mainWindow;
  private PerformanceSession session;
  private bool isInput;
  /// <summary>
  /// Put before each port name when storing positions and chosen by direction, so an input and an
  /// output with the same name keep separate positions.
  /// </summary>
  private string keyPrefix;

  public MidiPortProvider (bool input) {
    // Window and session are read once here and kept for the provider's lifetime.
    this.mainWindow = MainWindow2.Instance;
    this.session = AppHost.GetInstance();
    this.isInput = input;
    this.keyPrefix = input ? StringDecoder.GetString(1409916390) : StringDecoder.GetString(1409916377);
  }

  /// <summary>
  /// The show-loopback flag is read now, but the returned sequences are lazy LINQ queries, so
  /// enabled and loopback states are read only when a caller enumerates them.
  /// </summary>
  public IEnumerable<string> GetSourceNames () {
    if (this.isInput)
      return this.session.GetMidiInputPorts().Where(i => i.Enabled).Select(i => i.GetName());
    // Output names are the enabled outputs, followed by enabled inputs that have loopback on, each
    // with a fixed prefix, but only while loopback ports are shown. The prefix keeps a
    // loopback entry from clashing with an output of the same name.
    return AppHost.GetInstance().GetShowLoopbackPorts() ? this.session.GetMidiOutputPorts().Where(i => i.Enabled).Select(i => i.GetName()).Concat(this.session.GetMidiInputPorts().Where(i => i.Enabled && i.EnableLoopback).Select(i => StringDecoder.GetString(1410069721) + i.GetName())) : this.session.GetMidiOutputPorts().Where(i => i.Enabled).Select(i => i.GetName());
  }

  public IEnumerable<string> GetTargetNames () {
    if (this.isInput)
      return this.session.GetAudioInputPorts().Where(i => i.Enabled).Select(i => i.GetName());
    // Same rule as the MIDI list: enabled audio outputs first, then loopback-enabled inputs with
    // the same prefix while loopback ports are shown.
    return AppHost.GetInstance().GetShowLoopbackPorts() ? this.session.GetAudioOutputPorts().Where(i => i.Enabled).Select(i => i.GetName()).Concat(this.session.GetAudioInputPorts().Where(i => i.Enabled && i.EnableLoopback).Select(i => StringDecoder.GetString(1410069721) + i.GetName())) : this.session.GetAudioOutputPorts().Where(i => i.Enabled).Select(i => i.GetName());
  }

  public double GetValue (string name) {
    // Positions are stored under the direction prefix plus the port name, matching the names
    // returned by the two lists above.
    return this.mainWindow.GetPortWiringPosition(this.keyPrefix + name);
  }

  public void SetValue (string name, double value) {
    this.mainWindow.SetPortWiringPosition(this.keyPrefix + name, value);
  }
}

/// <summary>
/// Text field for a program number, parsed and formatted through ProgramNumberText using the MIDI
/// flag given at construction.
/// </summary>
internal sealed class NumericField2 : TextField {
  private bool isMidi;

  public NumericField2 (bool isMidi) {
    this.Width = 120.0;
    this.isMidi = isMidi;
  }

  public bool TryReadValue () {
    int result;
    // Reports only whether the current text parses; the parsed number is dropped.
    return ProgramNumberText.TryParseProgram(this.Text, out result);
  }

  public int ReadValue () {
    int result;
    // The parse result is not checked, so for unparsable text the return is whatever
    // TryParseProgram leaves in its out value.
    ProgramNumberText.TryParseProgram(this.Text, out result);
    return result;
  }

  public void WriteValue (int nVal) {
    this.Text = ProgramNumberText.FormatProgram(nVal, this.isMidi);
  }

  protected override void OnFocusPresenceChanged () {
    // When focus presence goes back to its default value, the text is reparsed and rewritten, so
    // typed input reappears in the format FormatProgram gives for the MIDI flag.
    if (this.ActiveFocusPresence == default(Presence))
      this.WriteValue(this.ReadValue());
    base.OnFocusPresenceChanged();
  }
}

/// <summary>
/// Plugin description mapped field by field to JSON keys; the category stays a raw integer and is
/// converted on demand.
/// </summary>
internal sealed class PluginInfo3 {
  [Json ("id")]
  public string Id;
  [Json ("name")]
  public string Name;
  [Json ("vendor")]
  public string Vendor;
  [Json ("product")]
  public string Product;
  [Json ("version")]
  public string Version;
  [Json ("error")]
  public string Error;
  [Json ("numInputs")]
  public int NumInputs;
  [Json ("numOutputs")]
  public int NumOutputs;
  [Json ("wantsMidi")]
  public bool WantsMidi;
  [Json ("sendsMidi")]
  public bool SendsMidi;
  [Json ("category")]
  public int Category;
  [Json ("platform")]
  public string Platform;
  [Json ("audio64")]
  public bool Audio64;
  [Json ("synthEdit")]
  public bool SynthEdit;
  [Json ("shells")]
  public Dictionary<string, string> Shells;

  public PluginCategory GetCategory () {
    // An enum cast does no range check, so an integer with no matching PluginCategory member comes
    // back as an unnamed enum value rather than failing.
    return (PluginCategory) this.Category;
  }
}

internal static class BuildInfo2 {
  /// <summary>
  /// DateTime can't be a C# constant, so the value sits in a static field marked as UTC.
  /// </summary>
  public static DateTime BuildTime = new DateTime(2026, 11, 23, 5, 43, 14, DateTimeKind.Utc);
}

/// <summary>
/// Immutable pair whose equality needs both components equal under their default comparers.
/// </summary>
internal sealed class SongScore<T0, T1> {
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  private readonly T0 song;
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  private readonly T1 score;

  [DebuggerHidden]
  public SongScore (T0 Song, T1 Score) {
    this.song = Song;
    this.score = Score;
  }

  public T0 Song {
    get {
      return this.song;
    }
  }

  public T1 Score {
    get {
      return this.score;
    }
  }

  [DebuggerHidden]
  public override bool Equals (object obj) {
    SongScore<T0, T1> other = obj as SongScore<T0, T1>;
    return this == other || other != null && EqualityComparer<T0>.Default.Equals(this.song, other.song) && EqualityComparer<T1>.Default.Equals(this.score, other.score);
  }

  [DebuggerHidden]
  public override int GetHashCode () {
    // The first value's seeded hash is multiplied before the second is added, so swapping the two
    // values usually changes the hash.
    return (1399238343 + EqualityComparer<T0>.Default.GetHashCode(this.song)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.score);
  }

  [DebuggerHidden]
  public override string ToString () {
    T0 song = this.song;
    T1 score = this.score;
    // Null components become null format arguments and print as empty text.
    return string.Format(null, StringDecoder.GetString(1410062494), new object[] { song != null ? song.ToString() : null, score != null ? score.ToString() : null });
  }
}

/// <summary>
/// Builds context menus either for a device passed as param or, with no device, for the host's rack
/// document; the host may be supplied later through SetHost.
/// </summary>
internal sealed class TrackMenuProvider : CommandTarget {
  private OutputPorts host;

  public TrackMenuProvider (OutputPorts song = null) {
    this.host = song;
  }

  public OutputPorts GetHost () {
    return this.host;
  }

  public void SetHost (OutputPorts song) {
    this.host = song;
  }

  public override Topten.GuiKit.Menu CreateMenu (bool withToolbar, object param = null) {
    Topten.GuiKit.Menu menu = new Topten.GuiKit.Menu(null);
    // A device param gets a short device menu and never reads host, so this branch works even
    // while host is still null.
    if (param is IAudioDevice) {
      // Patch endpoints get the same label as other devices but a different command name.
      if (param is PatchEndpoint) {
        menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002519), null), StringDecoder.GetString(1410057984)){ Param = param });
      }
      else {
        menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002519), null), StringDecoder.GetString(1410002543)){ Param = param });
      }
      // Only devices that are also searchable get this extra item, and clicking it passes the
      // device itself to ShowForSource.
      if (param is ISearchable) {
        menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002563), null), null) { Clicked = _ => ApplicationView.ShowForSource(param as ISearchable) });
      }
    }
    else {
      // Without a device param, host must be set, because its document is read here and in the
      // items below.
      if (this.host.GetDocument().IsRackDocument()) {
        // Rack documents get an extra leading command followed by a separator.
        menu.Items.AddRange(new MenuBase[2]{ new MenuItem(Localizer.Translate(StringDecoder.GetString(1409955601), null), StringDecoder.GetString(1410057984)), new MenuSeparator() });
      }
      // The source submenu is kept even with no entries, and picking an entry shows the view for
      // that source.
      menu.Items.AddRange(new MenuBase[6]{ new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002605), null), StringDecoder.GetString(1410002633)), new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002658), null), StringDecoder.GetString(1410002687)), new MenuSeparator(), new ListMenu<ISearchable>(Localizer.Translate(StringDecoder.GetString(1409999121), null), Localizer.Translate(StringDecoder.GetString(1409999141), null), this.host){ ItemSelected = item => ApplicationView.ShowForSource(item), KeepEvenIfEmpty = true, PreferText = true }, new MenuSeparator(), new ColorMenu(this.host, null, false, null) });
      if (withToolbar) {
        // The check mark is read when the menu is built; a click flips the shared-wiring flag on
        // the document current at click time.
        menu.Items.AddRange(new MenuBase[3]{ new MenuSeparator(), new MenuItem(Localizer.Translate(StringDecoder.GetString(1409999161), null),  null){ Checked = this.host.GetDocument().GetUseSharedWiringLayout(), Clicked = _ => {
          RackDocument document = this.host.GetDocument();
          document.SetUseSharedWiringLayout(!document.GetUseSharedWiringLayout());
        } }, new MenuItem(Localizer.Translate(StringDecoder.GetString(1410011869), null),  null){ Clicked = _ => {
          // A document that isn't an AudioMidiRack starts the dialog with false, and the rack is
          // laid out only when DoModal returns true.
          ArrangeOptionsDialog dialog = new ArrangeOptionsDialog(((object) this.host.GetDocument() as AudioMidiRack)?.GetUseSharedWiringLayout() ?? false);
          if (dialog.DoModal())
            MenuLayout.LayoutRack(this.host.GetDocument(), false, dialog.BuildOptions());
        } } });
      }
    }
    return menu;
  }

  protected override AudioMidiRack GetRack () {
    // Null when the host document is not an AudioMidiRack.
    return (object) this.host.GetDocument() as AudioMidiRack;
  }

  /// <summary>
  /// CreateMenu builds a new menu on every call, so there is nothing to update here.
  /// </summary>
  public override void RefreshMenu () {
  }
}

/// <summary>
/// Vertical panel with a header row and a scrolling virtual list of label/value rows; the panel is
/// its own list provider and serves rows from the items list that Reload fills.
/// </summary>
public sealed class SystemInfoPanel : LinearLayout, IVirtualListProvider {
  private SystemInfoPanel.ThemeData theme;
  private DropdownRow header;
  private VirtualList list;
  private List<SystemInfoPanel.InfoItemBase> items;

  public SystemInfoPanel () : base(Orientation.Vertical) {
    this.items = new List<SystemInfoPanel.InfoItemBase>();
    this.Id = StringDecoder.GetString(1409979117);
    this.ThemeClass = StringDecoder.GetString(1409979117);
    this.Width = AutoSize.FillParent;
    this.Height = AutoSize.FillParent;
    // Overrides the FillParent height set just above, so the panel starts at 242, inside its 20 to
    // 400 limits.
    this.Height = 242.0;
    this.MinHeight = new double?(20.0);
    this.MaxHeight = new double?(400.0);
    this.header = new DropdownRow() {
      StateAlternate = true
    };
    this.header.SetLabelText(Localizer.Translate(StringDecoder.GetString(1409979654), null));
    // The header shows only its label; the dropdown part is hidden.
    this.header.SetDropdownVisible(false);
    this.InitSubViews = new View[2]{ this.header, new ScrollView() {
        ThemeClass =  null,
        ContentView = (this.list = new VirtualList() {
          Width = AutoSize.FillParent,
          Height = AutoSize.FillParent,
          MultiSelect = true
        })
      }
    };
    // From here the list asks this panel for item counts and row views.
    this.list.Provider = this;
    ((VirtualListVerticalLayout) this.list.ListLayout).FixedItemHeight = 22.0;
    // Every settings change rebuilds the whole list, so items must stay cheap to create.
    AppHost.GetInstance().persistedStateLoaded.AddAction(new Action(this.Reload), 0);
    // Initial fill; later fills come from the action registered above.
    this.Reload();
  }

  protected override void OnLoadTheme () {
    base.OnLoadTheme();
    // Read after the base theme loads, so its Selection drawable can be handed to the list for
    // drawing selected rows.
    this.theme = this.Theme.GetClass<SystemInfoPanel.ThemeData>(StringDecoder.GetString(1409979117));
    this.list.CombinedSelectionPostDrawable = this.theme.Selection;
  }

  private void Reload () {
    // Clearing first keeps repeated loads from stacking duplicate rows.
    this.items.Clear();
    this.items.Add(new SystemInfoPanel.InfoItem(Localizer.Translate(StringDecoder.GetString(1409979675), null), StringDecoder.GetString(1409979691)));
    this.items.Add(new SystemInfoPanel.InfoItem(Localizer.Translate(StringDecoder.GetString(1409979700), null), StringDecoder.GetString(1409979729)));
    this.items.Add(new SystemInfoPanel.InfoItem(Localizer.Translate(StringDecoder.GetString(1409979752), null), StringDecoder.GetString(1409979776)));
    this.items.Add(new SystemInfoPanel.InfoItem(Localizer.Translate(StringDecoder.GetString(1409979800), null), StringDecoder.GetString(1409979822)));
    this.items.Add(new SystemInfoPanel.InfoItem(Localizer.Translate(StringDecoder.GetString(1409979844), null), StringDecoder.GetString(1409979863)));
    this.items.Add(new SystemInfoPanel.InfoItem(Localizer.Translate(StringDecoder.GetString(1409979887), null), StringDecoder.GetString(1409979901)));
    this.items.Add(new SystemInfoPanel.InfoItem(Localizer.Translate(StringDecoder.GetString(1409979416), null), StringDecoder.GetString(1409979445)));
    // Rows from here on carry no value, so Bind hides their value column.
    this.items.Add(new SystemInfoPanel.InfoItem(StringDecoder.GetString(1409979494), null));
    this.items.Add(new SystemInfoPanel.InfoItem(Localizer.Translate(StringDecoder.GetString(1409979513), null), null));
    // Version row built from the documents folder name and the full version string.
    this.items.Add(new SystemInfoPanel.InfoItem(string.Format(StringDecoder.GetString(1410058243), Edition.documentsFolderName, AppEnvironment.GetFullVersion()), null));
    // The data-root row appears only when a data root exists.
    if (DataDirectory.HasDataRoot())
      this.items.Add(new SystemInfoPanel.InfoItem(string.Format(Localizer.Translate(StringDecoder.GetString(1409979577), null), DataDirectory.GetDataRoot()), null));
    // Makes the list ask for counts and views again from the rebuilt items.
    this.list.ReloadData();
  }

  /// <summary>
  /// The panel already holds its list from construction, so the passed list is ignored.
  /// </summary>
  void IVirtualListProvider.SetList (VirtualList list) {
  }

  int IVirtualListProvider.GetItemCount () {
    return this.items.Count;
  }

  bool IVirtualListProvider.IsHeaderItem (int index) {
    // No row is a header, so every index is served through GetItemView.
    return false;
  }

  View IVirtualListProvider.GetItemView (int index) {
    // Views come from the list's reuse pool and are rebound to the row at index, so a view keeps
    // nothing from its previous row beyond what Bind overwrites.
    SystemInfoPanel.InfoItemView reusableView = this.list.CreateReusableView<SystemInfoPanel.InfoItemView>();
    reusableView.Bind(this.items[index]);
    return reusableView;
  }

  Size IVirtualListProvider.GetItemSize (int index) {
    // Rows use the fixed item height set in the constructor, so the list never asks for a
    // per-item size.
    throw new NotSupportedException();
  }

  string IVirtualListProvider.GetItemAutomationText (int index) {
    // Rows offer no automation text.
    return null;
  }

  /// <summary>
  /// Label and optional value fixed at creation; Reload replaces these objects rather than changing
  /// them.
  /// </summary>
  private sealed class InfoItem : SystemInfoPanel.InfoItemBase {
    private string title;
    private string value;

    public InfoItem (string title, string value = null) {
      this.title = title;
      this.value = value;
    }

    public override string GetLabel () {
      return this.title;
    }

    public override string GetValue () {
      return this.value;
    }
  }

  /// <summary>
  /// One row: a label that fills the remaining space and a right-aligned value capped at 100 wide,
  /// each limited to one line.
  /// </summary>
  private sealed class InfoItemView : LinearLayout {
    private SystemInfoPanel.InfoItemBase item;
    private BoundTextView labelView;
    private BoundTextView valueView;

    public InfoItemView () : base(Orientation.Horizontal) {
      this.ThemeClass = StringDecoder.GetString(1409979094);
      this.Gravity = Gravity.VCenter | Gravity.Left;
      this.InitSubViews = new View[2]{ (this.labelView = new BoundTextView(null) {
        ThemeClass = StringDecoder.GetString(1410007798),
        MinWidth = new double?(0.0),
        Width = AutoSize.FillParent,
        Height = AutoSize.WrapContent,
        MaxLines = 1,
        MarginLeft = 5.0
      }), (this.valueView = new BoundTextView(null) {
        ThemeClass = StringDecoder.GetString(1409979106),
        Width = AutoSize.FillParent,
        MaxWidth = new double?(100.0),
        Gravity = Gravity.VCenter | Gravity.Right,
        MarginRight = 5.0,
        MaxLines = 1
      })
      };
    }

    public void Bind (SystemInfoPanel.InfoItemBase item) {
      this.item = item;
      this.labelView.SetText(item.GetLabel());
      this.valueView.SetText(item.GetValue());
            // A row with no value text hides the value view, so the label gets the row's width.
            valueView.Gone = this.valueView.GetText() == null;
    }
  }

  /// <summary>
  /// Base row type; the default null value means a label-only row.
  /// </summary>
  private abstract class InfoItemBase {
    public abstract string GetLabel ();

    public virtual string GetValue () {
      return null;
    }
  }

  /// <summary>
  /// Theme class read in OnLoadTheme; Selection is drawn over selected rows.
  /// </summary>
  private class ThemeData {
    public IDrawable Selection;
  }
}

/// <summary>
/// Modal template chooser whose result is read after closing through GetSelected and
/// IsKeepChoiceChecked.
/// </summary>
public sealed class PluginChooserDialog : Dialog {
  private ListBox<string> list;
  private CheckBox keepChoiceCheckBox;
  private string selected;
  /// <summary>
  /// Static, so each new dialog reopens where the last one closed.
  /// </summary>
  public static string lastPlacement;

  /// <summary>
  /// Lists the templates in the templates folder that match the pattern, sorted by name, after a
  /// null entry for a blank document, which starts selected. The keep box opens the chosen
  /// template itself for editing.
  /// </summary>
  public PluginChooserDialog (string title, string pattern) {
    this.Title = title;
    this.Resizeable = true;
    this.Content = new LinearLayout(Orientation.Vertical) {
      Padding = new EdgeInsets(10.0),
      Spacing = 5.0,
      InitSubViews = new View[3]{ (this.list = new ListBox<string>() {
          Width = AutoSize.FillParent,
          Height = AutoSize.FillParent,
          MinHeight = new double?(180.0),
          MinWidth = new double?(300.0),
          FormatSubItem = new Func<string, int, string>(PluginChooserDialog.GetDisplayName)
        }), (this.keepChoiceCheckBox = new CheckBox(Localizer.Translate("Open file for editing", null))), new LinearLayout(Orientation.Horizontal) {
          Width = AutoSize.FillParent,
          Height = AutoSize.WrapContent,
          InitSubViews = new View[2]{ new Button(Localizer.Translate("Open Folder", null)) {
              Click = new Action(PluginChooserDialog.OpenFolder)
            }, new OKCancelButtons(Orientation.Horizontal) {
              Width = AutoSize.FillParent
            }
          }
        }
      }
    };
    // Sorting ignores case and culture, so "alpha" sorts before "Beta".
    this.list.Items.AddRange(SafeIo.SafeEnumerateFiles(AppHost.GetInstance().GetTemplatesFolder(), pattern).OrderBy(x => x, StringComparer.InvariantCultureIgnoreCase));
    // Inserted after sorting so the blank entry stays at index 0.
    this.list.Items.Insert(0, null);
    this.list.SelectedIndex = 0;
    if (PluginChooserDialog.lastPlacement != null)
      this.Placement = PluginChooserDialog.lastPlacement;
  }

  public bool ShowChooser () {
    // With only the blank entry there is nothing to choose: the dialog is disposed unseen and true
    // is returned, leaving GetSelected null as if blank had been picked.
    if (this.list.Items.Count < 2) {
      this.Dispose();
      return true;
    }
    return this.DoModal();
  }

  protected override void OnWillClose () {
    // Saved on closing so the next instance can restore it.
    PluginChooserDialog.lastPlacement = this.Placement;
    base.OnWillClose();
  }

  public string GetSelected () {
    // Null means the blank entry was chosen or OK never completed.
    return this.selected;
  }

  protected override void OnOK () {
    // With nothing selected, OK does nothing and the dialog stays open.
    if (this.list.SelectedIndex < 0)
      return;
    this.selected = this.list.SelectedItem;
    // The selection is already recorded, but with the box checked and the blank entry chosen the
    // dialog stays open.
    if (this.keepChoiceCheckBox.Checked && this.selected == null)
      return;
    base.OnOK();
  }

  public bool IsKeepChoiceChecked () {
    return this.keepChoiceCheckBox.Checked;
  }

  private static string GetDisplayName (string s, int i) {
    // The null entry shows a translated label; a path such as folder/Live.tpl shows as Live.
    return s == null ? Localizer.Translate(StringDecoder.GetString(1410052098), null) : Path.GetFileNameWithoutExtension(s);
  }

  private static void OpenFolder () {
    // Opens the same folder the list was filled from.
    Platform.OpenFolderInShell(AppHost.GetInstance().GetTemplatesFolder());
  }
}
