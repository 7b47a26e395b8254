namespace Tobii.GazeSelection.Common.Win8
{
    /// <summary>
    /// Enumeration representing the primary monitor mode.
    /// </summary>
    public enum PrimaryMonitorMode
    {
        /// <summary>
        /// The user has chosen the desktop tile in the Windows Launcher program (metro application)
        /// or in Notifier, IntelliSwitch or another part of GS software.
        /// </summary>  
        Desktop = 0,

        /// <summary>
        /// The user is in the metro environment mode.
        /// Preferably in metro desktopview, however this mode can also be seen temporarily if a new metro app is being loaded.
        /// </summary>
        Launcher = 1,

        /// <summary>
        /// The user has chosen a metro application by clicking its tile on the metro desktop.
        /// </summary>
        MetroApp = 2
    }
}
