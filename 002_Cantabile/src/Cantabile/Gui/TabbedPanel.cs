using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Gui.Controls
{
    /// <summary>
    /// A panel with a tab bar above the content view of its selected tab. The tab buttons stand in
    /// the bar's center container; a tab's view joins the panel the first time it is selected and
    /// is then only hidden while another tab is selected.
    /// </summary>
    public class TabbedPanel : LinearLayout
    {
        public TabbedPanel() : base(Orientation.Vertical)
        {
            InitSubViews = new View[]
            {
                _tabBar = new TabBar() { Width = AutoSize.FillParent },
                _content = new FrameLayout() { Width = AutoSize.FillParent, Height = AutoSize.FillParent },
            };
            _tabBar.SelectedTabChanged += OnSelectedTabChanged;
        }

        TabBar _tabBar;
        FrameLayout _content;

        public TabBar TabBar => _tabBar;

        public View CenterContainer
        {
            get => _tabBar.CenterContainer;
            set => _tabBar.CenterContainer = value;
        }

        void OnSelectedTabChanged(TabBar.Button tab, int index)
        {
            var view = tab?.ContentView;
            if (view != null && !_content.SubViews.Contains(view))
                _content.SubViews.Add(view);
            foreach (var v in _content.SubViews.ToList())
                v.Gone = v != view;
        }
    }
}
