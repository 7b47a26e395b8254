/*
 * Event payload for firmware upgrade progress: either a message with no measurable progress, or
 * step and percent values. Every constructor ends up in the four-argument one, which sets all
 * fields and clears IsIndeterminate.
 */
using System;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class FirmwareUpgradeProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Goes through the message constructor, so the result is indeterminate with an empty
        /// message.
        /// </summary>
        public FirmwareUpgradeProgressEventArgs() : this(String.Empty)
        {   
        }

        /// <summary>
        /// The chained constructor runs first and sets IsIndeterminate to false, so it is set back
        /// to true here; steps and percent stay 0.
        /// </summary>
        public FirmwareUpgradeProgressEventArgs(string message) : this(message, 0 , 0 ,0)
        {
            IsIndeterminate = true;

        }

        public FirmwareUpgradeProgressEventArgs(Int32 currentStep, Int32 numberOfSteps, Int32 percent) : this(String.Empty, currentStep, numberOfSteps, percent)
        {   
        }

        public FirmwareUpgradeProgressEventArgs(string message, Int32 currentStep, Int32 numberOfSteps, Int32 percent)
        {
            CurrentStep = currentStep;
            NumberOfSteps = numberOfSteps;
            Percent = percent;
            Message = message;
            IsIndeterminate = false;
        }

        public Boolean IsIndeterminate { get; private set; }

        public String Message { get; private set; }

        public Int32 CurrentStep { get; private set; }

        public Int32 NumberOfSteps { get; private set; }

        public Int32 Percent { get; private set; }
    }
}
