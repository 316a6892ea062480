/*
 * Exposes the main window's view state to the binding system. It provides a toolbar button that
 * turns clicks into commands, a bindable object that reads and drives window switches, triggers
 * and show-notes scrolling by numeric ID, and the binding class that creates that object. Listing,
 * reading and writing all dispatch on the ID enum and act on the MainWindow.Instance singleton.
 * Change notification is lazy: window events are hooked only while the value change source has
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading;
using Cantabile.Gui;
using Topten.RichTextKit;

namespace Cantabile
{
    /// <summary>
    /// A fixed-size toolbar button that runs a named command when clicked and can report a binding
    /// target name to code that asks through IViewWithBindingTarget.
    /// </summary>
    class ToolbarButton : Topten.GuiKit.Button, IViewWithBindingTarget
    {
        /// <summary>
        /// Stays null unless a caller assigns it; the explicit interface method hands it back
        /// unchanged.
        /// </summary>
        public string BindingTarget;
        string _commandName;

        /// <summary>
        /// The button is always 40 wide and 48 high and does not take focus, so clicking it leaves
        /// keyboard focus where it was. A null command name makes the click do only the base
        /// handling.
        /// </summary>
        public ToolbarButton(string themeClass, string commandName) : base(null)
        {
            Width = 40;
            Height = 48;
            TakesFocus = false;
            ThemeClass = themeClass;
            _commandName = commandName;
        }

        string IViewWithBindingTarget.GetBindingTargetName()
        {
            return BindingTarget;
        }

        /// <summary>
        /// The command goes to the main window's bubble target before the base click handling runs,
        /// so the command has already executed by the time the base method is called.
        /// </summary>
        public override void OnClick()
        {
            if (_commandName != null)
            {
                MainWindow.Instance.BubbleTarget.ExecuteCommand(_commandName, null);
            }
            base.OnClick();
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
        }
    }

    /// <summary>
    /// The bindable object for the "View" binding class. It maps each ID value to a main window
    /// property, a command string or a show-notes scrollbar action, and raises changes through its
    /// own value change source.
    /// </summary>
    class ViewBinding : IBindableValue
    {
        ViewBindingClass _owner;
        /// <summary>
        /// Each ViewBinding owns its own change source, so listeners on one instance never hear
        /// events fired by another.
        /// </summary>
        BindingValueChangeSource _valueChangeSource = new BindingValueChangeSource();

        public ViewBinding(ViewBindingClass owner)
        {
            _owner = owner;

            // Window events are hooked when the first listener arrives and unhooked when the last
            // one leaves. While hooked, the main window's event lists hold a reference to this
            // object, so detaching here also stops the window from keeping it alive.
            _valueChangeSource.AnyListenersChanged += () =>
            {
                if (_valueChangeSource.AnyListeners)
                {
                    MainWindow.Instance.LiveModeChanged += LiveModeChanged;
                    MainWindow.Instance.PointerLockChanged += PointerLockChanged;
                }
                else
                {
                    MainWindow.Instance.LiveModeChanged -= LiveModeChanged;
                    MainWindow.Instance.PointerLockChanged -= PointerLockChanged;
                }
            };
        }


        /// <summary>
        /// Only LiveMode (with its enter/leave triggers) and PointerLock announce changes. Other
        /// switches such as Toolbar or SidePanel can be read and set, but their changes are not
        /// announced from here.
        /// </summary>
        void LiveModeChanged(bool liveMode)
        {
            // LiveMode is fired before the matching trigger. For example, entering live mode fires
            // LiveMode and then OnEnterLiveMode, while leaving fires LiveMode and then
            // OnLeaveLiveMode.
            _valueChangeSource.Fire((long)ID.LiveMode);
            _valueChangeSource.Fire((long)(liveMode ? ID.OnEnterLiveMode : ID.OnLeaveLiveMode));
        }

        void PointerLockChanged(PointerLockState state)
        {
            // The new state is not passed on; listeners re-read it through GetBindableValue, which
            // reports 1 or 0.
            _valueChangeSource.Fire((long)ID.PointerLock);
        }

        /// <summary>
        /// Returns the same title whether a source or a target picker is being shown.
        /// </summary>
        public string GetBindingPointPickerTitle(bool target)
        {
            return Translation.T("Panel/Bar/Mode");
        }


        /// <summary>
        /// Each member's number is the binding point ID, passed around as a long and cast back to
        /// ID in the get, set and range methods. Changing a number changes the ID that the matching
        /// binding point carries.
        /// </summary>
        public enum ID
        {
            LiveMode = 0,
            PointerLock = 1,
            ShowNotes = 2,
            Routing = 3,
            Bindings = 4,
            ShowNotesAndRouting = 5,
            ShowNotesScrollUp = 6,
            ShowNotesScrollDown = 7,
            ShowNotesPageUp = 8,
            ShowNotesPageDown = 9,
            ShowNotesScrollPosition = 10,
            Keyboard = 11,
            KeyboardCompact = 12,
            ControllerBar = 13,
            Toolbar = 14,
            TimelinePanel = 15,
            SidePanel = 16,
            Metronome = 17,
            TickerBar = 18,
            RecordingsTab = 19,
            SetListTab = 20,
            StatesTab = 21,
            MonitorTab = 22,
            SetListGrid = 23,
            CloseRackEditor = 24,
            ZoomRackEditor = 25,
            ActivateMainWindow = 26,
            OnEnterLiveMode = 27,
            OnLeaveLiveMode = 28,
        }


        public IBindingClass Class
        {
            get { return _owner; }
        }

        public string DisplayName => Translation.T("View");

        /// <summary>
        /// The list depends on the edition's features and on the sources and targets flags.
        /// LiveMode (when the CommandLine feature is present) and PointerLock are offered for both
        /// directions. The live mode enter and leave triggers appear only when sources is true, and
        /// every other point appears only when targets is true.
        /// </summary>
        public IEnumerable<BindingPoint> GetBindingPoints(bool sources, bool targets)
        {
            if (Edition.Has(Feature.CommandLine))
            {
                yield return new BindingPoint((long)ID.LiveMode, "liveMode", Translation.T("Live Mode"), BindingPointKind.Switch);
                if (sources)
                {
                    // These two trigger points have no case in GetBindableValue or
                    // SetBindableValue; their only activity here is being fired from
                    // LiveModeChanged.
                    yield return new BindingPoint((long)ID.OnEnterLiveMode, "onEnterLiveMode", Translation.T("On Enter Live Mode"), BindingPointKind.Trigger) { IsTrigger = true };
                    yield return new BindingPoint((long)ID.OnLeaveLiveMode, "onLeaveLiveMode", Translation.T("On Leave Live Mode"), BindingPointKind.Trigger) { IsTrigger = true };
                }
            }

            yield return new BindingPoint((long)ID.PointerLock, "pointerLock", Translation.T("Pointer Lock"), BindingPointKind.Switch);

            if (targets)
            {
                if (Edition.Has(Feature.SetListEditing))
                {
                    yield return new BindingPoint((long)ID.SetListGrid, "setListGrid", Translation.T("Set List Grid"), BindingPointKind.Switch);
                }

                yield return new BindingPoint((long)ID.Toolbar, "toolbar", Translation.T("Toolbar"), BindingPointKind.Switch);
                if (Edition.Has(Feature.CommandLine))
                {
                    yield return new BindingPoint((long)ID.ControllerBar, "controllerBar", Translation.T("Controller Bar"), BindingPointKind.Switch);
                }
                yield return new BindingPoint((long)ID.Metronome, "metronome", Translation.T("Metronome"), BindingPointKind.Switch);
                if (Edition.Has(Feature.CommandLine))
                {
                    yield return new BindingPoint((long)ID.TickerBar, "tickerBar", Translation.T("Ticker Bar"), BindingPointKind.Switch);
                }
                if (Edition.Has(Feature.Timeline))
                {
                    yield return new BindingPoint((long)ID.TimelinePanel, "timeline", Translation.T("Timeline"), BindingPointKind.Switch);
                }
                yield return new BindingPoint((long)ID.Keyboard, "keyboard", Translation.T("Onscreen Keyboard"), BindingPointKind.Switch);
                yield return new BindingPoint((long)ID.KeyboardCompact, "keyboardCompact", Translation.T("Compact Onscreen Keyboard"), BindingPointKind.Switch);

                if (Edition.Has(Feature.CommandLine))
                {
                    // ShowNotes is a one-shot trigger, while ShowNotesAndRouting is a switch whose
                    // on and off values pick between the notes and main views in SetBindableValue.
                    yield return new BindingPoint((long)ID.ShowNotes, "showNotes", Translation.T("Show Notes"), BindingPointKind.Trigger);
                    yield return new BindingPoint((long)ID.ShowNotesAndRouting, "showNotesAndRouting", Translation.T("Show Notes/Routing"), BindingPointKind.Switch);
                    yield return new BindingPoint((long)ID.ShowNotesScrollUp, "showNotesScrollUp", Translation.T("Show Notes Scroll Up"), BindingPointKind.Trigger);
                    yield return new BindingPoint((long)ID.ShowNotesScrollDown, "showNotesScrollDown", Translation.T("Show Notes Scroll Down"), BindingPointKind.Trigger);
                    yield return new BindingPoint((long)ID.ShowNotesPageUp, "showNotesPageUp", Translation.T("Show Notes Page Up"), BindingPointKind.Trigger);
                    yield return new BindingPoint((long)ID.ShowNotesPageDown, "showNotesPageDown", Translation.T("Show Notes Page Down"), BindingPointKind.Trigger);
                    // Marked OutputOnly; this is the one point with a numeric range, given by
                    // GetBindableRange, and its value is a scroll fraction rather than a 0 or 1
                    // switch.
                    yield return new BindingPoint((long)ID.ShowNotesScrollPosition, "showScrollPosition", Translation.T("Show Notes Scroll Position"), BindingPointKind.OutputOnly);
                }

                yield return new BindingPoint((long)ID.Routing, "routing", Translation.T("Routing"), BindingPointKind.Trigger);
                if (Edition.Has(Feature.Bindings))
                {
                    yield return new BindingPoint((long)ID.Bindings, "bindings", Translation.T("Bindings"), BindingPointKind.Trigger);
                }
                yield return new BindingPoint((long)ID.SidePanel, "sidePanel", Translation.T("Side Panel"), BindingPointKind.Switch);

                if (targets)
                {
                    yield return new BindingPoint((long)ID.RecordingsTab, "recordingsTab", Translation.T("Recordings Tab"), BindingPointKind.Trigger);
                    yield return new BindingPoint((long)ID.SetListTab, "setListTab", Translation.T("Set List Tab"), BindingPointKind.Trigger);
                    yield return new BindingPoint((long)ID.StatesTab, "statesTab", Translation.T("States Tab"), BindingPointKind.Trigger);
                    yield return new BindingPoint((long)ID.MonitorTab, "monitorTab", Translation.T("Monitor Tab"), BindingPointKind.Trigger);

                    yield return new BindingPoint((long)ID.CloseRackEditor, "closeRackEditor", Translation.T("Close Rack Editor"), BindingPointKind.Trigger);
                    yield return new BindingPoint((long)ID.ZoomRackEditor, "zoomRackEditor", Translation.T("Zoom Rack Editor"), BindingPointKind.Switch);
                    yield return new BindingPoint((long)ID.ActivateMainWindow, "activateMainWindow", Translation.T("Activate Main Window"), BindingPointKind.Trigger);
                }
            }
        }

        /// <summary>
        /// Only the scroll position point has a range, 0 to 1. Asking for any other ID throws
        /// NotImplementedException.
        /// </summary>
        public VariableRange GetBindableRange(long bindingPoint)
        {
            switch ((ID)bindingPoint)
            {
                case ID.ShowNotesScrollPosition:
                    return new VariableRange(0, 1);

                default:
                    throw new NotImplementedException("ViewBinding::GetRange");
            }
        }



        public BindingValueChangeSource ValueChangeSource
        {
            get
            {
                return _valueChangeSource;
            }
        }

        /// <summary>
        /// Switch points report 1.0 when on and 0.0 when off. Trigger-only IDs such as Routing or
        /// ShowNotes have no case here and reach the throw at the end.
        /// </summary>
        public float GetBindableValue(long bindingPoint)
        {
            switch ((ID)bindingPoint)
            {
                case ID.LiveMode:
                    return MainWindow.Instance.LiveMode ? 1.0f : 0.0f;

                case ID.PointerLock:
                    return MainWindow.Instance.PointerLock ? 1.0f : 0.0f;

                case ID.SetListGrid:
                    return MainWindow.Instance.SetListGridVisible ? 1.0f : 0.0f;

                case ID.ShowNotesAndRouting:
                    // This is on only when the song panel's active tab is ShowNotes; any other tab
                    // reads as 0.
                    return MainWindow.Instance.SongPanelActiveTab == SongPanelTab.ShowNotes ? 1.0f : 0.0f;

                case ID.Toolbar:
                    return MainWindow.Instance.ToolbarVisible ? 1.0f : 0.0f;

                case ID.ControllerBar:
                    return MainWindow.Instance.ControllerBarVisible ? 1.0f : 0.0f;

                case ID.TimelinePanel:
                    return MainWindow.Instance.TimelineVisible ? 1.0f : 0.0f;

                case ID.Keyboard:
                    return MainWindow.Instance.KeyboardVisible ? 1.0f : 0.0f;

                case ID.KeyboardCompact:
                    return MainWindow.Instance.KeyboardCompactMode ? 1.0f : 0.0f;

                case ID.SidePanel:
                    return MainWindow.Instance.SidePanelVisible ? 1.0f : 0.0f;

                case ID.Metronome:
                    return MainWindow.Instance.MetronomeVisible ? 1.0f : 0.0f;

                case ID.TickerBar:
                    return MainWindow.Instance.TickerBarVisible ? 1.0f : 0.0f;

                case ID.ZoomRackEditor:
                    return MainWindow.Instance.RacksContainer.RacksZoomed ? 1.0f : 0.0f;

                case ID.ShowNotesScrollPosition:
                    // Reports position as a fraction of the maximum. For example, Position 150
                    // with MaxPosition 600 gives 0.25.
                    double maxScroll = MainWindow.Instance.ShowNotesPanel.Scrollbar.MaxPosition;
                    // A maximum of zero means there is no scroll range. Returning 0 here avoids
                    // dividing 0 by 0, which would give NaN.
                    if (maxScroll == 0)
                        return 0;
                    return (float)(MainWindow.Instance.ShowNotesPanel.Scrollbar.Position / maxScroll);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Switch IDs convert the incoming value with Binding.ResolveSwitch before assigning it.
        /// Trigger IDs ignore the value and run a command or action. The timeStamp and param
        /// arguments are not used, and IDs without a case, such as the live mode enter and leave
        /// triggers, do nothing.
        /// </summary>
        public void SetBindableValue(long bindingPoint, float value, uint timeStamp, int param)
        {
            switch ((ID)bindingPoint)
            {
                case ID.LiveMode:
                    MainWindow.Instance.LiveMode = Binding.ResolveSwitch(value);
                    break;

                case ID.PointerLock:
                    MainWindow.Instance.PointerLock = Binding.ResolveSwitch(value);
                    break;

                case ID.SetListGrid:
                    MainWindow.Instance.SetListGridVisible = Binding.ResolveSwitch(value);
                    break;

                case ID.ShowNotes:
                    // Commands are sent to the main window's bubble target by name. ShowNotes and
                    // the "on" state of ShowNotesAndRouting send the same command.
                    MainWindow.Instance.BubbleTarget.ExecuteCommand("view.showNotes");
                    break;

                case ID.ShowNotesScrollUp:
                    MainWindow.Instance.ShowNotesPanel.Scrollbar.InvokeScrollAction(Topten.GuiKit.Scrollbar.Action.Up);
                    break;

                case ID.ShowNotesScrollDown:
                    MainWindow.Instance.ShowNotesPanel.Scrollbar.InvokeScrollAction(Topten.GuiKit.Scrollbar.Action.Down);
                    break;

                case ID.ShowNotesPageUp:
                    MainWindow.Instance.ShowNotesPanel.Scrollbar.InvokeScrollAction(Topten.GuiKit.Scrollbar.Action.PageUp);
                    break;

                case ID.ShowNotesPageDown:
                    MainWindow.Instance.ShowNotesPanel.Scrollbar.InvokeScrollAction(Topten.GuiKit.Scrollbar.Action.PageDown);
                    break;

                case ID.ShowNotesScrollPosition:
                    // This is the inverse of the read in GetBindableValue: the fraction is scaled
                    // back by the current maximum. For example, value 0.25 with MaxPosition 600
                    // sets the position to 150.
                    MainWindow.Instance.ShowNotesPanel.Scrollbar.SetScrollPosition(MainWindow.Instance.ShowNotesPanel.Scrollbar.MaxPosition * value, true);
                    break;

                case ID.ShowNotesAndRouting:
                    // When the switch is off it sends the same "view.Main" command that the
                    // Routing trigger uses.
                    if (Binding.ResolveSwitch(value))
                    {
                        MainWindow.Instance.BubbleTarget.ExecuteCommand("view.showNotes");
                    }
                    else
                    {
                        MainWindow.Instance.BubbleTarget.ExecuteCommand("view.Main");
                    }
                    break;

                case ID.Routing:
                    MainWindow.Instance.BubbleTarget.ExecuteCommand("view.Main");
                    break;

                case ID.Bindings:
                    MainWindow.Instance.BubbleTarget.ExecuteCommand("view.Bindings");
                    break;

                case ID.Toolbar:
                    MainWindow.Instance.ToolbarVisible = Binding.ResolveSwitch(value);
                    break;

                case ID.ControllerBar:
                    MainWindow.Instance.ControllerBarVisible = Binding.ResolveSwitch(value);
                    break;

                case ID.TimelinePanel:
                    MainWindow.Instance.TimelineVisible = Binding.ResolveSwitch(value);
                    break;

                case ID.Keyboard:
                    MainWindow.Instance.KeyboardVisible = Binding.ResolveSwitch(value);
                    break;

                case ID.KeyboardCompact:
                    MainWindow.Instance.KeyboardCompactMode = Binding.ResolveSwitch(value);
                    break;

                case ID.SidePanel:
                    MainWindow.Instance.SidePanelVisible = Binding.ResolveSwitch(value);
                    break;

                case ID.RecordingsTab:
                    MainWindow.Instance.BubbleTarget.ExecuteCommand("view.recordings");
                    break;

                case ID.SetListTab:
                    MainWindow.Instance.BubbleTarget.ExecuteCommand("view.setList");
                    break;

                case ID.StatesTab:
                    MainWindow.Instance.BubbleTarget.ExecuteCommand("view.states");
                    break;

                case ID.MonitorTab:
                    MainWindow.Instance.BubbleTarget.ExecuteCommand("view.monitorPanel");
                    break;

                case ID.Metronome:
                    MainWindow.Instance.MetronomeVisible = Binding.ResolveSwitch(value);
                    break;

                case ID.TickerBar:
                    MainWindow.Instance.TickerBarVisible = Binding.ResolveSwitch(value);
                    break;

                case ID.CloseRackEditor:
                    // The rack editor is closed by making the racks container show the
                    // application's current song.
                    MainWindow.Instance.RacksContainer.ShowSong(CantabileApp.Instance.Song);
                    break;

                case ID.ZoomRackEditor:
                    MainWindow.Instance.RacksContainer.RacksZoomed = Binding.ResolveSwitch(value);
                    break;

                case ID.ActivateMainWindow:
                    MainWindow.Instance.Activate();
                    break;
            }
        }
    }


    /// <summary>
    /// Describes the single, unindexed "View" binding class to the binding system. It acts as both
    /// a source and a target, and it creates a ViewBinding for each request.
    /// </summary>
    class ViewBindingClass : IBindingClass
    {
        /// <summary>
        /// This constant is also returned by Name, so the class is identified by this string.
        /// </summary>
        public const string ClassName = "global.view";

        /// <summary>
        /// Because the iterator hits yield break straight away, callers get an empty sequence and
        /// the class has no alias names.
        /// </summary>
        public IEnumerable<string> AliasNames
        {
            get
            {
                yield break;
            }
        }

        /// <summary>
        /// The indices argument is ignored. Each call returns a new ViewBinding with its own change
        /// source, all sharing this class as owner.
        /// </summary>
        public IBindable CreateInstance(object[] indicies)
        {
            return new ViewBinding(this);
        }

        public string DisplayName => Translation.T("View");

        public string FormatIndex(int index, object indexValue, bool parsable)
        {
            throw new NotImplementedException();
        }

        object IBindingClass.ParseIndex(int index, string indexValue)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// With zero indices there is nothing to format, parse, name or list. The index methods
        /// around this one throw if they are called anyway.
        /// </summary>
        public int GetIndexCount()
        {
            return 0;
        }

        public string GetIndexDisplayName(int index)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<object> GetIndexValues(int index, object[] currentValues)
        {
            throw new NotImplementedException();
        }

        public bool IsSource => true;

        public bool IsTarget => true;

        public string Name => ClassName;
    }
}
