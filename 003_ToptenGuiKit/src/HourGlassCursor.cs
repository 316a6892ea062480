using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// This class manages the current mouse cursor setting while a long running operation is being performed.
    /// </summary>
    /// <remarks>
    /// Place inside a using statement to for calls to <see cref="Dispose"/> to automatical cancel 
    /// the hour glass cursor.
    /// </remarks>
    public class HourGlassCursor : IDisposable
    {
        CursorKind _oldCursor;

        /// <summary>
        /// Construct the HourGlassCursor and set the wait cursor......
        /// </summary>
        public HourGlassCursor()
        {
            // The previous cursor is saved so nested instances restore in reverse order when
            // disposed that way.
            _oldCursor = Application.CursorKind;
            Application.CursorKind = CursorKind.Wait;
        }

        /// <summary>
        /// Clean up this instance and revert to the normal cursor.
        /// </summary>
        public void Dispose()
        {
            // Disposing twice restores the cursor only once; Invalid marks this instance as
            // already restored.
            if (_oldCursor != CursorKind.Invalid)
            {
                Application.CursorKind = _oldCursor;
                _oldCursor = CursorKind.Invalid;
            }
        }
    }
}
