/*
 * A panel that shows a timeline for one media player rack and drives that rack's transport.
 * Selection and song changes pick a rack through SetRack. The rack's active instance becomes the
 * binding through SetBinding, which rebuilds the timeline's markers and loop regions from the
 * binding's stream and subscribes to stream and engine events. Context-menu and command edits are
 * written to the stream, mirrored into the timeline's own marker or region lists, and then
 * announced with NotifyModified. When the rack reports slave sync, transport requests are ignored
 * and most transport buttons are hidden.
 */
using Cantabile;
using Cantabile.Core;
using System;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;

/// <summary>
/// Besides being a view, the panel supplies the command target and context, a boolean state, the
/// current block and document, and the ITransportControl entry points. It is also registered with
/// the timeline as its listener.
/// </summary>
public sealed class TimelinePanel : LinearLayout, IProvideCommandTarget, IProvideCommandContext, IBooleanState, IBlockSource, IStreamProvider, ITransportControl
{
    /// <summary>
    /// Windows virtual-key codes. The play-mode handlers read Shift to choose a speed variant, and
    /// the scroll view uses Control as its mouse pan key.
    /// </summary>
    const int VK_SHIFT = 16;
    const int VK_CONTROL = 17;

    // Serialized
    [Json("showMarkerNumbers")]
    private bool _ShowMarkerNumbers;

    /// <summary>
    /// Written by StepForward and read by StepBack. It records whether the transport was playing
    /// when StepForward paused it.
    /// </summary>
    bool _WasPlaying;
    CommandDispatcher _CommandDispatcher;
    FileDropHandler _PlaylistDropHandler;
    View _Toolbar;
    Button _MenuCommands;
    Button _MenuPlayRange;
    Button _LabelPosition;
    Button _MenuLoopMode;
    TimelineView2 _Timeline;
    IconButton _PlayButton;
    IconButton _PauseButton;
    IconButton _StopButton;
    IconButton _LoopMode;
    IconButton _PreviousItemButton;
    IconButton _NextItemButton;
    IconButton _PrimaryPlayModeButton;
    IconButton _SecondaryPlayModeButton;
    /// <summary>
    /// Last value of _Rack.IsSlaveSync seen by UpdateSyncState. While it is true, Seek, StepForward
    /// and StepBack return at once, OnSetRightMarker moves only the handle, and the loop tooltip
    /// shows a fixed text.
    /// </summary>
    bool _SlaveSync;
    /// <summary>
    /// The rack comes from the selection or the current song, and the binding is that rack's active
    /// instance. Most handlers return early when _Binding is null, and this is how the panel
    /// behaves with nothing loaded.
    /// </summary>
    MediaPlayerRack _Rack;
    MediaBinding _Binding;
    /// <summary>
    /// Built on the first call to showCommandsMenu and reused after that. Only its shortcut texts
    /// are refreshed on each opening.
    /// </summary>
    Menu commands_menu;

