using System;

namespace Tobii.EyeTracking.Common
{
    /// <summary>
    /// The progress of a firmware upgrade. The steps are known, so the progress is determinate.
    /// </summary>
    public class UpgradeProgressedEventArgs : EventArgs
    {
        public UpgradeProgressedEventArgs(int currentStep, int numberOfSteps, int percent)
        {
            CurrentStep = currentStep;
            NumberOfSteps = numberOfSteps;
            Percent = percent;
            Message = string.Format("Step {0} of {1}: {2} %", currentStep, numberOfSteps, percent);
        }

        public string Message { get; private set; }

        public bool IsIndeterminate { get; private set; }

        public int CurrentStep { get; private set; }

        public int NumberOfSteps { get; private set; }

        public int Percent { get; private set; }
    }
}
