/*
 * Event arguments that carry the DiuPoint given at construction; the location can still be set
 * afterwards.
 */
using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Tasks
{
    public class PerformingDoneEventArgs : EventArgs
    {
        public PerformingDoneEventArgs(DiuPoint performingLocation)
        {
            PerformingLocation = performingLocation;
        }

        public DiuPoint PerformingLocation { get; set; }
    }
}
