/*
 * Base class for overlay tasks. Subclasses implement PerformTask and call OnOverlayTaskCompleted
 * or OnOverlayTaskAborted to raise the matching event with empty arguments. CancelTask does
 * nothing unless it is overridden.
 */
using System;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public abstract class OverlayTaskBase : IOverlayTask
    {
        #region IOverlayTask implementation

        public event EventHandler<OverlayTaskCompletedEventArgs> OverlayTaskCompleted;
        public event EventHandler<OverlayTaskAbortedEventArgs> OverlayTaskAborted;

        public abstract void PerformTask();

        public virtual void CancelTask()
        {
        }

        #endregion

        #region Protected Methods

        protected virtual void OnOverlayTaskCompleted()
        {
            // Copying the delegate to a local keeps an unsubscription between the null check and
            // the call from causing a null dereference.
            var handler = OverlayTaskCompleted;
            if (handler != null) handler(this, new OverlayTaskCompletedEventArgs());
        }
        
        protected virtual void OnOverlayTaskAborted()
        {
            var handler = OverlayTaskAborted;
            if (handler != null) handler(this, new OverlayTaskAbortedEventArgs());
        }

        #endregion
    }
}
