/*
 * Holds the results of one calibration for the IDranemexCalibData interface. The constructor
 * stores four references and each property returns one of them.
 */
namespace Tobii.EyeTracking.Extension.Dranemex3
{
    using System.Collections.Generic;
    using Tobii.EyeTracking.Common;
    using Tobii.EyeTracking.Utilities;

    internal sealed class Dranemex3CalibData : IDranemexCalibData
    {
        private readonly IList<Point2D> _targetPoints;

        /// <summary>
        /// Maps a Point2D key to a list of Point2D values; nothing here checks that its keys match
        /// TargetPoints.
        /// </summary>
        private readonly IDictionary<Point2D, IList<Point2D>> _dataLeftEye;

        private readonly IDictionary<Point2D, IList<Point2D>> _dataRightEye;

        private readonly byte[] _rawData;

        internal Dranemex3CalibData(
            IList<Point2D> targetPoints,
            IDictionary<Point2D, IList<Point2D>> dataLeftEye,
            IDictionary<Point2D, IList<Point2D>> dataRightEye,
            byte[] rawData)
        {
            // References are stored without copying, so later changes a caller makes to the lists,
            // dictionaries or byte array show through the properties.
            _targetPoints = targetPoints;
            _dataLeftEye = dataLeftEye;
            _dataRightEye = dataRightEye;
            _rawData = rawData;
        }

        #region IDranemexCalibData Implementation

        public IList<Point2D> TargetPoints
        {
            get { return _targetPoints; }
        }

        public IDictionary<Point2D, IList<Point2D>> DataLeftEye
        {
            get { return _dataLeftEye; }
        }

        public IDictionary<Point2D, IList<Point2D>> DataRightEye
        {
            get { return _dataRightEye; }
        }

        public byte[] RawData
        {
            get { return _rawData; }
        }

        #endregion IDranemexCalibData Implementation
    }
}
