namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// Whether a low-level keyboard event is a key press or a key release.
    /// </summary>
    public enum KeyMessage
    {
        KeyDown,
        KeyUp
    }
}
