using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// A labelled value whose tagged methods, found by MethodAttributeScanner, act as its binding
/// sources and targets.
/// </summary>
[JsonAttribute(ExplicitMembersOnly = true)]
public class ValueBinding : IAliasable
{
    public ValueBinding(string label, string value)
    {
        _label = label;
        _value = value;
    }

    string _label;
    string _value;

    public virtual string Title => _label;
    public virtual string DisplayValue => _value;
    string IAliasable.Title() => Title;
    string IAliasable.Description() => DisplayValue;

    public virtual IAliasable WithOptions(IPluginEditor editor, bool multipleValues)
    {
        return this;
    }

    public virtual void Refresh()
    {
    }

    public virtual IEnumerable<ResourceEntry> GetChildren()
    {
        return MethodAttributeScanner.EnumerateCommandInfos(this);
    }

    public virtual string Translate(string url)
    {
        return url;
    }

    public virtual string Format(string url)
    {
        return url;
    }

    /// <summary>
    /// Editor-host sources get this object's preset loaded with true. ResolveHandler does the same
    /// for targets with false. A null result is returned as is.
    /// </summary>
    public IBindingSource FindAlias(string bindingId)
    {
        var binding = FindBinding(bindingId);
        if (binding is IEditorHost host)
            host.LoadPreset(this, bindingId, true);

        return binding;
    }

    public IBindingTarget ResolveHandler(string bindingId)
    {
        var target = FindTarget(bindingId);
        if (target is IEditorHost host)
            host.LoadPreset(this, bindingId, false);

        return target;
    }

    public virtual IBindingSource FindBinding(string bindingInstanceId)
    {
        return MethodAttributeScanner.InvokeTaggedCommand(this, bindingInstanceId);
    }

    public virtual IBindingTarget FindTarget(string bindingInstanceId)
    {
        return MethodAttributeScanner.InvokeTaggedQuery(this, bindingInstanceId);
    }

    public virtual Action Subscribe(Action<IBindingSource> modifiedHandler)
    {
        // Subscribes each bindable child. The returned action releases all of them. Call it
        // exactly once, when the subscriptions are no longer needed.
        var subscriptions = new List<BindingSubscription>();
        // A child qualifies only if its flags contain every Bindable bit.
        foreach (var entry in GetChildren().Where(x => (x.data & ItemKind.Bindable) == ItemKind.Bindable))
        {
            var binding = FindAlias(entry.name);
            var subscription = new BindingSubscription(entry, binding, modifiedHandler);
            subscriptions.Add(subscription);
        }

        return () =>
        {
            foreach (var subscription in subscriptions)
            {
                subscription.Release();
            }
        };
    }

    /// <summary>
    /// 0.5 itself counts as above half.
    /// </summary>
    public static bool IsAboveHalf(double value)
    {
        return value >= 0.5;
    }

    public static float ComputeFraction(int index, int count)
    {
        // With fewer than two items, or a negative index, the result is 0. Otherwise, index 2 of 5
        // gives 0.5.
        if (count < 2)
            return 0f;
        // An index past the end is not clamped. Index 6 of 5 gives 1.5.
        if (index < 0)
            return 0f;
        return index / (float)(count - 1);
    }

    /// <summary>
    /// Stands in as the binding's editor and volume control. Only committed changes reach the
    /// handler, and the IPluginEditor members do nothing.
    /// </summary>
    class BindingSubscription : IPluginEditor, IVolumeControl
    {
        ResourceEntry _entry;
        IBindingSource _binding;
        Action<IBindingSource> _modifiedHandler;

        public BindingSubscription(ResourceEntry entry, IBindingSource binding, Action<IBindingSource> modifiedHandler)
        {
            _entry = entry;
            _binding = binding;
            _modifiedHandler = modifiedHandler;

            if (binding is IEditorHost host)
                host.SetEditor(this);

            // Session services notify through their own subscription. Other bindings are bound to
            // this object and report commits through IVolumeControl.SetValue.
            if (binding is ISessionService session)
                session.Subscribe(OnModified);
            else
                binding.Bind(this, 0);

            // Reads the value once after binding. The result is thrown away, and configuration
            // errors are swallowed so setup can continue.
            try
            {
                if (binding.CanRead())
                {
                    if (binding.GetKind() == Cantabile.Bindings.BindingPointKind.Object)
                        binding.GetDefaultValue();
                    else
                        binding.GetVolume();
                }
            }
            catch (ConfigurationException2)
            { }
        }

        public void Release()
        {
            // Undoes the constructor's steps for the matching binding kind.
            if (_binding is ISessionService session)
                session.Refresh3();
            else
                _binding.Bind(null, 0);

            if (_binding is IEditorHost host)
                host.Initialize();
        }

        void OnModified()
        {
            _modifiedHandler(_binding);
        }

        string IPluginEditor.GetTitle() => string.Empty;
        bool IPluginEditor.IsOpen() => false;
        IBindingSource IPluginEditor.GetHost() => null;
        IBindingTarget IPluginEditor.GetTarget() => null;

        void IPluginEditor.SetValue(object newValue, bool fPreview)
        {
        }

        void IPluginEditor.SetRange(double moveY, bool commit, double moveDirection)
        {
        }

        void IPluginEditor.SetObjectRange(object moveX, bool commit, object moveY)
        {
        }

        public Action GetCloseAction()
        {
            return null;
        }

        void IPluginEditor.SetStatus(bool enable, string suffix)
        {
        }

        uint IPluginEditor.GetWindowId() => 0;

        /// <summary>
        /// Always reports 0. The binding's real value is never read through this.
        /// </summary>
        double IVolumeControl.GetVolume()
        {
            return 0;
        }

        /// <summary>
        /// Preview changes (commit false) are dropped. The handler gets the binding, not the new
        /// value.
        /// </summary>
        void IVolumeControl.SetVolume(bool commit, double value)
        {
            if (commit)
                OnModified();
        }

        void IVolumeControl.SetValue(bool commit, object value)
        {
            if (commit)
                OnModified();
        }
    }
}
