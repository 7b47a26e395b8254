namespace Tobii.QuavaRia.PlatformServices.Power
{
    /// <summary>
    /// Describes a resume from suspend.
    /// </summary>
    public class ResumeInfo
    {
        public ResumeInfo(bool resumedByUser)
        {
            ResumedByUser = resumedByUser;
        }

        /// <summary>
        /// Gets a value indicating whether the resume came from user input (else it was automatic,
        /// e.g. a wake timer).
        /// </summary>
        public bool ResumedByUser { get; private set; }
    }
}
