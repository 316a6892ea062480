/*
 * Connects a binding slot's resolved source and target bindings to the mapper's plugin slot, and
 * undoes that wiring again on release. Initialize checks each precondition in turn and throws
 * ValidationException at the first failure; the constructor then calls Release and rethrows, so a
 * partly built link is taken apart. Writable bindings with plugin settings get a port opened
 * through PortLifetime. Otherwise the plugin slot takes the target as preset, is sent the source's
 * current value, and the source is bound to it.
 */
using System;
using Topten.JsonKit;
using Cantabile.Bindings;

internal sealed class BusBindingController : IPluginEditor
{
    BindingSlot bindingSlot;
    IBindingSource sourceBinding;
    IBindingTarget targetBinding;
    IPluginSlot pluginSlot;
    ParameterNode openPort;

    public BusBindingController(BindingSlot slot)
    {
        bindingSlot = slot;
        try
        {
            Initialize();
        }
        catch
        {
            Release();
            throw;
        }
    }

    public void Initialize()
    {
        if (!bindingSlot.GetMapper().IsOpen())
        {
            throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410047507), null));
        }

        // A nonzero scheduler or pre-delay on the slot is rejected before anything is wired.
        if (bindingSlot.GetScheduler() != 0 || bindingSlot.GetPreDelay() != 0)
        {
            throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410047539), null));
        }

        // Any exception here leaves pluginSlot null, and the check below reports it with the same
        // message as a closed mapper.
        try
        {
            pluginSlot = bindingSlot.GetMapper().GetParent();
        }
        catch 
        {
        }

        if (pluginSlot == null)
        {
            throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410047507), null));
        }

        // sourceBinding is resolved from the slot's target bindable, and targetBinding below from
        // its source bindable.
        try
        {
            // Get the source binding
            sourceBinding = bindingSlot.GetTargetBindable().FindAlias(bindingSlot.GetTargetBindingPointId());
        }
        catch
        {
        }

        if (sourceBinding == null)
        {
            throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410047572), null));
        }

        try
        {
            // Get the target binding
            targetBinding = bindingSlot.GetSourceBindable().ResolveHandler(bindingSlot.GetSourceBindingPointId());
        }
        catch
        {
        }

        if (targetBinding == null)
        {
            throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410047623), null));
        }

        // Any failure in either CloneInto call is reported as a ValidationException before any
        // editor or parent is changed.
        try
        {
            Json.CloneInto(sourceBinding, bindingSlot.GetTargetBindingPoint());
            Json.CloneInto(targetBinding, bindingSlot.GetSourceBindingPoint());
        }
        catch (Exception x)
        {
            throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410047666), null));
        }

        // The plugin slot and each binding that is an IEditorHost get this controller as editor
        // before activation and refresh.
        pluginSlot.SetEditor(this);
        if (sourceBinding is IEditorHost sourceHost)
            sourceHost.SetEditor(this);
        if (targetBinding is IEditorHost targetHost)
            targetHost.SetEditor(this);
        pluginSlot.Activate();
        sourceBinding.Refresh();
        targetBinding.Refresh();

        if (sourceBinding.CanWrite() && targetBinding.CanWrite() && pluginSlot.GetSettings() != null)
        {
            // Stays NaN if reading the volume throws ConfigurationException2, and that NaN is
            // passed to SetDuration.
            double initialValue = double.NaN;
            try
            {
                initialValue = sourceBinding.GetVolume();
            }
            catch (ConfigurationException2)
            {
            }

            // The node is parented to the plugin settings, disabled, and given priority and depth
            // 0; its callback is SetRange, which logs incoming values on the binding slot.
            openPort = PortLifetime.OpenPort(
                $"{StringDecoder.GetString(1410071813)}{bindingSlot.uniqueId}{StringDecoder.GetString(1410047725)}", 
                sourceBinding, 
                targetBinding,
                bindingSlot.GetPackedPosition(),
                node =>
                {
                    node.SetParent(pluginSlot.GetSettings());
                    node.SetCallback(((IPluginEditor)this).SetRange);
                    node.SetPriority(0);
                    node.SetDepth(0);
                    node.SetEnabled(false);
                    node.SetDuration(initialValue);
                });
            // This return skips the preset, send and bind steps; Release then takes its ClosePort
            // branch because openPort is set.
            return;
        }

        pluginSlot.SetPreset(targetBinding);

        // When the source binding point is not valid, the plugin slot and mapper are made each
        // other's parent; Release unlinks the mapper only if its child is still this plugin slot.
        if (!bindingSlot.GetSourceBindingPoint().IsBindingValid())
        {
            pluginSlot.SetParent(bindingSlot.GetMapper());
            bindingSlot.GetMapper().SetParent(pluginSlot);
        }

        pluginSlot.Deactivate();

        // Object-kind sources send their default value and others their volume; if either read
        // throws ConfigurationException2, null is sent.
        object value = null;
        try
        {
            if (sourceBinding.GetKind() == BindingPointKind.Object)
            {
                value = sourceBinding.GetDefaultValue();
            }
            else
            {
                value = sourceBinding.GetVolume();
            }
        }
        catch (ConfigurationException2)
        {
        }


        pluginSlot.Send(value);
        sourceBinding.Bind(pluginSlot, bindingSlot.GetPackedPosition());
    }

    /// <summary>
    /// Every step checks for null, so it can run after Initialize stopped partway. The source is
    /// unbound first, then the port is closed or the plugin slot reopened, links and preset are
    /// cleared, editor hosts are reinitialized, and all references are dropped.
    /// </summary>
    public void Release()
    {
        if (sourceBinding != null)
            sourceBinding.Bind(null, 0);

        if (openPort != null)
        {
            // The field is cleared before ClosePort, so the port is not closed a second time.
            var tr = openPort;
            openPort = null;
            PortLifetime.ClosePort(tr, sourceBinding, targetBinding);
        }
        else
        {
            pluginSlot?.Open();
        }

        if (pluginSlot != null)
            pluginSlot.SetParent(null);

        if (bindingSlot?.GetMapper() != null && bindingSlot.GetMapper().GetChild() == pluginSlot)
            bindingSlot.GetMapper().SetParent(null);

        if (pluginSlot != null)
            pluginSlot.SetPreset(null);

        if (sourceBinding is IEditorHost sourceHost)
            sourceHost.Initialize();
        if (targetBinding is IEditorHost targetHost)
            targetHost.Initialize();

        sourceBinding = null;
        targetBinding = null;
        pluginSlot = null;
        bindingSlot = null;
    }

    /// <summary>
    /// True when either binding reports a calculated value; false after Release, because both
    /// fields are then null.
    /// </summary>
    public bool IsActive()
    {
        return (sourceBinding?.IsCalculated() ?? false) || (targetBinding?.IsCalculated() ?? false);
    }

    string IPluginEditor.GetTitle() => bindingSlot.GetTitle();
    bool IPluginEditor.IsOpen() => true;
    Action IPluginEditor.GetCloseAction() => null;

    IBindingSource IPluginEditor.GetHost() => sourceBinding;

    IBindingTarget IPluginEditor.GetTarget() => targetBinding;

    /// <summary>
    /// Forwarded only if the binding slot itself implements IPluginEditor; otherwise ignored.
    /// </summary>
    void IPluginEditor.SetStatus(bool flag, string text) => (bindingSlot as IPluginEditor)?.SetStatus(flag, text);

    void IPluginEditor.SetValue(object obj, bool wasUserAction){ }

    void IPluginEditor.SetRange(double v, bool wasUserAction, double extra)
    {
        bindingSlot.LogValue(true, v, wasUserAction, extra);
    }

    void IPluginEditor.SetObjectRange(object v, bool wasUserAction, object extra)
    {
        bindingSlot.LogValue(true, v, wasUserAction, extra);
    }

    uint IPluginEditor.GetWindowId() => 0;
}
