namespace Topten.GuiKit
{
    /// <summary>
    /// A row of a table: its content fills it, and it knows whether a table is hosting it or
    /// it stands on its own (eg: while dragged)
    /// </summary>
    public class TableRow : FrameLayout
    {
        public TableRow(string themeClass)
        {
            ThemeClass = themeClass;
        }

        bool _tableHosted;

        /// <summary>
        /// True while a table hosts the row (set by the table)
        /// </summary>
        public bool TableHosted
        {
            get => _tableHosted;
            set
            {
                if (_tableHosted == value)
                    return;
                _tableHosted = value;
                OnTableHostedChanged();
            }
        }

        /// <summary>
        /// Called when the row moves between a table and standing on its own
        /// </summary>
        protected virtual void OnTableHostedChanged()
        {
            InvalidateLayout();
        }

        public override string OnGetClassName() => "TableRow";
    }
}
