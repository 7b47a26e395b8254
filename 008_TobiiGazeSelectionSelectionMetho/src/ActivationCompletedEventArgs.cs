/*
 * Event data for a completed activation; its point goes unchanged to SelectionDoneEventArgs as
 * SelectionPoint.
 */
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods
{
    public class ActivationCompletedEventArgs : SelectionDoneEventArgs
    {
        public ActivationCompletedEventArgs(DiuPoint point)
            : base(point)
        {
        }
    }
}
