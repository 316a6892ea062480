using System;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
	/// <summary>
	/// A control for displaying the headers in a table or grid view.
	/// </summary>
	public class ColumnHeaders : View
	{
		/// <summary>
		/// Action triggered when the column layout has changed.
		/// </summary>
		public Action ColumnLayoutChanged;

		/// <summary>
		/// Action triggered when the number of columns changes.
		/// </summary>
		public Action ColumnsChanged;

		/// <summary>
		/// Action triggered when a column that acccepts click events is clicked.
		/// </summary>
		public Action<int> ColumnClicked;

		/// <summary>
		/// Initialize a new ColumnHeaders control.
		/// </summary>
		public ColumnHeaders()
		{
			ThemeClass = "ColumnHeaders";
			RenderMode = RenderMode.Rasterized;

			Width = AutoSize.FillParent;
			Height = 22;

			// Giving the column an Owner lets its Title, Width and SortIndicator setters redraw
			// this control.
			_columns.onItemAdded = delegate (int pos, Column item)
			{
				item.Owner = this;

				if (ColumnsChanged != null)
					ColumnsChanged();

				AutomationPeerOrNull?.FireStructureChanged();

				Invalidate();
			};

			// Clearing Owner stops a removed column from redrawing this control. Detaching the
			// peer makes stale automation clients get an element-not-available error.
			_columns.onItemRemoved = delegate (int pos, Column item)
			{
				item.Owner = null;

				item.DetachAutomationPeer();

				if (ColumnsChanged != null)
					ColumnsChanged();

				AutomationPeerOrNull?.FireStructureChanged();

				Invalidate();
			};
		}

		private ObservableList<Column> _columns = new ObservableList<Column>();

		/// <summary>
		/// A collection of columns to be displayed in the column headers.
		/// </summary>
		public IListEx<Column> Columns
		{
			get { return _columns; }
		}

		/// <summary>
		/// Get/set the widths of the columns by key.
		/// </summary>
		/// <remarks>
		/// When calling the set method each width is applied to the column whose Key field
		/// matches the key.
		/// </remarks>
		public Dictionary<string, double> ColumnWidthsByKey
		{
			get
			{
				var d = new Dictionary<string, double>();
				foreach (var c in _columns)
				{
					// Dictionary.Add throws on a duplicate or null Key, so every column needs a
					// unique, non-null Key for this getter.
					d.Add(c.Key, c.Width);
				}
				return d;
			}
			set
			{
				// Restore default column widths
				if (value == null)
				{
					RestoreDefaultColumnWidths();
					return;
				}

				if (Superview != null)
					Superview.Invalidate();

				foreach (var kv in value)
				{
					// Unknown keys are ignored and unlisted columns are left alone. A matched
					// column that is not resizeable falls back to its default width. With
					// duplicate keys, the first match wins.
					var c = _columns.FirstOrDefault(x => x.Key == kv.Key);
					if (c != null && c.Resizeable)
						c.Width = kv.Value;
					else if (c != null && c.HasDefaultWidth)
						c.Width = c.DefaultWidth;
				}

				// Each Width change has already raised ColumnLayoutChanged. This raises it once
				// more, even if nothing changed.
				OnColumnLayoutChanged();
			}
		}

		/// <summary>
		/// Get/set the widths of the columns by index.
		/// </summary>
		public Dictionary<int, double> ColumnWidthsByPosition
		{
			get
			{
				var d = new Dictionary<int, double>();
				int i = 0;
				foreach (var c in _columns)
				{
					d.Add(i++, c.Width);
				}
				return d;
			}
			set
			{
				// Restore default widths
				if (value == null)
				{
					RestoreDefaultColumnWidths();
					return;
				}

				if (Superview != null)
					Superview.Invalidate();

				int i = 0;
				foreach (var c in _columns)
				{
					double width;
					// Unlike the by-key setter, a column missing from the dictionary reverts to
					// its default width here.
					if (value.TryGetValue(i++, out width) && c.Resizeable)
						c.Width = width;
					else if (c.HasDefaultWidth)
						c.Width = c.DefaultWidth;
				}

				OnColumnLayoutChanged();
			}
		}

		/// <summary>
		/// Restore all columns to their default widths.
		/// </summary>
		public void RestoreDefaultColumnWidths()
		{
			if (Superview != null)
				Superview.Invalidate();

			foreach (var c in _columns)
			{
				// A column never sized has a DefaultWidth of 0. Otherwise it is the first width
				// ever assigned.
				c.Width = c.DefaultWidth;
			}

			OnColumnLayoutChanged();
		}

		/// <summary>
		/// Initialize the columns collection.
		/// </summary>
		/// <remarks>
		/// This is mostly useful for initializing a column headers control in XAML.
		/// </remarks>
		public IEnumerable<Column> InitColumns
		{
			set
			{
				_columns.AddRange(value);
			}
		}

		/// <summary>
		/// Set sort indicator for a particular column.
		/// </summary>
		/// <param name="column">The index of the column with the indicator.</param>
		/// <param name="indicator">The indicator picture.</param>
		public void SetSortIndicator(int column, SortIndicator indicator)
		{
			for (int i = 0; i < _columns.Count; i++)
			{
				// Only one column keeps an indicator. An out-of-range index clears them all.
				_columns[i].SortIndicator = i == column ? indicator : SortIndicator.None;
			}
		}

		/// <summary>
		/// Retrieve the column showing a sort indicator glyph.
		/// </summary>
		/// <param name="column">Receives the column with the indicator - or -1 if not sort indicator set.</param>
		/// <param name="indicator">Receives the indicator's visibility (ascending or descending) - or None.</param>
		/// <returns><see langword="true"/> if a column was found with a sort indicator, otherwise <see langword="false"/>.</returns>
		public bool GetSortIndicator(out int column, out SortIndicator indicator)
		{
			// If several columns carry an indicator, the first one is reported.
			for (int i = 0; i < _columns.Count; i++)
			{
				if (_columns[i].SortIndicator != SortIndicator.None)
				{
					column = i;
					indicator = _columns[i].SortIndicator;
					return true;
				}
			}

			column = -1;
			indicator = SortIndicator.None;
			return false;
		}

		/// <summary>
		/// Get the total width of all columns
		/// </summary>
		public double TotalWidth
		{
			get
			{
				return _columns.Sum(x => x.Width);
			}
		}


		private ThemeData _themeData = new ThemeData();

		private
		class ThemeData
		{
			public IDrawable MajorItemBackground;
			public IDrawable MinorItemBackground;
			public IDrawable NoMansBackground;
			public IColor TextColor;
			public Font Font = SystemMetrics.DefaultFont;
		}


		protected override void OnLoadTheme()
		{
			base.OnLoadTheme();
			_themeData = this.GetThemeClass<ThemeData>();
		}

		protected override void OnControlStateChanged(ControlState oldState)
		{
			// Redraw only when some theme element looks different in the new state.
			if (_themeData.MajorItemBackground.DoesNeedRedraw(oldState, ControlState) ||
				_themeData.MinorItemBackground.DoesNeedRedraw(oldState, ControlState) ||
				_themeData.NoMansBackground.DoesNeedRedraw(oldState, ControlState) ||
				_themeData.TextColor.DoesNeedRedraw(oldState, ControlState)
				)
				Invalidate();

			base.OnControlStateChanged(oldState);
		}

		int _hoverItem = -1;
		int _pressedItem = -1;

		protected override void OnDraw(DrawingContext ctx)
		{
			base.OnDraw(ctx);

			// Start with the current bg and font colors
			var cs = ControlState & ~(ControlState.Pressed | ControlState.Hover);
			var rcColumn = VisibleBounds;
			rcColumn.Left = 0;
			for (int i = 0; i < _columns.Count; i++)
			{
				// If we're pressing or hovering over this column... 
				var columnState = cs;
				if (i == _pressedItem)
					columnState |= ControlState.Pressed;
				if (i == _hoverItem)
					columnState |= ControlState.Hover;

				// Column rect
				rcColumn.Width = _columns[i].Width;

				// Background
				// 
				// Determine whether we're a major or minor column... this determines what type of bevel to apply to the column.... but a bit of a hack.
				// If there is a next column and it has an Empty Title then we're a minor column - so use minor background & bevel.
				// This makes the design consistent with how Vista's Explorer handles Major/Minor grid column headers.
				bool bMajorColumn = i + 1 >= _columns.Count || !string.IsNullOrEmpty(_columns[i + 1].Title);
				ctx.DrawDrawable(bMajorColumn ? _themeData.MajorItemBackground : _themeData.MinorItemBackground, rcColumn, columnState);

				// Title
				var textColor = _themeData.TextColor.Resolve(columnState);
				if (!string.IsNullOrEmpty(_columns[i].Title))
				{
					// The title is inset 5 points on each side. A sort indicator takes the last 10
					// points of that space and is drawn in an 8-point font.
					var rcTitle = rcColumn.ApplyInsets(new EdgeInsets(5, 0, 5, 0));

					// Sort Indicator
					if (_columns[i].SortIndicator != SortIndicator.None)
					{
						rcTitle.Width -= 10;

						var rcIndicator = rcTitle;
						rcIndicator.Left = rcTitle.Right;
						rcIndicator.Width = 10;

						var glyph = _columns[i].SortIndicator == SortIndicator.Ascending ? "▲" : "▼";
						ctx.DrawText(glyph, rcIndicator, new Font(_themeData.Font.FamilyName, 8, false), textColor, Gravity.Center);
					}

					// Title
					ctx.DrawText(_columns[i].Title, rcTitle, _themeData.Font, textColor, Gravity.LeftCenter);
				}

				rcColumn.Left += _columns[i].Width;
			}

			// Fill the area right of the column with no-mans background
			if (rcColumn.Left < VisibleBounds.Right)
			{
				rcColumn.Right = VisibleBounds.Right + 10;  // +10 because of the gradient will have worn off by the right edge
				ctx.DrawDrawable(_themeData.NoMansBackground, rcColumn, cs);
			}
		}

		/// <summary>
		/// Test whether mouse is over the resizable part of a column
		/// </summary>
		/// <param name="pk">The kind of pointer (mouse/touch)</param>
		/// <param name="xMouse">The horizontal mouse position</param>
		/// <returns>The column being hovered over (or -1)</returns>
		private int HitTestResizableColumn(PointerKind pk, double xMouse)
		{
			// Half-width of the grab zone around each right edge. It is 5 for a mouse and 10 for
			// touch. With widths 100 and 50, a mouse x of 97 grabs column 0.
			var hitBorder = 5.0;
			if (pk == PointerKind.Touch)
			{
				hitBorder = 10;
			}

			double x = 0;
			// Edges are scanned left to right and the first edge in range decides. If nothing at
			// or before it is resizeable, later edges are still tried.
			for (int i = 0; i < _columns.Count; i++)
			{
				x += _columns[i].Width;
				if (System.Math.Abs(xMouse - x) < hitBorder)
				{
					// If we hit too close to a column boundary to tell if it's this column or the previous one,
					// then prefer the following column (if we're to the right of the boundary) but only if that column has 
					// the edge of it's header exposed (ie: Resizeable==true && Width < hitBorder/2 
					if (xMouse > x && i + 1 < _columns.Count && _columns[i + 1].Resizeable && _columns[i+1].Width < (hitBorder/2))
						return i + 1;

					// This column, if resizeable
					if (_columns[i].Resizeable)
						return i;

					// Search backwards for the first resizeable column
					for (int j = i - 1; j >= 0; j--)
					{
						if (_columns[j].Resizeable)
							return j;
					}
				}
			}

			return -1;
		}

		/// <summary>
		///  Test which column lies at the specified x co-ordinate
		/// </summary>
		private int HitTest(double xMouse)
		{
			double x = 0;
			for (int i = 0; i < _columns.Count; i++)
			{
				var x2 = x + _columns[i].Width;
				// Intervals are half-open, so a shared edge belongs to the right-hand column. A
				// zero-width column is never hit, and an x past the total width gives -1.
				if (xMouse >= x && xMouse < x2)
					return i;
				x = x2;
			}

			return -1;
		}

		/// <summary>
		///  Get the bounding rectangle of a column from its instance
		/// </summary>
		private Rectangle BoundsOfColumn(Column col)
		{
			var rcColumn = VisibleBounds;
			// Starting with Right at 0 makes the first column begin at x=0. A column not in the
			// list gives Rectangle.Empty.
			rcColumn.Right = 0;
			foreach (var column in _columns)
			{
				// Column Rect
				rcColumn.Left = rcColumn.Right;
				rcColumn.Width = column.Width;

				if (column == col)
					return rcColumn;
			}

			// Not found
			return Rectangle.Empty;
		}

		/// <summary>
		/// Get the bounding rectangle of a column from its index
		/// </summary>
		private Rectangle BoundsOfColumn(int column)
		{
			return BoundsOfColumn(_columns[column]);
		}


		/// <summary>
		///  Called when columns widths are changed by the user (via mouse drag)
		/// </summary>
		private void OnColumnLayoutChanged()
		{
			// This is also raised by the Width setter and by the width restore methods, not only
			// by drags.
			var changed = ColumnLayoutChanged;
			if (changed != null)
				changed();
		}

		protected override void OnSetCursor(Vector pt)
		{
			// Current cursor icon
			int resizing = HitTestResizableColumn(PointerKind.Mouse, pt.X);
			if (resizing >= 0)
			{
				// An edge whose column is zero wide gets its own cursor, so a hidden column can be
				// dragged open.
				if (_columns[resizing].Width == 0)
				{
					SetCursor(CursorKind.ResizeHiddenColumn);
				}
				else
				{
					SetCursor(CursorKind.ResizeColumn);
				}
			}
			else
			{
				base.OnSetCursor(pt);
			}
		}

		protected override void OnMousePresenceChanged()
		{
			if (MousePresence == Presence.Absent)
				SetHoverItem(-1);

			base.OnMousePresenceChanged();
		}

		// Currently active gesture
		private Gesture _currentGesture = null;

		// Column width when a drag started
		private double _originalColumnWidth;

		protected override void OnTouch(Touch touch)
		{
			// Mouse hover handling
			if (touch.IsMouseMove)
			{
				// If we're in a resize area then don't hover over a column
				var pt = touch.ViewPoint(this);
				// A resize zone takes priority over hovering a column.
				if (HitTestResizableColumn(touch.PointerKind, pt.X) >= 0)
				{
					// Clear any hover condition
					SetHoverItem(-1);
					return;
				}

				// Set mouse hover condition
				int hit = HitTest(pt.X);
				// Only clickable columns show hover.
				if (hit >= 0 && !_columns[hit].Clickable)
					hit = -1;
				SetHoverItem(hit);
				return;
			}

			// Handle mouse/touch events when no gesture is captured
			else if (_currentGesture == null && touch.State == TouchState.Down && touch.IsPrimary)
			{
				// A new gesture starts only on a primary-pointer press while no gesture is active.
				var pt = touch.ViewPoint(this);

				// If over a resize area, create a gesture to capture it
				int resizingColumn = HitTestResizableColumn(touch.PointerKind, pt.X);
				if (resizingColumn >= 0)
				{
					// The column index captured here is used for the whole drag. New width = start
					// width + pointer offset; for example, 80 + (230 − 200) = 110, before
					// clamping.
					_currentGesture = new GestureDrag(this)
					{
						StartDrag = delegate (Touch t)
						{
							// When dragging starts, save the current column width as the base
							_originalColumnWidth = _columns[resizingColumn].Width;
						},

						ContinueDrag = delegate (Touch t)
						{
							// New desired column width
							var fNewWidth = _originalColumnWidth + t.ViewPoint(this).X - ((GestureDrag)_currentGesture).StartViewPoint.X;

							// Validate the range and set it
							if (_columns[resizingColumn].SetWidthConstrained(fNewWidth))
							{
								// SetWidthConstrained writes the field directly, skipping the
								// Width setter. So the redraw and the layout event must be raised
								// here, and only when the clamped width actually changed.
								Invalidate();
								OnColumnLayoutChanged();
							}
						},

						Finished = delegate (Touch t)
						{
							_currentGesture = null;
						}
					};
				}
				else
				{
					// Start a click gesture on the column, but onnly if it's clickable
					int clickColumn = HitTest(pt.X);
					if (clickColumn >= 0 && _columns[clickColumn].Clickable)
					{
						_currentGesture = new GestureTap(this)
						{
							IsPressedChanged = delegate (){
								// Press and hover track the pointer. IsInBounds compares against
								// the pressed column, so sliding into another column releases the
								// press.
								var hit = ((GestureTap)_currentGesture).IsPressed ? clickColumn : -1;
								SetPressedItem(hit);
								SetHoverItem(hit);
							},

							IsInBounds = delegate (Touch t)
							{
								return clickColumn == HitTest(t.ViewPoint(this).X);
							},

							Click = delegate (Touch t)
							{
								// The click reports the column index captured at press time.
								if (ColumnClicked != null)
									ColumnClicked(clickColumn);
							},
							Finished = delegate (Touch t)
							{
								_currentGesture = null;
							}
						};
					}
				}

				if (_currentGesture != null)
					_currentGesture.Update(touch);
			}
			// The base handler sees every event, including those handled above.
			base.OnTouch(touch);
		}

		protected override AutomationPeerView OnCreateAutomationPeer()
		{
			return new AutomationColumnHeaders(this);
		}

		public override AutomationPeer HitTestAutomation(VectorI pointPixels)
		{
			// Get the basic hit test
			var hit = base.HitTestAutomation(pointPixels);
			if (hit == null)
				return hit;

			// Check whether over any columns
			var xPts = DpiContent.ToPoints(pointPixels.X - FramePixels.Left);
			int iColumn = HitTest(xPts);
			if (iColumn >= 0)
			{
				// Inside a column, the column's own peer is returned. Past the last column, the
				// header's peer is returned.
				return Columns[iColumn].AutomationPeer;
			}

			// Not over anything - return the top-level
			return hit;
		}

		private void SetHoverItem(int item)
		{
			if (_hoverItem == item)
				return;

			_hoverItem = item;
			Invalidate();
		}

		private void SetPressedItem(int item)
		{
			if (_pressedItem == item)
				return;

			_pressedItem = item;
			Invalidate();
		}

		class AutomationColumnHeaders : AutomationPeerView<ColumnHeaders>
		{
			public AutomationColumnHeaders(ColumnHeaders owner) : base(owner)
			{
			}

			public override IEnumerable<AutomationPeer> GetChildren()
			{
				return Owner.Columns.Select(x => x.AutomationPeer);
			}

			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.Header;
			}

			protected override string GetName()
			{
				return Owner.Name ?? Translation.Translation.T("Header");
			}

			protected override bool GetIsContent()
			{
				return false;
			}

			protected override bool GetIsControl()
			{
				return true;
			}
		}

		public class Column
		{ 
			/// <summary>
			/// Construct an empty header.
			/// </summary>
			/// <remarks>
			/// This is mostly useful when initializing a ColumnHeaders control's Columns collection in XAML.
			/// </remarks>
			public Column()
			{

			}

			/// <summary>
			/// Construct a new column header with a given title and width.
			/// </summary>
			/// <param name="title">The title to display in the header</param>
			/// <param name="width">The initial width of the column</param>
			public Column(string title, double width)
			{
				Title = title;
				Width = width;
				// Setting both makes RestoreDefaultColumnWidths return to this width.
				DefaultWidth = width;
			}

			/// <summary>
			/// The containing ColumnHeaders control.
			/// </summary>
			internal ColumnHeaders Owner { get; set; }

			/// <summary>
			/// Key used to identify the column when saving and restoring column widths.
			/// </summary>
			public string Key;

			/// <summary>
			/// Get/set the title to be displayed.
			/// </summary>
			/// <remarks>
			/// Changing the title causes the containing ColumnHeaders to be redrawn.
			/// </remarks>
			public string Title
			{
				get
				{
					return _title;
				}
				set
				{
					if (_title != value)
					{
						_title = value;
						Owner?.Invalidate();
					}
				}
			}
			private string _title;

			/// <summary>
			/// Default width of the column - used with RestoreDefaultColumnWidths.
			/// </summary>
			/// <remarks>
			/// This property is automatically set to Width once the column is first sized.
			/// </remarks>
			public double DefaultWidth
			{
				get
				{
					return _defaultWidth ?? 0;
				}
				set
				{
					_defaultWidth = value;
				}
			}
			private double? _defaultWidth;

			public bool HasDefaultWidth
			{
				get { return _defaultWidth != null; }
			}

			/// <summary>
			/// Get/set the width of the column in points.
			/// </summary>
			/// <remarks>
			/// Changing the width of a column causes the containing ColumnHeaders to be invalidated
			/// and the ColumnLayoutChanged action to be called.
			/// </remarks>
			public double Width
			{
				get
				{
					return _width;
				}
				set
				{
					// The owner is only notified on a real change. The default width, however, is
					// captured on the first assignment even when the value is unchanged.
					if (_width != value)
					{
						_width = value;
						Owner?.Invalidate();
						Owner?.OnColumnLayoutChanged();
					}

					// Remember the first size as the default
					if (_defaultWidth == null)
						_defaultWidth = value;
				}
			}

			private double _width;

			/// <summary>
			/// Sort indicator to be displayed next to title.
			/// </summary>
			public SortIndicator SortIndicator
			{
				get { return _sortIndicator; }
				set
				{
					if (_sortIndicator != value)
					{
						_sortIndicator = value;
						Owner?.Invalidate();
					}
				}
			}
			private SortIndicator _sortIndicator;

			/// <summary>
			/// True if this column can be resized by the user.
			/// </summary>
			public bool Resizeable = true;

			public Gravity TextAlignment = Gravity.LeftCenter;

			public double MinWidth;
			public double MaxWidth;
			public double Weight;
			public object Tag;

			// Can a left mouse click be captured by this column?
			private bool _clickable;
			public bool Clickable { get { return _clickable; } set { _clickable = value; } }

			internal bool SetWidthConstrained(double val)
			{
				// Check range
				if (val < MinWidth)
					val = MinWidth;

				// A MaxWidth of 0 means no upper limit. Because MinWidth is checked first, a
				// nonzero MaxWidth below MinWidth wins. For example, with Min 20 and Max 0, a
				// value of 5 becomes 20.
				if (val > MaxWidth && MaxWidth != 0)
					val = MaxWidth;

				// Any change?
				if (_width == val)
					return false;

				// Set it
				_width = val;
				return true;
			}


			private AutomationColumnHeaderItem _automationPeer;

			public AutomationPeer AutomationPeer
			{
				get
				{
					// The peer is created on first use and cached until DetachAutomationPeer.
					if (_automationPeer == null)
						_automationPeer = new AutomationColumnHeaderItem(this);
					return _automationPeer;
				}
			}

			public void DetachAutomationPeer()
			{
				if (_automationPeer != null)
				{
					_automationPeer.Detach();
					_automationPeer = null;
				}
			}

		}

		class AutomationColumnHeaderItem : AutomationPeerHosted, IAutomationPatternInvoke
        {
			public AutomationColumnHeaderItem(Column owner)
			{
				// A weak reference keeps a peer held by automation clients from keeping the column
				// alive. After Detach or collection, Owner throws element-not-available.
				_owner = new WeakReference<Column>(owner);
			}

			WeakReference<Column> _owner;

			public void Detach()
			{
				_owner = null;
			}

			Column Owner
			{
				get
				{
					if (_owner == null)
						ThrowElementNotAvailable();

					Column c;
					if (!_owner.TryGetTarget(out c))
						ThrowElementNotAvailable();

					return c;
				}
			}

			protected override string GetClassName()
			{
				return "HeaderItem";
			}

			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.HeaderItem;
			}

			protected override string GetName()
			{
				return Owner.Title;
			}

			protected override bool GetIsContent()
			{
				return true;
			}

			protected override bool GetIsControl()
			{
				return true;
			}

			public override AutomationPeer GetPattern(Type itf)
			{
				if (itf == typeof(IAutomationPatternInvoke))
				{
					// The Invoke pattern is exposed only for clickable columns.
					if (Owner.Clickable)
						return this;
					else
						return null;
				}

				return base.GetPattern(itf);
			}

			protected override ViewHost GetHost()
			{
				return Owner.Owner.Host;
			}

			protected override Rectangle GetBounds()
			{
				var header = Owner.Owner;

				return header.ToHost(header.BoundsOfColumn(Owner));
			}

			public override IEnumerable<AutomationPeer> GetChildren()
			{
				yield break;
			}

			public override AutomationPeer GetParent()
			{
				return Owner.Owner.AutomationPeer;
			}

			protected override void OnTakeFocus()
			{

			}

			protected override bool GetCanTakeFocus()
			{
				return false;
			}

			string IAutomationPatternInvoke.GetAcceleratorKey()
			{
				return null;
			}

			void IAutomationPatternInvoke.Invoke()
			{
				if (Owner.Owner.IsInteractive)
				{
					Owner.Owner.FireColumnClick(Owner);
				}
			}
		}

		private void FireColumnClick(Column column)
		{ 
			// The index is looked up at invoke time. A column that has since been removed is
			// ignored.
			int i = _columns.IndexOf(column);
			if (i >= 0)
			{ 
                ColumnClicked?.Invoke(i);
			}
		}

    	public override string OnGetClassName()
		{
			return "Header";
		}
	}
}
