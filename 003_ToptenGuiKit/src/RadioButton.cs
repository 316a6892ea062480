using System;
using System.Linq;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// A radio button control
    /// </summary>
    public class RadioButton : TextView, IMnemonicBehaviour
    {
        /// <summary>
        /// An event handler that's called after the radio button is checked via a click
        /// </summary>
        public Action Click;

        /// <summary>
        /// An event handler that's called after the radio button value has changed
        /// </summary>
        public Action Changed;

        /// <summary>
        /// Only the checked button in a group is a tab stop, so a new button starts out of the tab
        /// order until it is checked.
        /// </summary>
        public RadioButton(string caption = "") : base(caption)
        {
            ThemeClass = "RadioButton";
            HasMnemonics = true;
            TakesFocus = true;
            TabStop = false;
            Gravity = Gravity.Left | Gravity.CenterVertical;
        }

        /// <summary>
        /// Gets the closest containing LayoutContainer that has been flagged as a RadioGroup or
        /// otherwise the immediate superview.
        /// </summary>
        public View RadioGroup
        {
            get
            {
                // Return first parent layout container with IsRadioGroup flag
                var rg = RadioGroupOfView(this);
                // A null result means no ancestor carries the IsRadioGroup flag, so the group
                // falls back to the direct parent.
                if (rg!=null)
                    return rg;

                // Just return immediate superview
                return Superview;
            }
        }



        /// <summary>
        /// Walks up the superview chain and returns the nearest LayoutContainer flagged
        /// IsRadioGroup, or null once it passes the root.
        /// </summary>
        private static View RadioGroupOfView(View view)
        {
            if (view == null)
                return null;

            if (view is LayoutContainer lc && lc.IsRadioGroup)
                return view;

            return RadioGroupOfView(view.Superview);
        }


        /// <summary>
        /// Call to trigger a click (checks the radio button and fires the Click event)
        /// </summary>
        public virtual void OnClick()
        {
            // Focus is taken before the early return, so clicking an already checked button still
            // moves focus to it.
            TakeFocus(false);
            if (StateChecked)
                return;

            // Setting the checked state unchecks the other buttons in the group through
            // OnControlStateChanged, and that happens before Click fires.
            StateChecked = true;

            Click?.Invoke();

            // Notify all radio buttons in this group of the change
            RadioGroup?.GetInteractiveSubViews().OfType<RadioButton>().ForEach(x => x.OnChanged());
        }



        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            _themeData = GetThemeClass<ThemeData>();
        }

        protected override void OnControlStateChanged(ControlState oldState)
        {
            // New checked state?
            if (ControlState.HasFlag(ControlState.Checked) && !oldState.HasFlag(ControlState.Checked))
            {
                // Uncheck any other radio buttons in this group
                RadioGroup?.AllSubViews(true).OfType<RadioButton>().Where(x => x != this).ForEach(x => x.StateChecked=false);
            }

            // Only the checked button is a tab stop, so tabbing into a group lands on its current
            // selection.
            TabStop = ControlState.HasFlag(ControlState.Checked);

            base.OnControlStateChanged(oldState);
        }

        protected override void OnMnemonic()
        {
            TakeFocus(true);
            OnClick();
        }

        /// <summary>
        /// Both mnemonic hooks return true, so a bare key without Alt can trigger this button.
        /// </summary>
        bool IMnemonicBehaviour.DetectPlainMnemonic()
        {
            return true;
        }

        bool IMnemonicBehaviour.AcceptPlainMnemonic()
        {
            return true;
        }

        protected override void OnTouch(Touch touch)
        {
            if (touch.State == TouchState.Down)
            {
                // Take focus
                if (TakesFocus)
                    TakeFocus(true);

                // The tap gesture is created once on the first press and reused for later touches.
                _gestureTap ??= new GestureTap(this)
                {
                    IsPressedChanged = () =>
                    {
                        StatePressed = _gestureTap.IsPressed;
                    },
                    Click = t =>
                    {
                        // Only a real touch scrolls the button into view, and the call is posted
                        // so it runs after the click has been handled.
                        if (t.Kind==TouchKind.Touch)
                            PostedCallback.Invoke(EnsureVisible);
                        OnClick();
                    }
                };
                _gestureTap.Update(touch);
            }
        }

        protected override void OnKey(Key key)
        {
            // Press key
            if (key.IsPress && key.Modifiers==KeyModifier.None)
            {
                switch (key.KeyCode)
                {
                    case KeyCode.Space:
                        // Space only marks the button pressed; the click happens on release so the
                        // pressed look shows in between.
                        StatePressed = true;
                        return;

                    case KeyCode.Left:
                    case KeyCode.Up:
                        MoveBy(-1);
                        return;

                    case KeyCode.Right:
                    case KeyCode.Down:
                        MoveBy(1);
                        return;
                }
            }

            // Release key
            if (key.IsRelease && key.KeyCode == KeyCode.Space)
            {
                // A release without a matching press, for example focus arriving while the key was
                // held, falls through to the base handler.
                if (StatePressed)
                {
                    OnClick();
                    StatePressed = false;
                    return;
                }
            }

            base.OnKey(key);
        }

        /// <summary>
        /// Arrow keys move the selection with wraparound and check the new button at once. With no
        /// interactive buttons the index ends up -1 and nothing is clicked.
        /// </summary>
        private void MoveBy(int direction)
        {
            var rg = RadioGroup;
            if (rg == null)
                return;

            // The focus cue is switched on because arrow navigation is keyboard use.
            Host?.SetSharedControlState(Host.GetSharedControlState() | ControlState.ShowFocus);

            // Get the available options
            var available = rg.GetInteractiveSubViews().OfType<RadioButton>().ToList();

            // Find current index
            var index = available.IndexOf(this);

            // Special case if this readio is tab stop/doesn't have focus
            if (index < 0 && direction<0)
                index = available.Count;

            // Adjust index
            index += direction;

            // Constrain index
            if (index >= available.Count)
                index = 0;
            // With an empty list the forward wrap gives 0 and the backward wrap gives -1, which
            // the check below skips.
            if (index < 0)
                index = available.Count-1;

            // Do the click
            if (index >= 0)
            {
                available[index].OnClick();
            }
        }

        /// <summary>
        /// Gets or sets the selected radio button in this group
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                var rg = RadioGroup;
                if (rg == null)
                    return -1;

                var available = rg.GetInteractiveSubViews().OfType<RadioButton>().ToList();
                var selection = available.FirstOrDefault(x => x.StateChecked);                
                // Returns -1 when nothing is checked, because IndexOf(null) finds no match.
                return available.IndexOf(selection);
            }

            set
            {
                var rg = RadioGroup;
                if (rg == null)
                    return;

                if (SelectedIndex == value)
                    return;

                var available = rg.GetInteractiveSubViews().OfType<RadioButton>().ToList();
                // An out of range value, including -1, checks nothing and leaves the current
                // selection in place, yet OnChanged still runs.
                if (value>=0 && value < available.Count)
                {
                    available[value].StateChecked = true;
                }

                // Only this button's OnChanged is raised here, not the other buttons in the group.
                OnChanged();
            }
        }

        class AutomationRadioButton : AutomationPeerView<RadioButton>, IAutomationPatternInvoke, IAutomationPatternSelectionItem
        {
            public AutomationRadioButton(RadioButton owner) : base(owner)
            {
            }

            protected override AutomationControlType GetControlType()
            {
                    return AutomationControlType.RadioButton;
            }

            protected override string GetName()
            {
                // Mnemonic.CleanText turns the caption into readable text when no explicit Name is
                // set.
                return Owner.Name ?? Mnemonic.CleanText(Owner.Text);
            }

            protected override bool GetIsContent()
            {
                return true;
            }

            protected override bool GetIsControl()
            {
                return true;
            }

            protected override string GetAccessKey()
            {
                if (Owner==null)
                    return null;

                var mn = Mnemonic.FromText(Owner.Text);
                // A result of 0 means the caption has no mnemonic, so no access key is reported.
                if (mn!=0)
                    return string.Format(Translation.Translation.T("Alt+{0}"), mn);

                return null;
            }

            string IAutomationPatternInvoke.GetAcceleratorKey()
            {
                return null;
            }

            void IAutomationPatternInvoke.Invoke()
            {
                if (Owner.IsInteractive)
                    Owner.OnClick();
            }

            bool IAutomationPatternSelectionItem.GetIsSelected()
            {
                return Owner.ControlState.HasFlag(ControlState.Checked);
            }

            AutomationPeer IAutomationPatternSelectionItem.GetContainer()
            {
                return Owner.RadioGroup?.AutomationPeer;
            }

            void IAutomationPatternSelectionItem.AddToSelection()
            {
                // Nope
            }

            void IAutomationPatternSelectionItem.RemoveFromSelection()
            {
                // Nope
            }

            void IAutomationPatternSelectionItem.Select()
            {
                if (Owner.IsInteractive)
                    Owner.OnClick();
            }
        }



        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationRadioButton(this);
        }

        class ThemeData
        {
            public IDrawable Button;
        }

        ThemeData _themeData;

        GestureTap _gestureTap;

        /// <summary>
        /// Call this function to notify the outside world that the value of this radio button has 
        /// changed.  For example if the value is bound to a model property, call this function 
        /// after the radio button changes check state to notify the view model to refresh the
        /// control.
        /// </summary>
        protected virtual void OnChanged()
        {
            // Changed is suppressed until the view is attached to a host.
            if (IsHostAttached)
                Changed?.Invoke();
        }

        public override string OnGetClassName() => "RadioButton";

        /// <summary>
        /// Returns the instance of the view that should be given focus when this view gets focus.
        /// </summary>
        protected override View FindViewToTakeFocus()
        {
            // Find target down the visual tree
            var x = base.FindViewToTakeFocus();
            // A descendant chosen by the base class takes priority over this button.
            if (x!=this)
                return x;

            // I can take focus?
            if (StateChecked)
                return this;

            // Get radio group
            var rg = RadioGroup;
            if (rg == null)
                return x;

            // Pass on to first checked radio button in this group
            var available = rg.GetInteractiveSubViews().OfType<RadioButton>().ToList();
            var selection = available.FirstOrDefault(x => x.StateChecked);

            // May return null when nothing in the group is checked.
            return selection;
        }
    }

    public class RadioButton<T> : RadioButton
    {
        public RadioButton(string caption) : base(caption)
        {
        }

        /// <summary>
        /// Reading gives the SelectorValue of the checked button of this type in the group, or this
        /// button's own SelectorValue when no group exists or nothing is checked. Writing checks
        /// the first button whose SelectorValue equals the value; with no match, nothing changes.
        /// </summary>
        public T Value
        {
            get
            {
                var rg = RadioGroup;
                if (rg == null)
                    return SelectorValue;
                var available = rg.GetInteractiveSubViews().OfType<RadioButton<T>>();
                var selection = available.Where(x => x.StateChecked).FirstOrDefault();
                if (selection == null)
                    return SelectorValue;
                return selection.SelectorValue;
            }
            set
            {
                var rg = RadioGroup;
                if (rg == null)
                    return;
                // Setting searches all subviews, including non-interactive ones, while getting
                // only considers interactive buttons.
                var available = rg.AllSubViews(true).OfType<RadioButton<T>>();
                var selection = available.Where(x => EqualityComparer<T>.Default.Equals(x.SelectorValue, value)).FirstOrDefault();
                if (selection == null)
                    return;

                selection.StateChecked = true;
            }
        }


        public T SelectorValue  { get; set; }
    }
}
