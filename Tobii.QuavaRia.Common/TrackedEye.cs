namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Which eye(s) a user profile tracks.
    /// </summary>
    public enum TrackedEye
    {
        Both,
        Left,
        Right
    }
}
