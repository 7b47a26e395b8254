namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Placement of the server's system control window.
    /// </summary>
    public class SystemMenuSettings
    {
        /// <summary>
        /// The dock side as its number (null: not docked), read through SystemControlWindowDockSide.
        /// </summary>
        internal int? DockSide { get; set; }
        public int SystemControlWindowPopupDelayMs { get; set; }
    }
}
