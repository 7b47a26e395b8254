/*
 * Base event data for a finished selection, holding the selected point as a SelectionPoint that
 * only the constructor sets.
 */
using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods
{
    public class SelectionDoneEventArgs : EventArgs
    {
        public SelectionDoneEventArgs(DiuPoint point)
        {
            SelectionPoint = point;
        }

        public DiuPoint SelectionPoint { get; private set; }
    }
}
