namespace Tobii.QuavaRia.EyeControlOptions.Win32
{
    /// <summary>
    /// Indexes of GetDeviceCaps the settings app reads.
    /// </summary>
    internal enum DeviceCap
    {
        LOGPIXELSX = 88
    }
}
