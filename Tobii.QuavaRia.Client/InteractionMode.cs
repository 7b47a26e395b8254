namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// How the server treats gaze input for this client: running, paused by the user, or blocked by a client. Running, Enabled and Automatic name one state, Paused and Manual another.
    /// </summary>
    public enum InteractionMode
    {
        Enabled = 0,
        Running = Enabled,
        Automatic = Enabled,
        Paused = 1,
        Manual = Paused,
        Blocked = 2
    }
}
