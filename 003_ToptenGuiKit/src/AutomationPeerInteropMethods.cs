/*
 * Adapts the peer to the UI Automation provider interfaces it declares. GetPatternProvider maps a
 * pattern id to GetPattern with the matching IAutomationPattern* interface. GetPropertyValue
 * answers property queries from the abstract and virtual getters of the main part of the class,
 * and Navigate translates directions into GetRelative calls. Each explicit provider member casts
 * the peer to the matching IAutomationPattern* interface and forwards to it. The scroll members
 * convert between a scrollbar's position, page, line and range values and UI Automation's 0 to 100
 * percentages.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit.Interop.UIAutomation;

namespace Topten.GuiKit
{
	// This file contains IRawElementProvider* implementations for AutomationPeer
	//
	// They've been moved here to keep the main AutomationPeer readable and
	// avoid confusing the IDE's autocompletion
	public abstract partial class AutomationPeer
    {
        #region IRawElementProviderFragment / IRawElementProviderSimple

        /// <summary>
        /// Combines the server-side and COM-threading flags; it is virtual, so a derived peer can
        /// report different options.
        /// </summary>
        public virtual ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;
        /// <summary>
        /// Null means the peer reports no embedded fragment roots; derived peers that host other
        /// fragments can override this.
        /// </summary>
        public virtual IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
        {
            return null;
        }

        /// <summary>
        /// Each listed id is answered by GetPattern with the matching interface type. The result is
        /// the provider registered for that type through ComposePatternFrom if there is one, else
        /// this peer if its runtime type implements the interface, else null. For example, Toggle
        /// on a peer whose class implements IAutomationPatternToggle and has no composed entry
        /// returns the peer itself. A composed provider is another AutomationPeer, so the client's
        /// later calls land in that provider's explicit members, which cast the provider rather
        /// than this peer.
        /// </summary>
        public virtual object GetPatternProvider(AutomationPatternId patternId)
        {
            switch (patternId)
			{
			case AutomationPatternId.Invoke:
				return GetPattern(typeof(IAutomationPatternInvoke));

			case AutomationPatternId.Toggle:
				return GetPattern(typeof(IAutomationPatternToggle));

			case AutomationPatternId.Value:
                return GetPattern(typeof(IAutomationPatternValue));

			case AutomationPatternId.Selection:
                return GetPattern(typeof(IAutomationPatternSelection));

			case AutomationPatternId.SelectionItem:
                return GetPattern(typeof(IAutomationPatternSelectionItem));

			case AutomationPatternId.RangeValue:
				return GetPattern(typeof(IAutomationPatternRangeValue));

			case AutomationPatternId.Scroll:
				return GetPattern(typeof(IAutomationPatternScroll));

			case AutomationPatternId.GridItem:
				return GetPattern(typeof(IAutomationPatternGridItem));

			case AutomationPatternId.Grid:
				return GetPattern(typeof(IAutomationPatternGrid));

			case AutomationPatternId.TableItem:
				return GetPattern(typeof(IAutomationPatternTableItem));

			case AutomationPatternId.Table:
				return GetPattern(typeof(IAutomationPatternTable));

			case AutomationPatternId.ExpandCollapse:
				return GetPattern(typeof(IAutomationPatternExpandCollapse));

			}

            // Pattern ids not listed above are reported as unsupported.
            return null;
        }

        /// <summary>
        /// Static table shared by all peers that turns the framework's control type into the
        /// interop control type id; GetPropertyValue reads it for the ControlType property.
        /// </summary>
        static Dictionary<AutomationControlType, AutomationControlTypeId> _controlTypeMap = new Dictionary<AutomationControlType, AutomationControlTypeId>
        {
            { AutomationControlType.Button, AutomationControlTypeId.Button },
            { AutomationControlType.Separator, AutomationControlTypeId.Separator },
            { AutomationControlType.Slider, AutomationControlTypeId.Slider },
            { AutomationControlType.Spinner, AutomationControlTypeId.Spinner },
            { AutomationControlType.SplitButton, AutomationControlTypeId.SplitButton },
            { AutomationControlType.StatusBar, AutomationControlTypeId.StatusBar },
            { AutomationControlType.Tab, AutomationControlTypeId.Tab },
            { AutomationControlType.TabItem, AutomationControlTypeId.TabItem },
            { AutomationControlType.ScrollBar, AutomationControlTypeId.ScrollBar },
            { AutomationControlType.Table, AutomationControlTypeId.Table },
            { AutomationControlType.Thumb, AutomationControlTypeId.Thumb },
            { AutomationControlType.TitleBar, AutomationControlTypeId.TitleBar },
            { AutomationControlType.ToolBar, AutomationControlTypeId.ToolBar },
            { AutomationControlType.ToolTip, AutomationControlTypeId.ToolTip },
            { AutomationControlType.Tree, AutomationControlTypeId.Tree },
            { AutomationControlType.TreeItem, AutomationControlTypeId.TreeItem },
            { AutomationControlType.Window, AutomationControlTypeId.Window },
            { AutomationControlType.Text, AutomationControlTypeId.Text },
            { AutomationControlType.ProgressBar, AutomationControlTypeId.ProgressBar },
            { AutomationControlType.RadioButton, AutomationControlTypeId.RadioButton },
            { AutomationControlType.MenuItem, AutomationControlTypeId.MenuItem },
            { AutomationControlType.Calendar, AutomationControlTypeId.Calendar },
            { AutomationControlType.CheckBox, AutomationControlTypeId.CheckBox },
            { AutomationControlType.ComboBox, AutomationControlTypeId.ComboBox },
            { AutomationControlType.Custom, AutomationControlTypeId.Custom },
            { AutomationControlType.DataGrid, AutomationControlTypeId.DataGrid },
            { AutomationControlType.DataItem, AutomationControlTypeId.DataItem },
            { AutomationControlType.Document, AutomationControlTypeId.Document },
            { AutomationControlType.Pane, AutomationControlTypeId.Pane },
            { AutomationControlType.Group, AutomationControlTypeId.Group },
            { AutomationControlType.Edit, AutomationControlTypeId.Edit },
            { AutomationControlType.HeaderItem, AutomationControlTypeId.HeaderItem },
            { AutomationControlType.Hyperlink, AutomationControlTypeId.Hyperlink },
            { AutomationControlType.Image, AutomationControlTypeId.Image },
            { AutomationControlType.List, AutomationControlTypeId.List },
            { AutomationControlType.ListItem, AutomationControlTypeId.ListItem },
            { AutomationControlType.Menu, AutomationControlTypeId.Menu },
            { AutomationControlType.MenuBar, AutomationControlTypeId.MenuBar },
            { AutomationControlType.Header, AutomationControlTypeId.Header },
        };

        /// <summary>
        /// Also called by FirePropertyEvent in the main part to supply the new value of a changed
        /// property, so an override changes both what clients query and what change events carry.
        /// Properties with no case here return null.
        /// </summary>
        public virtual object GetPropertyValue(AutomationPropertyId propertyId)
        {
            switch (propertyId)
            {
                case AutomationPropertyId.ControlType:
                    // A control type found in the map is returned as its interop id; a type
                    // missing from the map takes the else branch.
                    if (_controlTypeMap.TryGetValue(GetControlType(), out AutomationControlTypeId type))
                        return type;
                    else
                        return AutomationControlType.Custom;

                case AutomationPropertyId.HasKeyboardFocus:
                    return GetHasFocus();

                case AutomationPropertyId.IsControlElement:
                    return GetIsControl();

                case AutomationPropertyId.IsContentElement:
                    return GetIsContent();

                case AutomationPropertyId.ClassName:
                    return GetClassName();

                case AutomationPropertyId.FrameworkId:
                    return GetFrameworkId();

                case AutomationPropertyId.Name:
                    return GetName();

                case AutomationPropertyId.IsKeyboardFocusable:
                    return GetCanTakeFocus();

                case AutomationPropertyId.IsEnabled:
                    return GetIsEnabled();

                // Read only when this peer itself implements IAutomationPatternInvoke; a provider
                // composed for Invoke is not consulted here.
                case AutomationPropertyId.AcceleratorKey:
                    if (this is IAutomationPatternInvoke invoke)
                        return invoke.GetAcceleratorKey();
                    else
                        return null;

                case AutomationPropertyId.AccessKey:
                    return GetAccessKey();

                case AutomationPropertyId.AutomationId:
                    return GetAutomationId();

                case AutomationPropertyId.HelpText:
                    return GetHelpText();

                case AutomationPropertyId.IsOffscreen:
                    return GetIsOffscreen();

                // ItemStatus and ItemType both come from IAutomationPatternSetItem on this peer
                // itself, and are null when it is not implemented; FireItemStatusChanged reports
                // this value.
                case AutomationPropertyId.ItemStatus:
                    if (this is IAutomationPatternSetItem itemStatus)
                        return itemStatus.GetItemState();
                    else
                        return null;

                case AutomationPropertyId.ItemType:
                    if (this is IAutomationPatternSetItem itemType)
                        return itemType.GetItemType();
                    else
                        return null;

                case AutomationPropertyId.LabeledBy:
                    return GetLabeledBy();

                // The availability flags go through GetPatternProvider, so a composed provider
                // counts as available and an override of GetPatternProvider changes these answers
                // too.
                case AutomationPropertyId.IsInvokePatternAvailable:
                    return GetPatternProvider(AutomationPatternId.Invoke) != null;

                case AutomationPropertyId.IsTogglePatternAvailable:
                    return GetPatternProvider(AutomationPatternId.Toggle) != null;

                case AutomationPropertyId.IsValuePatternAvailable:
                    return GetPatternProvider(AutomationPatternId.Value) != null;

                case AutomationPropertyId.IsSelectionPatternAvailable:
                    return GetPatternProvider(AutomationPatternId.Selection) != null;

                case AutomationPropertyId.IsSelectionItemPatternAvailable:
                    return GetPatternProvider(AutomationPatternId.SelectionItem) != null;

                case AutomationPropertyId.IsRangeValuePatternAvailable:
                    return GetPatternProvider(AutomationPatternId.RangeValue) != null;

                case AutomationPropertyId.IsScrollPatternAvailable:
                    return GetPatternProvider(AutomationPatternId.Scroll) != null;

                case AutomationPropertyId.IsGridItemPatternAvailable:
                    return GetPatternProvider(AutomationPatternId.GridItem) != null;

                case AutomationPropertyId.IsGridPatternAvailable:
                    return GetPatternProvider(AutomationPatternId.Grid) != null;

                case AutomationPropertyId.IsTableItemPatternAvailable:
                    return GetPatternProvider(AutomationPatternId.TableItem) != null;

                case AutomationPropertyId.IsTablePatternAvailable:
                    return GetPatternProvider(AutomationPatternId.Table) != null;

                case AutomationPropertyId.IsExpandCollapsePatternAvailable:
                    return GetPatternProvider(AutomationPatternId.ExpandCollapse) != null;
            }

            return null;
        }

        /// <summary>
        /// Each direction maps one to one onto an AutomationRelative, so sibling lookups walk the
        /// parent's child list through GetRelative. The peer can be returned as a fragment because
        /// AutomationPeer implements IRawElementProviderFragment. Any other direction yields null.
        /// </summary>
        public virtual IRawElementProviderFragment Navigate(NavigateDirection direction)
        {
            switch (direction)
            {
                case NavigateDirection.FirstChild:
                    return GetRelative(AutomationRelative.FirstChild);

                case NavigateDirection.LastChild:
                    return GetRelative(AutomationRelative.LastChild);

                case NavigateDirection.NextSibling:
                    return GetRelative(AutomationRelative.NextSibling);

                case NavigateDirection.PreviousSibling:
                    return GetRelative(AutomationRelative.PreviousSibling);

                case NavigateDirection.Parent:
                    return GetRelative(AutomationRelative.Parent);
            }

            return null;
        }

        /// <summary>
        /// The derived class's OnTakeFocus decides whether focus is actually taken.
        /// </summary>
        public void SetFocus()
        {
            OnTakeFocus();
        }

        #endregion

        #region IInvokeProvider

        /// <summary>
        /// Like every explicit pattern member below, this needs the object to implement the
        /// matching IAutomationPattern* interface; otherwise the cast throws InvalidCastException.
        /// </summary>
        void IInvokeProvider.Invoke()
        {
            ((IAutomationPatternInvoke)this).Invoke();
        }

        #endregion

        #region IValueProvider
        /// <summary>
        /// Value pattern members forward to IAutomationPatternValue; the read-only flag and the
        /// text come from its getters.
        /// </summary>
        void IValueProvider.SetValue(string value)
        {
            ((IAutomationPatternValue)this).SetValue(value);
        }

        bool IValueProvider.IsReadOnly => ((IAutomationPatternValue)this).GetIsReadOnly();

        string IValueProvider.Value => ((IAutomationPatternValue)this).GetValue();
        #endregion

        #region IToggleProvider

        void IToggleProvider.Toggle()
        {
            ((IAutomationPatternToggle)this).Toggle();
        }

        /// <summary>
        /// GetToggle returns a nullable bool that maps onto the three toggle states.
        /// </summary>
        ToggleState IToggleProvider.ToggleState
        {
            get
            {
                var state = ((IAutomationPatternToggle)this).GetToggle();
                // Null is reported as Indeterminate, false as Off and true as On.
                if (state == null)
                    return ToggleState.Indeterminate;
                else if (!state.Value)
                    return ToggleState.Off;
                else
                    return ToggleState.On;
            }
        }

        #endregion

        #region ISelectionProvider

        /// <summary>
        /// The selection is returned as the array that IAutomationPatternSelection supplies.
        /// </summary>
        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            return ((IAutomationPatternSelection)this).GetSelection();
        }

        bool ISelectionProvider.CanSelectMultiple => ((IAutomationPatternSelection)this).GetCanSelectMultiple();

        bool ISelectionProvider.IsSelectionRequired => ((IAutomationPatternSelection)this).GetIsSelectionRequired();

        #endregion

        #region ISelectionItemProvider

        /// <summary>
        /// The selection item members forward to IAutomationPatternSelectionItem, including the
        /// container element reported at SelectionContainer.
        /// </summary>
        void ISelectionItemProvider.AddToSelection()
        {
            ((IAutomationPatternSelectionItem)this).AddToSelection();
        }

        void ISelectionItemProvider.RemoveFromSelection()
        {
            ((IAutomationPatternSelectionItem)this).RemoveFromSelection();
        }

        void ISelectionItemProvider.Select()
        {
            ((IAutomationPatternSelectionItem)this).Select();
        }

        bool ISelectionItemProvider.IsSelected => ((IAutomationPatternSelectionItem)this).GetIsSelected();

        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer => ((IAutomationPatternSelectionItem)this).GetContainer();

        #endregion

        #region IRangeValueProvider

        /// <summary>
        /// Range value members forward one to one; no bounds are checked here, so SetValue receives
        /// the caller's number unchanged.
        /// </summary>
        bool IRangeValueProvider.IsReadOnly => ((IAutomationPatternRangeValue)this).GetIsReadOnly();

        double IRangeValueProvider.LargeChange => ((IAutomationPatternRangeValue)this).GetLargeChange();

        double IRangeValueProvider.Maximum => ((IAutomationPatternRangeValue)this).GetMaximum();

        double IRangeValueProvider.Minimum => ((IAutomationPatternRangeValue)this).GetMinimum();

        double IRangeValueProvider.SmallChange => ((IAutomationPatternRangeValue)this).GetSmallChange();

        double IRangeValueProvider.Value => ((IAutomationPatternRangeValue)this).GetValue();

        void IRangeValueProvider.SetValue(double value)
        {
            ((IAutomationPatternRangeValue)this).SetValue(value);
        }

        #endregion

        #region IScrollProvider

        /// <summary>
        /// Horizontal and vertical amounts are applied separately, each to its own scrollbar.
        /// </summary>
        void IScrollProvider.Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
		{
			// Large steps move by the page size and small steps by the line size. For example,
			// position 40 with page size 25 and LargeIncrement calls SetPosition(65). The new
			// position is not clamped here; any limiting is left to the scrollbar.
			void ScrollBy(IAutomationPatternScrollbar scroller, ScrollAmount amount)
			{
				// A peer with no scrollbar on an axis ignores the amount for that axis.
				if (scroller == null)
					return;

				switch (amount)
				{
					case ScrollAmount.LargeDecrement:
						scroller.SetPosition(scroller.GetPosition() - scroller.GetPageSize());
						break;

					case ScrollAmount.SmallDecrement:
						scroller.SetPosition(scroller.GetPosition() - scroller.GetLineSize());
						break;

					case ScrollAmount.LargeIncrement:
						scroller.SetPosition(scroller.GetPosition() + scroller.GetPageSize());
						break;

					case ScrollAmount.SmallIncrement:
						scroller.SetPosition(scroller.GetPosition() + scroller.GetLineSize());
						break;

					case ScrollAmount.NoAmount:
						break;
				}
			}

			// The horizontal axis is applied first, then the vertical.
			ScrollBy(((IAutomationPatternScroll)this).GetHorizontalScroller(), horizontalAmount);
			ScrollBy(((IAutomationPatternScroll)this).GetVerticalScroller(), verticalAmount);
        }

        /// <summary>
        /// Converts a 0 to 100 percentage into a scrollbar position for each axis separately.
        /// </summary>
        void IScrollProvider.SetScrollPercent(double horizontalPercent, double verticalPercent)
        {
			void ScrollPercent(IAutomationPatternScrollbar scroller, double percent)
			{
				// A negative percent, such as UI Automation's -1 no-scroll value, leaves that axis
				// where it is.
				if (percent < 0 || scroller == null)
					return;

				// The scrollable distance is the whole range minus one page, because the last page
				// starts at range minus page size.
				var range = scroller.GetRange() - scroller.GetPageSize();
				// Content that fits within a page has nothing to scroll, so the position is reset
				// to 0.
				if (range <= 0)
				{
					scroller.SetPosition(0);
				}
				else
				{
					// For example, range 200 and page size 50 give 150; 40 percent gives position
					// 60.
					scroller.SetPosition(percent * range / 100);
				}
			}

			ScrollPercent(((IAutomationPatternScroll)this).GetHorizontalScroller(), horizontalPercent);
			ScrollPercent(((IAutomationPatternScroll)this).GetVerticalScroller(), verticalPercent);
		}

        /// <summary>
        /// An axis can scroll only when its range exceeds one page; a missing scrollbar means not
        /// scrollable.
        /// </summary>
        bool IScrollProvider.HorizontallyScrollable
        {
            get
            {
				var scroller = ((IAutomationPatternScroll)this).GetHorizontalScroller();
				if (scroller == null)
					return false;

				return scroller.GetRange() > scroller.GetPageSize();
			}
        }

        /// <summary>
        /// Inverse of SetScrollPercent: position 60 with range 200 and page size 50 gives 100 * 60
        /// / 150 = 40.
        /// </summary>
        double IScrollProvider.HorizontalScrollPercent
        {
            get
            {
				var scroller = ((IAutomationPatternScroll)this).GetHorizontalScroller();
				if (scroller == null)
					return 0;
				var range = scroller.GetRange() - scroller.GetPageSize();

				// Guards the division when the content fits in a page, reporting 0 percent.
				if (range <= 0)
					return 0;
				return 100 * scroller.GetPosition() / range;
			}
        }

        /// <summary>
        /// The visible page as a percentage of the whole range: page size 50 over range 200 gives
        /// 25.
        /// </summary>
        double IScrollProvider.HorizontalViewSize
        {
            get
            {
				var scroller = ((IAutomationPatternScroll)this).GetHorizontalScroller();
				if (scroller == null)
					return 0;

				var range = scroller.GetRange();
				// A zero range would divide by zero, so 0 is reported instead.
				if (range == 0)
					return 0;

				return 100 * scroller.GetPageSize() / range;
			}
        }

        /// <summary>
        /// Same test as the horizontal case, applied to the vertical scrollbar.
        /// </summary>
        bool IScrollProvider.VerticallyScrollable
        {
            get
            {
				var scroller = ((IAutomationPatternScroll)this).GetVerticalScroller();
				if (scroller == null)
					return false;

				return scroller.GetRange() > scroller.GetPageSize();
			}
        }

        /// <summary>
        /// Same calculation as HorizontalScrollPercent, on the vertical scrollbar.
        /// </summary>
        double IScrollProvider.VerticalScrollPercent
        {
            get
            {
				var scroller = ((IAutomationPatternScroll)this).GetVerticalScroller();
				if (scroller == null)
					return 0;
				var range = scroller.GetRange() - scroller.GetPageSize();

				if (range <= 0)
					return 0;
				return 100 * scroller.GetPosition() / range;
			}
        }

        /// <summary>
        /// Same calculation as HorizontalViewSize, on the vertical scrollbar.
        /// </summary>
        double IScrollProvider.VerticalViewSize
        {
            get
            {
				var scroller = ((IAutomationPatternScroll)this).GetVerticalScroller();
				if (scroller == null)
					return 0;

				var range = scroller.GetRange();
				if (range == 0)
					return 0;

				return 100 * scroller.GetPageSize() / range;
			}
        }
        #endregion

        #region IGridItemProvider

        /// <summary>
        /// Grid item position, spans and containing grid come straight from
        /// IAutomationPatternGridItem.
        /// </summary>
        int IGridItemProvider.Column => ((IAutomationPatternGridItem)this).GetColumn();

        int IGridItemProvider.ColumnSpan => ((IAutomationPatternGridItem)this).GetColumnSpan();

        IRawElementProviderSimple IGridItemProvider.ContainingGrid => ((IAutomationPatternGridItem)this).GetContainingGrid();

        int IGridItemProvider.Row => ((IAutomationPatternGridItem)this).GetRow();

        int IGridItemProvider.RowSpan => ((IAutomationPatternGridItem)this).GetRowSpan();

        #endregion 

        #region IGridProvider

        /// <summary>
        /// Row and column are passed through unchecked; range handling belongs to the pattern
        /// implementation.
        /// </summary>
        IRawElementProviderSimple IGridProvider.GetItem(int row, int column)
        {
            return ((IAutomationPatternGrid)this).GetItem(row, column);
        }

        int IGridProvider.ColumnCount => ((IAutomationPatternGrid)this).GetColumnCount();

        int IGridProvider.RowCount => ((IAutomationPatternGrid)this).GetRowCount();

        #endregion

        #region ITableItemProvider

        /// <summary>
        /// Header items come from IAutomationPatternTableItem as supplied, possibly null or empty.
        /// </summary>
        IRawElementProviderSimple[] ITableItemProvider.GetColumnHeaderItems()
        {
            return ((IAutomationPatternTableItem)this).GetColumnHeaderItems();
        }

        IRawElementProviderSimple[] ITableItemProvider.GetRowHeaderItems()
        {
            return ((IAutomationPatternTableItem)this).GetRowHeaderItems();
        }

        #endregion

        #region ITableProvider

        /// <summary>
        /// Table headers come from IAutomationPatternTable as supplied.
        /// </summary>
        IRawElementProviderSimple[] ITableProvider.GetColumnHeaders()
        {
            return ((IAutomationPatternTable)this).GetColumnHeaders();
        }

        IRawElementProviderSimple[] ITableProvider.GetRowHeaders()
        {
            return ((IAutomationPatternTable)this).GetRowHeaders();
        }

        /// <summary>
        /// Any layout direction other than AcrossThenDown falls into the column-major branch.
        /// </summary>
        RowOrColumnMajor ITableProvider.RowOrColumnMajor
        {
            get
            {
                // An across-then-down layout is reported as row-major; down-then-across is reported
                // as column-major.
                if (((IAutomationPatternTable)this).GetLayoutDirection() == GridLayoutDirection.AcrossThenDown)
                    return RowOrColumnMajor.RowMajor;
                else
                    return RowOrColumnMajor.ColumnMajor;
            }
        }

        #endregion

        #region IExpandCollapseProvider

        void IExpandCollapseProvider.Collapse()
        {
            ((IAutomationPatternExpandCollapse)this).Collapse();
        }

        void IExpandCollapseProvider.Expand()
        {
            ((IAutomationPatternExpandCollapse)this).Expand();
        }

        /// <summary>
        /// Only two states are reported: Expanded when GetIsExpanded is true and Collapsed
        /// otherwise, so a leaf or partially expanded element also reads as Collapsed.
        /// </summary>
        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
                if (((IAutomationPatternExpandCollapse)this).GetIsExpanded())
                    return ExpandCollapseState.Expanded;
                else
                    return ExpandCollapseState.Collapsed;
            }
        }

        #endregion
    }
}
