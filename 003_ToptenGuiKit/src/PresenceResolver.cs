namespace Topten.GuiKit
{
     /// <summary>
     /// Managages Present, Absent and PresentInSubview states for state mouse and keyboard related state
     /// </summary>
     static class PresenceResolver
     {
          /// <summary>
          /// Update to the view containing the mouse pointer
          /// </summary>
          /// <param name="newView">The new active view</param>
          /// <param name="oldView">The old active view</param>
          public static void ChangeMousePresence(View newView, View oldView)
          {
               if (newView == oldView)
                    return;

               var v = oldView;
               // Walk up from the old view, clearing each ancestor that does not also contain the
               // new view. The walk stops at the first common ancestor, which the next loop sets
               // again.
               while (v != null && !v.IsSuperviewOf(newView))
               {
                    v.MousePresence = Presence.Absent;
                    v = v.Superview;
               }

               if (newView != null)
               {
                    // The new view is marked Present and every ancestor up to the root is marked
                    // PresentInSubview. If newView is null, only the clearing above takes place.
                    v = newView;
                    v.MousePresence = Presence.Present;
                    v = v.Superview;
                    while (v != null)
                    {
                         v.MousePresence = Presence.PresentInSubview;
                         v = v.Superview;
                    }
               }
          }

          /// <summary>
          /// Update to the view with the inactive focus
          /// </summary>
          /// <param name="newView">The new active view</param>
          /// <param name="oldView">The old active view</param>
          public static void ChangeFocusPresence(View newView, View oldView)
          {
               if (newView == oldView)
                    return;

               var v = oldView;
               // The same walk as for mouse presence, applied to the inactive focus state, which
               // is kept separately.
               while (v != null && !v.IsSuperviewOf(newView))
               {
                    v.InactiveFocusPresence = Presence.Absent;
                    v = v.Superview;
               }

               if (newView != null)
               {
                    v = newView;
                    v.InactiveFocusPresence = Presence.Present;
                    v = v.Superview;
                    while (v != null)
                    {
                         v.InactiveFocusPresence = Presence.PresentInSubview;
                         v = v.Superview;
                    }
                    // The notification is sent only after the whole ancestor chain has its new
                    // focus state, so handlers see a consistent tree.
                    newView.NotifyChildFocus();
               }
          }

     }
}
