namespace Tobii.QuavaRia.WindowsControl.Magnifier
{
    /// <summary>
    /// The states of the magnifier lens.
    /// </summary>
    public enum MagnifierState
    {
        /// <summary>
        /// The lens is hidden.
        /// </summary>
        Disabled,

        /// <summary>
        /// The lens follows the cursor without zoom.
        /// </summary>
        Standard,

        /// <summary>
        /// The lens shows the zoomed screen part.
        /// </summary>
        Magnified,

        /// <summary>
        /// A point in the zoomed part was clicked.
        /// </summary>
        Clicked
    }
}
