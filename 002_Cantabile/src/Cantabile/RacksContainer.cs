/*
 * Splits the view vertically into a song panel and a rack panel, with the rack panel hidden at
 * first, and manages which rack is shown, a back-stack of earlier racks, the zoom state and which
 * panel is active. ShowSong, ShowRack, PushRackBase and PopRack change the shown rack and the
 * stack, and OnRackReplaced keeps both in step when the app swaps a rack. Zooming hides the song
 * panel and gives the rack panel the full height, saving the old height so it can be restored.
 * Commands go to this container's own dispatcher when it handles them, otherwise to the active
 * panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Racks;
using Cantabile.Dialogs;

namespace Cantabile
{
    public class RacksContainer : Splitter, IProvideCommandTarget
    {
        RackPanel _songPanel;
        RackPanel _racksPanel;
        double _oldSplitPosition;
        bool _racksZoomed;
        CommandDispatcher _commandDispatcher;
        /// <summary>
        /// Back-stack of racks shown before the current one, newest last; the rack currently in
        /// _racksPanel is not kept here.
        /// </summary>
        List<RackBase> _viewStack = new List<RackBase>();
        /// <summary>
        /// Panel that last had focus; it decides what the states panel shows and which panel
        /// regains focus.
        /// </summary>
        RackPanel _lastActivePanel;

        public RacksContainer() : base(Orientation.Vertical)
        {
            Id = "RacksContainer";
            CanHideResizableView = false;

            InitSubViews = new View[]
            {
                _songPanel = new RackPanel { Height = -1, Id = "SongPanel" },
                _racksPanel = new RackPanel { Height = 200, MinHeight = 100, Gone = true, Id = "RackPanel", },
            };

            _commandDispatcher = new CommandDispatcher(this);
            _lastActivePanel = _songPanel;

            CantabileApp.Instance.RackReplaced += OnRackReplaced;

            // Sends every rack's open-editor request here, so opening a rack replaces the view and
            // clears the back-stack.
            Rack.OpenEditorHandler = (x) => ShowRack(x);
        }

        public void OnRackReplaced(Rack oldRack, Rack newRack)
        {
            // With no replacement, the removed rack may be the shown one or any stack entry; in
            // either case the whole stack is dropped and the rack panel hidden.
            if (newRack == null)
            {
                if (_racksPanel.RackBase == oldRack || _viewStack.Contains(oldRack))
                {
                    _viewStack.Clear();
                    _racksPanel.SetCurrentRack(null);
                    ShowRacks(false);
                }

                return;
            }

            if (_racksPanel.RackBase == oldRack)
            {
                _racksPanel.SetCurrentRack(newRack);
                UpdateStatesPanel();
            }

            // Only the first matching stack entry is swapped, since the loop returns after one
            // replacement.
            for (int i = 0; i < _viewStack.Count; i++)
            {
                if (_viewStack[i] == oldRack)
                {
                    _viewStack[i] = newRack;
                    return;
                }
            }
        }



        public void ShowRacks(bool show)
        {
            // Gone already equals !show, so there is nothing to change; for example,
            // ShowRacks(true) on a visible panel returns at once.
            if (_racksPanel.Gone != show)
                return;

            _racksPanel.Gone = !show;
            if (show)
            {
                // When zoomed, showing the racks hides the song panel and lets the rack panel take
                // the full height; otherwise a height below the minimum is raised to it, e.g. 60
                // becomes 100.
                _songPanel.Gone = _racksZoomed;
                if (_racksZoomed)
                {
                    _racksPanel.Height = -1;
                }
                else if (_racksPanel.Height < _racksPanel.MinHeight.Value)
                {
                    _racksPanel.Height = _racksPanel.MinHeight.Value;
                }
            }
            else
            {
                // Hiding the racks always brings the song panel back, and if zoomed restores the
                // saved height so the split isn't left at -1.
                _songPanel.Gone = false;
                if (_racksZoomed)
                {
                    _racksPanel.Height = _oldSplitPosition;
                }
            }
        }

        public double SplitPosition
        {
            get
            {
                // While zoomed and visible, the panel's real height is -1, so reads and writes go
                // to the saved height instead; otherwise they use the rack panel's height
                // directly.
                if (_racksZoomed && !_racksPanel.Gone)
                    return _oldSplitPosition;
                else
                    return _racksPanel.Height;
            }

            set
            {
                if (_racksZoomed && !_racksPanel.Gone)
                {
                    _oldSplitPosition = value;
                }
                else
                {
                    _racksPanel.Height = value;
                }
            }
        }

        public bool RacksZoomed
        {
            get { return _racksZoomed; }
            set
            {
                if (_racksZoomed == value)
                    return;

                _racksZoomed = value;
                _racksPanel.UpdateZoomButton(_racksZoomed);
                // The height is saved on entering zoom even while the rack panel is hidden, so a
                // later ShowRacks(false) after showing can restore it.
                if (_racksZoomed)
                    _oldSplitPosition = _racksPanel.Height;

                if (!_racksPanel.Gone)
                {
                    if (_racksZoomed)
                    {
                        _racksPanel.Height = -1;
                        _songPanel.Gone = true;
                    }
                    else
                    {
                        _racksPanel.Height = _oldSplitPosition;
                        _songPanel.Gone = false;
                    }
                }
            }
        }

        public void ShowSong(Song song)
        {
            _viewStack.Clear();
            _songPanel.RackBase = song;
            _racksPanel.RackBase = null;
            ShowRacks(false);
            // Focus moves to the song panel unless the inactive focus sits inside the ticker bar
            // or the set list panel, so picking a song from those leaves focus there.
            if (InactiveFocusedView == null || !(InactiveFocusedView.SuperviewOfType<TickerBar>() != null || InactiveFocusedView.SuperviewOfType<SetListPanel>() != null))
                _songPanel.TakeFocus();

            _lastActivePanel = _songPanel;
            UpdateStatesPanel();

            // Maybe switch to openned rack?
            if (song != null)
            {
                // A rack host marked as primary view with a loaded rack is opened on top of the
                // song; in live mode this happens only when the song panel isn't on its first tab.
                var rackHost = song.Objects.OfType<RackHost>().FirstOrDefault(x => x.PrimaryView && x.Rack != null);
                if (rackHost != null)
                {
                    if (!MainWindow.Instance.IsLiveMode() || _songPanel.SelectedTab != 0)
                        PushRackBase(rackHost.Rack);
                }
            }
        }

        #region IProvideCommandTarget

        public ICommandTarget GetCommandTarget(string id)
        {
            // Normal from this container's dispatcher means it handles the command itself (zoom or
            // pane toggle); anything else falls through to the active panel.
            if (_commandDispatcher.GetCommandState(id) == CommandState.Normal)
                return _commandDispatcher;
            else
                return ActiveRackPanel.GetCommandTarget(id);
        }

        #endregion

        public RackPanel SongPanel=>_songPanel;
        public RackPanel RacksPanel => _racksPanel;
        public ShowNotesPanel ShowNotesPanel => SongPanel.ShowNotesPanel;

        public bool PopRack()
        {
            // Returns to the newest stack entry; with an empty stack but a rack shown, closes the
            // rack panel and refocuses the song panel. Returns false only when no rack was shown.
            if (_viewStack.Count != 0)
            {
                _racksPanel.SetCurrentRack(_viewStack[_viewStack.Count - 1]);
                _viewStack.RemoveAt(_viewStack.Count - 1);
                UpdateStatesPanel();
                return true;
            }
            else if (_racksPanel.RackBase != null)
            {
                _racksPanel.SetCurrentRack(null);
                ShowRacks(false);
                _songPanel.TakeFocus();
                UpdateStatesPanel();
                return true;
            }


            return false;
        }


        public void ShowRack(Rack rack)
        {
            _viewStack.Clear();
            _racksPanel.SetCurrentRack(rack);
            ShowRacks(true);
            _racksPanel.TakeFocus();
            _lastActivePanel = _racksPanel;
            UpdateStatesPanel();
        }

        public void PushRackBase(RackBase rack)
        {
            // Pushing the rack already shown only refocuses it and leaves the stack as it is.
            if (_racksPanel.RackBase == rack)
            {
                _racksPanel.TakeFocus();
                return;
            }

            if (_viewStack.Contains(rack))
            {
                // A rack already in the stack acts as going back: entries are removed from the end
                // until it is gone, e.g. stack [A,B,C] pushing B leaves [A] with B shown, and the
                // current rack is discarded rather than pushed.
                while (_viewStack.Contains(rack))
                {
                    _viewStack.RemoveAt(_viewStack.Count - 1);
                }
            }
            else
            {
                // Otherwise the current rack, if any, becomes the newest stack entry.
                if (_racksPanel.RackBase != null)
                    _viewStack.Add(_racksPanel.RackBase);
            }

            _racksPanel.SetCurrentRack(rack);
            ShowRacks(true);
            _racksPanel.TakeFocus();

            UpdateStatesPanel();
        }

        [Command("view.toggleZoomRack")]
        void onToggleZoomRack()
        {
            if (_racksPanel.Gone)
                return;

            RacksZoomed = !RacksZoomed;
        }

        [Command("view.toggleActivePane")]
        void onToggleActivePane()
        {
            // Both panels must be visible; focus goes to the song panel when it has no inactive
            // focus presence, else to the rack panel.
            if (_racksPanel.Gone || _songPanel.Gone)
                return;

            if (_songPanel.InactiveFocusPresence == Presence.Absent)
            {
                _songPanel.TakeFocus();
            }
            else
            {
                _racksPanel.TakeFocus();
            }
        }

        void UpdateStatesPanel()
        {
            // Only editions with rack state management have a states panel to update; it always
            // shows the last active panel's rack.
            if (Edition.Has(Feature.RackStateManagement))
            {
                var win = SuperviewOfType<MainWindowView>();
                win.SidePanel.StatesPanel.SetContent(_lastActivePanel.RackBase);
            }
        }

        public RackPanel ActiveRackPanel
        {
            get
            {
                // Hidden racks mean the song panel; zoom means the rack panel; otherwise the rack
                // panel is active unless it has no focus presence and wasn't the last active one.
                if (_racksPanel.Gone)
                    return _songPanel;

                if (_racksZoomed)
                    return _racksPanel;

                if (_racksPanel.InactiveFocusPresence == Presence.Absent && _lastActivePanel != _racksPanel)
                    return _songPanel;

                return _racksPanel;
            }
        }


        protected override void OnChildFocus(View view)
        {
            // Tracks focus moving into either panel so the last active panel and the states panel
            // follow the user, updating only on an actual change.
            base.OnChildFocus(view);
            if (_racksPanel.IsSuperviewOf(view))
            {
                if (_lastActivePanel != _racksPanel)
                {
                    _lastActivePanel = _racksPanel;
                    UpdateStatesPanel();
                }
            }

            else if (_songPanel.IsSuperviewOf(view))
            {
                if (_lastActivePanel != _songPanel)
                {
                    _lastActivePanel = _songPanel;
                    UpdateStatesPanel();
                }
            }
        }

        protected override View FindViewToTakeFocus()
        {
            // Refocusing the container returns to the last active panel while it is still visible.
            if (_lastActivePanel != null && !_lastActivePanel.Gone)
                return _lastActivePanel;

            return base.FindViewToTakeFocus();
        }

        public RackPanel SelectRack(RouteContainer r)
        {
            // A song is shown by unzooming and focusing the song panel; anything else is cast to
            // Rack and opened through ShowRack, which clears the back-stack. The panel is returned
            // so a route or object can then be selected in it.
            if (r.IsSong)
            {
                RacksZoomed = false;
                _songPanel.TakeFocus();
                return _songPanel;
            }
            else
            {
                ShowRack(r as Rack);
                _racksPanel.TakeFocus();
                return _racksPanel;
            }
        }

        public void SelectRoute(Route r)
        {
            SelectRack(r.Owner.Owner).SelectRoute(r);
        }

        public void SelectObject(Racks.RoutableObject ro)
        {
            SelectRack(ro.Owner).SelectObject(ro);
        }
    }
}
