/*
 * Edits a sys-ex script and shows a live hex preview of the bytes it evaluates to. The script is
 * compiled with SysexExpression and evaluated against a scope of local and global names. The
 * result is kept in _previewBytes. Export writes exactly those bytes. Import goes the other way:
 * it turns a file's bytes into a hex literal script and then re-evaluates it.
 */
using System;
using System.Linq;
using System.Text;

using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.GuiKit.Layouts;
using Cantabile.Utils;


namespace Cantabile.Dialogs
{
    using static Translation;

    public class SysExDialog : Dialog
    {
        /// <summary>
        /// The binding supplies the current source value and user notes, so the script can refer to
        /// them as "value" and "userNote". The layout must be built before UpdatePreview runs,
        /// because that method writes into _preview.
        /// </summary>
        public SysExDialog(Binding binding, string sysex)
        {
            this.Title = T("Sys-Ex Data");
            this.Resizeable = true;

            var localScope = new NameScope();
            localScope.Add("value", binding.GetSourceValue());
            localScope.Add("userNote", binding.UserNotes);

            // Both scopes are combined so the script sees the two local names and every global
            // name. The result is stored for each later evaluation.
            var scope = new CompositeScope();
            scope.Add(localScope);
            scope.Add(CantabileApp.Instance.Environment.GlobalScope);
            _scope = scope;
            
            this.Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 10,
                MinWidth = 680,
                MinHeight = 360,
                InitSubViews = new View[]
                {
                    new Label("&Sys-Ex Data:") { MarginBottom = -7 },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        InitSubViews=new View[]
                        {
                            _textField = new TextArea()
                            {
                                ThemeClass = "TextAreaFixedPitch",
                                Width = -1,
                                Height = -1,
                                Text = sysex,
                                TextChanged = UpdatePreview,
                            },
                            new Button("▶")
                            {
                                GravityOverride = Gravity.TopCenter,
                                PopupMenu = new SysexExpressionMenu(() => _textField),
                                PopupMenuAlignment = Gravity.BottomLeft,
                            }
                        }
                    },
                    new Label("&Preview:") { MarginBottom = -7 },
                    _preview = new TextArea()
                    {
                        ThemeClass = "TextAreaFixedPitch",
                        ReadOnly = true,
                        Width = -1,
                        Height = -1,
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = -2,
                        Spacing = 5,
                        InitSubViews = new View[]
                        {
                            new Button(T("&Import...")) { Click = OnImport },
                            new Button(T("E&xport...")) { Click = OnExport },
                            new OKCancelButtons(Orientation.Horizontal)
                        }
                    }
                }
            };

