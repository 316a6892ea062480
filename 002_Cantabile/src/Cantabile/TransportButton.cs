/*
 * A framed transport button: a blank title label above an inner button, styled by the given theme
 * class, that sends the given command id to the main window's bubble target. The caller's binding
 * points are tagged on the inner button, and the frame reports Transport.InvokeName as the binding
 * target, which GetLearnBindingContext finds by walking up from that button.
 */
using Cantabile.Bindable;
using Topten.GuiKit;

namespace Cantabile
{
    class TransportButton : ButtonFrame, IViewWithBindingTarget
    {
        Button _inner;

        public TransportButton(string themeClass, string commandId, TooltipInfo toolTipInfo, BindingPoints bindingPoints)
        {
            // Create inner button
            Gone = true;
            MinWidth = 70;
            Width = 100;
            TooltipInfo = toolTipInfo;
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
                    ThemeClass = themeClass,
                    Width = -1,
                    Height = -1,
                    TakesFocus = false,

                    Click = () => MainWindow.Instance.BubbleTarget.ExecuteCommand(commandId),
                    Tag = bindingPoints,
                }),
            };
        }

        public Button Inner
        {
            get { return _inner; }
        }

        string IViewWithBindingTarget.GetBindingTargetName()
        {
            return Transport.InvokeName;
        }
    }
}
