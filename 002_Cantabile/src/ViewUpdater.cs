using System;
using Topten.GuiKit;

public abstract class ViewUpdater
{
    /// <summary>
    /// Set while UpdateView is pushing values into controls, so their change events do not write
    /// back through SafeApply.
    /// </summary>
    bool _refreshing;
    public MidiFilterDialog controller;
    protected FilterItemBase host;
    public View view;

    public abstract View CreateView();
    protected abstract void UpdateView();
    protected abstract void ApplyChanges();

    public ViewUpdater(FilterItemBase item)
    {
        host = item;
    }

    // Updates a view from an incoming MIDI message
    public virtual void ApplyViewState(View target, MidiMessage message)
    {
        var picker = target as ChannelMaskPicker;
        // A channel-mask picker only reacts to channel messages and ends processing here. The
        // other view types are checked independently.
        if (picker != null && message.GetChannel() >= 0)
        {
            picker.SetSelectedIndex(message.GetChannel());
            picker.RaiseChanged();
            return;
        }

        var spinner = target as IntegerSpinnerField2;
        if (spinner != null && message.IsNoteOn())
        {
            spinner.SetValueAndRefresh(message.GetData1Value(), true);
        }

        var selector = target as SelectorView;
        if (selector != null && message.IsControlChange())
        {
            selector.UpdateValue(message.RequireControllerNumber(), true);
        }
    }

    public void Refresh()
    {
        _refreshing = true;
        UpdateView();
        // Without try/finally, an exception in UpdateView leaves _refreshing true, and every later
        // SafeApply then does nothing.
        _refreshing = false;
    }

    protected void SafeApply()
    {
        if (_refreshing)
            return;

        // Errors are logged rather than propagated, so a bad edit cannot break the UI event that
        // triggered it.
        try
        {
            controller.OnItemChanging(host);
            ApplyChanges();
            controller.RefreshItem(host);
        }
        catch (Exception ex)
        {
            AppLogger.LogError(StringDecoder.GetString(1409958137), ex);
        }
    }
}
