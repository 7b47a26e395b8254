namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Window message identifiers.
    /// </summary>
    public enum WindowsMessage
    {
        WM_CLOSE = 0x0010,
        WM_POWERBROADCAST = 0x0218,
        WM_DEVICECHANGE = 0x0219
    }
}
