/*
 * A multi-line, wrapping plain-text editor placed inside a scroll view whose vertical scroll bar
 * is always shown. Theme values (font, colors, padding) are resolved against the current
 * ControlState and pushed into the inherited editor view. They are pushed again when the theme
 * reloads or a state change alters a resolved color. Accessibility sees the control as one Edit
 * element whose value is the text.
 */
using System.Collections.Generic;
namespace Topten.GuiKit;

public class TextArea : TextEditor
{
    class ThemeData
    {
        public Font Font = SystemMetrics.DefaultFont;
        public double SpinnerWidth = 15;
        public IColor TextColor = Color.Black;
        public IColor SelectionColor = Color.White;
        public IColor SelectionHandleColor = Color.White;
        public IColor CaretColor = Color.White;
        public EdgeInsets Padding = EdgeInsets.Zero;
    }
    /// <summary>
    /// Starts with built-in defaults, so the constructor can configure the editor before any theme
    /// loads.
    /// </summary>
    ThemeData _themeData = new ThemeData();

    public TextArea()
    {
        ThemeClass = "TextArea";
        TakesFocus = true;
        TabStop = true;

        // _editorView already exists here because the TextEditor base constructor runs first.
        _scrollView = new ScrollView()
        {
            VerticalScrollBarStyle = ScrollBarStyle.Show,
            ContentView = _editorView,
        };
        _editorView.Document.SingleLineMode = false;
        _editorView.Document.LineWrap = true;

        SubViews.Add(_scrollView);

        ConfigureEditorStyle();
        ConfigureEditorView();
    }
    ScrollView _scrollView;

    public bool ReadOnly
    {
        get => ControlState.HasFlag(ControlState.ReadOnly);
        set
        {
            // Clears the ReadOnly bit and sets it again only when value is true, leaving other
            // state flags untouched, then mirrors the result into the editor view.
            ControlState = (ControlState & ~ControlState.ReadOnly) | (value ? ControlState.ReadOnly : 0);
            _editorView.ReadOnly = ReadOnly;
        }
    }

    protected override void OnLayoutSubviews()
    {
        base.OnLayoutSubviews();

        if (_scrollView != null)
        {
            var boundsPixel = DpiContent.ToPixels(GetClientRect());
            // The scroll view fills the client rect, converted to pixels.
            _scrollView.Layout(boundsPixel, Gravity.Fill);
        }
    }

    protected override void OnGeometryChanged(GeometryFlag flags)
    {
        InvalidateLayout();
        base.OnGeometryChanged(flags);
    }

    protected override void OnControlStateChanged(ControlState oldState)
    {
        // Restyling happens only when a color resolves differently for the old and new states.
        if (_themeData.TextColor.DoesNeedRedraw(oldState, this.ControlState))
            ConfigureEditorStyle();

        if (_themeData.SelectionColor.DoesNeedRedraw(oldState, this.ControlState) || _themeData.CaretColor.DoesNeedRedraw(oldState, this.ControlState))
            ConfigureEditorView();

        base.OnControlStateChanged(oldState);
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();

        var newThemeData = this.GetThemeClass<ThemeData>();
        // Reconfiguring, applying Padding as document margins and resetting undo all happen only
        // when the loaded theme data differs from what is already applied.
        if (newThemeData != _themeData)
        {
            _themeData = newThemeData;
            ConfigureEditorView();
            ConfigureEditorStyle();
            _editorView.Document.SetMargins((float)_themeData.Padding.Left, (float)_themeData.Padding.Top, (float)_themeData.Padding.Right, (float)_themeData.Padding.Bottom);

            // Undo history is cleared only after a restyle; an unchanged reload keeps it.
            _editorView.Document.UndoManager.Clear();
        }
    }

    protected override View FindViewToTakeFocus()
    {
        return _editorView;
    }

    public Font Font
    {
        get => _font;
        set
        {
            // An explicit font overrides the theme font, and setting null falls back to the theme
            // font.
            _font = value;
            ConfigureEditorStyle();
        }
    }
    Font _font;

    private void ConfigureEditorStyle()
    {
        var font = this.Font ?? _themeData.Font;
        // A new default style is built each time, with the text color resolved for the current
        // state and converted for Skia.
        _editorView.Document.DefaultStyle = new Topten.RichTextKit.Style
        {
            FontFamily = font.FamilyName,
            FontSize = (float)font.Size,
            FontWeight = font.Weight,
            TextColor = _themeData.TextColor.Resolve(this.ControlState).ToSK()
        };
        _editorView.Invalidate();
    }

    void ConfigureEditorView()
    {
        // Colors are resolved for the current ControlState, so OnControlStateChanged calls this
        // again when they would change.
        _editorView.SelectionColor = _themeData.SelectionColor.Resolve(this.ControlState);
        _editorView.SelectionHandleColor = _themeData.SelectionHandleColor.Resolve(this.ControlState);
        _editorView.SelectionHandleColor = _themeData.SelectionHandleColor.Resolve(this.ControlState);
        _editorView.CaretColor = _themeData.CaretColor.Resolve(this.ControlState);
    }

    protected override AutomationPeerView OnCreateAutomationPeer()
    {
        return new AutomationTextArea(this);
    }

    public override AutomationPeer HitTestAutomation(VectorI pointPixels)
    {
        // Hit test it
        var peer = base.HitTestAutomation(pointPixels);
        // A hit anywhere inside, including on the inner editor or scroll view, reports this
        // control's own peer, which matches the empty child list below.
        if (peer == null)
            return null;

        return this.AutomationPeer;
    }

    public class AutomationTextArea : AutomationPeerView<TextArea>, IAutomationPatternValue
    {
        public AutomationTextArea(TextArea owner) : base(owner)
        {
        }

        protected override AutomationControlType GetControlType()
        {
            return AutomationControlType.Edit;
        }

        protected override bool GetIsContent()
        {
            return true;
        }

        protected override bool GetIsControl()
        {
            return true;
        }

        public override IEnumerable<AutomationPeer> GetChildren()
        {
            // No child peers: the text area is one leaf element.
            yield break;
        }

        string IAutomationPatternValue.GetValue()
        {
            return Owner.Text;
        }

        void IAutomationPatternValue.SetValue(string value)
        {
            // Goes through the Text setter, so CRLF becomes LF and the whole text is selected
            // afterwards.
            Owner.Text = value;
        }

        bool IAutomationPatternValue.GetIsReadOnly()
        {
            return Owner.ControlState.HasFlag(ControlState.ReadOnly);
        }
    }

    public override string OnGetClassName() => "Edit";
}
