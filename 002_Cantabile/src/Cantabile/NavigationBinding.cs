/*
 * Exposes keyboard navigation as a binding target. NavigationBindingClass registers under the name
 * "global.navigation" with no indices and creates NavigationBinding objects. Each of those lists
 * fifteen trigger points and turns each one into a simulated key press. A value sent through a
 * binding reaches SetBindableValue, which maps the point id back to an ID member and passes a key
 * string such as "Ctrl+Left" to Keyboard.SendKey. Neither class keeps state beyond the binding's
 * reference to its owning class, so every instance behaves the same.
 */
using System;
using System.Collections.Generic;
using Cantabile.Bindings;
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// Describes the binding class: it is a target only (IsSource false, IsTarget true), has no
    /// alias names and reports an index count of zero, so instances take no parameters.
    /// </summary>
    class NavigationBindingClass : IBindingClass
    {
        public NavigationBindingClass()
        {
        }

        /// <summary>
        /// Returned by Name; being a public constant, it can be read without creating an instance.
        /// </summary>
        public const string ClassName = "global.navigation";

        #region IBindingClass

        // Name
        public string Name
        {
            get { return ClassName; }
        }

        // Display name
        public string DisplayName
        {
            get { return Translation.T("Navigation"); }
        }

        // Is source
        public bool IsSource
        {
            get { return false; }
        }

        // Is target
        public bool IsTarget
        {
            get { return true; }
        }

        // Alias names
        public IEnumerable<string> AliasNames
        {
            get
            {
                // An iterator whose only statement is yield break produces an empty sequence
                // rather than null, so callers can enumerate it directly.
                yield break;
            }
        }

        // Instantiate
        public IBindable CreateInstance(object[] indicies)
        {
            // The indices array is ignored, which fits GetIndexCount returning zero. Each call
            // returns a new NavigationBinding linked back to this class through its owner field.
            return new NavigationBinding(this);
        }

        // Index formatting
        public string FormatIndex(int index, object indexValue, bool parsable)
        {
            throw new NotImplementedException();
        }

        object IBindingClass.ParseIndex(int index, string indexValue)
        {
            throw new InvalidOperationException();
        }

        // Get how many indicies this class has
        public int GetIndexCount()
        {
            return 0;
        }

        // Get an index display name
        public string GetIndexDisplayName(int index)
        {
            throw new NotImplementedException();
        }

        // Get the allowable values for an index
        public IEnumerable<object> GetIndexValues(int index, object[] currentValues)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    class NavigationBinding : IBindableValue
    {
        /// <summary>
        /// Each member's numeric value is its binding point id: Enter is 0, End is 10, and
        /// ControlUp through ControlRight are 11 to 14. GetBindingPoints casts these to int and
        /// SetBindableValue casts the long back. Inserting or reordering members therefore shifts
        /// the ids of every member after the change.
        /// </summary>
        public enum ID
        {
            Enter,
            Escape,
            ShiftEscape,
            Up,
            Down,
            Left,
            Right,
            PageUp,
            PageDown,
            Home,
            End,

            ControlUp,
            ControlDown,
            ControlLeft,
            ControlRight,
        }

        /// <summary>
        /// Set once in the constructor and only read through the Class property.
        /// </summary>
        NavigationBindingClass _owner;

        public NavigationBinding(NavigationBindingClass owner)
        {
            _owner = owner;
        }

        public string GetBindingPointPickerTitle(bool target)
        {
            return Translation.T("Action");
        }

        // Class
        public IBindingClass Class
        {
            get { return _owner; }
        }

        // Display name
        public string DisplayName
        {
            get { return Translation.T("Navigation"); }
        }

        // Binding points
        public IEnumerable<BindingPoint> GetBindingPoints(bool sources, bool targets)
        {
            // Points are yielded only when targets are requested; a call with sources true and
            // targets false gets an empty sequence, matching IsSource being false. Each point
            // pairs an ID value with a text key such as "keyEnter" and a translated display name,
            // and every point is a trigger.
            if (targets)
            {
                yield return new BindingPoint((int)ID.Enter, "keyEnter", Translation.T("Enter"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.Escape, "keyEscape", Translation.T("Escape"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.ShiftEscape, "keyShiftEscape", Translation.T("Shift+Escape"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.Up, "keyUp", Translation.T("Up"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.Down, "keyDown", Translation.T("Down"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.Left, "keyLeft", Translation.T("Left"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.Right, "keyRight", Translation.T("Right"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.PageUp, "keyPageUp", Translation.T("Page Up"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.PageDown, "keyPageDown", Translation.T("Page Down"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.Home, "keyHome", Translation.T("Home"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.End, "keyEnd", Translation.T("End"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.ControlUp, "keyControlUp", Translation.T("Ctrl+Up"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.ControlDown, "keyControlDown", Translation.T("Ctrl+Down"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.ControlLeft, "keyControlLeft", Translation.T("Ctrl+Left"), BindingPointKind.Trigger);
                yield return new BindingPoint((int)ID.ControlRight, "keyControlRight", Translation.T("Ctrl+Right"), BindingPointKind.Trigger);
            }
        }

        // Get bindable range
        public VariableRange GetBindableRange(long bindingPoint)
        {
            throw new NotImplementedException("NavigationBinding::GetRange");
        }

        // Get current value
        public float GetBindableValue(long bindingPoint)
        {
            throw new NotImplementedException();
        }

        // Set current value
        public void SetBindableValue(long bindingPoint, float value, uint timeStamp, int param)
        {
            // Only the point id chooses the key; value, timeStamp and param are ignored, so any
            // value sent to a point, zero included, causes one key press. An id outside the enum
            // matches no case and does nothing. The Ctrl points send literal "Ctrl+..." strings,
            // not the "Action+..." form used in the shortcut table, and Enter sends "Return".
            switch ((ID)bindingPoint)
            {
                case ID.Enter:
                    SendKey("Return");
                    break;

                case ID.Escape:
                    SendKey("Escape");
                    break;

                case ID.ShiftEscape:
                    SendKey("Shift+Escape");
                    break;

                case ID.Up:
                    SendKey("Up");
                    break;

                case ID.Down:
                    SendKey("Down");
                    break;

                case ID.Left:
                    SendKey("Left");
                    break;

                case ID.Right:
                    SendKey("Right");
                    break;

                case ID.PageUp:
                    SendKey("PageUp");
                    break;

                case ID.PageDown:
                    SendKey("PageDown");
                    break;

                case ID.Home:
                    SendKey("Home");
                    break;

                case ID.End:
                    SendKey("End");
                    break;

                case ID.ControlUp:
                    SendKey("Ctrl+Up");
                    break;

                case ID.ControlDown:
                    SendKey("Ctrl+Down");
                    break;

                case ID.ControlLeft:
                    SendKey("Ctrl+Left");
                    break;

                case ID.ControlRight:
                    SendKey("Ctrl+Right");
                    break;
            }
        }

        /// <summary>
        /// Single path by which every navigation point reaches Keyboard.SendKey.
        /// </summary>
        void SendKey(string key)
        {
            Keyboard.SendKey(key);
        }
    }
}
