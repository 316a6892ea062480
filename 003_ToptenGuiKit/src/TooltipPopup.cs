namespace Topten.GuiKit
{
     /// <summary>
     /// A simple popup type suitable for displaying tooltips
     /// </summary>
     public class TooltipPopup : PopupWindow, ITooltipPopup
     {
          TextView _title;
          TextView _description;

          /// <summary>
          /// Construct a new TooltipPopup
          /// </summary>
          public TooltipPopup() : base(false)
          {
               // Show is false in base(false), and is not passed here. The tooltip style comes
               // from the "Tooltip" theme scope.
               ThemeScope = "Tooltip";
               Content = new PopupBackgroundView
               {
                    ContentView = new LinearLayout(Orientation.Vertical)
                    {
                         Width = DimMath.WrapContent,
                         Height = DimMath.WrapContent,
                         Spacing = 5,
                         Padding = new EdgeInsets(5),
                         InitSubViews = new View[]
                         {
                              (_title = new TextView { ThemeClass="TextViewBold", Width = DimMath.WrapContent, MaxWidth=200 }),
                              (_description = new TextView { MaxWidth=200, Width = DimMath.WrapContent }),
                         }
                    }
               };
               // ClickThrough lets mouse input pass through the tooltip, so it does not steal
               // hover from the view under it.
               Transparent = true;
               ClickThrough = true;
          }

          /// <summary>
          /// A text view that displays the tootip title
          /// </summary>
          public TextView TitleLabel => _title;

          /// <summary>
          /// A text view that displays the tooltip description
          /// </summary>
          public TextView DescriptionLabel => _description;

          /// <summary>
          /// Show the tooltip
          /// </summary>
          /// <param name="fromView">The view triggering the tooltip</param>
          /// <param name="info">The tooltip info to display</param>
          public void Present(View fromView, TooltipInfo info)
          {
               // Suppress visibility while we move it about
               Hidden = true;

               _title.Text = info.Title;
               // An empty or whitespace-only title or description collapses its label, so the
               // popup's spacing and padding shrink to the text that is left.
               _title.Gone = string.IsNullOrWhiteSpace(info.Title);

               _description.Text = info.Description;
               _description.Gone = string.IsNullOrWhiteSpace(info.Description);

               Owner = fromView.ContainingWindow;
               AnchorContainer = fromView.ContainingWindow;
               // The anchor is a zero-width strip 25 units tall that starts 5 units above the
               // cursor. With its bottom-left anchor, the popup's top-left lands about 20 units
               // below the cursor.
               AnchorRectangle = new Rectangle(fromView.ContainingWindow.CursorPosition, new Size(0, 25)).Offset(0, -5);
               AnchorPoint = Gravity.Bottom | Gravity.Left;
               PopupPoint = Gravity.TopLeft;
               // An open popup is only moved, not opened again, so the same window can be reused
               // across calls.
               if (!IsOpen)
               {
                    Open();
               }
               else
               {
                    Reposition();
               }

               // Restore visibility
               Hidden = false;
          }

          /// <summary>
          /// Hiding keeps the window open, so the next Present call repositions it instead of
          /// opening a new one.
          /// </summary>
          void ITooltipPopup.Hide()
          {
               Hidden = true;
          }
     }



}
