/*
 * Right is the zero value, so a default TaskbarDockSide means Right.
 */
namespace Tobii.GazeSelection.Common
{
    public enum TaskbarDockSide
    {
        Right,
        Left
    }
}
