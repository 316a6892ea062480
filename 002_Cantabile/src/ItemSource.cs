/*
 * Serves as an abstract base for a source of labelled rows, where each row is a category and label
 * pair, with a second, independent set of secondary rows. It also stores a color, a position and
 * an anchor, and exposes hints, tooltips, per-row values and activation. Every virtual defaults to
 * empty, zero, null or false, so a subclass overrides only what it supplies. The IndexOf helpers
 * work through these virtuals.
 */
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;

public abstract class ItemSource : BaseMarker
{
    private BasicColor _color;
    private Vector _position;
    private readonly bool _isFixed;
    private Vector _anchor;

    public abstract string GetDisplayName();

    protected ItemSource()
    {
    }

    public virtual ItemKind2 GetKind()
    {
        return ItemKind2.None;
    }

    public virtual int GetCount()
    {
        return 0;
    }

    public virtual string GetCategory(int index)
    {
        return null;
    }

    public virtual string GetLabel(int index)
    {
        return null;
    }

    public virtual int GetSecondaryCount()
    {
        return 0;
    }

    public virtual string GetSecondaryCategory(int index)
    {
        return null;
    }

    public virtual string GetSecondaryLabel(int index)
    {
        return null;
    }

    public virtual BasicColor GetColor()
    {
        return _color;
    }

    public virtual void SetColor(BasicColor color)
    {
        _color = color;
    }

    public virtual Vector GetPosition()
    {
        return _position;
    }

    public virtual void SetPosition(Vector position)
    {
        _position = position;
    }

    public virtual bool IsFixed()
    {
        return _isFixed;
    }

    public Vector GetAnchor()
    {
        return _anchor;
    }

    public void SetAnchor(Vector anchor)
    {
        _anchor = anchor;
    }

    public int IndexOfPair(string category, string label)
    {
        // A linear search that calls GetCount, GetLabel and GetCategory through the virtuals, so
        // it sees whatever a subclass reports. It returns the first row whose label and category
        // both match by string equality, and -1 when none match or the count is 0.
        for (int i = 0; i < GetCount(); i++)
        {
            if (GetLabel(i) == label && GetCategory(i) == category)
            {
                return i;
            }
        }
        return -1;
    }

    public int IndexOfSecondaryPair(string category, string label)
    {
        // The same search over the secondary rows only; a primary row holding the same pair is not
        // considered.
        for (int i = 0; i < GetSecondaryCount(); i++)
        {
            if (GetSecondaryLabel(i) == label && GetSecondaryCategory(i) == category)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The stored position of a port row (0 while it has not been placed).
    /// </summary>
    public virtual double GetValue(int index)
    {
        return 0;
    }

    public virtual void SetValue(int index, double position)
    {
    }

    /// <summary>
    /// The rows that move together with a row when it is dragged: by default all of them.
    /// </summary>
    public virtual IEnumerable<int> GetLinkedIndices(int index)
    {
        return Enumerable.Range(0, GetCount());
    }

    public virtual bool IsSelectable()
    {
        return false;
    }

    public virtual bool IsHidden()
    {
        return false;
    }

    public virtual int GetHintCount()
    {
        return 0;
    }

    public virtual string GetHint(int index)
    {
        return null;
    }

    public virtual string GetHintDescription(int index)
    {
        return null;
    }

    public virtual TooltipInfo GetTooltip(int index)
    {
        return null;
    }

    public virtual void OnActivated(int index)
    {
    }
}
