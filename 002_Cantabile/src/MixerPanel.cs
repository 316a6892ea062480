/*
 * Builds the mixer panel: a header row above a scrolling virtual list with four fixed rows, each
 * pairing a label with a gain slider. The panel is its own list provider, and each list index is
 * cast to RowKind to choose a level source. The two master sources read and write host-wide level
 * or pan. The two track sources follow the current song, relinking their change notifier whenever
 * the song changes. Slider moves are written back through the source, and source changes update
 * the slider until the row view is retired.
 */
using System;
using Cantabile;
using Topten.GuiKit;

public sealed class MixerPanel : LinearLayout, IVirtualListProvider
{
    /// <summary>
    /// Theme values read from the "controllerPanel" theme class.
    /// </summary>
    class ThemeData
    {
        public IDrawable Selection;
    }
    ThemeData _theme;
    VirtualList _vl;

    public MixerPanel()
        : base(Orientation.Vertical)
    {
        this.Id = "cantabileController1";
        this.ThemeClass = "controllerPanel";
        Width = LayoutDimension.Stretch;
        Height = LayoutDimension.WrapContent;
        this.Padding = new(0, 0, 0, 10);

        // The header reuses DropdownRow only as a title bar; its dropdown is hidden.
        var header = new DropdownRow()
        {
            StateAlternate = true,
        };
        header.SetLabelText(Localizer.Translate("mixerTitle", null));
        header.SetDropdownVisible(false);

        InitSubViews =
        [
            header,
            new ScrollView()
            {
                ThemeClass = null,
                ContentView = _vl = new VirtualList()
                {
                    Width = LayoutDimension.Stretch,
                    Height = LayoutDimension.Stretch,
                    MultiSelect = false,
                }
            },
        ];

        // The provider is set after _vl has been assigned inside the InitSubViews initializer, so
        // the list is not queried before it exists.
        _vl.Provider = this;

    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        _theme = Theme.GetClass<ThemeData>("controllerPanel");
        // The selection drawable is applied whenever the theme is (re)loaded, not just once in the
        // constructor.
        _vl.CombinedSelectionPostDrawable = _theme.Selection;
    }

    void IVirtualListProvider.SetList(VirtualList list)
    {
    }

    int IVirtualListProvider.GetItemCount()
    {
        // Fixed at four rows: indices 0 to 3 are cast to RowKind in GetItemView. Bind throws for
        // any value it does not handle.
        return 4;
    }

    bool IVirtualListProvider.IsHeaderItem(int index)
    {
        return false;
    }

    View IVirtualListProvider.GetItemView(int index)
    {
        var view = _vl.CreateReusableView<LevelRowView>();
        view.Bind((RowKind)index);
        return view;
    }

    Topten.GuiKit.Size IVirtualListProvider.GetItemSize(int index)
    {
        // Every row has a fixed height of 22; the width of 0 is passed as-is to the list.
        return new Size(0, 22);
    }

    string IVirtualListProvider.GetItemAutomationText(int index)
    {
        return null;
    }

    /// <summary>
    /// A reusable row: Bind attaches it to one level source. The slider pushes edits to that
    /// source, and the source's notifier pushes changes back to the slider.
    /// </summary>
    sealed class LevelRowView : LinearLayout
    {
        TextView _label;
        GainSlider _slider;
        ILevelSource _vm;

        public LevelRowView()
            : base(Orientation.Horizontal)
        {
            ThemeClass = "controllerPanelPropView";
            Gravity = Gravity.CenterVertical | Gravity.Left;

            InitSubViews =
            [
                _label = new TextView()
                {
                    ThemeClass = "controllerPanelPropViewLabel",
                    Text = string.Empty,
                    Width = LayoutDimension.Stretch,
                    Height = LayoutDimension.WrapContent,
                    MinWidth = 100,
                    MaxLines = 1,
                    MarginLeft = 5,
                },
                _slider = new GainSlider()
                {
                    MarginRight = 5,
                    MarginLeft = 5,
                    MinWidth = 100,
                    MaxWidth = 150,
                    Width = LayoutDimension.Stretch,
                    PointerLock = () => MainWindow2.Instance.TryReleasePointerLock(),
                    ValueChanged = () => _vm.SetLevel((float)_slider.Value),
                }.With(o => o.SetKind(ActivationMode2.Volume)),
            ];
        }

        public void Bind(RowKind type)
        {
            // Each Bind creates a fresh source object. Track sources register with the
            // current-song event in their constructor.
            switch (type)
            {
                case RowKind.MasterPan:
                    _vm = new MasterPanRow();
                    break;
                case RowKind.MasterLevel:
                    _vm = new MasterLevelRow();
                    break;
                case RowKind.TrackLevel:
                    _vm = new SelectedTrackLevelRow();
                    break;
                case RowKind.TrackPan:
                    _vm = new SelectedTrackPanRow();
                    break;
                default:
                    throw new NotImplementedException();
            }

            // The same translated text is used for the label, the slider title and the tooltip
            // prefix.
            _label.Text = _slider.Title = _vm.GetLabel();
            _slider.TooltipInfo = new ValueTooltipInfo(null, _label.Text + " (Ctrl + Middle Click to Reset)");
            _slider.Value = _vm.GetLevel();
            // Paired with the RemoveAction in OnRetireView, so a reused view stops listening to
            // its previous source.
            _vm.GetChangeNotifier().AddAction(OnLevelChanged, 0);
        }

