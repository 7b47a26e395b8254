using System;
using System.Windows;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Carries the mouse position (screen pixels) that drives interaction.
    /// </summary>
    public class MouseDataEventArgs : EventArgs
    {
        public MouseDataEventArgs(Point position)
        {
            Position = position;
        }

        public Point Position { get; private set; }
    }
}
