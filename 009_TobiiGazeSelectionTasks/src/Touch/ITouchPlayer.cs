namespace Tobii.GazeSelection.Tasks.Touch
{
    /// <summary>
    /// Plays queued touch actions one after the other on its own thread.
    /// </summary>
    public interface ITouchPlayer
    {
        bool Started { get; }

        void EnqueueAction(TouchAction action);

        void StartPlayer();

        /// <summary>
        /// Plays what is queued, then stops.
        /// </summary>
        void FinishPendingActionsAndStop();
    }
}
