using System;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using Tobii.EyeTracking;
using Tobii.EyeTracking.Common;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.PlatformServices;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Determines whether gaze data position values need to be inverted, and if so do it.
    /// </summary>
    public class ScreenRotationGazeDataFilter : IDisposable
    {
        private readonly IErrorReportingService _errorReportingService;
        private bool _rotated;
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        public ScreenRotationGazeDataFilter(IErrorReportingService errorReportingService)
        {
            _errorReportingService = errorReportingService;
            SystemEvents.DisplaySettingsChanged += DisplaySettingsChangedHandler;
            UpdateRotated();
        }

        /// <summary>
        /// Translates the gaze data based on the rotation of the screen.
        /// Translation just means that the coordinates are inverted if it's rotated upside down (180 degrees or PI rad).
        /// That is equivalent to a cyclic permutation of the data points: P0<->P2, P1<->P3. 
        /// </summary>
        /// <returns>A newly created instance of GazeDataItem, either inverted or exactly the same as the data param.</returns>
        public GazeDataItem TranslateDataBasedOnScreenRotation(IDranemexGazeData data, Eye activeEye, IErrorReportingService errorReportingService, bool useWeightedLeftRightAverage)
        {
            _lock.EnterReadLock();
            var rotated = _rotated;
            _lock.ExitReadLock();

            if (rotated)
            {
                return InvertGazeData(data, activeEye, errorReportingService, useWeightedLeftRightAverage);
            }

            return new GazeDataItem(data, activeEye, errorReportingService, useWeightedLeftRightAverage);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                SystemEvents.DisplaySettingsChanged -= DisplaySettingsChangedHandler;
            }
        }

        /// <summary>
        /// Create a new GazeDataItem that differs from the original data only in relevant positions that need inversion.
        /// </summary>
        private static GazeDataItem InvertGazeData(IDranemexGazeData data, Eye activeEye, IErrorReportingService errorReportingService, bool useWeightedLeftRightAverage)
        {
            var gazeData = new GazeDataItem((ulong)data.TimestampMicroSec,
                                            InvertPoint(new Point(data.RightEyeRelativeGazePoint.X,
                                                                  data.RightEyeRelativeGazePoint.Y)),
                                            InvertPoint(new Point(data.LeftEyeRelativeGazePoint.X,
                                                                  data.LeftEyeRelativeGazePoint.Y)),

                                            InvertPoint(new Point(data.RightEyeRelativePos.X, data.RightEyeRelativePos.Y)),
                                            InvertPoint(new Point(data.LeftEyeRelativePos.X, data.LeftEyeRelativePos.Y)),
                                            
                                            data.RightEyePupilDiameter,
                                            data.LeftEyePupilDiameter,
                                            data.RightEyePos.Z,
                                            data.LeftEyePos.Z,
                                            (EyeValidity)data.ValidityRightEye,
                                            (EyeValidity)data.ValidityLeftEye,
                                            InvertTrackedEye(activeEye),
                                            errorReportingService,
                                            useWeightedLeftRightAverage
                                            );
            return gazeData;
        }

        private static Eye InvertTrackedEye(Eye trackedEye)
        {
            switch (trackedEye)
            {
                case Eye.Left:
                    return Eye.Right;
                case Eye.Right:
                    return Eye.Left;
                default:
                    return trackedEye;
            }
        }

        private static Point InvertPoint(Point point)
        {
            return new Point(1.0 * (1 - point.X), 1.0 * (1 - point.Y));
        }

        /// <summary>
        /// This takes account of a window rotation (i.e. VM rotation)
        /// </summary>
        private void UpdateRotated()
        {
            _lock.EnterWriteLock();
            try
            {
                var wasRotated = _rotated;
                var rotation = ScreenUtilities.ScreenRotation;
                _rotated =  rotation == 180;
                if (_rotated != wasRotated)
                {
                    var whatToDo = _rotated ? "inverting gaze data" : "not inverting gaze data";
                    _errorReportingService.LogInfoFormat("Screen was rotated {0} degrees, {1}.", rotation, whatToDo);
                }
            }
            catch (PlatformServicesException)
            {
                _errorReportingService.LogError("Failed to get screen rotation, gaze data might not be properly inverted.");
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        private void DisplaySettingsChangedHandler(object sender, EventArgs e)
        {
            UpdateRotated();
        }
    }
}
