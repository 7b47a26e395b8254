/*
 * Holds one calibration result: a list of target points and, for each eye, a dictionary from a
 * target point to its recorded list of points. All values are set once in the constructor and are
 * read-only from outside.
 */
using System.Collections.Generic;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking.Extension.Gaze
{
    public class GazeCalibData : IDranemexCalibData
    {
        public GazeCalibData(IList<Point2D> targetPoints, IDictionary<Point2D, IList<Point2D>> dataLeftEye, IDictionary<Point2D, IList<Point2D>> dataRightEye)
        {
            // The lists and dictionaries are stored by reference, so later changes the caller
            // makes to them show through these properties.
            TargetPoints = targetPoints;
            DataLeftEye = dataLeftEye;
            DataRightEye = dataRightEye;
            // RawData starts as an empty array rather than null, so readers can take its Length
            // without a null check.
            RawData = new byte[0];
        }

        public IList<Point2D> TargetPoints
        {
            get; private set;
        }

        public IDictionary<Point2D, IList<Point2D>> DataLeftEye
        {
            get; private set;
        }

        public IDictionary<Point2D, IList<Point2D>> DataRightEye
        {
            get; private set;
        }

        public byte[] RawData
        {
            get; private set;
        }
    }
}
