namespace ZalreRia.SharedComponents.Win32.Messages
{
    /// <summary>
    /// Window message ids.
    /// </summary>
    public enum WindowsMessages
    {
        WM_CLOSE = 0x0010
    }
}
