/*
 * Exposes main-window and rack-panel view settings as bindable points. Each [Action] method builds
 * one binding point that reports a state as 0 or 1 (or a fraction) and applies an incoming value
 * to the window or a rack panel. Plain BindingPoint instances act on the window returned by
 * MainWindow2.Instance. PanelBinding and its ShowNotesBinding subclass first resolve the
 * RackTabsPanel for a configured split panel, and fall back to base BindingPoint behaviour when
 * none is found. Event-driven points subscribe to a window change event when given an order and
 * unsubscribe on reset.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using Topten.JsonKit;
using Cantabile;
using Cantabile.Bindings;
using Cantabile.Racks;

/// <summary>
/// Collection of view-related binding factories; each method tagged with [Action] supplies the
/// binding point for one identifier, optionally gated by a FeatureFlag group.
/// </summary>
internal sealed class ViewBindings : ValueBinding
{
    /// <summary>
    /// Hands the base class an identifier and a localized display name, both produced from encoded
    /// strings.
    /// </summary>
    public ViewBindings() : base(StringDecoder.GetString(1409976209), Localizer.Translate(StringDecoder.GetString(1410053213), null))
    {
    }

    /// <summary>
    /// Looked up on every call rather than stored, so each lambda below acts on whatever instance
    /// MainWindow2.Instance holds at the moment it runs.
    /// </summary>
    MainWindow2 GetMainWindow()
    {
        return MainWindow2.Instance;
    }

    [Action("liveMode", "Live Mode", Group = FeatureFlag.LiveMode)]
    BindingHandle CreateLiveMode()
    {
        // A two-way switch: it reads and writes live mode and also pushes updates when live mode
        // changes elsewhere.
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        // Maps the window's boolean state onto the 0/1 scale that switch points use.
        bp.ValueGetter = () => GetMainWindow().IsLiveMode() ? 1 : 0;
        // The incoming double is reduced to a boolean by ValueBinding.IsAboveHalf before being
        // applied.
        bp.ValueSetter = (double a) => GetMainWindow().SetLiveMode(ValueBinding.IsAboveHalf(a));
        // The subscription is made only when an order is assigned, so handlers on the same event
        // run in the order the binding system chooses.
        bp.IndexSetter = (int order) => GetMainWindow().LiveModeChanged.AddHandler(OnLiveModeChanged, order);
        // Removes the same local handler that was added, so a reset point stops reacting to live
        // mode changes.
        bp.ResetHandler = () => GetMainWindow().LiveModeChanged.RemoveHandler(OnLiveModeChanged);
        return bp;

        // A local function closing over bp, so every change of live mode asks this particular
        // point to publish its (possibly new) value.
        void OnLiveModeChanged(bool liveMode)
        {
            bp.PublishIfChanged();
        }
    }

    [Action("onEnterLiveMode", "On Enter Live Mode", Group = FeatureFlag.LiveMode)]
    IBindingSource CreateOnEnterLiveMode()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Command);
        // Shares the LiveModeChanged event with the liveMode switch but has no getter or setter;
        // it only fires a command.
        bp.IndexSetter = (int order) => GetMainWindow().LiveModeChanged.AddHandler(OnLiveModeChanged, order);
        bp.ResetHandler = () => GetMainWindow().LiveModeChanged.RemoveHandler(OnLiveModeChanged);
        return bp;

        void OnLiveModeChanged(bool liveMode)
        {
            // Fires on transitions into live mode only; a change to false is ignored here and
            // handled by onLeaveLiveMode.
            if (liveMode)
                bp.PublishOne();
        }
    }

    [Action("onLeaveLiveMode", "On Leave Live Mode", Group = FeatureFlag.LiveMode)]
    IBindingSource CreateOnLeaveLiveMode()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Command);
        bp.IndexSetter = (int order) => GetMainWindow().LiveModeChanged.AddHandler(OnLiveModeChanged, order);
        bp.ResetHandler = () => GetMainWindow().LiveModeChanged.RemoveHandler(OnLiveModeChanged);
        return bp;

        void OnLiveModeChanged(bool liveMode)
        {
            // Mirror of onEnterLiveMode: fires only when the new state is false.
            if (!liveMode)
                bp.PublishOne();
        }
    }

    [Action("pointerLock", "Pointer Lock")]
    BindingHandle CreatePointerLock()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        // Same switch pattern as liveMode, driven by the window's pointer-lock flag and
        // PointerLockChanged event.
        bp.ValueGetter = () => GetMainWindow().IsPointerLockEnabled() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetPointerLockEnabled(ValueBinding.IsAboveHalf(a));
        bp.IndexSetter = (int order) => GetMainWindow().PointerLockChanged.AddHandler(OnPointerLockChanged, order);
        bp.ResetHandler = () => GetMainWindow().PointerLockChanged.RemoveHandler(OnPointerLockChanged);
        return bp;

        // The state argument is not inspected; the point re-reads the flag through ValueGetter
        // when it publishes.
        void OnPointerLockChanged(PointerLockState state)
        {
            bp.PublishIfChanged();
        }
    }

    [Action("setListGrid", "Set List Grid", Group = FeatureFlag.SetLists)]
    IBindingTarget CreateSetListGrid()
    {
        var bp = new PanelBinding();
        bp.SetPointKind(BindingPointKind.Switch);
        // PanelBinding getters and setters receive the RackTabsPanel resolved from the configured
        // split panel instead of going through the main window.
        bp.ValueGetter = (RackTabsPanel panel) => panel.IsSetListGridActive() ? 1 : 0;
        bp.ValueSetter2 = (RackTabsPanel panel, double a) => panel.SetSetListGridVisible(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("showNotesVisible", "Show Notes Visible", Group = FeatureFlag.SetLists)]
    IBindingTarget CreateShowNotesVisible()
    {
        var bp = new PanelBinding();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = (RackTabsPanel panel) => panel.IsShowNotesActive() ? 1 : 0;
        bp.ValueSetter2 = (RackTabsPanel panel, double a) => panel.SetShowNotesVisible(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("showNotes", "Show Notes", Group = FeatureFlag.LiveMode)]
    IBindingTarget CreateShowNotes()
    {
        var bp = new PanelBinding();
        bp.SetPointKind(BindingPointKind.Command);
        // A command: the incoming value is ignored, and the notes view is always made visible and
        // then given focus.
        bp.ValueSetter2 = (RackTabsPanel panel, double a) =>
        {
            panel.SetShowNotesVisible(true);
            panel.TakeFocus(true);
        };
        return bp;
    }

    [Action("showNotesAndRouting", "Show Notes/Routing", Group = FeatureFlag.LiveMode)]
    IBindingTarget CreateShowNotesAndRouting()
    {
        var bp = new PanelBinding();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = (RackTabsPanel panel) => panel.IsShowNotesActive() ? 1 : 0;
        bp.ValueSetter2 = (RackTabsPanel panel, double a) =>
        {
            // Values above half show the notes; anything else takes the other branch and never
            // hides them.
            if (ValueBinding.IsAboveHalf(a))
            {
                panel.SetShowNotesVisible(true);
                return;
            }
            panel.ShowRackTabContent()?.GetActiveView();
        };
        return bp;
    }

    [Action("splitMode", "Set Split Mode")]
    BindingHandle CreateSplitMode()
    {
        // All behaviour lives in SplitModeBinding, whose Mode property selects what happens when
        // the command fires.
        return new SplitModeBinding();
    }

    [Action("toolbar", "Toolbar")]
    IBindingTarget CreateToolbar()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        // Unlike liveMode, no change handler is registered here, so the point is not told when the
        // toolbar is shown or hidden by other means.
        bp.ValueGetter = () => GetMainWindow().IsToolbarVisible() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetToolbarVisible(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("controllerBar", "Controller Bar", Group = FeatureFlag.LiveMode)]
    IBindingTarget CreateControllerBar()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = () => GetMainWindow().IsControllerBarVisible() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetControllerBarVisible(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("metronome", "Metronome")]
    IBindingTarget CreateMetronome()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = () => GetMainWindow().IsMetronomeVisible() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetMetronomeVisible(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("tickerBar", "Ticker Bar", Group = FeatureFlag.LiveMode)]
    IBindingTarget CreateTickerBar()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = () => GetMainWindow().IsTickerBarVisible() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetTickerBarVisible(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("timeline", "Timeline", Group = FeatureFlag.Timeline)]
    IBindingTarget CreateTimeline()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = () => GetMainWindow().IsTimelineVisible() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetTimelineVisible(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    // Keyboard stuff
    [Action("keyboard", "Onscreen Keyboard")]
    IBindingTarget CreateKeyboard()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = () => GetMainWindow().IsKeyboardPanelVisible() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetKeyboardPanelVisible(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("keyboardCompact", "Compact Onscreen Keyboard")]
    IBindingTarget CreateKeyboardCompact()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = () => GetMainWindow().IsKeyboardOptionOne() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetKeyboardOptionOne(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("keyboardShowRangeTitles", "Show Key Range Titles")]
    IBindingTarget CreateKeyboardShowRangeTitles()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = () => GetMainWindow().IsKeyboardOptionTwo() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetKeyboardOptionTwo(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("showNotesScrollUp", "Show Notes Scroll Up", Group = FeatureFlag.LiveMode)]
    IBindingTarget CreateShowNotesScrollUp()
    {
        var bp = new ShowNotesBinding();
        bp.SetPointKind(BindingPointKind.Command);
        // Each firing scrolls the notes view by one line; the incoming value is ignored.
        bp.ValueSetter2 = (RackTabsPanel panel, double a) => panel.GetShowNotesView().GetVerticalScrollbar().InvokeScrollAction(Scrollbar.Action.LineUp);
        return bp;
    }

    [Action("showNotesScrollDown", "Show Notes Scroll Down", Group = FeatureFlag.LiveMode)]
    IBindingTarget CreateShowNotesScrollDown()
    {
        var bp = new ShowNotesBinding();
        bp.SetPointKind(BindingPointKind.Command);
        bp.ValueSetter2 = (RackTabsPanel panel, double a) => panel.GetShowNotesView().GetVerticalScrollbar().InvokeScrollAction(Scrollbar.Action.LineDown);
        return bp;
    }

    [Action("showNotesPageUp", "Show Notes Page Up", Group = FeatureFlag.LiveMode)]
    IBindingTarget CreateShowNotesPageUp()
    {
        var bp = new ShowNotesBinding();
        bp.SetPointKind(BindingPointKind.Command);
        // Page commands use the scrollbar's page actions rather than line actions, so the step
        // size is set by the scrollbar.
        bp.ValueSetter2 = (RackTabsPanel panel, double a) => panel.GetShowNotesView().GetVerticalScrollbar().InvokeScrollAction(Scrollbar.Action.PageUp);
        return bp;
    }

    [Action("showNotesPageDown", "Show Notes Page Down", Group = FeatureFlag.LiveMode)]
    IBindingTarget CreateShowNotesPageDown()
    {
        var bp = new ShowNotesBinding();
        bp.SetPointKind(BindingPointKind.Command);
        bp.ValueSetter2 = (RackTabsPanel panel, double a) => panel.GetShowNotesView().GetVerticalScrollbar().InvokeScrollAction(Scrollbar.Action.PageDown);
        return bp;
    }

    [Action("showScrollPosition", "Show Notes Scroll Position", Group = FeatureFlag.LiveMode)]
    IBindingTarget CreateShowNotesScrollPosition()
    {
        var bp = new ShowNotesBinding();
        // A continuous value point rather than a switch or command, reporting and accepting a
        // float.
        bp.SetPointKind(BindingPointKind.Value);
        bp.SetParameterKind(ParameterValueType.Float);
        // The value is a fraction of the scrollable range, not a pixel position.
        bp.RangeProvider = () => new Range2(0, 1);
        bp.ValueGetter = (RackTabsPanel panel) =>
        {
            double max = panel.GetShowNotesView().GetVerticalScrollbar().MaxPosition;
            // When there is nothing to scroll the maximum is 0, and dividing by it would give NaN
            // or infinity, so 0 is reported instead.
            if (max == 0)
                return 0;
            // Example: Position 50 with MaxPosition 200 reports 0.25.
            return (float)(panel.GetShowNotesView().GetVerticalScrollbar().Position / max);
        };
        bp.ValueSetter2 = (RackTabsPanel panel, double a) =>
        {
            // Inverse of the getter: with MaxPosition 200 an incoming 0.25 scrolls to 50.
            panel.GetShowNotesView().GetVerticalScrollbar().SetScrollPosition(panel.GetShowNotesView().GetVerticalScrollbar().MaxPosition * a, true);
        };
        return bp;
    }

    [Action("routing", "Routing")]
    IBindingTarget CreateRouting()
    {
        var bp = new PanelBinding();
        bp.SetPointKind(BindingPointKind.Command);
        bp.ValueSetter2 = (RackTabsPanel panel, double a) => panel.GetCurrentRackContent()?.GetActiveView();
        return bp;
    }

    [Action("bindings", "Bindings", Group = FeatureFlag.Bindings)]
    IBindingTarget CreateBindings()
    {
        var bp = new PanelBinding();
        bp.SetPointKind(BindingPointKind.Command);
        bp.ValueSetter2 = (RackTabsPanel panel, double a) => panel.GetCurrentRackContent()?.GetBindingsView();
        return bp;
    }

    [Action("sidePanel", "Side Panel")]
    IBindingTarget CreateSidePanel()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Switch);
        bp.ValueGetter = () => GetMainWindow().IsSidePanelVisible() ? 1 : 0;
        bp.ValueSetter = (double a) => GetMainWindow().SetSidePanelVisible(ValueBinding.IsAboveHalf(a));
        return bp;
    }

    [Action("recordingsTab", "Recordings Tab")]
    IBindingTarget CreateRecordingsTab()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Command);
        // The tab is switched by running a named command on the main command target; the incoming
        // value is not used.
        bp.ValueSetter = (double a) => GetMainWindow().GetMainCommandTarget().ExecuteCommand("recordingTab", null);
        return bp;
    }

    [Action("setListTab", "Set List Tab")]
    IBindingTarget CreateSetListTab()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Command);
        bp.ValueSetter = (double a) => GetMainWindow().GetMainCommandTarget().ExecuteCommand("setListTab", null);
        return bp;
    }

    [Action("statesTab", "States Tab")]
    IBindingTarget CreateStatesTab()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Command);
        bp.ValueSetter = (double a) => GetMainWindow().GetMainCommandTarget().ExecuteCommand("statesTab", null);
        return bp;
    }

    [Action("monitorTab", "Monitor Tab")]
    IBindingTarget CreateMonitorTab()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Command);
        bp.ValueSetter = (double a) => GetMainWindow().GetMainCommandTarget().ExecuteCommand("monitorTab", null);
        return bp;
    }

    [Action("closeRackEditor", "Close All Racks")]
    IBindingTarget CreateCloseRackEditor()
    {
        var bp = new PanelBinding();
        bp.SetPointKind(BindingPointKind.Command);
        // The incoming value is ignored; every firing closes the rack tabs of the resolved panel.
        bp.ValueSetter2 = (RackTabsPanel panel, double a) => panel.CloseRackTabs();
        return bp;
    }

    [Action("activateMainWindow", "Activate Main Window")]
    IBindingTarget CreateActivateMainWindow()
    {
        var bp = new BindingPoint();
        bp.SetPointKind(BindingPointKind.Command);
        // Raises the main window whenever the command fires, whatever the value.
        bp.ValueSetter = (double a) => GetMainWindow().BringToFront();
        return bp;
    }

    /// <summary>
    /// Binding point that acts on one RackTabsPanel, chosen by the serialized Panel setting,
    /// instead of on the main window directly.
    /// </summary>
    private class PanelBinding : BindingPoint, IValueLookup
    {
        /// <summary>
        /// Getter taking the resolved panel; set by the factory methods for switch and value
        /// points.
        /// </summary>
        public Func<RackTabsPanel, double> ValueGetter;
        /// <summary>
        /// Setter taking the resolved panel and the incoming value; used by SetValue in place of
        /// the base setter.
        /// </summary>
        public Action<RackTabsPanel, double> ValueSetter2;
        private SplitPanel _panel;

        public PanelBinding()
        {
        }

        /// <summary>
        /// Resolves the rack panel for the current Panel choice at each call, so a changed choice
        /// or split layout is picked up on the next read or write.
        /// </summary>
        protected RackTabsPanel GetPanelView()
        {
            return MainWindow2.Instance.GetRackForSplitPanel(Panel);
        }

        /// <summary>
        /// Reads from the resolved panel; if no panel is found, the base BindingPoint value is
        /// returned instead.
        /// </summary>
        public override double GetValue()
        {
            var view = GetPanelView();
            if (view != null)
                return ValueGetter(view);
            return base.GetValue();
        }

        /// <summary>
        /// Applies the value to the resolved panel and returns early; the base setter runs only
        /// when no panel is found.
        /// </summary>
        public override void SetValue(double value)
        {
            var view = GetPanelView();
            if (view != null)
            {
                ValueSetter2(view, value);
                return;
            }
            base.SetValue(value);
        }

        /// <summary>
        /// Persisted under the JSON key shown and edited through a popup whose choices come from
        /// LookupValue.
        /// </summary>
        [Json("panel")]
        [SourceLine("Panel", 136, Scope = ParameterEditorKind.Popup)]
        public SplitPanel Panel
        {
            get
            {
                return _panel;
            }
            set
            {
                _panel = value;
                // Notifies after storing, so listeners see the new panel choice.
                NotifyChanged();
            }
        }

        /// <summary>
        /// Serves the choice list for the panel popup; any other key throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        object IValueLookup.LookupValue(string key)
        {
            if (key == StringDecoder.GetString(1410047205))
                return new PanelChoices(this);
            throw new ArgumentOutOfRangeException(nameof(key));
        }

        /// <summary>
        /// Popup choices for the Panel property.
        /// </summary>
        internal sealed class PanelChoices : IKeyedItems
        {
            private PanelBinding _owner;

            public PanelChoices(PanelBinding owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Lists the three SplitPanel choices in this fixed order: Active, Primary, Secondary.
            /// </summary>
            IEnumerable<object> IKeyedItems.GetItems()
            {
                yield return SplitPanel.Active;
                yield return SplitPanel.Primary;
                yield return SplitPanel.Secondary;
            }

            /// <summary>
            /// Items are keyed by their display text from RackDocument.GetDisplayText.
            /// </summary>
            string IKeyedItems.GetItemKey(object item)
            {
                return RackDocument.GetDisplayText((SplitPanel)item);
            }
        }
    }

    // Split stuff
    private sealed class SplitModeBinding : BindingPoint, IValueLookup
    {
        /// <summary>
        /// The configured action; its default is SetSplitMode.None, the first enum member.
        /// </summary>
        private SetSplitMode _mode;

        public SplitModeBinding()
        {
            // Fixed as a command in the constructor, since the mode rather than the incoming value
            // decides what happens.
            SetPointKind(BindingPointKind.Command);
        }

        /// <summary>
        /// Changes the window's split mode according to Mode; the incoming value only matters when
        /// it is passed to the base setter at the end.
        /// </summary>
        public override void SetValue(double value)
        {
            switch (_mode)
            {
                case SetSplitMode.None:
                    MainWindow2.Instance.SetSplitMode(SplitMode.None);
                    break;

                case SetSplitMode.LeftRight:
                    MainWindow2.Instance.SetSplitMode(SplitMode.LeftRight);
                    break;

                case SetSplitMode.TopBottom:
                    MainWindow2.Instance.SetSplitMode(SplitMode.TopBottom);
                    break;

                case SetSplitMode.ToggleLeftRight:
                    // Any split, including TopBottom, goes to None; only an unsplit window becomes
                    // LeftRight.
                    MainWindow2.Instance.SetSplitMode(MainWindow2.Instance.GetSplitMode() == SplitMode.None ? SplitMode.LeftRight : SplitMode.None);
                    break;

                case SetSplitMode.ToggleTopBottom:
                    MainWindow2.Instance.SetSplitMode(MainWindow2.Instance.GetSplitMode() == SplitMode.None ? SplitMode.TopBottom : SplitMode.None);
                    break;

                case SetSplitMode.Swap:
                    // Switches orientation only while split; an unsplit window has no matching
                    // case and stays as it is.
                    switch (MainWindow2.Instance.GetSplitMode())
                    {
                        case SplitMode.LeftRight:
                            MainWindow2.Instance.SetSplitMode(SplitMode.TopBottom);
                            break;
                        case SplitMode.TopBottom:
                            MainWindow2.Instance.SetSplitMode(SplitMode.LeftRight);
                            break;
                    }
                    break;

                case SetSplitMode.Cycle:
                    // Steps None, LeftRight, TopBottom and back to None; from TopBottom one firing
                    // returns to None.
                    switch (MainWindow2.Instance.GetSplitMode())
                    {
                        case SplitMode.None:
                            MainWindow2.Instance.SetSplitMode(SplitMode.LeftRight);
                            break;
                        case SplitMode.LeftRight:
                            MainWindow2.Instance.SetSplitMode(SplitMode.TopBottom);
                            break;
                        case SplitMode.TopBottom:
                            MainWindow2.Instance.SetSplitMode(SplitMode.None);
                            break;
                    }
                    break;
            }

            // Runs after every mode, including a Swap that changed nothing.
            base.SetValue(value);
        }

        /// <summary>
        /// Localized label for each mode, used as the popup item key; a value outside the enum
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetModeText(SetSplitMode mode)
        {
            switch (mode)
            {
                case SetSplitMode.None:
                    return Localizer.Translate(StringDecoder.GetString(1410071402), null);
                case SetSplitMode.LeftRight:
                    return Localizer.Translate(StringDecoder.GetString(1409977240), null);
                case SetSplitMode.TopBottom:
                    return Localizer.Translate(StringDecoder.GetString(1409977285), null);
                case SetSplitMode.ToggleLeftRight:
                    return Localizer.Translate(StringDecoder.GetString(1409877006), null);
                case SetSplitMode.ToggleTopBottom:
                    return Localizer.Translate(StringDecoder.GetString(1409877039), null);
                case SetSplitMode.Swap:
                    return Localizer.Translate(StringDecoder.GetString(1409877064), null);
                case SetSplitMode.Cycle:
                    return Localizer.Translate(StringDecoder.GetString(1409877089), null);
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode));
            }
        }

        /// <summary>
        /// Persisted under the JSON key shown; the setter notifies listeners after storing the new
        /// mode.
        /// </summary>
        [Json("mode")]
        [SourceLine("Mode", 328, Scope = ParameterEditorKind.Popup)]
        public SetSplitMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
                NotifyChanged();
            }
        }

        /// <summary>
        /// Supplies the mode popup's choices for one encoded key and throws for any other.
        /// </summary>
        object IValueLookup.LookupValue(string key)
        {
            if (key == StringDecoder.GetString(1410071091))
                return new SplitModeChoices(this);
            throw new ArgumentOutOfRangeException(nameof(key));
        }

        internal sealed class SplitModeChoices : IKeyedItems
        {
            private SplitModeBinding _owner;

            public SplitModeChoices(SplitModeBinding owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Yields every SetSplitMode member in declaration order.
            /// </summary>
            IEnumerable<object> IKeyedItems.GetItems()
            {
                yield return SetSplitMode.None;
                yield return SetSplitMode.LeftRight;
                yield return SetSplitMode.TopBottom;
                yield return SetSplitMode.ToggleLeftRight;
                yield return SetSplitMode.ToggleTopBottom;
                yield return SetSplitMode.Swap;
                yield return SetSplitMode.Cycle;
            }

            string IKeyedItems.GetItemKey(object item)
            {
                return SplitModeBinding.GetModeText((SetSplitMode)item);
            }
        }

        /// <summary>
        /// The actions a split-mode command can perform, from fixed layouts to toggling, swapping
        /// orientation and cycling.
        /// </summary>
        public enum SetSplitMode
        {
            None,
            LeftRight,
            TopBottom,
            ToggleLeftRight,
            ToggleTopBottom,
            Swap,
            Cycle
        }
    }

    /// <summary>
    /// Panel binding for the notes scroll commands and scroll position that can first switch the
    /// panel to show notes.
    /// </summary>
    private sealed class ShowNotesBinding : PanelBinding
    {
        /// <summary>
        /// Defaults to true, so new bindings switch to show notes unless the option is turned off.
        /// </summary>
        private bool _activateShowNotes = true;

        public ShowNotesBinding()
        {
        }

        [Json("activateShowNotes")]
        [SourceLine("Switch to Show Notes", 182, Scope = ParameterEditorKind.Boolean)]
        public bool ActivateShowNotes
        {
            get
            {
                return _activateShowNotes;
            }
            set
            {
                _activateShowNotes = value;
                NotifyChanged();
            }
        }

        public override void SetValue(double value)
        {
            // Runs before the base setter so that scrolling acts on the notes view after it has
            // been activated; if no panel resolves, nothing is activated.
            if (_activateShowNotes)
                GetPanelView()?.ActivateShowNotes();
            // Continues into PanelBinding.SetValue, which resolves the panel again and calls
            // ValueSetter2, or falls back to the base setter.
            base.SetValue(value);
        }
    }
}
