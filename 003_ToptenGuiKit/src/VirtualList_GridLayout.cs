using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Describes which directions to lay out items in a virtual list
    /// </summary>
    public enum GridLayoutDirection
    {
        /// <summary>
        /// Layout items left to right, then down
        /// </summary>
        AcrossThenDown,

        /// <summary>
        /// Layout items down, then across
        /// </summary>
        DownThenAcross,
    }

    /// <summary>
    /// Implements a grid layout for a virtual list
    /// </summary>
    public class VirtualListGridLayout : IVirtualListLayout
    {
        // Configuration
        int _numColumns;
        /// <summary>
        /// Starts at 1 so column arithmetic never divides by zero before ResolveColumnCount first
        /// runs.
        /// </summary>
        int _numColumnsResolved = 1;
        GridLayoutDirection _gridLayoutDirection = GridLayoutDirection.DownThenAcross;
        double _rowHeight = 40;

        // Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public VirtualListGridLayout()
        {
        }

        /// <summary>
        /// Get/set the column width (used when <see cref="NumberOfColumns"/> is not specified)
        /// </summary>
        public double AutoColumnWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Get/set the list's layout direction
        /// </summary>
        public GridLayoutDirection LayoutDirection
        {
            get => _gridLayoutDirection;
            set
            {
                if (_gridLayoutDirection != value)
                {
                    _gridLayoutDirection = value;
                    _site?.ReloadData();
                }
            }
        }

        /// <summary>
        /// Get/set the number of columns being used
        /// </summary>
        public int NumberOfColumns
        {
            get => _numColumns;
            set
            {
                // A value of 0 or less means the count comes from AutoColumnWidth; with no site
                // yet it is only stored and resolved later.
                _numColumns = value;
                if (_site != null)
                {
                    ResolveColumnCount();
                    _site.ReloadData();
                }
            }
        }

        /// <summary>
        /// Get/set the row height in DIPs
        /// </summary>
        public double RowHeight
        {
            get => _rowHeight;
            set
            {
                _rowHeight = value;
                _site?.ReloadData();
            }
        }

        /// <summary>
        /// Get/set the section header height in DIPs
        /// </summary>
        public double SectionHeaderHeight
        {
            get => _sectionHeaderHeight;
            set
            {
                _sectionHeaderHeight = value;
                _site?.ReloadData();
            }
        }

        IVirtualListLayoutSite _site;
        /// <summary>
        /// Set just before a vertical step returns, so the current-item change it causes does not
        /// overwrite the remembered column.
        /// </summary>
        bool _ignoreNextSelectionChange;
        int _itemCount;
        double _sectionHeaderHeight = 40;
        List<SectionInfo> _sections = new List<SectionInfo>();
        /// <summary>
        /// Column kept across vertical moves so stepping through short rows returns to the starting
        /// column; null means use the current item's column.
        /// </summary>
        int? _lastCurrentColumn;

        bool IVirtualListLayout.WantsHorizontalNavigation => true;

        // Support vertical and horizontal navigation
        bool IVirtualListLayout.WantsVerticalNavigation => true;

        void IVirtualListLayout.SetSite(IVirtualListLayoutSite listview)
        {
            // Store it
            _site = listview;
        }

        /// <summary>
        /// Includes header items, one per headed section.
        /// </summary>
        int IVirtualListLayout.CurrentItemCount => _itemCount;        

        void IVirtualListLayout.StartUpdates()
        {
        }

        void IVirtualListLayout.EndUpdates()
        {
            BuildSectionMap();
        }

        void IVirtualListLayout.ReloadItems()
        {
            // Regenerate section map
            BuildSectionMap();
        }

        void IVirtualListLayout.RemeasureItem(int index)
        {
            // Nothing to do
        }

        void IVirtualListLayout.InsertItem(int index)
        {
            // Only the count changes; the section map is rebuilt on EndUpdates or ReloadItems, so
            // geometry is stale until then.
            _itemCount++;
        }

        void IVirtualListLayout.DeleteItem(int index)
        {
            _itemCount--;
        }

        int IVirtualListLayout.NavigateStep(int from, int dx, int dy)
        {
            if (dx != 0)
            {
                return FindHorizontalCell(from, dx);
            }

            return FindVerticalCell(from, dy);

        }

        int IVirtualListLayout.NavigatePage(int from, int direction, int pageSize)
        {
            if (from < 0 || from >= _itemCount)
            {
                if (_itemCount == 0)
                    return -1;
                else
                    return 0;
            }

            // Get the current item rect and work out where we want to go
            // This will be the top of the current item +/- a page
            var rc = ((IVirtualListLayout)this).GetItemRect(from);
            // Example: item top at 400 px, page 300 px, direction -1 gives a target of 100 px.
            int targetY = rc.Top + pageSize * direction;


            // Work out the section the target Y is within
            int offsetOfSection;
            int section = HitTestSection(targetY, out offsetOfSection);

            // Work out the local Y
            int localy = targetY - offsetOfSection;

            // Clamp the section and local y
            if (section < 0)
            {
                section = 0;
                localy = 0;
            }

            if (section >= _sections.Count)
            {
                section = _sections.Count - 1;
                // Clamps to the last pixel row of the last section.
                localy = _sections[section].totalHeight - 1;
            }

            // Get the section
            var sinfo = _sections[section];

            // Hit test within the section
            int sectionItem = HitTestWithinSection(localy, section);

            // If at section header, nothing we can do
            if (sectionItem < 0)
            {
                // Return the header item
                return sinfo.baseIndex - 1;
            }

            // Get the section and index in section for the current item
            int fromSection, fromSectionItem;
            ItemToSection(from, out fromSection, out fromSectionItem);

            // Work out the column we want to be in
            int targetColumn = (_lastCurrentColumn ?? _sections[fromSection].ColumnOfSectionItem(fromSectionItem));

            // Try to find an item to occupy the target position or one on the same row to the left
            for (int i = targetColumn; i >= 0; i--)
            {
                int sectionItemToTry;

                if (DownThenAcross)
                {
                    sectionItemToTry = i * sinfo.rowCount + sectionItem;
                }
                else
                {
                    sectionItemToTry = sectionItem * _numColumnsResolved + i;
                }

                if (sectionItemToTry < sinfo.itemCount)
                {
                    return sinfo.baseIndex + sectionItemToTry;
                }
            }

            return -1;
        }

        SizeI IVirtualListLayout.ContentSize
        {
            get
            {
                // Width is 0 because the columns share the visible width and only vertical
                // scrolling is needed.
                return new SizeI(0, TotalHeight);
            }
        }

        bool IVirtualListLayout.HitTest(VectorI pt, out int item)
        {
            item = HitTest(pt.X, pt.Y);
            // HitTest gives -1 above the content and the item count below it; both are rejected
            // here.
            return item >= 0 && item < _itemCount;
        }

        bool IVirtualListLayout.HitTestInsertPoint(VectorI point, out int item, out Gravity edge)
        {
            item = -1;
            edge = Gravity.Default;

            // Empty?
            if (_itemCount == 0)
                return false;

            // Hit test point
            item = HitTest(point.X, point.Y);

            // Before start
            if (item < 0)
            {
                item = 0;
                // A point above the content becomes an insert before the first item, on the
                // leading edge for the layout direction.
                edge = (_gridLayoutDirection == GridLayoutDirection.AcrossThenDown) ? Gravity.Left : Gravity.Top;
                return true;
            }

            // After last
            if (item >= _itemCount)
            {
                item = _itemCount - 1;
                edge = (_gridLayoutDirection == GridLayoutDirection.AcrossThenDown) ? Gravity.Right : Gravity.Bottom;
                return true;
            }

            // Otherwise use horizontal or vertical midpoints depending on grid direction
            var rc = ((IVirtualListLayout)this).GetItemRect(item);

            // Across-then-down places neighbours side by side, so the horizontal midpoint picks
            // the edge; otherwise the vertical midpoint does.
            if (_gridLayoutDirection == GridLayoutDirection.AcrossThenDown)
            {
                if (point.X < rc.Center.X)
                    edge = Gravity.Left;
                else
                    edge = Gravity.Right;
            }
            else
            {
                if (point.Y < rc.Center.Y)
                    edge = Gravity.Top;
                else
                    edge = Gravity.Bottom;
            }
            return true;
        }

        void IVirtualListLayout.OnBoundsChanged()
        {
            // Recalculate column count - if the control is resized so that the column count
            // changes, we need to rebuild the layout before trying to work out the visible
            // list area.
            ResolveColumnCount();
        }

        RectangleI IVirtualListLayout.GetItemRect(int Item)
        {
            // Negative value never has an associated rect
            if (Item < 0)
                return RectangleI.Empty;

            // Convert to section/row&col
            if (!ItemToSection(Item, out int sectionIndex, out int sectionItem))
                return RectangleI.Empty;

            var si = _sections[sectionIndex];

            // Header?
            if (sectionItem < 0)
            {
                // A header spans the full visible width rather than one column.
                return new RectangleI(0, CalculateYOffsetOfRow(sectionIndex, -1), _site.VisibleBoundsPixels.Width, _site.PixelScale.ToPixels(SectionHeaderHeight));
            }

            // Return the rect of the item's row & column within that section
            int row = si.RowOfSectionItem(sectionItem);
            // Example: a column width of 100 px puts column 2 at x = 200.
            return new RectangleI(si.ColumnOfSectionItem(sectionItem) * ColumnWidthPixels, CalculateYOffsetOfRow(sectionIndex, row), ColumnWidthPixels, _site.PixelScale.ToPixels(RowHeight));
        }

        IEnumerable<VirtualListItemLayout> IVirtualListLayout.GetLayout(RectangleI Bounds)
        {
            // Find the first section we can see
            int firstVisibleItem = HitTest(0, Bounds.Top);
            // A top edge above the content starts from the first item.
            if (firstVisibleItem < 0)
                firstVisibleItem = 0;
            if (_sections.Count == 0 || firstVisibleItem >= _itemCount)
                yield break;
            ItemToSection(firstVisibleItem, out int section, out int sectionItem);

            // End if all sections before bounds
            if (section >= _sections.Count)
                yield break;

            // Get the row info
            var si = _sections[section];
            int row = si.RowOfSectionItem(sectionItem);

            // Calculate pixel position and stop point for the top row
            int yPos = CalculateYOffsetOfRow(section, row);
            int yPosStop = Bounds.Bottom;

            // Calculate the item's layout
            int rowHeight = _site.PixelScale.ToPixels(_rowHeight);
            int columnWidth = ColumnWidthPixels;
            int sectionHeightPixels = _site.PixelScale.ToPixels(SectionHeaderHeight);

            // Enumerate items...
            while (yPos <= yPosStop && section < _sections.Count)
            {
                var si2 = _sections[section];

                // Row -1 stands for the section header; after emitting it, the loop continues with
                // row 0.
                if (row == -1)
                {
                    // Create item info for section header
                    yield return new VirtualListItemLayout()
                    {
                        item = si2.baseIndex - 1,
                        position = new RectangleI(0, yPos,
                                                  Bounds.Width, sectionHeightPixels),
                    };

                    yPos += sectionHeightPixels;
                    row++;
                    continue;
                }

                // End of section?
                if (row >= si2.rowCount)
                {
                    // After a section's last row, the next section starts at its header row.
                    section++;
                    row = -1;
                    continue;
                }

                // Add the cells
                for (int column = 0; column < _numColumnsResolved; column++)
                {
                    int sectionItemIndex;

                    if (DownThenAcross)
                    {
                        // Example: 3 rows per column, row 1, column 2 gives section item 7.
                        sectionItemIndex = (row + column * si2.rowCount);
                    }
                    else
                    {
                        sectionItemIndex = row * _numColumnsResolved + column;
                    }

                    // Later columns in this row hold higher indexes, so the first missing cell
                    // ends the row.
                    if (sectionItemIndex >= si2.itemCount)
                        break;

                    yield return new VirtualListItemLayout()
                    {
                        item = si2.baseIndex + sectionItemIndex,
                        position = new RectangleI(column * columnWidth, yPos, columnWidth, rowHeight),
                    };
                }

                yPos += rowHeight;
                row++;
            }
        }

        int IVirtualListLayout.ConvertInsertMarker(int target, Gravity edge)
        {
            // Convert a drop on the trailing edge of an item into an insert after it
            if (edge == Gravity.Bottom || edge == Gravity.Right)
            {
                // A target at or past the count is left as is, meaning an insert at the end.
                if (target < _itemCount)
                    return target + 1;
            }

            return target;
        }

        bool IVirtualListLayout.GetInsertMarker(int insertPosition, out int item, out Gravity edge)
        {
            // Convert an insert after the last item to the end edge of the previous item
            item = insertPosition;
            edge = (_gridLayoutDirection == GridLayoutDirection.AcrossThenDown) ? Gravity.Left : Gravity.Top;
            if (item >= _itemCount)
            {
                // Last item, show after
                item = item - 1;
                edge = (_gridLayoutDirection == GridLayoutDirection.AcrossThenDown) ? Gravity.Right : Gravity.Bottom;
            }


            // False only when there is nothing to mark, such as position 0 in an empty list.
            return (item >= 0);
        }

        void IVirtualListLayout.OnCurrentItemChanged(int item)
        {
            // Called when the current selected item has changed
            // Ignore if we're navigating vertically we want to try and maintain the column
           

            if (_ignoreNextSelectionChange)
            {
                _ignoreNextSelectionChange = false;
                return;
            }

            // Calculate the new column the cell is in
            int section, sectionItem;
            if (ItemToSection(item, out section, out sectionItem))
            {
                // Headers do not change the remembered column.
                if (sectionItem>=0)
                    _lastCurrentColumn = _sections[section].ColumnOfSectionItem(sectionItem);
            }
        }

        // Get the total height in pixels for all sections
        int TotalHeight
        {
            get
            {
                return CalculateYOffsetOfRow(_sections.Count, 0);
            }
        }

        // Work out how many rows are required to store X number of items
        static int RequiredRows(int items, int columns)
        {
            // Ceiling division; 7 items in 3 columns need 3 rows. Columns are always at least 1
            // after resolution.
            int rows = items / columns;
            if ((items % columns) != 0)
                rows++;
            return rows;
        }

        // Finish building a section
        private void FinalizeSection(SectionInfo si)
        {
            si.rowCount = RequiredRows(si.itemCount, _numColumnsResolved);
            // Height = optional header + rows × row height, in pixels. Example: 40 + 3 × 40 = 160.
            si.totalHeight = (si.hasHeader ? _site.PixelScale.ToPixels(SectionHeaderHeight) : 0) + _site.PixelScale.ToPixels(RowHeight) * si.rowCount;
        }

        // Recalculate the layout
        private void RecalculateLayout()
        {
            foreach (var si in _sections)
            {
                FinalizeSection(si);
            }
        }

        // Build the section map
        private void BuildSectionMap()
        {
            _sections.Clear();

            // Create sections
            int count = _site.Provider.GetItemCount();
            SectionInfo current = null;
            for (int i = 0; i < count; i++)
            {
                if (_site.Provider.IsHeaderItem(i))
                {
                    // Start new section
                    current = new SectionInfo(this);
                    _sections.Add(current);
                    current.hasHeader = true;
                    // A headed section's baseIndex is the first item after the header; the header
                    // item is baseIndex - 1.
                    current.baseIndex = i + 1;
                }
                else
                {
                    // Items before the first header form a section with no header.
                    if (current == null)
                    {
                        // Create a section for the non-headed items at the start
                        current = new SectionInfo(this);
                        _sections.Add(current);
                        current.hasHeader = false;
                        current.baseIndex = i;
                    }

                    current.itemCount++;
                }
            }

            // Finalize sections
            _itemCount = 0;
            for (int i = 0; i < _sections.Count; i++)
            {
                FinalizeSection(_sections[i]);
                // The item count includes each header item, so it matches the provider's indexes.
                _itemCount += (_sections[i].hasHeader ? 1 : 0) + _sections[i].itemCount;
            }
        }

        private void ResolveColumnCount()
        {
            int previousColumnNumber = _numColumnsResolved;
            _numColumnsResolved = CalculateColumnCount();

            // The remembered column may not exist under the new count, and row counts depend on
            // the column count, so both are redone.
            if (previousColumnNumber != _numColumnsResolved)
            {
                _lastCurrentColumn = null;
                RecalculateLayout();
            }
        }

        // Calculate the number of columns
        int CalculateColumnCount()
        {
            if (_numColumns > 0)
                return _numColumns;

            int columns = 1;
            if (AutoColumnWidth != 0)
            {
                // Calculate the number of columns
                columns = _site.VisibleBoundsPixels.Width / _site.PixelScale.ToPixels(AutoColumnWidth);

                // Don't allow zero columns
                if (columns < 1)
                    columns = 1;
            }
            return columns;
        }

        // Calculate the pixel Y position of a given row within section
        // Works for the offset to header at -1, even the height of the section itself (with
        // section set one past the end).
        public int CalculateYOffsetOfRow(int section, int row)
        {
            if (section < 0)
                return 0;

            // Get the height of preceding sections
            int pos = 0;
            for (int i = 0; i < section && i < _sections.Count; i++)
            {
                pos += _sections[i].totalHeight;
            }

            // Check not trying to get a row for an off-the-end section
            if (section >= _sections.Count)
                return pos;

            // Row -1 gives the top of the section, where its header starts.
            if (row < 0)
                return pos;

            // Add in rows for the current section
            return pos + (_sections[section].hasHeader ? _site.PixelScale.ToPixels(SectionHeaderHeight) : 0) + _site.PixelScale.ToPixels(RowHeight) * row;
        }

        // Get the section/row for a list item
        // Returns section & sectionItem for the item
        // sectionItem will be set to -1 if the item is a header
        // (returns false, and section & itemInSection out of bounds if
        // invalid item specified)
        bool ItemToSection(int item, out int section, out int itemInSection)
        {
            // Linear scan over the sections, so each lookup costs time proportional to the section
            // count.
            for (int i = 0; i < _sections.Count; i++)
            {
                var si = _sections[i];

                // Is it the header item?
                if (si.hasHeader && si.baseIndex - 1 == item)
                {
                    section = i;
                    itemInSection = -1;
                    return true;
                }

                // Within this sections items?
                if (item >= si.baseIndex && item - si.baseIndex < si.itemCount)
                {
                    section = i;
                    itemInSection = item - si.baseIndex;
                    return true;
                }
            }

            // Not found
            section = _sections.Count;
            itemInSection = -1;
            return false;
        }

        // Hit test for a section given a y pixel coordinate.
        // Returns the section index (-1 if above the first section,
        // the section count if below the last one) and the
        // y offset of that section.
        int HitTestSection(int y, out int yOffsetOfSection)
        {
            yOffsetOfSection = 0;
            if (y < 0)
                return -1;

            int pos = 0;
            for (int i = 0; i < _sections.Count; i++)
            {
                yOffsetOfSection = pos;
                pos += _sections[i].totalHeight;
                if (y < pos)
                    return i;
            }

            yOffsetOfSection = pos;
            return _sections.Count;
        }

        // Hit test a section for a given y coord to fine the row number
        int HitTestWithinSection(int y, int section)
        {
            // Header?
            if (_sections[section].hasHeader)
            {
                int headerHeight = _site.PixelScale.ToPixels(SectionHeaderHeight);
                if (y < headerHeight)
                    return -1;
                y -= headerHeight;
            }

            // Returns the row within the section's item area; -1 marks the header.
            return y / _site.PixelScale.ToPixels(RowHeight);
        }

        // Hit test a section for a give x,y coord to find the row and column
        int HitTestWithinSection(int x, int y, int section)
        {
            if (ColumnWidthPixels <= 0)
                return -1;

            var si = _sections[section];

            // Header?
            if (si.hasHeader)
            {
                int headerHeight = _site.PixelScale.ToPixels(SectionHeaderHeight);
                if (y < headerHeight)
                    return si.baseIndex - 1;
                y -= headerHeight;
            }

            int row = y / _site.PixelScale.ToPixels(RowHeight);
            int column = x / ColumnWidthPixels;

            int sectionItem;

            if (DownThenAcross)
            {
                sectionItem = (column * si.rowCount + row);
            }
            else
            {
                sectionItem = row * _numColumnsResolved + column;
            }

            // Off the end of the section?
            if (sectionItem >= si.itemCount)
                return si.baseIndex + si.itemCount - 1;

            // Return index
            return si.baseIndex + sectionItem;
        }

        // Hit test
        int HitTest(int x, int y)
        {
            int offsetOfSection;
            int sectionIndex = HitTestSection(y, out offsetOfSection);
            if (sectionIndex < 0)
            {
                return -1;
            }

            if (sectionIndex >= _sections.Count)
            {
                // A point below all sections reports one past the last item.
                return _itemCount;
            }

            // Hit test within that section
            return HitTestWithinSection(x, y - offsetOfSection, sectionIndex);
        }

        // Section info
        private class SectionInfo
        {
            // Owning layout
            private VirtualListGridLayout _owner;

            public SectionInfo(VirtualListGridLayout owner)
            {
                _owner = owner;
            }

            // True if section has a header block
            public bool hasHeader;

            // Index of first item (if hasHeader, this first item will be the first item after the header)
            public int baseIndex;

            // Total height of the section in pixels
            public int totalHeight;

            // Number of items in this section (ie: not including the header)
            public int itemCount;

            // Number of rows in this section
            public int rowCount;

            // True if a section item is valid
            public bool IsValid(int sectionItem)
            {
                if (hasHeader && sectionItem == -1)
                    return true;

                return sectionItem >= 0 && sectionItem < itemCount;
            }

            // True if a section row/column cell is valid
            public bool IsValid(int row, int column)
            {
                if (row == -1 && hasHeader)
                    return true;

                return IsValid(SectionItemAtRowColumn(row, column));
            }

            // Convert a row & column to a section item
            public int SectionItemAtRowColumn(int row, int column)
            {
                // Header?
                if (row < 0 && hasHeader)
                    return -1;

                if (_owner.DownThenAcross)
                {
                    // Note: addressing relies on column count being constant thought out the list
                    return column * rowCount + row;
                }
                else
                {
                    return row * _owner._numColumnsResolved + column;
                }
            }

            // Get the row containing an item
            public int RowOfSectionItem(int item)
            {
                // Header?
                if (item < 0)
                    return -1;

                // An empty section has no rows, so the index is returned unchanged.
                if (rowCount <= 0)
                    return item;

                if (_owner.DownThenAcross)
                {
                    return item % rowCount;
                }
                else
                {
                    return item / _owner._numColumnsResolved;
                }
            }

            // Get the column of an item
            public int ColumnOfSectionItem(int item)
            {
                if (item < 0)
                    return 0;

                if (rowCount <= 0)
                    return 0;

                if (_owner.DownThenAcross)
                {
                    return item / rowCount;
                }
                else
                {
                    return item % _owner._numColumnsResolved;
                }
            }
        }

        // Convert an item index into a global row number and a column number
        void ItemToGlobalRowColumn(int item, out int row, out int column)
        {
            // Convert item to section based row and column
            int section, sectionItem;
            ItemToSection(item, out section, out sectionItem);
            var sinfo = _sections[section];
            row = GlobalRowNumberOfSection(section);
            row += sinfo.RowOfSectionItem(sectionItem);
            column = sinfo.ColumnOfSectionItem(sectionItem);
            // A header takes one global row ahead of the section's item rows.
            if (sinfo.hasHeader)
                row++;
        }

        // Convert Row/Column to a global item index
        int GlobalRowColumnToItem(int row, int column, out bool wasClamped)
        {
            // Work out what section this is in
            int section;
            int rowWithinSection;
            section = SectionForGlobalRowNumber(row, out rowWithinSection);

            // Above start?
            if (section < 0)
            {
                wasClamped = true;
                return 0;
            }

            // After last?
            if (section >= _sections.Count)
            {
                wasClamped = true;
                // Past the last row gives the item count, one past the last item.
                return _itemCount;
            }

            // Convert row/column within section
            var sinfo = _sections[section];
            int sectionItem = sinfo.SectionItemAtRowColumn(rowWithinSection, column);

            // Check if it exists within that section
            if (sectionItem >= sinfo.itemCount)
            {
                wasClamped = true;
                sectionItem = sinfo.itemCount - 1;
            }
            else
            {
                wasClamped = false;
            }

            // Return global index
            return sinfo.baseIndex + sectionItem;

        }


        // Find the closest cell vertically
        private int FindVerticalCell(int from, int direction)
        {
            if (from < 0 || from >= _itemCount)
            {
                return 0;
            }


            // Convert item index to row/column
            int row, column;
            ItemToGlobalRowColumn(from, out row, out column);

            // We always want to navigate vertically, even if we 
            // land in a new column
            row += direction;

            // Recall last column if possible
            if (_lastCurrentColumn != null)
            {
                column = _lastCurrentColumn.Value;
            }

            // Off top?
            if (row < 0)
            {
                return 0;
            }

            // Use grid to work out what is in that cell
            bool wasClamped;
            // The column was set from the remembered value, so the change this move causes must
            // not replace it.
            _ignoreNextSelectionChange = true;
            return GlobalRowColumnToItem(row, column, out wasClamped);
        }

        // Find the closest horizontal cell
        private int FindHorizontalCell(int from, int direction)
        {
            if (from < 0 || from >= _itemCount)
            {
                return 0;
            }

            // Convert item index to row/column
            int row, column;
            ItemToGlobalRowColumn(from, out row, out column);

            // Horizontal steps stay within the row; at either edge the current item is kept.
            column += direction;

            // Previous column?
            if (column < 0)
            {
                return from;
            }

            // After last column column?
            if (column >= _numColumnsResolved)
            {
                return from;
            }

            // Convert row/column to item
            bool wasClamped;
            return GlobalRowColumnToItem(row, column, out wasClamped);
        }

        // Convert a section containing an item into a global row number
        int GlobalRowNumberOfSection(int section)
        {
            int row = 0;
            for (int i = 0; i < section && i < _sections.Count; i++)
            {
                var sinfo = _sections[i];

                // Advance row beyond this section
                if (sinfo.hasHeader)
                    row++;
                row += sinfo.rowCount;
            }

            return row;
        }

        // Find the section containing a given global row number
        int SectionForGlobalRowNumber(int globalRowNumber, out int rowWithinSection)
        {
            for (int i = 0; i < _sections.Count; i++)
            {
                var sinfo = _sections[i];
                // A header counts as one row when mapping global rows to sections.
                int rows = sinfo.rowCount + (sinfo.hasHeader ? 1 : 0);
                if (globalRowNumber < rows)
                {
                    // Found it
                    rowWithinSection = globalRowNumber;
                    if (sinfo.hasHeader)
                        rowWithinSection--;

                    return i;
                }

                globalRowNumber -= rows;
            }

            rowWithinSection = globalRowNumber;
            return _sections.Count;
        }

        // Get the width of a column in pixels
        private int ColumnWidthPixels
        {
            get
            {
                // Integer division; leftover pixels on the right belong to no column.
                return (_site.VisibleBoundsPixels.Width / _numColumnsResolved);
            }
        }

        private bool DownThenAcross
        {
            get
            {
                return _gridLayoutDirection == GridLayoutDirection.DownThenAcross;
            }
        }
    }
}
