/*
 * A scrollable's Scroll call can throw this exception, and ScrollManager catches it around each
 * scroll step to end the scroll.
 */
using System;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    internal class ScrollException : Exception
    {
        public ScrollException() { }

        public ScrollException(string message) : base(message) { }

        public ScrollException(string message, Exception innerException) : base(message, innerException) { }
    }
}
