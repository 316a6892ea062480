/*
 * Lets the user edit a rack host's name and color on a dialog page. The constructor fills the two
 * fields from the host. Validate2 rejects a new name that another rack host already uses. Apply
 * then renames the host and hands a color command to the document's undo stack. Undo and redo of
 * that command both swap the host's color with the one it holds.
 */
#nullable enable
using System;
using Cantabile;
using Cantabile.Racks;
using System.Runtime.CompilerServices;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed partial class LabelEditPage : PagedDialog.DialogPage
{
    public LabelEditPage(RackHost2 host) : base(null, null)
    {
        m_host = host;
        SetName(CantabileEnUs.Rack_EditRack);

        var lc = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 5,
            InitSubViews = [
                new GridLayout
                {
                    Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    Height = AutoSize.WrapContent,
                    InitSubViews = [
                        // Name
                        new Label(CantabileEnUs.Rack_Config_Name),
                        (m_name = new TextField
                        {
                            Text = m_host.GetName(),
                            Width = 240
                        }),

                        // Color
                        new Label(CantabileEnUs.Rack_Config_Color),
                        (m_color = new ColorComboBox()
                        {
                            SelectedItem = m_host.Color,
                            Width = AutoSize.FillParent,
                        }),
                    ],
                },
            ],
        };

        SetView(lc);
    }

    public override void Validate2()
    {
        var ss = m_host.GetDocument();

        // The lookup runs only when the name differs, so keeping the current name never clashes
        // with the host itself.
        if (m_name.Text != m_host.GetName() && ss.FindObject(RoutableObjectKind.RackHost, m_name.Text) is not null)
            throw new ValidationError(string.Format(CantabileEnUs.Rack_Config_NameInUse, m_name.Text), m_name);
    }

    public override void Apply()
    {
        var ss = m_host.GetDocument();

        // Renaming happens only on an actual change, so an untouched name makes no rename call.
        if (m_name.Text != m_host.GetName())
            ss.RenameObject(m_host, m_name.Text);

        // A color command is queued even when the combo still shows the host's color. In that case
        // Set finds the values equal and leaves the host unchanged.
        ColorChangeCommand ua = new (m_host);

        ua.Color = m_color.SelectedItem;

        ss.GetUndoStack().Execute(ua);

        base.Apply();
    }

    RackHost2 m_host;
    TextField m_name;
    ColorComboBox m_color;

    // Undoable change of the rack's color
    private sealed partial class ColorChangeCommand : UndoableAction<RackDocument>
    {
        public ColorChangeCommand(RackHost2 host)
        {
            m_host = host;
        }

        RackHost2 m_host;
        public BasicColor Color;

        /// <summary>
        /// Calls propertyChanged only when the values differ, and returns the value from before the
        /// change. Example: host Red, Color Blue; Redo sets the host to Blue and stores Red, and
        /// the next call swaps them back.
        /// </summary>
        T Set<T>(T valueToBeAdjusted, T newValue, Action<T> propertyChanged)
        {
            if (!Object.Equals(newValue, valueToBeAdjusted))
                propertyChanged(newValue);
            return valueToBeAdjusted;
        }

        /// <summary>
        /// Swaps the host's color with the stored one, so the stored one is the color to go back to.
        /// </summary>
        public override void Redo(RackDocument document)
        {
            Color = Set(m_host.Color, Color, SetColor);
        }

        public override void Undo(RackDocument document)
        {
            // The swap is its own inverse, so undoing is the same step as redoing.
            Redo(document);
        }

        private void SetColor(BasicColor color)
        {
            m_host.Color = color;
        }
    }
}
