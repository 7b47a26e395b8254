/*
 * Lists the trigger kinds that ITriggerLocator resolves, covering zoom, direct selection,
 * switches, physical input, feedback, gaze areas, timers and shutdown.
 */
namespace Tobii.GazeSelection.Common.Triggers
{
    public enum TriggerType
    {
        /// <summary>
        /// None is the zero value, so an unset TriggerType means None.
        /// </summary>
        None,
        StandardZoomStartTrigger,
        StandardZoomStopTrigger,
        HighPrecisionZoomStartTrigger,
        HighPrecisionZoomStopTrigger,
        SecondZoomStartTrigger,
        DirectSelectionTrigger,
        SecondDirectSelectionTrigger,
        CoordinateStarvationTrigger,
        SwitchTrigger,
        ChooseZoomTrigger,
        CompleteDirectSelectionOrZoomTrigger,
        PhysicalMouseClickTrigger,
        PhysicalKeyboardActivityTrigger,
        ActivationFeedbackTrigger,
        CursorFeedbackTrigger,
        DesktopGazeAreaTrigger,
        DesktopGazeAreaWithFixedOffsetTrigger,
        DesktopGazeAreaWithTaskbarWidthOffsetTrigger,
        ApplicationShutdownTrigger,
        BeginTrigger,
        /// <summary>
        /// Values follow declaration order, so inserting a member shifts the numbers of every
        /// member after it, whereas appending does not.
        /// </summary>
        BeginTimer,
        EndTrigger,
        EndTimer,
        TimerEndDwellTrigger,
        CloseDownTrigger,
        CloseDownDwellTrigger,
        SwitchTimeoutTimerTrigger,
        BasicSwitchReleaseTrigger,
        ContinousActivationFeedbackTrigger,
        GazeOutsideDesktopTrigger
    }
}
