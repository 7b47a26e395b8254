namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    using Tobii.QuavaRia.Client;

    public partial class CalibSettingsViewModel
    {
        /// <summary>
        /// Offers the two-point pattern only while an eye tracker is connected to calibrate it;
        /// five and nine points are always offered.
        /// </summary>
        private void SetCalibrationPointOptions()
        {
            NumberOfCalibPointsOptions = EyeTracker.IsConnected
                ? new[] { CalibrationPattern.Two, CalibrationPattern.Five, CalibrationPattern.Nine }
                : new[] { CalibrationPattern.Five, CalibrationPattern.Nine };
        }
    }
}
