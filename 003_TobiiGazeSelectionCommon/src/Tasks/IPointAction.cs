using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Tasks
{
    /// <summary>
    /// Defines the interface of classes which perform any action
    /// (e.g. mouse clicks) at a provided point.
    /// </summary>
    public interface IPointAction
    {
        /// <summary>
        /// Each Perform ends with either PerformingDone or PerformingAborted.
        /// </summary>
        event EventHandler<PerformingDoneEventArgs> PerformingDone;
        event EventHandler<PerformingAbortedEventArgs> PerformingAborted;
        /// <summary>
        /// The target point is in device independent units.
        /// </summary>
        void Perform(DiuPoint targetPoint);
    }
}
