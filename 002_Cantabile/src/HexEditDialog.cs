/*
 * Lets the user type a byte-sequence script, compiles it with ByteSequenceBuilder and the supplied
 * script runner on every edit, and shows the result as an addressed hex dump in a read-only pane.
 * The last successfully built bytes are kept in _bytes, and Save writes those bytes out. A failed
 * build clears _bytes and shows the exception message in the output pane. Open reads a file, turns
 * its bytes into input text in string-literal form, and rebuilds the output.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Topten.GuiKit;

public sealed class HexEditDialog : Dialog
{
    IScriptRunner _format;
    string _initialCode;
    TextArea _inputEditor;
    TextArea _outputEditor;
    /// <summary>
    /// Output of the last successful build, or null after a failed one; Save uses this to tell
    /// whether there is anything to write.
    /// </summary>
    byte[] _bytes;

    public HexEditDialog(string code, IScriptRunner format)
    {
        _initialCode = code;
        _format = format;
        Title = ResourceString.Placeholder("HexEditDialog.Title");
        Resizeable = true;

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = 10,
            Spacing = 10,
            MinWidth = 680,
            MinHeight = 360,
            InitSubViews = new View[]
            {
                new Label(ResourceString.Placeholder("HexEditDialog.InputLabel")) { MarginBottom = -7 },
                _inputEditor = new TextArea()
                {
                    ThemeClass = ThemeClasses.FixedPitchTextEditor,
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    TextChanged = BuildOutput,
                },
                new Label(ResourceString.Placeholder("HexEditDialog.OutputLabel")) { MarginBottom = -7 },
                _outputEditor = new TextArea()
                {
                    ThemeClass = ThemeClasses.FixedPitchTextEditor,
                    ReadOnly = true,
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        new Button(ResourceString.Placeholder("HexEditDialog.Open")) { Click = Open },
                        new Button(ResourceString.Placeholder("HexEditDialog.Save")) { Click = Save },
                        new OKCancelButtons(Orientation.Horizontal)
                    }
                }
            }
        };
    }

    protected override void OnWillOpen()
    {
        base.OnWillOpen();
        _inputEditor.Text = _initialCode;
        // Built here so that _bytes and the output pane match the initial text before the user
        // makes any edit.
        BuildOutput();
    }

    public string GetText()
    {
        return _inputEditor.Text;
    }

    /// <summary>
    /// Each row holds up to 16 bytes as hex, is padded to full width, and ends with two spaces and
    /// a printable-ASCII column. With sysexOnly set, rows also break at message boundaries: for F0
    /// 43 10 F7 F0 7E F7, the F0 at offset 4 cuts the first row to f0 43 10 f7 and starts a new
    /// row.
    /// </summary>
    public static string FormatHexDump(byte[] val, bool showAddresses, bool sysexOnly)
    {
        if (val == null)
        {
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder();

        int i, chars, end;
        bool sysexActive = false;

        for (i = 0; i < val.Length; i = end)
        {
            if (showAddresses)
            {
                sb.AppendFormat("{0:x5}  ", i);
            }

            end = Math.Min(i + 16, val.Length);

            for (chars = i; chars < end; chars++)
            {
                if (sysexOnly)
                {
                    // An F0 that is not the first byte of its row ends the row just before itself,
                    // so that message starts on a new line.
                    if (chars > i && val[chars] == 0xf0)
                    {
                        end = chars;
                        sysexActive = true;
                        break;
                    }

                    // sysexActive is set only by such a split, so an F7 ends the row right after
                    // itself only for messages that began a row that way; an F0 at offset 0 does
                    // not set it.
                    if (sysexActive && val[chars] == 0xf7)
                    {
                        end = chars + 1;
                        sysexActive = false;
                    }
                }

                sb.Append(val[chars].ToString("x2"));
                sb.Append(' ');
            }

            if (i + 16 > end)
            {
                // Three characters per missing byte keep the ASCII column aligned; for example, a
                // 10-byte row gets 18 spaces.
                sb.Append(new string(' ', (i + 16 - end) * 3));
            }

            sb.Append("  ");

            for (chars = i; chars < end; chars++)
            {
                if (val[chars] >= 32 && val[chars] <= 127)
                {
                    sb.Append((char)val[chars]);
                }
                else
                {
                    sb.Append('.');
                }
            }

            sb.Append(Environment.NewLine);
        }

        return sb.ToString();
    }

    void BuildOutput()
    {
        // Cleared first so that an exception from the builder leaves nothing for Save to write.
        _bytes = null;
        try
        {
            ByteSequenceBuilder code = new ByteSequenceBuilder(_inputEditor.Text);
            _bytes = code.ToBytes(_format);
            _outputEditor.Text = FormatHexDump(_bytes, true, true);
        }
        catch (Exception x)
        {
            _outputEditor.Text = $"{x.Message}";
        }
    }

    void Open()
    {
        FileDialog fd = new FileDialog()
        {
            LoadFileTypes = new string[]
            {
                Localizer.Translate("Data Files (*.syx;*.mid;*.cantabiledata)|*.syx;*.mid;*.none", null),
                "All Files (*.*)|*.*",
            }
        };

        if (!DialogHelpers.PromptForFile(fd))
            return;

        try
        {
            byte[] data = File.ReadAllBytes(fd.FileName);

            // The two-argument overload renders the file as a string literal, which becomes the
            // input text; BuildOutput then refreshes _bytes from that text.
            _inputEditor.Text = FormatHexDump(data, string.Empty);
            BuildOutput();
        }
        catch (Exception x)
        {
            AppLogger.LogError("Failed to read file", x);
            MessageBox.Show(x.Message, MessageBox.Button.Ok, MessageBox.Icon.Information);
        }
    }

    void Save()
    {
        // Save writes the compiled bytes, not the input text, so it refuses when the last build
        // failed or produced nothing.
        if (_bytes == null || _bytes.Length == 0)
        {
            MessageBox.Warning("Nothing to save");
            return;
        }

        FileDialog fd = new FileDialog()
        {
            LoadFileTypes = new string[]
            {
                Localizer.Translate("Data Files (*.syx;*.mid;*.cantabiledata)|*.syx;*.mid;*.none", null),
                "All Files (*.*)|*.*",
            }
        };

        if (!DialogHelpers.PromptForFileWithOption(fd))
            return;

        try
        {
            File.WriteAllBytes(fd.FileName, _bytes);
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate("Failed to save file : {0}", null), fd.FileName), x);
        }
    }

    // Create a CSharp string constant from a byte array
    static string FormatHexDump(byte[] bytes, string linePrefix)
    {
        // Under 16 bytes the result is a single line.
        if (bytes.Length < 16)
            return $"string\"{string.Join(" ", bytes.Select(x => x.ToString("x2")))}\"";

        // For 16 or more bytes, the opening sits on its own line, then come 16 bytes per line,
        // each with linePrefix before it and a space after it, and the closing quote sits on its
        // own line; 20 bytes give one line of 16 and one line of 4.
        StringBuilder sb = new StringBuilder("string\"");
        sb.Append(Environment.NewLine);
        for (int i = 0; i < bytes.Length; i++)
        {
            if ((i % 16) == 0 && i != 0)
                sb.Append(Environment.NewLine);
            sb.AppendFormat("{0}{1:x2} ", linePrefix, bytes[i]);
        }
        sb.Append(Environment.NewLine);
        sb.Append('"');

        return sb.ToString();
    }

    TextEditor GetEditor()
    {
        return _inputEditor;
    }

}
