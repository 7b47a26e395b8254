namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// Where the on-screen keyboard is docked; None means it takes no screen edge.
    /// </summary>
    public enum KeyboardDockSide
    {
        None,
        Top,
        Bottom
    }
}
