namespace Tobii.GazeSelection.Common.EyeTracking
{
    /// <summary>
    /// Numeric validity codes from the tracker, kept as plain integers 0 to 4.
    /// </summary>
    public enum EyeValidity
    {
        Validity0 = 0,

        Validity1 = 1,

        Validity2 = 2,

        Validity3 = 3,

        Validity4 = 4
    }
}
