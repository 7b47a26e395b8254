using System;
using System.Windows;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    public class DisplaySizeChangedEventArgs : EventArgs
    {
        public DisplaySizeChangedEventArgs(Size displaySize)
        {
            DisplaySize = displaySize;
        }

        public Size DisplaySize { get; private set; }
    }
}
