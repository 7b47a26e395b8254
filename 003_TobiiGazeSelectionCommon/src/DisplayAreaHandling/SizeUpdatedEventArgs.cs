/*
 * Event data for SizeUpdated carrying the new physical display size in millimetres.
 */
using System;
using System.Windows;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public class SizeUpdatedEventArgs : EventArgs
    {
        public SizeUpdatedEventArgs(Size newSize)
        {
            MillimeterSize = newSize;
        }

        public Size MillimeterSize { get; private set; }
    }
}
