using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// The calibration operations of an eye tracker client
    /// </summary>
    public interface IDranemexCalibClientOperations
    {
        void EnterCalibrationContext(bool isRecalibration);

        void ExitCalibrationContext();

        void LoadCalibrationFromFile(string filePath);

        void SaveCalibrationToFile(string filePath);

        void ProcessCalibrationPoint(Point2D calibPoint);

        void ComputeCalibration();

        IDranemexCalibData GetCalibrationData();

        void RemoveCalibrationPoints(Point2D[] calibPoints);
    }
}
