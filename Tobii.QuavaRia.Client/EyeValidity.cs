namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// How sure the eye tracker is of an eye in a raw gaze sample, from valid (0) to not found
    /// (4).
    /// </summary>
    public enum EyeValidity
    {
        ValidityValid = 0,
        ValidityUnknownn = 1,
        ValidityInvalidConverdSecondEye = 2,
        ValidityInvalidUnknownToTrackingSystemDoNotUse = 3,
        ValidityInvalidNotFound = 4
    }
}
