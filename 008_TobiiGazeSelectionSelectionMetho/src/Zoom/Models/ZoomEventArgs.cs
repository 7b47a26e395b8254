/*
 * Event argument types for the phases of a zoom. Only the ending and ended arguments carry data: a
 * selection point that is set once in the constructor and cannot be changed afterwards.
 */
using System;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using System.Windows;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public class PreparingZoomEventArgs : EventArgs
    {

    }

    public class ZoomStartedEventArgs : EventArgs
    {
    }

    public class ZoomAbortedEventArgs : EventArgs
    {
    }

    public class ZoomAbortingEventArgs : EventArgs
    {
    }

    public class ZoomStartingEventArgs : EventArgs
    {
    }

    public class ZoomEndingEventArgs : EventArgs
    {
        public ZoomEndingEventArgs(DiuPoint selectionPoint)
        {
            SelectionPoint = selectionPoint;
        }

        public DiuPoint SelectionPoint { get; private set; }
    }

    public class ZoomEndedEventArgs : EventArgs
    {
        public ZoomEndedEventArgs(DiuPoint selectionPoint)
        {
            SelectionPoint = selectionPoint;
        }

		public DiuPoint SelectionPoint { get; private set; }
    }
}
