using System.ComponentModel;
using System.Linq;

using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking.Presentation.Wpf.Controls
{
    /// <summary>
    /// View model class for the DranemexCalibDataControl.
    /// </summary>
    public class DranemexCalibDataViewModel : INotifyPropertyChanged
    {
        IDranemexCalibData _data;

        int _grade;
        double _aspectRatio = 1;
        double _screenRotation;

        /// <summary>
        /// Starts as an empty array, not null, so the order comparison in the setter and the
        /// lookups in the control work before any selection is made.
        /// </summary>
        Point2D[] _recalibrationPoints = new Point2D[0];

        /// <summary>
        /// Gets/sets the calibration data to be used.
        /// </summary>
        public IDranemexCalibData Data
        {
            get { return _data; }
            set
            {
                // The Data change is raised before the selection is cleared, so listeners handling
                // Data still see the old selection.
                _data = value;
                OnPropertyChanged("Data");

                PointsForRecalibration = new Point2D[0];

                // Without an evaluator the grade is left at its previous value; null data gives a
                // grade of 0.
                if (Evaluator != null)
                {
                    Grade = _data == null ? 0 : Evaluator.Convert(_data);
                }
            }
        }

        /// <summary>
        /// Gets the grade of the calibration data.
        /// </summary>
        public int Grade
        {
            get { return _grade; }
            set
            {
                if (_grade != value)
                {
                    _grade = value;
                    OnPropertyChanged("Grade");
                }
            }
        }

        /// <summary>
        /// Gets/sets the calibration evaluator used to get the grade from the calibration data.
        /// </summary>
        public IDranemexDataConverter<IDranemexCalibData, int> Evaluator { get; set; }

        /// <summary>
        /// Gets/sets the aspect ratio of the target points.
        /// </summary>
        public double AspectRatio
        {
            get { return _aspectRatio; }
            set 
            {
                // Exact double comparison; only a different value raises the event.
                if (_aspectRatio != value)
                {
                    _aspectRatio = value;
                    OnPropertyChanged("AspectRatio");
                }
            }
        }

        /// <summary>
        /// Gets/sets the points for recalibration.
        /// </summary>
        public Point2D[] PointsForRecalibration
        {
            get { return _recalibrationPoints; }
            set
            {
                // Compares both arrays after sorting, so the same points in another order raise
                // nothing; duplicates count, so two copies of a point differ from one. A null
                // value throws here.
                if (!_recalibrationPoints.OrderBy(x => x).SequenceEqual(value.OrderBy(x => x)))
                {
                    _recalibrationPoints = value;
                    OnPropertyChanged("PointsForRecalibration");
                }
            }
        }

        /// <summary>
        /// Gets/sets the rotation of the screen that was used during calibration (default is 0).
        /// </summary>
        public double ScreenRotation
        {
            get { return _screenRotation; }
            set
            {
                if (_screenRotation != value)
                {
                    _screenRotation = value;
                    OnPropertyChanged("ScreenRotation");
                }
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
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var evt = PropertyChanged;

            if (evt != null)
            {
                evt(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
