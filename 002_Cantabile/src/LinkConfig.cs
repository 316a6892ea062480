/// <summary>
/// Configuration of a marker that links two item sources
/// </summary>
public class LinkConfig : BaseMarker
{
    /// <summary>
    /// Leaves every field at its default: null references, zero for spacing, padding, offset and
    /// scale, and false for the enabled and visible flags.
    /// </summary>
    public LinkConfig()
    {
    }

    public LinkConfig(ItemSource left, string caption, ItemSource right, string description, string unit)
    {
        // Values go through the virtual setters, so any subclass override of a setter runs here,
        // before the subclass constructor body has run.
        SetLeft(left);
        SetCaption(caption);
        SetRight(right);
        SetDescription(description);
        SetUnit(unit);
        // Spacing and padding default to 10 only in this constructor; offset and scale stay 0, and
        // the enabled and visible flags stay false until set.
        SetSpacing(10);
        SetPadding(10);
    }

    public virtual ItemSource GetLeft()
    {
        return _left;
    }

    /// <summary>
    /// No setter checks its value; null references and any double, including negative ones, are
    /// stored as given.
    /// </summary>
    public virtual void SetLeft(ItemSource value)
    {
        _left = value;
    }

    public virtual ItemSource GetRight()
    {
        return _right;
    }

    public virtual void SetRight(ItemSource value)
    {
        _right = value;
    }

    public virtual string GetCaption()
    {
        return _caption;
    }

    public virtual void SetCaption(string value)
    {
        _caption = value;
    }

    public virtual string GetDescription()
    {
        return _description;
    }

    public virtual void SetDescription(string value)
    {
        _description = value;
    }

    public virtual string GetUnit()
    {
        return _unit;
    }

    public virtual void SetUnit(string value)
    {
        _unit = value;
    }

    public virtual double GetSpacing()
    {
        return _spacing;
    }

    public virtual void SetSpacing(double value)
    {
        _spacing = value;
    }

    public virtual double GetPadding()
    {
        return _padding;
    }

    public virtual void SetPadding(double value)
    {
        _padding = value;
    }

    public virtual double GetOffset()
    {
        return _offset;
    }

    public virtual void SetOffset(double value)
    {
        _offset = value;
    }

    public virtual double GetScale()
    {
        return _scale;
    }

    public virtual void SetScale(double value)
    {
        _scale = value;
    }

    public virtual bool GetEnabled()
    {
        return _enabled;
    }

    public virtual void SetEnabled(bool value)
    {
        _enabled = value;
    }

    /// <summary>
    /// Whether the wire is drawn marked (active); plain links never are.
    /// </summary>
    public virtual bool GetMarked()
    {
        // The result ignores the enabled and visible flags; a subclass must override this getter
        // to report true.
        return false;
    }

    public virtual bool GetVisible()
    {
        return _visible;
    }

    public virtual void SetVisible(bool value)
    {
        _visible = value;
    }

    /// <summary>
    /// Whether what the link leads to is active (the diagram marks such a wire).
    /// </summary>
    public virtual bool GetActive()
    {
        // Like GetMarked, this returns false without reading any field.
        return false;
    }

    /// <summary>
    /// Plain backing fields, each read and written only through its Get/Set pair; a subclass that
    /// overrides a getter can bypass the stored value.
    /// </summary>
    ItemSource _left;
    ItemSource _right;
    string _caption;
    string _description;
    string _unit;
    double _spacing;
    double _padding;
    double _offset;
    double _scale;
    bool _enabled;
    bool _visible;
}
