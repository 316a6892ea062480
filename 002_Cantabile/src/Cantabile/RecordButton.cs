/*
 * A framed record button: a blank title label above an inner button that runs control.toggleRecord
 * on the main command target. The inner button's selected state follows the recorder's auto-record
 * flag and is updated whenever that flag changes. A right-click shows a menu that is built once,
 * with items to toggle auto record and to create a binding. The frame names the recorder's class
 * as its binding target.
 */
using Cantabile.Bindable;
using Topten.GuiKit;

namespace Cantabile
{
    class RecordButton : ButtonFrame, IViewWithBindingTarget
    {
        Menu _contextMenu;
        Button _inner;

        public RecordButton()
        {
            // Create inner record button
            Gone = true;
            MinWidth = 70;
            Width = 100;
            TooltipInfo = new CantabileTooltipInfo(
                Translation.T("Record"),
                Translation.T("Starts and stops the recorder.\n\nThe small indicator lights up when auto record is enabled and can be controlled by right clicking.")
            );
            InitSubViews = new View[]
            {
                new DynamicLabel()
                {
                    ThemeClass = ".Title",
                    Width = -1,
                    FormatString = " ",
                },
                (_inner = new Button()
                {
                    ThemeClass = ".RecordButton",
                    Width = -1,
                    Height = -1,
                    TakesFocus = false,

                    Click = () => MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("control.toggleRecord", null),
                }),
            };
            // The BindingPoints tag on the frame lets GetLearnBindingContext find it by walking up
            // from a click on the inner button; the target name then comes from
            // GetBindingTargetName.
            Tag = new BindingPoints(0, 1);

            // Watch for auto record change
            CantabileApp.Instance.Recorder.EnableAutoRecordChanged += () =>
            {
                _inner.StateSelected = CantabileApp.Instance.Recorder.EnableAutoRecord;
            };
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            if (_contextMenu == null)
            {
                _contextMenu = new Menu()
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(Translation.T("Auto Recor&d"), "control.toggleAutoRecord"),
                        new MenuSeparator(),
                        new CreateBindingMenuItem(),
                    },
                };
                // The menu is built once, and hidden items are filtered at that point, which drops
                // the create-binding item when bindings are unavailable; any separators left over
                // are then removed.
                _contextMenu.FilterItems(x => !x.Hidden);
                _contextMenu.RemoveUnnecessarySeparators();
            }

            // Without a pointer position the menu opens at the center of the frame.
            TrackPopupMenu(_contextMenu, pt ?? VisibleBounds.Center, pointerKind);
        }
        public Button Inner
        {
            get { return _inner; }
        }

        string IViewWithBindingTarget.GetBindingTargetName()
        {
            return Recorder.ClassName;
        }
    }
}
