/*
 * Event data naming a subarea by its identifying index together with the kind of mouse status
 * change it had; both are set once.
 */
using System;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class OverlayAreaSubareaMouseStatusChangedEventArgs : EventArgs
    {
        public OverlayAreaSubareaMouseStatusChangedEventArgs(int identifyingIndex, OverlayAreaSubareaMouseStatusChange mouseStatusChange)
        {
            IdentifyingIndex = identifyingIndex;
            MouseStatusChange = mouseStatusChange;
        }

        public OverlayAreaSubareaMouseStatusChange MouseStatusChange { get; private set; }

        public int IdentifyingIndex { get; private set; }
    }
}
