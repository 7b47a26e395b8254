namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Indexes of GetWindowLong and SetWindowLong.
    /// </summary>
    public enum WindowLongFlags
    {
        GWL_EXSTYLE = -20
    }
}
