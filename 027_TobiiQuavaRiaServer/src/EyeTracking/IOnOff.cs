namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Enables triggering and releasing of mouse clicks.
    /// </summary>
    /// <remarks>
    /// Multiple triggers must be matched by an equal number of releases.
    /// To allow for different triggers, alert the triggerer so it can avoid issuing too many releases.
    /// </remarks>
    internal interface IOnOff
    {
        /// <summary>
        /// Every On call must be balanced by one Off call.
        /// </summary>
        void On();
        /// <summary>
        /// Extra Off calls break the count match required by the remarks above.
        /// </summary>
        void Off();
    }
}