    /// <summary>
    /// Builds the toolbar and the scrolling timeline and subscribes to selection and song changes.
    /// The panel starts with Gone set, so it is not laid out until something makes it visible.
    /// </summary>
    public TimelinePanel() : base(Orientation.Vertical)
    {
        ThemeClass = StringDecoder.GetString(1409906062);
        Id = StringDecoder.GetString(1409906062);
        Name = Localizer.Translate(StringDecoder.GetString(1409906082), null);
        Height = 100;
        MinHeight = 80;
        TakesFocus = true;
        Gone = true;

        // The dispatcher is constructed with this panel and is returned from GetCommandTarget for
        // every feature name.
        _CommandDispatcher = new CommandDispatcher(this);
        // Only file-list drops are accepted. SetRack passes the current rack, or null, to this
        // handler whenever the rack changes.
        DropHandler = _PlaylistDropHandler = new FileDropHandler();
        DropFormats = new string[] { DataFormats.FileList };

        // Both subscriptions end in SetRack: OnSelectionChanged looks at the main window's
        // selection, and OnSongChanged looks at the current song's objects.
        MainWindow2.Instance.SelectionChanged.AddAction(OnSelectionChanged, 0);
        AppHost.GetInstance().songChangedHandler.AddHandler(OnSongChanged, 0);

        // Timeline view
        _Timeline = new TimelineView2()
        {
            Width = AutoSize.FillParent,
            Height = AutoSize.FillParent,
        };
        _Timeline.SetListener(this);

        // The toolbar sits on top at a fixed height of 28 and the scroll view fills the rest.
        // Inside the toolbar, the empty view with FillParent width takes up the spare space and
        // pushes the commands button to the right edge.
        InitSubViews = new View[]
        {
            // Toolbar
            _Toolbar = new LinearLayout(Orientation.Horizontal)
            {
                Id = StringDecoder.GetString(1409906101),
                Name = Localizer.Translate(StringDecoder.GetString(1409906127), null),
                RenderMode = RenderMode.Composited,
                Width = AutoSize.FillParent,
                Height = 28,
                Gravity = Gravity.Left | Gravity.CenterVertical,
                Spacing = 8,
                MarginLeft = 10,
                InitSubViews = new View[]
                {
                    new TextView(Localizer.Translate(StringDecoder.GetString(1409906144), null))
                    {
                        MarginLeft = 5,
                    },
                    _MenuPlayRange = new SingleLineButton(StringDecoder.GetString(1410057326))
                    {
                        Id = StringDecoder.GetString(1409906163),
                        Name = StringDecoder.GetString(1409905669),
                        Width = AutoSize.WrapContent,
                        MinWidth = 150,
                        TrackPopup = showPlayRangeMenu,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409905669), null), Localizer.Translate(StringDecoder.GetString(1409905684), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409905720), StringDecoder.GetString(1409905759), StringDecoder.GetString(1409905791), StringDecoder.GetString(1409905811) }),
                    },
                    _MenuLoopMode = new SingleLineButton(StringDecoder.GetString(1410057326))
                    {
                        Id = StringDecoder.GetString(1409905835),
                        Name = StringDecoder.GetString(1410008935),
                        MarginLeft = 20,
                        Width = AutoSize.WrapContent,
                        MeasurementText = Localizer.Translate(StringDecoder.GetString(1409905853), null),
                        Gravity = Gravity.CenterHorizontal | Gravity.CenterVertical,
                        TrackPopup = showLoopModeMenu,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410008935), null), Localizer.Translate(StringDecoder.GetString(1409905879), null)),
                    },
                    _LabelPosition = new SingleLineButton(StringDecoder.GetString(1410057326))
                    {
                        Id = StringDecoder.GetString(1409906442),
                        MarginLeft = 20,
                        Width = AutoSize.WrapContent,
                        MeasurementText = Localizer.Translate(StringDecoder.GetString(1409906471), null),
                        Gravity = Gravity.CenterHorizontal | Gravity.CenterVertical,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409906494), null), Localizer.Translate(StringDecoder.GetString(1409906519), null)),
                    },
                    _PlayButton = new IconButton(StringDecoder.GetString(1410051677))
                    {
                        Id = StringDecoder.GetString(1409906571),
                        Name = Localizer.Translate(StringDecoder.GetString(1410053286), null),
                        TakesFocus = false,
                        MarginLeft = 20,
                        Click = OnPlayClicked,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053286), null), Localizer.Translate(StringDecoder.GetString(1409906586), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410051741), StringDecoder.GetString(1410051754) }),
                    },
                    _PauseButton = new IconButton(StringDecoder.GetString(1410051770))
                    {
                        Id = StringDecoder.GetString(1409972608),
                        Name = Localizer.Translate(StringDecoder.GetString(1410053319), null),
                        TakesFocus = false,
                        Click = () => _Binding?.GetEngine().GetOwner().Previous(),
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053319), null), Localizer.Translate(StringDecoder.GetString(1409906624), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410051833), StringDecoder.GetString(1410051754) }),
                    },
                    _StopButton = new IconButton(StringDecoder.GetString(1410048261))
                    {
                        Id = StringDecoder.GetString(1409906670),
                        Name = Localizer.Translate(StringDecoder.GetString(1410053344), null),
                        TakesFocus = false,
                        Click = OnStopClicked,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053344), null), Localizer.Translate(StringDecoder.GetString(1409906685), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410048326) }),
                    },
                    _LoopMode = new IconButton(StringDecoder.GetString(1410048348))
                    {
                        Width = 28,
                        Id = StringDecoder.GetString(1409906212),
                        Name = Localizer.Translate(StringDecoder.GetString(1410048399), null),
                        TakesFocus = false,
                        Click = OnLoopClicked,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410048399), null), Localizer.Translate(StringDecoder.GetString(1410048415), null))
                        {
                            // The loop button's tooltip fills its placeholder through
                            // GetLoopTooltipPlaceholder, so it shows the engine's current loop
                            // mode, or a fixed text under slave sync.
                            GetPlaceholder = GetLoopTooltipPlaceholder,
                        },
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410044257), StringDecoder.GetString(1410048491), StringDecoder.GetString(1410048511) }),
                    },
                    _PrimaryPlayModeButton = new IconButton(StringDecoder.GetString(1409906239))
                    {
                        Id = StringDecoder.GetString(1409906259),
                        Name = Localizer.Translate(StringDecoder.GetString(1409906272), null),
                        TakesFocus = false,
                        MarginLeft = 20,
                        PressedChanged = OnPrimaryPlayModeChanged,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409906272), null), Localizer.Translate(StringDecoder.GetString(1409906291), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409906363), StringDecoder.GetString(1409906397) }),
                    },
                    _SecondaryPlayModeButton = new IconButton(StringDecoder.GetString(1409902855))
                    {
                        Id = StringDecoder.GetString(1409902878),
                        Name = Localizer.Translate(StringDecoder.GetString(1409902902), null),
                        TakesFocus = false,
                        PressedChanged = OnSecondaryPlayModeChanged,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409902902), null), Localizer.Translate(StringDecoder.GetString(1409902923), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409902997), StringDecoder.GetString(1409903042) }),
                    },
                    _PreviousItemButton = new IconButton(StringDecoder.GetString(1409903087))
                    {
                        Id = StringDecoder.GetString(1409902603),
                        Name = Localizer.Translate(StringDecoder.GetString(1409902624), null),
                        TakesFocus = false,
                        MarginLeft = 20,
                        Click = OnPreviousItemClicked,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409902624), null), Localizer.Translate(StringDecoder.GetString(1409902650), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409902702) }),
                    },
                    _NextItemButton = new IconButton(StringDecoder.GetString(1409902721))
                    {
                        Id = StringDecoder.GetString(1409902745),
                        Name = Localizer.Translate(StringDecoder.GetString(1409902770), null),
                        TakesFocus = false,
                        Click = OnNextItemClicked,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409902770), null), Localizer.Translate(StringDecoder.GetString(1409902784), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409902832) }),
                    },
                    new View()
                    {
                        Width = AutoSize.FillParent,
                    },
                    _MenuCommands = new Button(string.Empty)
                    {
                        Id = StringDecoder.GetString(1409972245),
                        Name = StringDecoder.GetString(1409903367),
                        ThemeClass = StringDecoder.GetString(1409972260),
                        Width = 24,
                        Height = 24,
                        TakesFocus = false,
                        TrackPopup = showCommandsMenu,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409903381), null), Localizer.Translate(StringDecoder.GetString(1409903401), null)),
                    },
                },
            },

            // Scrollable timeline
            new ScrollView()
            {
                Width = AutoSize.FillParent,
                Height = AutoSize.FillParent,
                MousePanKey = VK_CONTROL,
                HorizontalMouseWheel = true,
                EnableZoom = true,
                ContentView = _Timeline,
            },
        };
    }

    /// <summary>
    /// Hit-tests the pointer on the timeline, markers first and loop regions second. A marker hit
    /// shows the marker menu and returns without calling the base. A region hit shows the region
    /// menu and then still falls through to the base call. No position, or no hit, goes straight to
    /// the base.
    /// </summary>
    protected override void OnContextMenu(PointerKind pointer, View view, Vector? clientPos)
    {
        if (clientPos.HasValue)
        {
            // clientPos is in panel coordinates, but the timeline scrolls inside the ScrollView,
            // so hit-testing needs the point converted into the timeline's own space.
            var timelinePos = ConvertCoordsTo(_Timeline, clientPos.Value);

            // Detect marker and show marker menu
            var marker = _Timeline.MarkerAt(timelinePos);
            if (marker != null)
            {
                // The marker stays highlighted while its menu is open. MenuClosed clears the
                // selection again, whichever item was chosen.
                _Timeline.SetSelectedMarker(marker);

                var cmd = new Menu(null);
                cmd.InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409924892), null))
                    {
                        Clicked = _ =>
                        {
                            // The dialog receives the stored NamedMarker itself, not a copy made
                            // here. After OK, the view's TimeMarker is replaced with one rebuilt
                            // from that object so its label, position and colour follow the edit.
                            var dlg = new TimeEntryDialog((NamedMarker)marker.Tag, _Timeline.GetTempoMap(), _Timeline.GetTimeFormat());
                            if (dlg.DoModal())
                            {
                                _Timeline.GetMarkers().Remove(marker);
                                _Timeline.GetMarkers().Add(CreateMixTimelineMarker((NamedMarker)marker.Tag));
                                _Binding?.GetStream().NotifyModified();
                            }
                        },
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903451), null))
                    {
                        Clicked = _ =>
                        {
                            if (_Binding != null)
                            {
                                // Both the view marker and the stored NamedMarker take the play
                                // position, and the ruler is invalidated so the marker is redrawn
                                // there.
                                marker.Position = _Timeline.GetPlayPosition();
                                ((NamedMarker)marker.Tag).SetPosition(marker.Position);
                                _Timeline.InvalidateRuler();
                                _Binding?.GetStream().NotifyModified();
                            }
                        },
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409991324), null))
                    {
                        Clicked = _ =>
                        {
                            if (_Binding != null)
                            {
                                // If the marker lies past the loop end, start and end are swapped
                                // so the loop stays ordered. Example: loop 1000–5000 and a marker
                                // at 8000 give start 8000 > 5000, so the loop becomes 5000–8000
                                // before it is written to the stream.
                                _Timeline.SetLoopStart(((NamedMarker)marker.Tag).GetPosition());
                                if (_Timeline.GetLoopStart() > _Timeline.GetLoopEnd())
                                {
                                    long start = _Timeline.GetLoopStart();
                                    _Timeline.SetLoopStart(_Timeline.GetLoopEnd());
                                    _Timeline.SetLoopEnd(start);
                                }
                                if (_Binding?.GetStream() != null)
                                {
                                    _Binding.GetStream().SetStartAndEndPositions(_Timeline.GetLoopStart(), _Timeline.GetLoopEnd());
                                }
                            }
                        },
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409991390), null))
                    {
                        Clicked = _ =>
                        {
                            if (_Binding != null)
                            {
                                // Mirror of the previous item. Example: loop 1000–5000 and a
                                // marker at 400 give end 400 < start 1000, so the swap produces
                                // 400–1000, which is what the stream receives.
                                _Timeline.SetLoopEnd(((NamedMarker)marker.Tag).GetPosition());
                                if (_Timeline.GetLoopStart() > _Timeline.GetLoopEnd())
                                {
                                    long start = _Timeline.GetLoopStart();
                                    _Timeline.SetLoopStart(_Timeline.GetLoopEnd());
                                    _Timeline.SetLoopEnd(start);
                                }
                                if (_Binding?.GetStream() != null)
                                {
                                    _Binding.GetStream().SetStartAndEndPositions(_Timeline.GetLoopStart(), _Timeline.GetLoopEnd());
                                }
                            }
                        },
                    },
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044919), null))
                    {
                        Clicked = _ =>
                        {
                            if (_Binding != null)
                            {
                                // The marker is removed from both lists, because the timeline's
                                // list is a separate copy that is only rebuilt by
                                // CreateTimelineMarkers.
                                _Binding.GetStream().GetMarkers().Remove((NamedMarker)marker.Tag);
                                _Timeline.GetMarkers().Remove(marker);
                                _Binding.GetStream().NotifyModified();
                            }
                        },
                    },
                    new MenuSeparator(),
                    new ColorMenu((NamedMarker)marker.Tag, null, false, null)
                    {
                        SelectionChanged = () =>
                        {
                            // ColorMenu changes the stored marker. The view marker keeps its own
                            // Color, so the new value is copied across by hand.
                            marker.Color = ((NamedMarker)marker.Tag).Color;
                            _Binding?.GetStream().NotifyModified();
                        },
                    },
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903476), null))
                    {
                        // The menu is rebuilt on every right-click, so this checkmark always
                        // reflects _ShowMarkerNumbers at the time the menu opens.
                        Clicked = OnToggleMarkerNumbers,
                        Checked = _ShowMarkerNumbers,
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903505), null))
                    {
                        Clicked = OnRenumberMarkers,
                    },
                };
                cmd.MenuClosed = _ => _Timeline.SetSelectedMarker(null);
                TrackPopupMenu(cmd, clientPos.Value, pointer);
                return;
            }

            // Detect loop region and show loop menu
            var loopRange = _Timeline.RegionAt(timelinePos);
            if (loopRange != null)
            {
                _Timeline.SetSelectedRegion(loopRange);

                var menu = new Menu(null);
                menu.InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409924892), null))
                    {
                        Clicked = _ =>
                        {
                            // Besides the region, the dialog receives the stream's whole loop
                            // list, or null when there is no stream. After OK, the view region is
                            // rebuilt from the stored LoopRegion.
                            var dlg = new TimeRangeDialog((LoopRegion)loopRange.Tag, _Binding?.GetStream()?.GetLoopRanges(), _Timeline.GetTempoMap(), _Timeline.GetTimeFormat());
                            if (dlg.DoModal())
                            {
                                _Timeline.GetRegions().Remove(loopRange);
                                _Timeline.GetRegions().Add(CreateTimelineLoop((LoopRegion)loopRange.Tag));
                                // The stream's loop list is announced after every edit to the stored
                                // loops, so the engine takes the loops anew, in order.
                                _Binding?.GetStream()?.RaiseViewChanged();
                                _Binding?.GetStream()?.NotifyModified();
                            }
                        },
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903543), null))
                    {
                        Clicked = _ =>
                        {
                            if (_Binding != null)
                            {
                                // Copies the region's bounds into the loop handles and into the
                                // stream's start and end positions, so the play range becomes
                                // exactly that region.
                                _Timeline.SetLoopStart(loopRange.Start);
                                _Timeline.SetLoopEnd(loopRange.End);
                                if (_Binding?.GetStream() != null)
                                {
                                    _Binding.GetStream().SetStartAndEndPositions(loopRange.Start, loopRange.End);
                                }
                            }
                        },
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903567), null))
                    {
                        Clicked = _ =>
                        {
                            if (_Binding?.GetStream() != null)
                            {
                                // Replaces the region's bounds with the current loop handles,
                                // unless that would make it overlap another stored loop.
                                var region = (LoopRegion)loopRange.Tag;

                                // Refuse to overlap another loop
                                foreach (var other in _Binding.GetStream().GetLoopRanges())
                                {
                                    // Two ranges overlap when each one starts before the other
                                    // ends, and the region being edited is skipped. Example: loop
                                    // 2000–4000 against another loop at 3500–6000 gives 3500 <
                                    // 4000 and 6000 > 2000, so the edit is refused. Against
                                    // 4000–6000, 4000 < 4000 is false, so ranges that only touch
                                    // are allowed.
                                    if (!ReferenceEquals(other, region) && other.GetStartPosition() < _Timeline.GetLoopEnd() && other.GetEndPosition() > _Timeline.GetLoopStart())
                                    {
                                        MessageBox.Error(StringDecoder.GetString(1410023359));
                                        return;
                                    }
                                }

                                region.SetStartPosition(_Timeline.GetLoopStart());
                                region.SetEndPosition(_Timeline.GetLoopEnd());
                                _Binding.GetStream().RaiseViewChanged();
                                _Binding.GetStream().NotifyModified();
                                // Rebuilds every timeline region from the stream's loop list.
                                CreateTimelineLoops();
                            }
                        },
                    },
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044919), null))
                    {
                        Clicked = _ =>
                        {
                            if (_Binding != null)
                            {
                                // Removes the region from the stream's list and from the
                                // timeline's copy, then announces the change and marks the stream
                                // modified.
                                _Binding.GetStream().GetLoopRanges().Remove((LoopRegion)loopRange.Tag);
                                _Timeline.GetRegions().Remove(loopRange);
                                _Binding?.GetStream()?.RaiseViewChanged();
                                _Binding?.GetStream()?.NotifyModified();
                            }
                        },
                    },
                    new MenuSeparator(),
                    new ColorMenu((LoopRegion)loopRange.Tag, null, false, null)
                    {
                        SelectionChanged = () =>
                        {
                            // Same copy-back as for markers: the view region keeps its own Color
                            // and takes the stored region's value.
                            loopRange.Color = ((LoopRegion)loopRange.Tag).Color;
                            _Binding?.GetStream().NotifyModified();
                        },
                    },
                };
                // The region highlight set before the menu opened is cleared when the menu closes.
                menu.MenuClosed = _ => _Timeline.SetSelectedRegion(null);
                TrackPopupMenu(menu, clientPos.Value, pointer);
            }
        }
        // Reached when there is no position, when nothing was hit, or after the region menu has
        // been tracked.
        base.OnContextMenu(pointer, view, clientPos);
    }

    public bool GetShowMarkerNumbers()
    {
        return _ShowMarkerNumbers;
    }

    /// <summary>
    /// Labels are baked into each TimeMarker when it is created, so a change rebuilds the whole
    /// marker list. An unchanged value does nothing.
    /// </summary>
    public void SetShowMarkerNumbers(bool show)
    {
        if (_ShowMarkerNumbers!=show)
        {
            _ShowMarkerNumbers = show;
            CreateTimelineMarkers();
        }
    }

    /// <summary>
    /// Numbers the stream's markers 1, 2, 3… in position order; OrderBy keeps ties in list order.
    /// Example: markers at 500 (#7), 100 (#3) and 900 (#3) become 100→1, 500→2, 900→3. The list is
    /// then rebuilt so the new numbers appear in the labels.
    /// </summary>
    private void RenumberMarkers()
    {
        if (_Binding == null)
            return;

        int noNumber = 1;
        foreach (var m in _Binding.GetStream().GetMarkers().OrderBy(x => x.GetPosition()))
        {
            m.SetNumber(noNumber++);
        }
        _Binding.GetStream().NotifyModified();
        CreateTimelineMarkers();
    }

    /// <summary>
    /// Clears the timeline's markers and refills them from the stream. Without a binding, the list
    /// is left empty.
    /// </summary>
    private void CreateTimelineMarkers()
    {
        _Timeline.GetMarkers().Clear();
        if (_Binding != null)
        { 
            foreach (var m in _Binding.GetStream().GetMarkers())
            {
                _Timeline.GetMarkers().Add(CreateMixTimelineMarker(m));
            }
        }
    }

    /// <summary>
    /// Same rebuild for loop regions, one ItemInfo per stored LoopRegion, in the stream's list
    /// order.
    /// </summary>
    private void CreateTimelineLoops()
    {
        _Timeline.GetRegions().Clear();
        if (_Binding != null)
        {
            foreach (var m in _Binding.GetStream().GetLoopRanges())
            {
                _Timeline.GetRegions().Add(CreateTimelineLoop(m));
            }
        }
    }

    /// <summary>
    /// Opens the commands menu as if its toolbar button had been pressed.
    /// </summary>
    [Command("view.panelMenu")]
    private void OnPanelMenu()
    {
        _MenuCommands.OnTrackPopup(default);
    }

    /// <summary>
    /// Only refreshes the position label. The play and pause button states follow the engine's
    /// StateChanged through OnTransportStateChanged.
    /// </summary>
    void ITransportControl.Play()
    {
        UpdatePositionLabel();
    }

    /// <summary>
    /// Saves the timeline's visible range into the stream's view positions, which UpdateRange reads
    /// back when the range changes or on rebinding.
    /// </summary>
    void ITransportControl.Pause()
    {
        if (_Binding == null)
            return;

        _Binding.GetStream().SetViewStartPosition(_Timeline.GetVisibleStart());
        _Binding.GetStream().SetViewEndPosition(_Timeline.GetVisibleEnd());
    }

    /// <summary>
    /// Writes the loop handles into the stream as its start and end positions. Handle moves made by
    /// OnSetLeftMarker reach the stream this way.
    /// </summary>
    void ITransportControl.Stop()
    {
        if (_Binding != null)
        {
            _Binding.GetStream().SetStartAndEndPositions(_Timeline.GetLoopStart(), _Timeline.GetLoopEnd());
        }
    }

    /// <summary>
    /// Under slave sync this is ignored. Otherwise playback is paused before seeking, and the code
    /// here does not restart it afterwards.
    /// </summary>
    void ITransportControl.Seek(long position)
    {
        if (_SlaveSync)
            return;

        if (_Binding != null)
        {
            if (_Binding.GetEngine().GetOwner().GetTransportState() == TransportState.Playing)
            {
                _Binding.GetEngine().GetOwner().Pause();
            }
            _Binding.GetEngine().GetOwner().SeekTo(position);
        }
    }

    /// <summary>
    /// Pauses for the step and remembers whether playback was running, so StepBack can restart it.
    /// </summary>
    void ITransportControl.StepForward()
    {
        if (_SlaveSync)
            return;

        if (_Binding != null)
        {
            _WasPlaying = _Binding.GetEngine().GetOwner().GetTransportState() == TransportState.Playing;
            _Binding.GetEngine().GetOwner().Pause();
        }
    }

    /// <summary>
    /// Calls Play only when the last StepForward recorded a running transport. _WasPlaying starts
    /// out false, so with no earlier StepForward nothing plays.
    /// </summary>
    void ITransportControl.StepBack()
    {
        if (_SlaveSync)
            return;

        if (_Binding != null && _WasPlaying)
        {
            _Binding.GetEngine().GetOwner().Play();
        }
    }

    /// <summary>
    /// An unchanged rack does nothing. Otherwise the old rack's four subscriptions are removed
    /// before _Rack is overwritten, because removal needs the old reference. The new rack is then
    /// hooked, its active instance is bound (null for no rack), and the sync state is refreshed.
    /// </summary>
    private void SetRack(MediaPlayerRack rack)
    {
        if (_Rack == rack)
            return;

        // Unhook previous
        if (_Rack != null)
        {
            _Rack.GetRemovedEvent().RemoveAction(OnRackRemoved);
            _Rack.Changed.RemoveAction(UpdateSyncState);
            _Rack.loadedInstances.RemoveHandler(OnInstanceLoaded);
            _Rack.unloadedInstances.RemoveHandler(OnInstanceUnloaded);
        }

        // Store
        _Rack = rack;
        // Called with null as well, so drops follow whichever rack is current.
        _PlaylistDropHandler.SetHandler(rack);

        // Hook new
        if (_Rack != null)
        {
            _Rack.GetRemovedEvent().AddAction(OnRackRemoved, 0);
            _Rack.Changed.AddAction(UpdateSyncState, 0);
            _Rack.loadedInstances.AddHandler(OnInstanceLoaded, 0);
            _Rack.unloadedInstances.AddHandler(OnInstanceUnloaded, 0);
        }

        // With no rack this unbinds, which clears the event hooks on the old binding.
        SetBinding(_Rack?.GetActiveInstance());

        // Update
        UpdateSyncState();
    }

    /// <summary>
    /// A newly loaded instance becomes the binding at once.
    /// </summary>
    private void OnInstanceLoaded(MediaBinding binding)
    {
        SetBinding(binding);
    }

    /// <summary>
    /// The unloaded instance is not compared with the current one: any unload clears the binding.
    /// </summary>
    private void OnInstanceUnloaded(MediaBinding binding)
    {
        SetBinding(null);
    }

    /// <summary>
    /// Mirrors SetRack. The three stream and three engine handlers are removed from the old
    /// binding, the new binding's markers and loops are rebuilt, the handlers are added again, and
    /// the grid, tempo map and time format are set from it. The toolbar is refreshed last, so it
    /// reflects the new binding or the empty state.
    /// </summary>
    private void SetBinding(MediaBinding binding)
    {
        if (_Binding==binding)
            return;

        // Unhook the old one
        if (_Binding != null)
        {
            _Binding.GetStream().RemoveRangeChangedHandler(UpdateRange);
            _Binding.GetStream().RemovePlayRangeListChangedHandler(UpdatePlayRangeText);
            _Binding.GetStream().RemoveLoopCountChangedHandler(UpdateLoopModeText);

            // Unhook the transport
            _Binding.GetEngine().StateChanged.RemoveAction(OnTransportStateChanged);
            _Binding.GetEngine().GetOwner().loopModeChanged.RemoveAction(OnLoopModeChanged);
            _Binding.GetEngine().GetOwner().durationChanged.RemoveAction(OnContentChanged);
        }

        // Store
        _Binding = binding;

        // Hook the new one
        if (_Binding != null)
        {
            CreateTimelineMarkers();
            CreateTimelineLoops();

            _Binding.GetStream().AddRangeChangedHandler(UpdateRange);
            _Binding.GetStream().AddPlayRangeListChangedHandler(UpdatePlayRangeText);
            _Binding.GetStream().AddLoopCountChangedHandler(UpdateLoopModeText);

            _Binding.GetEngine().StateChanged.AddAction(OnTransportStateChanged, 0);
            _Binding.GetEngine().GetOwner().loopModeChanged.AddAction(OnLoopModeChanged, 0);
            _Binding.GetEngine().GetOwner().durationChanged.AddAction(OnContentChanged, 0);

            // The tempo map is the engine itself. The playhead code reads positions from
            // GetTempoMap, so it follows this engine. With a null tempo map, it falls back to 0.
            _Timeline.SetGridSettings(new SeriesRenderer(_Binding.GetEngine()));
            _Timeline.SetTempoMap(_Binding.GetEngine());
            _Timeline.SetTimeFormat(_Binding.GetStream().GetTimeFormat());
        }
        else
        {
            _Timeline.SetGridSettings(null);
            _Timeline.SetTempoMap(null);
        }


        // Update the display
        UpdatePlayRangeText();
        UpdateRange();
        UpdateLoopModeText();
        // Called directly so the play and pause buttons, the animation timer and the loop button
        // match the new engine, or the Stopped state when there is none.
        OnTransportStateChanged();
        UpdateRange();
    }

    /// <summary>
    /// Builds the label from two inputs. With numbers shown, an unnamed marker gets its number plus
    /// a fixed suffix, and a named one gets a formatted number-and-name text. With numbers hidden,
    /// an unnamed marker gets a fixed default text and a named one gets its name. Tag keeps the
    /// NamedMarker so the menu handlers can reach it.
    /// </summary>
    TimeMarker CreateMixTimelineMarker(NamedMarker m)
    {
        string label;
        if (_ShowMarkerNumbers)
        {
            if (string.IsNullOrWhiteSpace(m.GetMarkerName()))
            {
                label = m.GetNumber().ToString() + StringDecoder.GetString(1410061836);
            }
            else
            {
                label = string.Format(StringDecoder.GetString(1409903607), m.GetNumber(), m.GetMarkerName());
            }
        }
        else
        {
            if (string.IsNullOrWhiteSpace(m.GetMarkerName()))
            {
                label = StringDecoder.GetString(1409903104);
            }
            else
            {
                label = m.GetMarkerName();
            }
        }

        return new TimeMarker()
        {
            Label = label,
            Position = m.GetPosition(),
            Color = m.Color,
            Tag = m,                
        };
    }

    /// <summary>
    /// The label depends on the region: a named region gets the loop-count text, a separator and
    /// the name; an unnamed region with a non-zero count gets just the count text; an unnamed
    /// region with count 0 gets a null label. NumberText is always the count text.
    /// </summary>
    ItemInfo CreateTimelineLoop(LoopRegion r)
    {
        string label = null;
        if (!string.IsNullOrWhiteSpace(r.GetRegionName()))
        {
            label = FormatMarkerNumber(r.GetLoopCount()) + StringDecoder.GetString(1410055928) + r.GetRegionName();
        }
        else if (r.GetLoopCount() != 0)
        {
            label = FormatMarkerNumber(r.GetLoopCount()) ?? string.Empty;
        }

        return new ItemInfo() 
        {
            Label = label,
            NumberText = FormatMarkerNumber(r.GetLoopCount()),
            Start = r.GetStartPosition(),
            End = r.GetEndPosition(),
            Color = r.Color,
            Tag = r,
        };
    }

    /// <summary>
    /// Copies the stream's start and end into the loop handles and its stored view range into the
    /// timeline. Without a binding, the timeline is left as it is.
    /// </summary>
    private void UpdateRange()
    {
        if (_Binding != null)
        {
            _Timeline.SetLoopStart(_Binding.GetStream().GetStartPosition());
            _Timeline.SetLoopEnd(_Binding.GetStream().GetEndPosition());
            _Timeline.SetVisibleRange(_Binding.GetStream().GetViewStartPosition(), _Binding.GetStream().GetViewEndPosition(), false);
        }
    }

    /// <summary>
    /// Three cases: a fixed text when nothing is bound, the current play range's name when there is
    /// one, and a translated text for having no named range.
    /// </summary>
    private void UpdatePlayRangeText()
    {
        if (_Binding == null)
        {
            _MenuPlayRange.Text = StringDecoder.GetString(1410057326);
            return;
        }

        if (_Binding.GetStream().GetCurrentPlayRange() != null)
        {
            _MenuPlayRange.Text = _Binding.GetStream().GetCurrentPlayRange().GetName();
            return;
        }

        _MenuPlayRange.Text = Localizer.Translate(StringDecoder.GetString(1410008456), null);
    }

    /// <summary>
    /// A count of 0 and a count of 1 each have their own translated text. Any other count is
    /// formatted into a translated pattern; for example, 4 gives that pattern with 4.
    /// </summary>
    private void UpdateLoopModeText()
    {
        if (_Binding == null)
        {
            _MenuLoopMode.Text = StringDecoder.GetString(1410057326);
            return;
        }

        if (_Binding.GetStream().GetLoopCount() == 0)
        {
            _MenuLoopMode.Text = Localizer.Translate(StringDecoder.GetString(1409903118), null);
        }
        else if (_Binding.GetStream().GetLoopCount() == 1)
        {
            _MenuLoopMode.Text = Localizer.Translate(StringDecoder.GetString(1409903128), null);
        }
        else
        {
            _MenuLoopMode.Text = string.Format(Localizer.Translate(StringDecoder.GetString(1409903145), null), _Binding.GetStream().GetLoopCount());
        }
    }

    /// <summary>
    /// The list starts with a null entry that stands for no named range and has its own text,
    /// followed by the stream's play ranges. The current range is preselected. Choosing an entry
    /// calls OnPlayRangeChosen, so the null entry clears the current range.
    /// </summary>
    private void showPlayRangeMenu()
    {
        if (_Binding == null)
            return;

        // The live positions are saved into the current range first, so the list reflects them.
        _Binding.GetStream().SaveCurrentPlayRange();

        var cmd = new ListPopup<LoopMarker>(null);

        cmd.SetFormatter(x =>
        {
            if (x != null)
                return x.GetName();
            return Localizer.Translate(StringDecoder.GetString(1410008456), null);
        });

        cmd.SetItemChosen(OnPlayRangeChosen);

        cmd.AddItems(Enumerable.Repeat((LoopMarker)null, 1).Concat(_Binding.GetStream().GetPlayRanges())); 
        cmd.SelectItem(_Binding.GetStream().GetCurrentPlayRange());

        cmd.SetTitle(Localizer.Translate(StringDecoder.GetString(1409903161), null));

        cmd.Track(_MenuPlayRange, Gravity.CenterHorizontal | Gravity.Bottom);
    }

    private void showLoopModeMenu()
    {
        if (_Binding == null)
            return;

        _Binding.GetStream().SaveCurrentPlayRange();

        // The list holds counts 0 to 17. Entry 17 is not a count: it opens AmountDialog so any
        // count can be entered. If the dialog is cancelled, the loop count is left unchanged.
        var cmd = new ListPopup<int>(null);

        // 0 and 1 get translated labels and 17 gets the label of the dialog entry, so only 2–16
        // appear as plain numerals.
        cmd.SetFormatter(x =>
        {
            if (x == 0)
                return Localizer.Translate(StringDecoder.GetString(1409906042), null);
            if (x == 1)
                return Localizer.Translate(StringDecoder.GetString(1409940844), null);
            if (x == 17)
                return Localizer.Translate(StringDecoder.GetString(1410058087), null);
            return x.ToString();
        });

        cmd.SetItemChosen(newMode =>
        {
            if (newMode == 17)
            {
                var dlg = new AmountDialog(_Binding.GetStream().GetLoopCount());
                if (dlg.DoModal())
                {
                    _Binding.GetStream().SetLoopCount(dlg.GetAmount());
                    return;
                }
            }
            else
            {
                _Binding.GetStream().SetLoopCount(newMode);
            }
        });

        cmd.AddItems(Enumerable.Range(0, 18));
        // A stored count of 17 matches the dialog entry, and counts above 17 match no entry in the
        // list.
        cmd.SelectItem(_Binding.GetStream().GetLoopCount());

        cmd.SetTitle(Localizer.Translate(StringDecoder.GetString(1409903185), null));

        cmd.Track(_MenuLoopMode, Gravity.CenterHorizontal | Gravity.Bottom);
    }

    /// <summary>
    /// Clears only the binding. _Rack and its subscriptions stay in place until the next SetRack.
    /// </summary>
    private void OnRackRemoved()
    {
        SetBinding(null);
    }

    /// <summary>
    /// The position label is refreshed on every rack change. The button states are touched only
    /// when the slave-sync flag flips, so while it stays false, the stop button keeps the state it
    /// was created with.
    /// </summary>
    private void UpdateSyncState()
    {
        UpdatePositionLabel();

        bool slaveSync = _Rack != null && _Rack.IsSlaveSync();
        if (slaveSync != _SlaveSync)
        {
            _SlaveSync = slaveSync;
            _LoopMode.StateDisabled = slaveSync;
            _Timeline.SetCursorLocked(slaveSync);
            ViewStateHelper.SetPairDisabled(_PlayButton, _PauseButton, slaveSync);
            // Stop is also disabled when the MediaStop feature is off, but this is only evaluated
            // on a flip.
            _StopButton.StateDisabled = slaveSync || !AppEnvironment.IsFormatEnabled(FeatureFlag.MediaStop);
            // Under slave sync these six buttons are hidden, which leaves play and pause, the
            // range and loop-count menus, the position label and the commands button visible.
            foreach (var v in new View[] { _StopButton, _LoopMode, _PrimaryPlayModeButton, _SecondaryPlayModeButton, _PreviousItemButton, _NextItemButton })
            {
                v.Gone = slaveSync;
            }
        }
    }

    /// <summary>
    /// With no engine, the state counts as Stopped. Play is checked only while playing and pause
    /// only while paused. The animation timer runs only while playing, and each tick moves the
    /// playhead and refreshes the position label.
    /// </summary>
    private void OnTransportStateChanged()
    {
        TransportClip t = _Binding?.GetEngine();
        var state = t?.GetTransportState() ?? TransportState.Stopped;
        _PlayButton.StateChecked = (state == TransportState.Playing);
        _PauseButton.StateChecked = (state == TransportState.Paused);
        ViewStateHelper.RestoreCheckedVisibility(_PlayButton, _PauseButton, _SlaveSync);
        if (state == TransportState.Playing)
        {
            base.WantsAnimationTimer = true;
        }
        else
        {
            base.WantsAnimationTimer = false;
        }

        // The playhead is moved here as well, so a pause or stop shows the final position even
        // though the timer has stopped.
        _Timeline.MovePlayhead(_Timeline.GetTempoMap()?.GetPosition() ?? 0L, true, false);
        ButtonExtensions.SetLoopModeState(_LoopMode, t?.GetLoopMode() ?? LoopMode.None);
    }

    /// <summary>
    /// Only the loop button needs updating. No binding shows LoopMode.None.
    /// </summary>
    private void OnLoopModeChanged()
    {
        TransportClip t = _Binding?.GetEngine();
        ButtonExtensions.SetLoopModeState(_LoopMode, t?.GetLoopMode() ?? LoopMode.None);
    }

    /// <summary>
    /// A duration change only forces a repaint. Markers and regions are not rebuilt here.
    /// </summary>
    private void OnContentChanged()
    {
        _Timeline.Invalidate();
    }

    /// <summary>
    /// Runs only while WantsAnimationTimer is set, that is, while playing.
    /// </summary>
    protected override void OnAnimationTimer()
    {
        _Timeline.MovePlayhead(_Timeline.GetTempoMap()?.GetPosition() ?? 0L, true, false);
        UpdatePositionLabel();
    }

    /// <summary>
    /// Formats the timeline's focused position, which is not necessarily the play position. Musical
    /// formatting is requested when the timeline's format is Musical, and a fixed text is shown
    /// when nothing is bound.
    /// </summary>
    private void UpdatePositionLabel()
    {
        if (_Binding != null)
        { 
            _LabelPosition.Text = _Binding.GetEngine().FormatPosition(_Timeline.GetFocusedPosition(), _Timeline.GetTimeFormat() == TimeFormat.Musical);
        }
        else
        {
            _LabelPosition.Text = StringDecoder.GetString(1410057326);
        }
    }

    /// <summary>
    /// Keyboard focus that reaches the panel is handed on to the timeline.
    /// </summary>
    protected override View FindViewToTakeFocus()
    {
        return _Timeline;
    }

    ICommandTarget IProvideCommandTarget.GetCommandTarget(string feature)
    {
        return _CommandDispatcher;
    }

    /// <summary>
    /// Each item pairs a translated label with a command name. Shortcut texts are rewritten into
    /// the menu before every opening, because the menu object is kept between openings.
    /// </summary>
    void showCommandsMenu()
    {
        if (commands_menu == null)
        {
            commands_menu = new Menu(null)
            { 
                InitItems = new MenuBase[] 
                { 
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903210), null), StringDecoder.GetString(1409982490)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903226), null), StringDecoder.GetString(1409982526)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903258), null), StringDecoder.GetString(1409982657)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903280), null), StringDecoder.GetString(1409984437)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903297), null), StringDecoder.GetString(1409984409)),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903313), null), StringDecoder.GetString(1409991294)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903341), null), StringDecoder.GetString(1409991353)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903883), null), StringDecoder.GetString(1409991413)),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903907), null), StringDecoder.GetString(1409991774)),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903940), null), StringDecoder.GetString(1409903969)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409904011), null), StringDecoder.GetString(1409904039)),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409904072), null), StringDecoder.GetString(1409991981)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409904097), null), StringDecoder.GetString(1409991012)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409904120), null), StringDecoder.GetString(1410057402)),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903639), null), StringDecoder.GetString(1409991817)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409903663), null), StringDecoder.GetString(1409903691)) 
                } 
            };                
        }

        MainWindow2.Instance.ShortcutKeys.UpdateMenu(commands_menu, false);
        _MenuCommands.TrackPopupMenu(commands_menu, Gravity.Bottom, default);
    }

    /// <summary>
    /// These commands only need a binding. Without one they are disabled but still shown.
    /// </summary>
    [CommandState("timeline|view.zoomAll")]
    [CommandState("timeline|view.zoomFocus")]
    [CommandState("timeline|view.zoomPlayRange")]
    [CommandState("timeline|view.zoomIn")]
    [CommandState("timeline|view.zoomOut")]
    [CommandState("timeline|view.choosePlayRange")]
    [CommandState("timeline|view.chooseLoopMode")]
    private CommandState OnBindingAvailableCommandState()
    {
        if (_Binding == null)
            return CommandState.Disabled;
        return CommandState.Enabled;
    }

    [Command("timeline|view.zoomAll")]
    private void OnTimelineZoomAll()
    {
        _Timeline.FitToWidth();
    }

    [Command("timeline|view.zoomFocus")]
    private void OnTimelineZoomFocus()
    {
        _Timeline.ZoomAroundPlayhead();
    }

    [Command("timeline|view.zoomPlayRange")]
    private void OnTimelineZoomToPlayRange()
    {
        _Timeline.ZoomToLoop();
    }

    [Command("timeline|view.zoomIn")]
    private void OnTimelineZoomIn()
    {
        _Timeline.ZoomIn();
    }

    [Command("timeline|view.zoomOut")]
    private void OnTimelineZoomOut()
    {
        _Timeline.ZoomOut();
    }

    /// <summary>
    /// Only the timeline's handle moves here. The stream picks up the new start when Stop writes
    /// the handles back.
    /// </summary>
    [Command("timeline|edit.setLeftMarker")]
    private void OnSetLeftMarker()
    {
        if (_Binding != null)
            _Timeline.SetLoopStart(_Timeline.GetPlayPosition());
    }

    /// <summary>
    /// Sets the loop end to the play position. Unless under slave sync, it then calls the owner's
    /// Next and seeks to the loop start.
    /// </summary>
    [Command("timeline|edit.setRightMarker")]
    private void OnSetRightMarker()
    {
        if (_Binding != null)
        { 
            _Timeline.SetLoopEnd(_Timeline.GetPlayPosition());
            if (!_SlaveSync)
            {
                _Binding.GetEngine().GetOwner().Next();
                _Binding.GetEngine().GetOwner().SeekTo(_Timeline.GetLoopStart());
            }
        }
    }

    /// <summary>
    /// Clearing means setting the current play range to null, which is the same as choosing the
    /// first entry of the play-range list.
    /// </summary>
    [Command("timeline|edit.clearMarkers")]
    private void OnClearMarkers()
    {
        if (_Binding != null)
            _Binding.GetStream().SetCurrentPlayRange(null);
    }

    /// <summary>
    /// Unlike the zoom commands, these are hidden as well as disabled when nothing is bound.
    /// </summary>
    [CommandState("timeline|edit.savePlayRange")]
    [CommandState("edit.delete")]
    [CommandState("edit.deleteKeepConnections")]
    [CommandState("edit.rename")]
    private CommandState OnPlayRangeAvailable()
    {
        if (_Binding != null)
            return CommandState.Enabled;
        return CommandState.Disabled | CommandState.Hidden;
    }

    /// <summary>
    /// The name is prefilled from the description of a temporary current range, and is empty
    /// otherwise. The validation callback is empty, so the dialog itself rejects only an empty
    /// name.
    /// </summary>
    [Command("timeline|edit.savePlayRange")]
    private void OnSavePlayRange()
    {
        if (_Binding == null)
            return;

        string name = string.Empty;
        if (_Binding.GetStream().GetCurrentPlayRange() != null && _Binding.GetStream().GetCurrentPlayRange().Temporary)
        {
            name = _Binding.GetStream().GetCurrentPlayRange().GetDescription();
        }

        var dlg = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409992019), null), name, x =>
        {
        });
        dlg.SetAllowEmpty(false);

        if (dlg.DoModal())
        {
            _Binding.GetStream().CreatePlayRange(dlg.GetResultText());
        }
    }

    [CommandState("timeline|edit.createMarker")]
    private CommandState OnCreateMarkerCommandState()
    {
        if (_Binding == null)
            return CommandState.Disabled;
        return CommandState.Enabled;
    }

    /// <summary>
    /// The marker starts at the play position with the default colour. It is stored, announced and
    /// shown only after the dialog is confirmed, so cancelling leaves no trace.
    /// </summary>
    [Command("timeline|edit.createMarker")]
    private void OnCreateMarker()
    {
        if (_Binding == null)
            return;

        // Create a marker object
        var marker = new NamedMarker();
        marker.Color = BasicColor.Default;
        marker.SetPosition(_Timeline.GetPlayPosition());

        // Find next unused marker number from 1 to 127
        for (int i = 1; i < 128; i++)
        {
            // Takes the lowest number from 1 to 127 that no stored marker uses. Example: existing
            // numbers 1, 2 and 4 give 3. If all 127 are taken, the marker keeps the number a new
            // NamedMarker starts with.
            if (!_Binding.GetStream().GetMarkers().Any(x => x.GetNumber() == i))
            {
                marker.SetNumber(i);
                break;
            }
        }

        // Create the popup
        var dlg = new TimeEntryDialog(marker, _Timeline.GetTempoMap(), _Timeline.GetTimeFormat());

        // Show...
        if (!dlg.DoModal())
            return;

        _Binding.GetStream().GetMarkers().Add(marker);
        _Binding.GetStream().NotifyModified();
        _Timeline.GetMarkers().Add(CreateMixTimelineMarker(marker));
    }

    [CommandState("timeline|edit.createLoopRange")]
    private CommandState OnCreateLoopRangeCommandState()
    {
        if (_Binding == null)
            return CommandState.Disabled;
        return CommandState.Enabled;
    }

    /// <summary>
    /// The new region starts from the loop handles. The dialog also receives the stream's loop
    /// list. After OK, the region is added to the stream and the view, and the change is announced.
    /// </summary>
    [Command("timeline|edit.createLoopRange")]
    private void OnCreateLoopRange()
    {
        if (_Binding == null)
            return;

        // Create a loop range object
        var item = new LoopRegion()
        {
            Color = BasicColor.Default,
        };
        item.SetStartPosition(_Timeline.GetLoopStart());
        item.SetEndPosition(_Timeline.GetLoopEnd());

        // Create the popup
        var dlg = new TimeRangeDialog(item, _Binding?.GetStream()?.GetLoopRanges(), _Timeline.GetTempoMap(), _Timeline.GetTimeFormat());

        // Show...
        if (!dlg.DoModal())
            return;

        _Binding.GetStream().GetLoopRanges().Add(item);
        _Binding.GetStream().RaiseViewChanged();
        _Binding.GetStream().NotifyModified();
        _Timeline.GetRegions().Add(CreateTimelineLoop(item));
    }

    /// <summary>
    /// With no current play range, this runs the save flow instead. Otherwise the name is checked
    /// by ValidatePlayRangeName before the rename.
    /// </summary>
    [Command("edit.rename")]
    private void OnEditRename()
    {
        if (_Binding == null)
            return;

        if (_Binding.GetStream().GetCurrentPlayRange() == null)
        {
            OnSavePlayRange();
            return;
        }

        var dlg = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409903727), null), _Binding.GetStream().GetCurrentPlayRange().GetName(), ValidatePlayRangeName);
        if (dlg.DoModal())
        {
            _Binding.GetStream().RenameCurrentPlayRange(dlg.GetResultText());
        }
    }

    /// <summary>
    /// Both delete commands only remove the current play range.
    /// </summary>
    [Command("edit.delete")]
    [Command("edit.deleteKeepConnections")]
    private void OnEditDelete()
    {
        if (_Binding != null)
            _Binding.GetStream().DeleteCurrentPlayRange();
    }

    [CommandText("edit.rename")]
    private string OnEditRenameCommandText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409903751), null);
    }

    [CommandText("edit.delete")]
    [CommandText("edit.deleteKeepConnections")]
    private string OnEditDeleteCommandText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409904120), null);
    }

    [Command("timeline|view.choosePlayRange")]
    private void OnMenuPlayRange()
    {
        _MenuPlayRange.TrackPopup();
    }

    [Command("timeline|view.chooseLoopMode")]
    private void OnMenuLoopMode()
    {
        _MenuLoopMode.TrackPopup();
    }

    /// <summary>
    /// The format is stored in the stream, and SetBinding sets the timeline from it, so it comes
    /// back when this binding is bound again. The label is reformatted to match.
    /// </summary>
    private void ShowTimeFormat(TimeFormat format)
    {
        if (_Binding != null)
        {
            _Binding.GetStream().SetTimeFormat(format);
            _Timeline.SetTimeFormat(format);
            UpdatePositionLabel();
        }
    }

    [Command("timeline|view.musicalTimeFormat")]
    private void OnTimeFormatMusical()
    {
        ShowTimeFormat(TimeFormat.Musical);
    }

    [Command("timeline|view.realtimeTimeFormat")]
    private void OnTimeFormatRealtime()
    {
        ShowTimeFormat(TimeFormat.Realtime);
    }

    /// <summary>
    /// The command shown as checked is the one matching the timeline's current format, and both are
    /// disabled without a binding.
    /// </summary>
    [CommandState("timeline|view.musicalTimeFormat")]
    private CommandState OnTimeFormatMusicalCommandState()
    {
        if (_Binding == null)
            return CommandState.Disabled;

        if (_Timeline.GetTimeFormat() == TimeFormat.Musical)
            return CommandState.Checked;
        else
            return CommandState.Enabled;
    }

    [CommandState("timeline|view.realtimeTimeFormat")]
    private CommandState OnTimeFormatRealtimeCommandState()
    {
        if (_Binding == null)
            return CommandState.Disabled;

        if (_Timeline.GetTimeFormat() == TimeFormat.Realtime)
            return CommandState.Checked;
        else
            return CommandState.Enabled;
    }

    /// <summary>
    /// These four commands move keyboard focus to one timeline handle: the content, either loop
    /// handle, or the playhead.
    /// </summary>
    [Command("timeline|edit.selectContent")]
    private void OnSelectContentTool()
    {
        _Timeline.FocusHandle(TimelineView2.HandleKind.Timeline);
    }

    [Command("timeline|edit.selectLeftMarker")]
    private void OnSelectLeftMarkerTool()
    {
        _Timeline.FocusHandle(TimelineView2.HandleKind.LoopStart);
    }

    [Command("timeline|edit.selectRightMarker")]
    private void OnSelectRightMarkerTool()
    {
        _Timeline.FocusHandle(TimelineView2.HandleKind.LoopEnd);
    }

    [Command("timeline|edit.selectPlayPosition")]
    private void OnSelectPlayPositionTool()
    {
        _Timeline.FocusHandle(TimelineView2.HandleKind.PlayHead);
    }

    /// <summary>
    /// Toggles snapping. The state lives in the timeline, which is where SnapMode reads and writes
    /// it.
    /// </summary>
    [Command("timeline|edit.snapMode")]
    private void OnSnapModeCommand()
    {
        _Timeline.SetSnapEnabled(!_Timeline.IsSnapEnabled());
    }

    [CommandState("timeline|edit.snapMode")]
    private CommandState OnSnapModeCommandCommandState()
    {
        if (_Timeline.IsSnapEnabled())
            return CommandState.Enabled | CommandState.Checked;
        else
            return CommandState.Enabled;
    }

    /// <summary>
    /// Gets or sets the timeline snap mode
    /// </summary>
    [Json("snapMode")]
    public bool SnapMode
    {
        get
        {
            // There is no backing field. The serialized value goes straight to and from the
            // timeline.
            return _Timeline.IsSnapEnabled();
        }

        set
        {
            _Timeline.SetSnapEnabled(value);
        }
    }

    string IProvideCommandContext.GetCommandContext()
    {
        return StringDecoder.GetString(1410056137);
    }

    /// <summary>
    /// Without a binding, this returns null. Otherwise the rack is cast to IBlockProvider, and its
    /// block is returned.
    /// </summary>
    IAliasable IBlockSource.GetBlock()
    {
        if (_Binding == null)
            return null;
        return ((IBlockProvider)_Rack).GetBlock();
    }

    /// <summary>
    /// Returns the rack's document, not the binding's stream, but only while a binding exists.
    /// </summary>
    RackDocument IStreamProvider.GetStream()
    {
        if (_Binding == null)
            return null;
        return _Rack.GetDocument();
    }

    /// <summary>
    /// Always false. GetState exposes the current rack, which may be null.
    /// </summary>
    bool IBooleanState.IsReady()
    {
        return false;
    }

    object IBooleanState.GetState()
    {
        return _Rack;
    }

    /// <summary>
    /// A selected rack is used directly. A selected routable object whose route is a rack gives
    /// that rack. Both checks run, and any other selection leaves the current rack unchanged.
    /// </summary>
    private void OnSelectionChanged()
    {
        var rack = MainWindow2.Instance.GetSelection() as MediaPlayerRack;
        if (rack != null)
        {
            SetRack(rack);
        }

        var routable = MainWindow2.Instance.GetSelection() as RoutableObject2;
        if (routable != null && routable.GetRoute() is MediaPlayerRack routedRack)
        {
            SetRack(routedRack);
        }
    }

    /// <summary>
    /// The song argument is not read. The rack is the first MediaPlayerRack among the current
    /// song's objects, or null when there is no song or no such rack, which unbinds.
    /// </summary>
    private void OnSongChanged(Song song)
    {
        MediaPlayerRack rack = null;
        if (AppHost.GetInstance().GetCurrentSong() != null)
        {
            rack = AppHost.GetInstance().GetCurrentSong().GetObjects().OfType<MediaPlayerRack>().FirstOrDefault();
        }
        SetRack(rack);
    }

    /// <summary>
    /// Play and Stop go to the engine's owner. Without a binding, nothing happens.
    /// </summary>
    private void OnPlayClicked()
    {
        _Binding?.GetEngine().GetOwner().Play();
    }

    private void OnStopClicked()
    {
        _Binding?.GetEngine().GetOwner().Stop();
    }

    /// <summary>
    /// Under slave sync the click does nothing. Otherwise the engine is passed to RefreshItemText,
    /// which may be null.
    /// </summary>
    private void OnLoopClicked()
    {
        if (!_SlaveSync)
        {
            ButtonExtensions.RefreshItemText(_Binding?.GetEngine());
        }
    }

    /// <summary>
    /// Under slave sync, a fixed translated text. Otherwise, the label for the engine's loop mode.
    /// With no binding, the mode is null and GetValueOrDefault yields the default LoopMode.
    /// </summary>
    private string GetLoopTooltipPlaceholder(string text)
    {
        if (!_SlaveSync)
        {
            LoopMode? mode = _Binding?.GetEngine()?.GetLoopMode();
            return LoopStateInfo.GetLoopModeLabel(mode.GetValueOrDefault());
        }
        return Localizer.Translate(StringDecoder.GetString(1409903774), null);
    }

    /// <summary>
    /// Chooses a rewind mode by time format and by Shift as it is when the pressed state changes:
    /// Speed1 with Shift, Speed2 without. Pressing applies that mode, and releasing sets
    /// default(TransportPlayMode).
    /// </summary>
    private void OnPrimaryPlayModeChanged()
    {
        TransportPlayMode mode;
        if (_Timeline.GetTimeFormat() == TimeFormat.Musical)
        {
            mode = Keyboard.IsKeyPressed(VK_SHIFT) ? TransportPlayMode.MusicalRewindSpeed1 : TransportPlayMode.MusicalRewindSpeed2;
        }
        else
        {
            mode = Keyboard.IsKeyPressed(VK_SHIFT) ? TransportPlayMode.RealtimeRewindSpeed1 : TransportPlayMode.RealtimeRewindSpeed2;
        }

        var transport = _Binding?.GetEngine().GetOwner();
        if (transport != null)
        {
            transport.SetTransportPlayMode(_PrimaryPlayModeButton.StatePressed ? mode : default);
        }
    }

    /// <summary>
    /// Fast-forward counterpart of the rewind handler, with the same Shift and format rules and the
    /// same reset to the default mode on release.
    /// </summary>
    private void OnSecondaryPlayModeChanged()
    {
        TransportPlayMode mode;
        if (_Timeline.GetTimeFormat() == TimeFormat.Musical)
        {
            mode = Keyboard.IsKeyPressed(VK_SHIFT) ? TransportPlayMode.MusicalFastForwardSpeed1 : TransportPlayMode.MusicalFastForwardSpeed2;
        }
        else
        {
            mode = Keyboard.IsKeyPressed(VK_SHIFT) ? TransportPlayMode.RealtimeFastForwardSpeed1 : TransportPlayMode.RealtimeFastForwardSpeed2;
        }

        var transport = _Binding?.GetEngine().GetOwner();
        if (transport != null)
        {
            transport.SetTransportPlayMode(_SecondaryPlayModeButton.StatePressed ? mode : default);
        }
    }

    /// <summary>
    /// Steps the binding to the previous or the next item. Without a binding, nothing happens.
    /// </summary>
    private void OnPreviousItemClicked()
    {
        _Binding?.SelectPreviousItem();
    }

    private void OnNextItemClicked()
    {
        _Binding?.SelectNextItem();
    }

    /// <summary>
    /// Flips the setting, which rebuilds every marker label through SetShowMarkerNumbers.
    /// </summary>
    private void OnToggleMarkerNumbers(MenuItem item)
    {
        SetShowMarkerNumbers(!GetShowMarkerNumbers());
    }

    private void OnRenumberMarkers(MenuItem item)
    {
        RenumberMarkers();
    }

    /// <summary>
    /// Count 0 gets a fixed text. Any other count gets a fixed prefix followed by the number, so 3
    /// becomes that prefix and "3". CreateTimelineLoop uses this for both its label and NumberText.
    /// </summary>
    internal static string FormatMarkerNumber(int number)
    {
        if (number == 0)
        {
            return StringDecoder.GetString(1410045254);
        }
        return $"{StringDecoder.GetString(1409903831)}{number}";
    }

    /// <summary>
    /// Runs from the list that showPlayRangeMenu opens, and that method returns early when there is
    /// no binding. A null choice clears the current range.
    /// </summary>
    private void OnPlayRangeChosen(LoopMarker playRange)
    {
        _Binding.GetStream().SetCurrentPlayRange(playRange);
    }

    /// <summary>
    /// Throws ValidationError when a different play range already has exactly this name, compared
    /// with ==, which is case-sensitive. Example: with ranges "Intro" and "Verse" and "Verse"
    /// current, "Intro" is rejected, while keeping "Verse" passes.
    /// </summary>
    private void ValidatePlayRangeName(string name)
    {
        if (_Binding.GetStream().GetPlayRanges().Any(x => x.GetName() == name && !ReferenceEquals(x, _Binding.GetStream().GetCurrentPlayRange())))
        {
            throw new ValidationError(Localizer.Translate(StringDecoder.GetString(1409903839), null), null);
        }
    }
}
