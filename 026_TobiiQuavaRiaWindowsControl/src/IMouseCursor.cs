using System;
using System.Windows;
using System.Windows.Input;

namespace Tobii.QuavaRia.WindowsControl
{
    /// <summary>
    /// The emulated mouse: cursor position, cursor image and button actions, in screen pixels.
    /// </summary>
    public interface IMouseCursor : IDisposable
    {
        /// <summary>
        /// Sets the cursor image by name ("Default" restores the system cursors, "Hidden" hides them).
        /// </summary>
        string Cursor { set; }

        /// <summary>
        /// Gets a value indicating whether a drag may be started (its button stays down until a later activation).
        /// </summary>
        bool IsDraggingAllowed { get; }

        Point GetPosition();

        void SetPosition(Point position);

        void ButtonDown(MouseButton button);

        void ButtonUp(MouseButton button);

        void Click(MouseButton button);

        void DoubleClick(MouseButton button);
    }
}
