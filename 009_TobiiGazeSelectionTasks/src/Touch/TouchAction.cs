namespace Tobii.GazeSelection.Tasks.Touch
{
    /// <summary>
    /// One step a touch player plays: a touch down, a move or a lift.
    /// </summary>
    public abstract class TouchAction
    {
    }
}
