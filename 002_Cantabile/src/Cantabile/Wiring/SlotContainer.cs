/*
 * A fixed-height themed layout that acts as its own column-header source for six columns. Whenever
 * its geometry changes it recomputes the column widths and raises ColumnLayoutChanged. Columns
 * with weight 0 keep their set width, and the width left over is shared among the weighted columns
 * in proportion to their weights.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;

namespace Cantabile.Wiring
{
    class SlotContainer : FrameLayout, IColumnBasedContainer, IColumnHeaders
    {
		public SlotContainer()
        {
            Width = -1;
            Height = 30;

            UpdateColumnWidths();
        }

        protected override void OnGeometryChanged(GeometryFlag flags)
        {
            base.OnGeometryChanged(flags);

            UpdateColumnWidths();
        }

        /// <summary>
        /// Example: the fixed columns take 100+230+160=490 and the weights sum to 25+25+50=100.
        /// With a visible width of 690, 200 is left, so the weighted columns get 50, 50 and 100.
        /// The initial widths of weighted columns are not subtracted.
        /// </summary>
        void UpdateColumnWidths()
        {
            double availableWidth = VisibleBounds.Width;
            double totalWeight = 0;
            foreach (var c in _columns)
            {
                if (c.Weight == 0)
                {
                    availableWidth -= c.Width;
                }
                else
                {
                    totalWeight += c.Weight;
                }
            }

            // The floor stops weighted columns going to zero or negative width. Below a visible
            // width of 530 they get 10, 10 and 20, and the columns together exceed the visible
            // width.
            if (availableWidth < 40.0)
            {
                availableWidth = 40.0;
            }

            foreach (var c in _columns)
            {
                if (c.Weight != 0)
                {
                    // This runs only for weighted columns, so totalWeight is nonzero whenever it
                    // divides.
                    c.Width = (availableWidth * c.Weight) / totalWeight;
                }
            }

            ColumnLayoutChanged?.Invoke();
        }

		/// <summary>
		/// The container returns itself as its column-header source.
		/// </summary>
		public IColumnHeaders GetColumnHeaders() {
            return this;
		}

        /// <summary>
        /// The current column id is only stored and returned here.
        /// </summary>
        public int GetCurrentColumnID()
        {
            return _currentColumnId;
        }

        public void SetCurrentColumnID(int columnID)
        {
            _currentColumnId = columnID;
        }

        // Load themed properties
        protected override void OnLoadTheme() {
            base.OnLoadTheme();
            Background = GetThemeClass<ThemeData>().Background;
		}

		public IList<Column> Columns
        {
            get { return _columns; }
        }

        public event Action ColumnLayoutChanged;

        int _currentColumnId;
        /// <summary>
        /// Weight 0 marks a fixed column; the widths given to weighted columns are overwritten by
        /// UpdateColumnWidths.
        /// </summary>
        List<Column> _columns = new List<Column>()
        {
            new Column(null, 100) { Resizeable = false },
            new Column(null, 25) { Resizeable = true, Weight = 25 },
            new Column(null, 25) { Resizeable = true, Weight = 25 },
            new Column(null, 230) { Resizeable = false },
            new Column(null, 160) { Resizeable = false },
            new Column(null, 50) { Resizeable = true, Weight = 50 },
        };

        class ColumnSpec
        {
            public ColumnSpec(double width)
            {
                _width = width;
            }
            /// <summary>
            /// The bool parameter is never read; it only makes this constructor's signature differ
            /// from the width one.
            /// </summary>
            public ColumnSpec(bool dummy, double weight)
            {
                Weight = weight;
            }
            public void SetWidth(double width)
            {
                _width = width;
            }
            public double Width
            {
                get { return _width; }
            }
            public double Weight
            {
                get;
                private set;
            }

            double _width;
        }

        /// <summary>
        /// Holds the theme's background, which OnLoadTheme copies onto the container.
        /// </summary>
        class ThemeData
        {
            public IDrawable Background;
        };
    }
}
