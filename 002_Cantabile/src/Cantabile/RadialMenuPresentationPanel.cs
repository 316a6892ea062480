/*
 * Holds data used while learning or editing a binding. BindingPoints carries an array of long
 * point values and an optional target name. LearnBindingContext bundles those points with
 * candidate racks, the target class, binding, group and presenting window.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using Topten.RichTextKit.Utils;

namespace Cantabile
{
    public class BindingPoints
    {
        public BindingPoints(params long[] points)
        {
            Points = points;
        }

        public BindingPoints(string targetName, params long[] points)
        {
            TargetName = targetName;
            Points = points;
        }

        public bool Dynamic;
        public long[] Points;
        /// <summary>
        /// Replaces the array first and then invokes OnUpdate, so handlers read the new Points. A
        /// null OnUpdate is skipped.
        /// </summary>
        public void Update(long[] newPoints)
        {
            this.Points = newPoints;
            OnUpdate?.Invoke();
        }
        public Action OnUpdate;
        public string TargetName;
    }

    public class LearnBindingContext
    {
        public BindingPoints BindingPoints;
        public List<Racks.RackBase> BindingLocations = new List<Racks.RackBase>();
        public IBindingClass TargetObjectClass;
        public Binding EditBinding;
        public BindingGroup TargetGroup;
        /// <summary>
        /// A weak reference, so this context does not keep the window alive.
        /// </summary>
        public System.WeakReference<Window> PresentingWindow;
    }
}
