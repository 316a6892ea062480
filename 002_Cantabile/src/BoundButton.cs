/*
 * Shows a button label that _localizer renders from an id string, and renders it again when the id
 * is set or a subscribed change arrives. The subscription is held only while the button is
 * super-visible, as _subscribed records.
 */
using System;
using Topten.GuiKit;

internal class BoundButton : Button
{
    string _text;
    object _bindingKey;
    Expression2 _localizer;
    bool _subscribed;

    public Action ValueChanged;

    public string LocalizationId()
    {
        return _text;
    }
    public void LocalizationId(string value)
    {
        _text = value;

        // Unsubscribe under the old key before _bindingKey is replaced, then subscribe the new key
        // only if visible.
        if (_subscribed)
        {
            _localizer.Unsubscribe(_bindingKey, null);
        }

        _bindingKey = _localizer.Parse(value);

        if (_subscribed)
        {
            _localizer.Subscribe(_bindingKey, TextBinding_TextChanged);
        }

        TextBinding_TextChanged();
    }

    void TextBinding_TextChanged()
    {
        Text = _localizer.RenderNodes(_bindingKey, null);

        ValueChanged?.Invoke();
    }

    protected override void OnSuperVisibilityChanged()
    {
        base.OnSuperVisibilityChanged();

        var isVisible = IsSuperVisible;
        // Returning when nothing changed avoids a second subscription.
        if (isVisible == _subscribed)
            return;

        if (isVisible)
        {
            _localizer.Subscribe(_bindingKey, TextBinding_TextChanged);
            // Changes made while hidden were not delivered, so render now.
            this.TextBinding_TextChanged();
        }
        else
        {
            _localizer.Unsubscribe(_bindingKey, null);
        }
        _subscribed = isVisible;
    }
}
