namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Extended window styles.
    /// </summary>
    public enum WindowStyles : uint
    {
        WS_EX_TRANSPARENT = 0x00000020,
        WS_EX_NOACTIVATE = 0x08000000
    }
}
