/*
 * Menu items and static helpers for creating and deleting bindings, driven by the view the user
 * last clicked. GetLearnBindingContext walks up from View.LastClickedView to collect the binding
 * points stored in a view's Tag, the target object name and a rack, then resolves the bindable
 * object class either among the application's objects or in that rack. When the create item's menu
 * opens, it uses that context to insert a temporary Delete Binding submenu listing the matching
 * bindings, and it removes the submenu again when the menu closes. The static OnContextMenu,
 * GetCommandState and Invoke methods let views offer the item, set the command's visibility and
 * open the learn dialog.
 */
using Cantabile.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Racks;

namespace Cantabile 
{ 
    class DeleteBindingMenuItem : MenuItem
    {
        /// <summary>
        /// A weak reference keeps the menu item from holding the binding alive; if it has been
        /// collected, a click does nothing.
        /// </summary>
        WeakReference<Cantabile.Binding> _binding;

        public DeleteBindingMenuItem(Cantabile.Binding b) : 
            base("", null)
        {
            var desc = b.SourceDescription;

            _binding = new WeakReference<Binding>(b);
            Title = desc;
        }

        protected override void OnClicked()
        {
            Binding b;
            if (!_binding.TryGetTarget(out b))
                return;

            // The binding's own manager performs the removal.
            b.OwningManager.DeleteBinding(b);
        }
    }


    class CreateBindingMenuItem : MenuItem
    {
        Menu _deleteItemsMenu;

        public CreateBindingMenuItem()
            : base(TR("Create Binding..."), "insert.createBinding")
        {
            // The item is hidden when the edition lacks the Bindings feature; menus that filter
            // hidden items then drop it.
            Hidden = !Edition.Has(Feature.Bindings);
        }

        protected internal override void OnMenuOpening()
        {
            // Find the position of this menu item
            var posMe = Owner.Items.IndexOf(this);

            // Get the binding context
            var ctx = GetLearnBindingContext(MainWindow.Instance.Content as MainWindowView);

            // Find existing bindings
            if (ctx!=null)
            {
                // Get the bindable object
                var obj = ctx.TargetObjectClass.CreateInstance();

                // Gather all bindings at all binding points
                var existing = new List<Binding>();
                // For each binding point a key is built on a fresh instance of the target class. A
                // binding matches when both its target object name and its point key match.
                // Distinct avoids scanning the same rack twice, since the located rack can also be
                // one of the global locations.
                foreach (var point in ctx.BindingPoints.Points)
                {
                    var key = obj.UniqueFromId(true, point);
                    foreach (var loc in ctx.BindingLocations.Distinct())
                    {
                        foreach (var b in loc.Bindings.AllBindings)
                        {
                            if (b.TargetObject == ctx.TargetObjectClass.Name && b.TargetBindingPoint == key)
                            {
                                existing.Add(b);
                            }
                        }
                    }
                }

                // Create sub-menu with existing bindings
                if (existing.Count > 0)
                {
                    _deleteItemsMenu = new Menu(TR("&Delete Binding"));
                    // The submenu goes directly after this item in the owning menu, and it is
                    // rebuilt each time the menu opens.
                    Owner.Items.Insert(posMe + 1, _deleteItemsMenu);
                    foreach (var b in existing)
                    {
                        _deleteItemsMenu.Items.Add(new DeleteBindingMenuItem(b));
                    }
                }
            }

            base.OnMenuOpening();
        }

        protected internal override void OnMenuClosing()
        {
            // _deleteItemsMenu is only set when bindings were found, and clearing it lets the next
            // opening start fresh.
            if (_deleteItemsMenu != null)
            {
                _deleteItemsMenu.Owner.Items.Remove(_deleteItemsMenu);
                _deleteItemsMenu = null;
            }

            base.OnMenuClosing();
        }

        /// <summary>
        /// A quicker test than GetLearnBindingContext that only looks for a BindingPoints tag. It
        /// can succeed where the full lookup returns null, in which case Invoke does nothing.
        /// </summary>
        public static bool CanFindLearnBindingContext(View view)
        {
            if (!Edition.Has(Feature.Bindings))
                return false;

            // Look for the closest binding creatable object
            var current = View.LastClickedView;
            // The clicked view must lie inside the given view, so a click in another window does
            // not count.
            if (current == null || !view.IsSuperviewOf(current))
                return false;

            while (current != null)
            {
                // Valid info?
                if (current.Tag is BindingPoints)
                    return true;

                current = current.Superview;
            }

            return false;
        }

