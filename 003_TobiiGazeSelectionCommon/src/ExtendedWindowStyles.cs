namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// Extended window style bits (GWL_EXSTYLE) used with WindowExtensions.GetAttributes and SetAttributes.
    /// </summary>
    public enum ExtendedWindowStyles
    {
        WS_EX_TOPMOST = 0x00000008,
        WS_EX_TOOLWINDOW = 0x00000080,
        WS_EX_NOACTIVATE = 0x08000000
    }
}
