using System;
using System.ComponentModel;

using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

using Point = System.Windows.Point;

namespace Tobii.EyeTracking.Presentation.Wpf.Controls
{
    /// <summary>
    /// A wrapper for a target point (Point2D) to be used on the canvas.
    /// </summary>
    public sealed class DranemexCalibDataControlTargetPoint : INotifyPropertyChanged
    {
        bool _isSelected;
        int _flags;

        System.Windows.Media.GeometryCollection _dataLeftEye;
        System.Windows.Media.GeometryCollection _dataRightEye;

        /// <summary>
        /// Builds one line per gaze sample, from the target to the sample; with null data both
        /// collections stay empty.
        /// </summary>
        internal DranemexCalibDataControlTargetPoint(Point2D targetPoint, IDranemexCalibData data)
        {
            // Must be set before the loops, because TargetPoint is computed from it.
            TargetPoint2D = targetPoint;

            var leftEyeData = new System.Windows.Media.GeometryCollection();
            var rightEyeData = new System.Windows.Media.GeometryCollection();

            if (data != null)
            {
                foreach (var p in data.DataLeftEye[targetPoint])
                {
                    leftEyeData.Add(new System.Windows.Media.LineGeometry(TargetPoint, new Point(p.X, p.Y)));
                }

                foreach (var p in data.DataRightEye[targetPoint])
                {
                    rightEyeData.Add(new System.Windows.Media.LineGeometry(TargetPoint, new Point(p.X, p.Y)));
                }
            }

            // Set through the setters, which raise change events; nothing can be subscribed yet
            // while the constructor runs.
            DataLeftEye = leftEyeData;
            DataRightEye = rightEyeData;
        }

        /// <summary>
        /// Gets the target point (measurement point).
        /// </summary>
        public Point2D TargetPoint2D { get; private set; }

        /// <summary>
        /// Gets the target point (measurement point).
        /// </summary>
        public Point TargetPoint
        {
            // A new Point is built from TargetPoint2D on every read.
            get { return new Point(TargetPoint2D.X, TargetPoint2D.Y); }
        }

        /// <summary>
        /// Gets/sets whether or not the target point is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Raises the change event even when the value is unchanged.
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets/sets flags associated with the target point.
        /// </summary>
        public int Flags
        {
            get { return _flags; }
            set
            {
                _flags = value;
                OnPropertyChanged("Flags");
            }
        }

        /// <summary>
        /// Gets the left eye gaze data.
        /// </summary>
        public System.Windows.Media.GeometryCollection DataLeftEye
        {
            // The control empties this collection in place to hide an eye; the instance returned
            // does not change.
            get { return _dataLeftEye; }
            private set
            {
                _dataLeftEye = value;
                OnPropertyChanged("DataLeftEye");
            }
        }

        /// <summary>
        /// Gets the right eye gaze data.
        /// </summary>
        public System.Windows.Media.GeometryCollection DataRightEye
        {
            get { return _dataRightEye; }
            private set
            {
                _dataRightEye = value;
                OnPropertyChanged("DataRightEye");
            }
        }

        #region INotifyPropertyChanged implementation
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This helper function raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Should be the name of the changed property.</param>
        void OnPropertyChanged(string propertyName)
        {
            var evt = PropertyChanged;

            if (evt != null)
            {
                evt(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Event arguments to be used with the DranemexCalibDataControl.
    /// </summary>
    public sealed class DranemexCalibDataControlTargetPointEventArgs : EventArgs
    {
        internal DranemexCalibDataControlTargetPointEventArgs(DranemexCalibDataControlTargetPoint targetPoint)
        {
            TargetPoint = targetPoint;
        }

        /// <summary>
        /// Gets the target point (measurement point).
        /// </summary>
        public DranemexCalibDataControlTargetPoint TargetPoint { get; private set; }
    }
}
