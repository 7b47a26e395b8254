namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    /// <summary>
    /// Where a point lies against a rectangle; Undetermined until enough points agree.
    /// </summary>
    public enum BoundsPosition
    {
        Undetermined,
        Inside,
        Above,
        Below,
        Left,
        Right
    }
}
