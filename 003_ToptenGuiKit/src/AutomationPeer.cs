using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Topten.GuiKit.Interop.UIAutomation;

namespace Topten.GuiKit
{
	// This file contains the main AutomationPeer implementation

	[ComVisible(true)]
    public abstract partial class AutomationPeer : IRawElementProviderFragment, IRawElementProviderSimple, 
                                                   IInvokeProvider, IValueProvider, IToggleProvider, ISelectionProvider, ISelectionItemProvider, IRangeValueProvider, IScrollProvider,
                                                   IGridItemProvider, IGridProvider, ITableItemProvider, ITableProvider, IExpandCollapseProvider
    {
        /// <summary>
        /// Child order defines FirstChild, LastChild and the sibling navigation in GetRelative.
        /// </summary>
        public abstract IEnumerable<AutomationPeer> GetChildren();
        public abstract AutomationPeer GetParent();

		// Derived classes must implement this to handle requests to take focus
		// (either widget will get focus or doesn't want to take focus)
        protected abstract void OnTakeFocus();

        protected abstract string GetClassName();
        protected abstract string GetName();
        protected abstract bool GetHasFocus();
        protected abstract bool GetCanTakeFocus();
        protected abstract bool GetIsControl();
        protected abstract bool GetIsContent();
        protected abstract string GetFrameworkId();
        protected abstract AutomationControlType GetControlType();
        public abstract Topten.GuiKit.Interop.UIAutomation.Rectangle BoundingRectangle { get; }

        public abstract IRawElementProviderFragmentRoot FragmentRoot { get; }
        public abstract IRawElementProviderSimple HostRawElementProvider { get; }
        public abstract int[] GetRuntimeId();

        /// <summary>
        /// The constructor is empty; the composed-pattern table is created lazily on the first
        /// ComposePatternFrom call.
        /// </summary>
        public AutomationPeer()
        {
        }

        #region Relatives

        // Retrieves a UI Automation provider for the specified element that is positioned relative to the current element
        public virtual AutomationPeer GetRelative(AutomationRelative direction)
        {
            switch (direction)
            {
                case AutomationRelative.FirstChild:
                    return GetChildren().FirstOrDefault();
                case AutomationRelative.LastChild:
                    return GetChildren().LastOrDefault();
                case AutomationRelative.NextSibling:
                    // Siblings are found by locating this peer in its parent's child sequence, so
                    // a peer with no parent has no siblings. Each step enumerates all of the
                    // parent's children.
                    return GetParent()?.GetChildren()?.NextOrDefault(this);
                case AutomationRelative.PreviousSibling:
                    return GetParent()?.GetChildren()?.PreviousOrDefault(this);
                case AutomationRelative.Parent:
                    return GetParent();
            }

            return null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Triggers a focus changed event on the automation peer.
        /// </summary>
        public void FireFocusPropertyChanged()
        {
            impl_FireFocusPropertyChanged();
        }

        /// <summary>
        /// Triggers a name changed event for all text changes on the automation peer.
        /// </summary>
        public void FireTextChanged()
        {
            impl_FireTextChanged();
        }

        /// <summary>
        /// Triggers the IsEnabledProperty changed event on the automation peer.
        /// </summary>
        public void FireEnabledChanged()
        {
            impl_FireEnabledChanged();
        }

        /// <summary>
        /// Triggers an AcceleratorKeyProperty changed event on the automation peer.
        /// </summary>
        public void FireAcceleratorKeyChanged()
        {
            impl_FireAcceleratorKeyChanged();
        }

        /// <summary>
        /// Triggers an AccessKeyProperty changed event on the automation peer.
        /// </summary>
        public void FireAccessKeyChanged()
        {
            impl_FireAccessKeyChanged();
        }

        /// <summary>
        /// Triggers an IsPasswordProperty changed event on the automation peer.
        /// </summary>
        public void FireIsPasswordChanged()
        {
            impl_FireIsPasswordChanged();
        }

        public void FireItemStatusChanged()
        {
            this.impl_FireItemStatusChanged();
        }

        public void FireStructureChanged()
        {
            impl_FireStructureChanged();
        }

        #endregion

        #region Overrideable implementation pieces

        /// <summary>
        /// Gets the UIAutomation IsEnabled property.
        /// When not overridden by derived classes, this property will default to true.
        /// </summary>
        /// <returns>True if the element is enabled.</returns>
        protected virtual bool GetIsEnabled() => true;

        #endregion

        #region Composing Patterns

        /// <summary>
        /// Gets the provider instance for a pattern, either a provider composed via
        /// ComposePatternFrom or this peer itself if it implements the pattern interface.
        /// </summary>
        /// <param name="itf">The type of the pattern interface</param>
        /// <returns>The provider supporting the pattern, or null if the pattern isn't supported</returns>
        public virtual AutomationPeer GetPattern(Type itf)
		{
			// Composed providers take precedence over interfaces the peer implements itself.
			AutomationPeer pattern;
			if (_composedPatterns != null && _composedPatterns.TryGetValue(itf, out pattern))
                return pattern;

            // This holds when the runtime type of this peer implements the pattern interface.
            if (itf.IsAssignableFrom(GetType()))
                return this;

            return null;
        }

        Dictionary<Type, AutomationPeer> _composedPatterns;
        
        /// <summary>
        /// Cause an automation peer to compose a provider that supports a given pattern. This will cause this automation peer to 
        /// support the specified pattern interface by redirecting to the provider.
        /// </summary>
        /// <param name="itf">The type of the pattern that the composed provider implements</param>
        /// <param name="provider">The composed provider instance</param>
        public void ComposePatternFrom(Type itf, AutomationPeer provider)
        {
            if (_composedPatterns == null)
                _composedPatterns = new Dictionary<Type, AutomationPeer>();
            // Dictionary.Add throws if the same interface is composed twice on one peer.
            _composedPatterns.Add(itf, provider);
        }

        #endregion

        #region Overrideable properties

        protected virtual string GetAccessKey() => null;
        protected virtual string GetAutomationId() => null;
        protected virtual string GetHelpText() => null;
        protected virtual bool GetIsOffscreen() => false;
        protected virtual AutomationPeer GetLabeledBy() => null;

        #endregion


        /// <summary>
        /// The search starts from the parent, so this peer itself is never returned. It walks
        /// upward until a peer supporting the pattern is found, or returns null at the root.
        /// </summary>
        public AutomationPeer FindParentWithPattern(Type itf)
        {
            var parent = GetRelative(AutomationRelative.Parent);
            while (parent != null)
            {
                if (parent.GetPattern(itf) != null)
                    return parent;

                parent = parent.GetRelative(AutomationRelative.Parent);
            }

            return null;
        }

        #region Private implementation

        void impl_FireFocusPropertyChanged()
        {
            FirePropertyEvent(AutomationPropertyId.HasKeyboardFocus);
        }

        void impl_FireTextChanged()
        {
            FirePropertyEvent(AutomationPropertyId.Name);
        }

        void impl_FireEnabledChanged()
        {
            FirePropertyEvent(AutomationPropertyId.IsEnabled);
        }

        void impl_FireAcceleratorKeyChanged()
        {
            FirePropertyEvent(AutomationPropertyId.AcceleratorKey);
        }

        void impl_FireAccessKeyChanged()
        {
            FirePropertyEvent(AutomationPropertyId.AccessKey);
        }

        void impl_FireIsPasswordChanged()
        {
            FirePropertyEvent(AutomationPropertyId.IsPassword);
        }

        void impl_FireItemStatusChanged()
        {
            FirePropertyEvent(AutomationPropertyId.ItemStatus);
        }

        void FirePropertyEvent(AutomationPropertyId propertyId)
        {
            try
			{
                // The old value is passed as null and the new value is read at the moment of
                // raising. COM failures, such as when no client is listening or the element has
                // gone, are swallowed so that firing never throws into UI code.
                Api.UiaRaiseAutomationPropertyChangedEvent(this, (int)propertyId, null, GetPropertyValue(propertyId));
            }
            catch (COMException)
            {
            }
        }

        void impl_FireStructureChanged()
		{
			// Children are reported as invalidated with no runtime id, so clients re-read the
			// whole subtree of this peer. Unlike property events, COM errors here are not caught.
			Api.UiaRaiseStructureChangedEvent(this, StructureChangeType.ChildrenInvalidated, null, 0);
        }
        #endregion

        #region Exceptions
        // Throws an exception indicating the element is no longer available
        public static void ThrowElementNotAvailable() => throw new COMException("Element not available");
        #endregion
    }
}
