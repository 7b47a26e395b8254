namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Progress data for an upgrade process.
    /// </summary>
    public class UpgradeProgress : ProgressEventArgs
    {
        /// <summary>
        /// Creates a UpgradeProgress.
        /// </summary>
        /// <param name="currentStep">Number of the step currently executing.</param>
        /// <param name="numberOfSteps">Total number of steps in the upgrade.</param>
        /// <param name="percent">Percent the current step is complete.</param>
        public UpgradeProgress(int currentStep, int numberOfSteps, int percent)
            : base(currentStep, numberOfSteps, percent)
        {
        }
    }
}
