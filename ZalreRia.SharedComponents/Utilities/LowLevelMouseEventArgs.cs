using System;
using System.Windows;

namespace ZalreRia.SharedComponents.Utilities
{
    public class LowLevelMouseEventArgs : EventArgs
    {
        public LowLevelMouseEventArgs(Point point, bool isInjected)
        {
            Point = point;
            IsInjected = isInjected;
        }

        /// <summary>
        /// The cursor position in screen pixels.
        /// </summary>
        public Point Point { get; private set; }

        /// <summary>
        /// True when the event was sent by a program (SendInput), not by a mouse.
        /// </summary>
        public bool IsInjected { get; private set; }
    }
}
