using System.Collections.Generic;

namespace Topten.GuiKit;

/// <summary>
/// An interface representing a capbility that can handle the layout of elements
/// of a virtual list.
/// </summary>
public interface IVirtualListLayout
{
    /// <summary>
    /// Gets whether this layout implementation wants the arrow keys for left/right navigation.
    /// </summary>
    /// <returns>
    /// When this will don't this implementation will use the left/right arrow keys to move
    /// the current selection to the previous/next items.
    /// </returns>
    public bool WantsHorizontalNavigation { get; }

    /// <summary>
    /// Gets whether this layout implementation wants the arrow keys for up/down navigation.
    /// </summary>
    /// <returns>
    /// When this will don't this implementation will use the up/down arrow keys to move
    /// the current selection to the previous/next items row or items line.  Note that this
    /// applies also to vertical layouts.
    /// </returns>
    public bool WantsVerticalNavigation { get; }

    /// <summary>
    /// Sets the site for this implementation
    /// </summary>
    /// <param name="listview">The owning list view object</param>
    void SetSite(IVirtualListLayoutSite listview);

    /// <summary>
    /// Gets the number of items that this layout implementation currently knows about.
    ///
    /// Note that this isn't necessarily the same as the number of items that the site
    /// things are in the list because it returns data when (someone other than) the site calls
    /// `StartUpdates()``, `ReloadItems()`, `InsertItem` or `DeleteItem` on this interface.
    /// </summary>
    int CurrentItemCount { get; }

    /// <summary>
    /// This is called by the site when one or more items has changed in someway, or is
    /// about to change (for example, its bounds have been invalidated or will be because of
    /// changes to the layout of the list in way other than just a size change).
    ///
    /// Layouts are allowed to make calls to `GetItemRect` when processing these notifications.
    ///
    /// This can also be called as notification of changes to the site that will affect size
    /// of the list regardless of whether items have changed.
    /// </summary>
    void StartUpdates();

    /// <summary>
    /// This is called by the site once its decided what has changed or needs recalculation.
    /// </summary>
    void EndUpdates();

    /// <summary>
    /// This is called by the site when the number of items in the provider may have completely
    /// changed.  Similarly to StartUpdates().` calls `GetItemRect` will return data about the currently
    /// layed out items and can be used to update the layout.
    /// </summary>
    void ReloadItems();

    /// <summary>
    /// This is called by the site when a single item size may have changed in a way that doesn't
    /// require a complete relayout of all items.
    /// </summary>
    /// <param name="item">The item index.</param>
    void RemeasureItem(int item);

    /// <summary>
    /// This is called by the site when a new item has been inserted into the items provider
    /// </summary>
    /// <param name="index">The new item's index.</param>
    void InsertItem(int index);

    /// <summary>
    /// This is called by the site after an item has been removed from the items provider
    /// </summary>
    void DeleteItem(int index);

    /// <summary>
    /// This is called by the site to find a valid item when navigating with the arrow keys.
    /// </summary>
    /// <param name="from">The currently selected item</param>
    /// <param name="dx">The horizontal navigation amount</param>
    /// <param name="dy">The vertical navigation amount</param>
    /// <returns>The new item index</returns>
    int NavigateStep(int from, int dx, int dy);

    /// <summary>
    /// This is called by the site to find a valid item when navigating with the page up/down keys.
    /// </summary>
    /// <param name="from">The currently selected item</param>
    /// <param name="dy">The page navigation direction 1 = down, -1 = up</param>
    /// <returns>
    /// The new item index
    /// </returns>
    int NavigatePage(int from, int dy, int pageSize);

    /// <summary>
    /// Gets the definition for the size and location of an individual item
    /// </summary>
    /// <param name="item">The item index</param>
    RectangleI GetItemRect(int item);

    /// <summary>
    /// Gets the size of the entire content area of the list
    /// </summary>
    SizeI ContentSize { get; }

    /// <summary>
    /// Gets an enumeration of VirtualListItemLayout objects for all items visible in the
    /// specified bounding rectangle.
    /// </summary>
    /// <param name="Bounds">
    /// The area to be laid out
    ///
    /// Note that this uses bounds to save unnecessarily processing items that are off screen,
    /// but the list will handle redrawing any items that would be overlaid by a call to `Invalidate()`
    /// and will also arrange for `GetLayout()` to be called with different bounds to fulfill draw
    /// requests.
    /// </param>
    /// <returns>An IEnumerable list of VirtualListItemLayout items</returns>
    IEnumerable<VirtualListItemLayout> GetLayout(RectangleI Bounds);

    /// <summary>
    /// Hit tests a point within the bounds of the list, returning the index of the hit item
    /// </summary>
    /// <param name="point">The point to test</param>
    /// <param name="item">Receives the index of the hit item</param>
    /// <returns>True if an item was found</returns>
    bool HitTest(VectorI point, out int item);

    /// <summary>
    /// Hit tests an insertion point in the list.  An insertion point is a point that's between
    /// two items (above/below, before/after, etc...) that's used to indicate where a new item
    /// will be inserted.
    /// </summary>
    /// <param name="point">The point to test</param>
    /// <param name="item">Gets the index of the existing item that's nearest to the hit point</param>
    /// <param name="edge">Indicates which edge of said item the point is nearest</param>
    /// <returns>True if an item was hit</returns>
    bool HitTestInsertPoint(VectorI point, out int item, out Gravity edge);

    /// <summary>
    /// Called when the bounds of the list has changed.  Some layouts need to re-measure in response to this.
    /// </summary>
    void OnBoundsChanged();

    /// <summary>
    /// Converts an item index into an item index that can be passed to 
    /// insert/delete/re-order items directly on the provider.
    /// </summary>
    /// <param name="target">An item index as returned by HitTest or HitTestInsertPoint</param>
    /// <param name="edge">The edge of the item being hit</param>
    /// <returns>
    /// The item that should be used for updating the item source.
    /// </returns>
    int ConvertInsertMarker(int target, Gravity edge);

    /// <summary>
    /// Gets (for drawing) an inserts marker for the specified insert position.
    ///
    /// If no item should be drawn (InsertPositionKind.NoItemError) the item
    /// returned is undefined.
    /// </summary>
    /// <param name="insertPosition">The item index that represents the insert position</param>
    /// <param name="item">The item touched by the insert.  Is undefined if the function returns false</param>
    /// <param name="edge">The edge that item should be drawn as touching for the insert marker.  Is undefined if the function returns false.</param>
    /// <returns>False if no show or edge cant be determined; otherwise true.</returns>
    bool GetInsertMarker(int insertPosition, out int item, out Gravity edge);

    /// <summary>
    /// Called by the list control to tell the layout which item is
    /// current.
    /// </summary>
    /// <param name="item">The current item.</param>
    void OnCurrentItemChanged(int item);

    /// <summary>
    /// The rectangles to draw the selection as, within the bounds: by default one per selected
    /// item
    /// </summary>
    IEnumerable<RectangleI> GetCombinedSelectionRects(RectangleI Bounds, HashSet<int> Selection)
    {
        foreach (var item in Selection)
        {
            var rc = GetItemRect(item);
            if (rc.Intersect(Bounds, out var _))
                yield return rc;
        }
    }
}
