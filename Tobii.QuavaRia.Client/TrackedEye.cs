namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The eye(s) tracked for the user: 0 = left, 1 = right, 2 = both.
    /// </summary>
    public enum TrackedEye
    {
        Left,
        Right,
        Both
    }
}
