namespace Tobii.GazeSelection.Common.EyeTracking
{
    /// <summary>
    /// Numeric validity codes from the tracker, kept as plain integers 0 to 4; the client library
    /// names the same codes, and those names stand for them too.
    /// </summary>
    public enum EyeValidity
    {
        Validity0 = 0,

        Validity1 = 1,

        Validity2 = 2,

        Validity3 = 3,

        Validity4 = 4,

        ValidityValid = Validity0,

        ValidityUnknownn = Validity1,

        ValidityInvalidConverdSecondEye = Validity2,

        ValidityInvalidUnknownToTrackingSystemDoNotUse = Validity3,

        ValidityInvalidNotFound = Validity4
    }
}
