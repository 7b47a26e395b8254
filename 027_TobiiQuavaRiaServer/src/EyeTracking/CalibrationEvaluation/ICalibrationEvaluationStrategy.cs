namespace Tobii.QuavaRia.Server.EyeTracking.CalibrationEvaluation
{
    /// <summary>
    /// Implementations carry their data and limits from construction, so Grade takes no arguments.
    /// </summary>
    internal interface ICalibrationEvaluationStrategy
    {
        /// <summary>
        /// Grade the calibration result.
        /// </summary>
        /// <returns>The grade for calibration result. Return 0 if the data can not be evaluated.</returns>
        int Grade();
    }
}
