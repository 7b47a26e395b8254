namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// What happened to a user profile.
    /// </summary>
    public enum UserProfileChangeType
    {
        Added,
        Removed,
        Modified
    }
}
