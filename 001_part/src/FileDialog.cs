/*
 * Configures and shows the Win32 open or save file dialog through comdlg32, then records what the
 * user picked. Callers first set the file name, directory, title, default extension, multi-select
 * and filter pairs. ShowOpenDialog or ShowSaveDialog then packs these into an OpenFileName
 * structure, calls the native function and, on success, reads the returned buffer back into
 * fileNames and directory. Filters are only ever added, so filters from earlier calls stay in
 * place for later dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

internal sealed partial class FileDialog
{
  private List<string> fileNames;
  private string fileName;
  private string directory;
  private string title;
  private string defaultExt;
  private bool multiSelect;
  /// <summary>
  /// Kept in step with filterNames: entry i of each list forms one filter, and BuildFilterString
  /// pairs them by index.
  /// </summary>
  private List<string> filterNames = new List<string>();
  private List<string> filterPatterns = new List<string>();

  [DllImport("comdlg32.dll", EntryPoint = "GetOpenFileName", CharSet = CharSet.Auto, SetLastError = true)]
  private static extern bool GetOpenFileName([In] [Out] ref FileDialog.OpenFileName ofn);

  [DllImport("comdlg32.dll", EntryPoint = "GetSaveFileName", CharSet = CharSet.Auto, SetLastError = true)]
  private static extern bool GetSaveFileName([In] [Out] ref FileDialog.OpenFileName ofn);

  public FileDialog() {
  }

  private void AddFilter(string a, string b) {
    this.filterNames.Add(a);
    this.filterPatterns.Add(b);
  }

  public void AddFilters(string[] a)
  {
    // An odd count would leave a name without a pattern, so the array is rejected before any
    // filter is added.
    if (a.Length % 2 != 0)
      throw new InvalidOperationException(StringTable.GetString(-695676678));
    for (int index = 0; index < a.Length; index += 2)
      this.AddFilter(a[index], a[index + 1]);
  }

  public string GetFileName() {
    return this.fileName;
  }

  public void SetFileName(string a) {
    this.fileName = a;
  }

  public string GetDirectory() {
    return this.directory;
  }

  public void SetDirectory(string a) {
    this.directory = a;
  }

  /// <summary>
  /// Reads and writes the title field, which ShowDialog passes to the dialog as its window title.
  /// </summary>
  public string GetFilter() {
    return this.title;
  }

  public void SetFilter(string a) {
    this.title = a;
  }

  public string GetDefaultExt() {
    return this.defaultExt;
  }

  public void SetDefaultExt(string a) {
    this.defaultExt = a;
  }

  private string BuildFilterString() {
    var stringBuilder = new StringBuilder();
    for (int index = 0; index < this.filterPatterns.Count; ++index)
      stringBuilder.Append(string.Format(StringTable.GetString(-695676664), (object) this.filterNames[index], (object) this.filterPatterns[index], (object) this.filterPatterns[index]));
    stringBuilder.Append(StringTable.GetString(-695676651));
    // This explicit null, together with the terminator the marshaller adds, ends the filter list
    // with the double null that the Win32 filter format expects.
    stringBuilder.Append('\0');
    return stringBuilder.ToString();
  }

  public bool ShowDialog(bool a)
  {
    var ofn = default(FileDialog.OpenFileName);
    // The buffer is 512 characters for save or single-select, and 262144 for multi-select open,
    // where the result can hold many names.
    int length = 512;
    if (this.IsMultiSelect() && !a)
      length = 262144;
    // Any preset file name goes at the front of the buffer so the dialog shows it, and the null
    // padding gives room for the result; MaxFile covers the whole string.
    var str = this.fileName + new string('\0', length);
    ofn.StructSize = Marshal.SizeOf(typeof (FileDialog.OpenFileName));
    ofn.Filter = this.BuildFilterString();
    ofn.FileBuffer = Marshal.StringToBSTR(str);
    ofn.MaxFile = str.Length;
    ofn.FileTitleBuffer = IntPtr.Zero;
    ofn.MaxFileTitle = 0;
    ofn.InitialDir = this.directory;
    ofn.Title = this.title;
    ofn.DefaultExt = this.defaultExt;
    ofn.OwnerHandle = IdHasher.GetOwnerWindow();
    // If no default extension was set, it is taken from the first filter pattern by dropping that
    // pattern's first two characters, but only when the pattern starts with the string-table
    // prefix.
    if (ofn.DefaultExt == null && this.filterPatterns.Count > 0 && this.filterPatterns[0].StartsWith(StringTable.GetString(-695676574)))
      ofn.DefaultExt = this.filterPatterns[0].Substring(2);
    if (a)
    {
      ofn.Flags = 526342U;
      if (!GetSaveFileName(ref ofn))
      {
        // The BSTR is freed on both failure paths and after a successful read, so it never
        // outlives this call.
        Marshal.FreeBSTR(ofn.FileBuffer);
        return false;
      }
    }
    else
    {
      ofn.Flags = 530436U;
      if (this.IsMultiSelect())
        ofn.Flags |= 512U;
      if (!GetOpenFileName(ref ofn))
      {
        Marshal.FreeBSTR(ofn.FileBuffer);
        return false;
      }
    }
    // The names must be read out of the native buffer before the FreeBSTR on the next line
    // releases it.
    this.fileNames = Enumerable.ToList<string>((IEnumerable<string>) this.ReadFileNames(ofn.FileBuffer));
    Marshal.FreeBSTR(ofn.FileBuffer);
    // With several entries from a multi-select dialog, the first entry is the folder and the rest
    // are bare file names.
    if (this.fileNames.Count > 1 && this.IsMultiSelect())
    {
      this.directory = this.fileNames[0];
      this.fileNames.RemoveAt(0);
    }
    else
    {
      // Otherwise the single entry is a full path; it is split so that directory holds the folder
      // and fileNames[0] holds just the file name.
      this.fileName = this.fileNames[0];
      this.directory = System.IO.Path.GetDirectoryName(this.fileName);
      this.fileNames[0] = System.IO.Path.GetFileName(this.fileName);
    }
    return true;
  }

  public bool IsMultiSelect() {
    return this.multiSelect;
  }

  public void SetMultiSelect(bool a) {
    this.multiSelect = a;
  }

  public bool ShowOpenDialog() {
        return this.ShowDialog(false);
    }

  public bool ShowSaveDialog() {
        return this.ShowDialog(true);
    }

    /// <summary>
    /// Field order and types follow the Win32 OPENFILENAME layout that the marshaller passes to the
    /// native calls, so the fields must not be reordered.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  private struct OpenFileName
  {
    public int StructSize;
    public IntPtr OwnerHandle;
    public IntPtr InstanceHandle;
    public string Filter;
    public string CustomFilter;
    public int MaxCustomFilter;
    public int FilterIndex;
    public IntPtr FileBuffer;
    public int MaxFile;
    public IntPtr FileTitleBuffer;
    public int MaxFileTitle;
    public string InitialDir;
    public string Title;
    public uint Flags;
    public short FileOffset;
    public short FileExtension;
    public string DefaultExt;
    public IntPtr CustomData;
    public IntPtr HookProc;
    public string TemplateName;
    public IntPtr ReservedPointer;
    public int Reserved;
    public int FlagsEx;
  }
}
