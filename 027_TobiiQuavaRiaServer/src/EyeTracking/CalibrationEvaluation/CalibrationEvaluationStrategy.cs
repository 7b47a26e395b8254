using System.Collections.Generic;
using System.Linq;
using Tobii.EyeTracking.Utilities;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server.EyeTracking.CalibrationEvaluation
{
    /// <summary>
    /// Base of the calibration evaluation strategies: holds the calibration data of both eyes and
    /// gives the per-point statistics the strategies grade on.
    /// </summary>
    internal abstract class CalibrationEvaluationStrategy : ICalibrationEvaluationStrategy
    {
        protected readonly IDictionary<Point2D, IList<Point2D>> _dataLeftEye;
        protected readonly IDictionary<Point2D, IList<Point2D>> _dataRightEye;
        protected readonly CalibPlane _calibPlane;
        protected readonly IErrorReportingService _errorReportingService;

        protected CalibrationEvaluationStrategy(IDictionary<Point2D, IList<Point2D>> dataLeftEye, IDictionary<Point2D, IList<Point2D>> dataRightEye, CalibPlane calibPlane, IErrorReportingService errorReportingService)
        {
            _dataLeftEye = dataLeftEye;
            _dataRightEye = dataRightEye;
            _calibPlane = calibPlane;
            _errorReportingService = errorReportingService;
        }

        public abstract int Grade();

        /// <summary>
        /// The statistics of each target point of one eye, in display units.
        /// </summary>
        protected static IDictionary<Point2D, CalibResultDataPointDetails> GetCalibResultDataPointDetails(IDictionary<Point2D, IList<Point2D>> singleEyeCalibrationData, CalibPlane calibPlane, int sufficientDataLimit)
        {
            return singleEyeCalibrationData.ToDictionary(
                pair => pair.Key,
                pair => new CalibResultDataPointDetails(pair.Key, pair.Value ?? new List<Point2D>(), calibPlane, sufficientDataLimit));
        }
    }
}
