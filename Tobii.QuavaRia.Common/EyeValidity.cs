namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// How sure the eye tracker is of an eye's data, from certain (0) to missing (4); values up to
    /// oneEyeTrackedUnknownWhich count as valid.
    /// </summary>
    public enum EyeValidity
    {
        Valid = 0,
        Probable = 1,
        oneEyeTrackedUnknownWhich = 2,
        Improbable = 3,
        EyeMissing = 4
    }
}
