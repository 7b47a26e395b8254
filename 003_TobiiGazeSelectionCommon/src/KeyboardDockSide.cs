namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// Where the on-screen keyboard is docked; NotVisible means it takes no screen edge.
    /// </summary>
    public enum KeyboardDockSide
    {
        NotVisible,
        Top,
        Bottom
    }
}
