/*
 * Event data pairing the task id active before with the newly activated one; both are set once in
 * the constructor and either may be null.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class AdditionalTaskActivatedEventArgs : EventArgs
    {
        public AdditionalTaskActivatedEventArgs(string previousTaskId, string newTaskId)
        {
            PreviousTaskId = previousTaskId;
            NewTaskId = newTaskId;
        }

        public string NewTaskId { get; private set; }
        public string PreviousTaskId { get; private set; }
    }
}