        /// <summary>
        /// Builds a context for creating a new binding
        /// </summary>
        /// <param name="view">The main window (because there could be multiple overlapping windows, we need to identify the main one)</param>
        /// <returns>A context with all information requried to create a binding</returns>
        public static LearnBindingContext GetLearnBindingContext(View view)
        {
            if (!Edition.Has(Feature.Bindings))
                return null;

            // Look for the closest binding creatable object
            var current = View.LastClickedView;
            if (current == null || !view.IsSuperviewOf(current))
                return null;

            // Gather data
            BindingPoints bindingPoints = null;
            string targetObject = null;
            RackBase bindingLocation = null;
            // The walk first takes the nearest BindingPoints tag and its TargetName. If that name
            // is null, the target name comes from the same view or an ancestor, either through
            // IViewWithBindingTarget or through "BindingTarget" metadata. A rack is only looked
            // for once a name is known, and the walk stops when both are found or it reaches the
            // root.
            while (current != null)
            {
                // Get the bindingPoints
                if (bindingPoints == null)
                {
                    var bindablePoints = current.Tag as BindingPoints;
                    if (bindablePoints != null)
                    {
                        bindingPoints = bindablePoints;
                        targetObject = bindablePoints.TargetName;
                    }
                }

                // Found target name?
                if (targetObject == null && bindingPoints != null)
                {
                    var bindingTarget = current as IViewWithBindingTarget;
                    if (bindingTarget != null)
                        targetObject = bindingTarget.GetBindingTargetName();
                    else
                    {
                        targetObject = current?.GetMetaData<string>("BindingTarget");
                    }
                }

                // Found the target rack?
                if (bindingLocation == null && targetObject != null)
                {
                    var bindingContext = current as IViewWithBindingLocation;
                    if (bindingContext != null)
                        bindingLocation = bindingContext.GetBindingLocation();
                }

                // Done?
                if (targetObject != null && bindingLocation != null)
                    break;

                // Go up a level
                current = current.Superview;
            }

            // A missing rack is allowed here; it only matters if the object is not found among the
            // application's objects.
            if (targetObject == null)
                return null;

            // Look for the target object
            var bindableObjectClass = CantabileApp.Instance.GetBindingObjects().FirstOrDefault(x => x.Name == targetObject);

            // Fall back to looking in the racks
            bool isGlobalObject = true;
            // Objects found globally are searched for in the song and the background rack; objects
            // found only in the rack are searched for in that rack alone.
            if (bindableObjectClass == null)
            {
                if (bindingLocation == null)
                    return null;

                bindableObjectClass = bindingLocation.GetBindableObjects(false).FirstOrDefault(x => x.Name == targetObject);
                if (bindableObjectClass == null)
                    return null;

                isGlobalObject = false;
            }

            // From here we're checking what owning object we're bound to.  
            // If not a target object we're not interested.
            if (!bindableObjectClass.IsTarget)
                return null;

            // Create the binding context
            var ctx = new LearnBindingContext()
            {
                BindingPoints = bindingPoints,
                TargetObjectClass = bindableObjectClass,
            };

            if (isGlobalObject)
            {
                ctx.BindingLocations.Add(CantabileApp.Instance.Song);
                ctx.BindingLocations.Add(CantabileApp.Instance.BackgroundRack);
            }
            ctx.BindingLocations.Add(bindingLocation);
            // The located rack is added in both cases, and any null entry, such as a rack that was
            // not found, is removed.
            ctx.BindingLocations.RemoveAll(x => x == null);

            return ctx;
        }

        /// <summary>
        /// Returns false when there is no point or no context, so the caller can handle the menu
        /// some other way.
        /// </summary>
        public static bool OnContextMenu(View view, PointerKind pointerKind, View subView, Vector? pt)
        {
            if (!pt.HasValue)
                return false;

            if (!CanFindLearnBindingContext(view))
                return false;

            var menu = new Menu()
            {
                InitItems = new MenuItem[] 
                {
                    new CreateBindingMenuItem(),
                },
            };

            view.TrackPopupMenu(menu, pt.Value, pointerKind);
            return true;
        }

        /// <summary>
        /// The command is hidden rather than disabled when no context can be found.
        /// </summary>
        public static CommandState GetCommandState(View view)
        {
            if (!CanFindLearnBindingContext(view))
                return CommandState.Hidden;

            return CommandState.Enabled;
        }


        public static void Invoke(View view)
        {
            var ctx = GetLearnBindingContext(view);
            if (ctx != null)
                LearnBindingDialog.Present(ctx);
        }
    }
}
