using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Progress of a firmware upgrade.
    /// </summary>
    public class FirmwareUpgradeProgressEventArgs : EventArgs
    {
        public FirmwareUpgradeProgressEventArgs(bool isIndeterminate, string message, int currentStep, int numberOfSteps, int percent)
        {
            IsIndeterminate = isIndeterminate;
            Message = message;
            CurrentStep = currentStep;
            NumberOfSteps = numberOfSteps;
            Percent = percent;
        }

        public bool IsIndeterminate { get; private set; }
        public string Message { get; private set; }
        public int CurrentStep { get; private set; }
        public int NumberOfSteps { get; private set; }
        public int Percent { get; private set; }
    }
}