            // This fills the preview and _previewBytes for the initial script, so Export works
            // before any edit is made.
            UpdatePreview();
        }

        Utils.IExpressionScope _scope;
        TextArea _textField;
        TextArea _preview;
        /// <summary>
        /// These are the bytes from the last evaluation that succeeded. The field is null after a
        /// failed one, which makes Export refuse to write.
        /// </summary>
        byte[] _previewBytes;

        /// <summary>
        /// This is the raw script text, not the evaluated bytes. The caller stores it and evaluates
        /// it again later.
        /// </summary>
        public string SysExScript
        {
            get
            {
                return _textField.Text;
            }
        }

        /// <summary>
        /// Builds a hex dump with up to 16 bytes per row, then a "| " column showing bytes 32–127
        /// as characters and every other byte as a dot. For example, with offsets and F0 wrapping,
        /// F0 01 F7 F0 02 F7 gives two rows. The first is "0000: F0 01 F7 " followed by padding.
        /// The second begins "0003: F0 02 F7".
        /// </summary>
        public static string FormatBytes(byte[] bytes, bool includeOffset, bool wrapOnF0)
        {
            if (bytes == null)
                return "";

            var sb = new StringBuilder();

            for (int i = 0; i < bytes.Length;)
            {
                if (includeOffset)
                {
                    sb.AppendFormat("{0:X4}: ", i);
                }

                var end = Math.Min(i + 16, bytes.Length);

                for (int j = i; j < end; j++)
                {
                    // When wrapping is on, an F0 that is not the first byte of a row ends that row
                    // early, so each message starts on a line of its own.
                    if (wrapOnF0 && j > i && bytes[j] == 0xF0)
                    {
                        end = j;
                        break;
                    }
                    sb.Append(bytes[j].ToString("X2"));
                    sb.Append(" ");
                }

                // A short row is padded with three spaces per missing byte, which keeps the "| "
                // column lined up with the full rows.
                if (i + 16 > end)
                {
                    sb.Append(new string(' ', (i + 16 - end) * 3));
                }

                sb.Append("| ");

                for (int j = i; j < end; j++)
                {
                    if (bytes[j] >= 32 && bytes[j] <= 127)
                    {
                        sb.Append((char)bytes[j]);
                    }
                    else
                    {
                        sb.Append(".");
                    }
                }

                sb.Append(Environment.NewLine);

                // The next row starts wherever this one stopped, which may be before i + 16 when
                // the row wrapped on an F0.
                i = end;
            }

            return sb.ToString();
        }

        /// <summary>
        /// This runs on each text change. The bytes are reset first so that a script with an error
        /// can't leave stale bytes for Export. On failure, the preview shows the error message
        /// instead of a dump.
        /// </summary>
        void UpdatePreview()
        {
            _previewBytes = null;
            try
            {
                var expression = new SysexExpression(_textField.Text);
                _previewBytes = expression.Eval(_scope);
                _preview.Text = FormatBytes(_previewBytes, true, true);
            }
            catch (Exception x)
            {
                Log.Exception("Error updating sys-ex preview for '" + _textField.Text + "'", x);
                _preview.Text = string.Format("Error in sys-ex data: {0}", x.Message);
            }
        }

        void OnImport()
        {
            var t = new FileDialog();
            t.LoadFileTypes = new string[] { T("Sys-Ex Files"), "*.syx" };
            if (!t.PromptOpen())
                return;

            try
            {
                var bytes = System.IO.File.ReadAllBytes(t.FileName);
                // The imported bytes replace the script as a plain hex literal, so any expressions
                // that were in the old script are lost.
                _textField.Text = FormatBytes(bytes, "");
                UpdatePreview();
            }
            catch (Exception x)
            {
                Log.Exception("Error importing sys-ex file", x);
                MessageBox.Show(x.Message);
            }
        }

        void OnExport()
        {
            // Nothing is written when the last evaluation failed or produced no bytes.
            if (_previewBytes == null || _previewBytes.Length == 0)
            {
                MessageBox.Warning("Nothing to export");
                return;
            }

            var t = new FileDialog();
            t.LoadFileTypes = new string[] { T("Sys-Ex Files"), "*.syx" };
            if (!t.PromptSave())
                return;

            try
            {
                System.IO.File.WriteAllBytes(t.FileName, _previewBytes);
            }
            catch (Exception x)
            {
                Log.Exception("Error exporting sys-ex file", x);
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Produces a hex literal in the form x"..." that SysexExpression can read back. Fewer than
        /// 16 bytes stay on one line, for example x"F0 43 F7", and an empty array gives x"".
        /// Sixteen or more bytes are spread over several lines, 16 per line, with the quotes on
        /// lines of their own.
        /// </summary>
        static string FormatBytes(byte[] bytes, string prefix)
        {
            if (bytes.Length >= 16)
            {
                var sb = new StringBuilder();
                sb.Append("x\"");
                sb.Append(Environment.NewLine);
                for (int i=0; i<bytes.Length; i++)
                {
                    if (i % 16 == 0 && i != 0)
                        sb.Append(Environment.NewLine);

                    sb.AppendFormat("{0}{1:X2} ", prefix, bytes[i]);
                }
                sb.Append(Environment.NewLine);
                sb.Append("\"");
                return sb.ToString();
            }
            else
            {
                return string.Format("x\"{0}\"", string.Join(" ", bytes.Select(x => x.ToString("X2"))));
            }
        }
    }
}
