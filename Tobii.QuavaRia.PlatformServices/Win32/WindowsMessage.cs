namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Window message identifiers.
    /// </summary>
    public enum WindowsMessage
    {
        WM_CLOSE = 0x0010
    }
}
