/*
 * Wraps a plain-text TextEditorView and exposes its text, selection and placeholder. It relays the
 * view's change events to the public SelectionChanged and TextChanged callbacks only while a host
 * is attached. Subclasses place _editorView in their own view tree.
 */
using Topten.RichTextKit;
using Topten.RichTextKit.Editor;

namespace Topten.GuiKit;

public class TextEditor : BorderFrame
{
    public TextEditor()
    {
        _editorView = new TextEditorView
        {
            Background = null,
        };
        _editorView.Document.PlainTextMode = true;
        _editorView.SelectionChanged += () =>
        {
            OnSelectionChanged();
        };
        _editorView.TextChanged += () =>
        {
            OnTextChanged();
        };
    }

    public TextRange Selection
    {
        get => _editorView.Selection;
        set => _editorView.Selection = value;
    }

    public string Text
    {
        get => _editorView.Document.Text;
        set
        {
            if (Text != value)
            {
                // Selection notifications are muted while the document text is replaced, and CRLF
                // is turned into LF first.
                _suppressSelectionChange = true;
                _editorView.Document.Text = value?.Replace("\r\n", "\n");
                _suppressSelectionChange = false;
            }
            // Runs even when the text is unchanged, and outside the muted section, so the
            // selection change it causes is not suppressed.
            _editorView.SelectAll();
        }
    }

    public string PlaceholderText
    {
        get => _editorView.PlaceholderText;
        set => _editorView.PlaceholderText = value;
    }
    
    public void ReplaceText(TextRange range, string text)
    {
        _editorView.Document.ReplaceText(_editorView, range, text, EditSemantics.None);
    }

    public void ReplaceSelection(string text)
    {
        _editorView.Document.ReplaceText(_editorView, Selection, text, EditSemantics.None);
    }

    public System.Action SelectionChanged;
    bool _suppressSelectionChange = false;

    public System.Action TextChanged;

    protected virtual void OnSelectionChanged()
    {
        // Nothing is raised before a host is attached, or while the Text setter is replacing
        // content.
        if (!IsHostAttached || _suppressSelectionChange)
            return;

        SelectionChanged?.Invoke();
    }

    protected virtual void OnTextChanged()
    {
        if (IsHostAttached)
            TextChanged?.Invoke();
    }

    private protected TextEditorView _editorView;
}
