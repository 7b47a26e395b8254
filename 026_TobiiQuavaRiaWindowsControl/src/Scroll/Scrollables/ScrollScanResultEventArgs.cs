/*
 * Carries the text from a scroll scan. Empty builds a new instance with an empty string on each
 * access.
 */
namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    using System;

    public sealed class ScrollScanResultEventArgs : EventArgs
    {
        public static ScrollScanResultEventArgs Empty
        {
            get { return new ScrollScanResultEventArgs(string.Empty); }
        }

        public string Text { get; private set; }

        public ScrollScanResultEventArgs(string text)
        {
            Text = text;
        }
    }
}
