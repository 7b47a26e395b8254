/*
 * Lists the four choices of app to grab: Fill, LeftSnapped, RightSnapped or None.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public enum AppToGrab
    {
        Fill,
        LeftSnapped,
        RightSnapped,
        None
    }
}