        protected override void OnRetireView()
        {
            _vm.GetChangeNotifier().RemoveAction(OnLevelChanged);
            base.OnRetireView();
        }

        void OnLevelChanged()
        {
            _slider.Value = _vm.GetLevel();
        }
    }

    interface ILevelSource
    {
        float GetLevel();
        void SetLevel(float p);
        string GetLabel();
        PrioritizedEvent GetChangeNotifier();
    }

    /// <summary>
    /// Shared base for song-dependent sources: it keeps one PrioritizedEvent and links it to the
    /// current song's change event. On each song switch it unlinks the old song, links the new one,
    /// and fires the event so views re-read their level.
    /// </summary>
    abstract class LevelSourceBase
    {
        private PrioritizedEvent _changeNotifier = new();

        public LevelSourceBase()
        {
            AppHost.GetInstance().CurrentSongChanged.AddAction(OnCurrentSongChanged, 0);
            // Called from the base constructor with no old song, before any derived constructor
            // body runs.
            OnTrackChanged(null, AppHost.GetInstance().GetCurrentSong());
        }

        public PrioritizedEvent GetChangeNotifier() => _changeNotifier;

        protected abstract void OnTrackChanged(Song oldSong, Song newSong);

        void OnCurrentSongChanged(Song oldSong)
        {
            OnTrackChanged(oldSong, AppHost.GetInstance().GetCurrentSong());
            // Fires after relinking, so listeners read the value of the new song, or the fallback
            // of 1 when there is none.
            GetChangeNotifier().Invoke();
        }
    }

    sealed class SelectedTrackLevelRow : LevelSourceBase, ILevelSource
    {
        public float GetLevel()
        {
            // Without a current song it reads 1. Writes are then dropped by SetLevel.
            return AppHost.GetInstance().GetCurrentSong()?.GetInputGain() ?? 1;
        }

        public void SetLevel(float a)
        {
            if (AppHost.GetInstance().GetCurrentSong() != null)
            {
                AppHost.GetInstance().GetCurrentSong().SetInputGain(a);
            }
        }

        public string GetLabel() => Localizer.Translate("level1", null);

        protected override void OnTrackChanged(Song oldSong, Song newSong)
        {
            if (oldSong != null)
            {
                // Unlinking the previous song's InputGainChanges keeps its gain edits from
                // notifying this row.
                GetChangeNotifier().Unlink(oldSong.InputGainChanges);
            }
            if (newSong != null)
            {
                GetChangeNotifier().Link(newSong.InputGainChanges);
            }
        }
    }

    /// <summary>
    /// Master sources need no song tracking: they return the host's own change events directly.
    /// </summary>
    sealed class MasterLevelRow : ILevelSource
    {
        public float GetLevel()
        {
            return AppHost.GetInstance().GetMasterLevel();
        }

        public void SetLevel(float a)
        {
            AppHost.GetInstance().SetMasterLevel(a);
        }

        public string GetLabel() => Localizer.Translate("level2", null);

        public PrioritizedEvent GetChangeNotifier() => AppHost.GetInstance().MasterLevelChanged;
    }

    sealed class MasterPanRow : ILevelSource
    {
        public float GetLevel()
        {
            return AppHost.GetInstance().GetMasterPan();
        }

        public void SetLevel(float a)
        {
            AppHost.GetInstance().SetMasterPan(a);
        }

        public string GetLabel() => Localizer.Translate("level3", null);

        public PrioritizedEvent GetChangeNotifier() => AppHost.GetInstance().MasterPanChanged;
    }

    sealed class SelectedTrackPanRow : LevelSourceBase, ILevelSource
    {
        public float GetLevel()
        {
            // Reads the current song's output gain, or 1 when no song is loaded.
            return AppHost.GetInstance().GetCurrentSong()?.GetOutputGain() ?? 1;
        }

        public void SetLevel(float a)
        {
            if (AppHost.GetInstance().GetCurrentSong() != null)
            {
                AppHost.GetInstance().GetCurrentSong().SetOutputGain(a);
            }
        }

        public string GetLabel() => Localizer.Translate("level4", null);

        protected override void OnTrackChanged(Song oldSong, Song newSong)
        {
            // Same relinking as the level row, but on OutputGainChanges.
            if (oldSong != null)
            {
                GetChangeNotifier().Unlink(oldSong.OutputGainChanges);
            }
            if (newSong != null)
            {
                GetChangeNotifier().Link(newSong.OutputGainChanges);
            }
        }
    }
}
