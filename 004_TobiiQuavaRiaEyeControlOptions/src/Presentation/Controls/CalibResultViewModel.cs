/*
 * Turns a CalibrationResult into geometry for the plot and tracks which calibration points are
 * selected. SetCalibResult stores the result, clears the selection and rebuilds every plotted
 * collection, and each new ViewSize rebuilds them again by scaling normalized coordinates to the
 * view's pixel size. The selection is held as indexes into the scaled point list. It is set
 * through SetSelection or NotifySelectionChanged, and SelectionChanged announces it with a copy of
 * those indexes. Display-setting changes refresh ScreenRotation, and the property setters raise
 * PropertyChanged for binding.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Tobii.QuavaRia.Client;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.EyeControlOptions.Utilities;
using Microsoft.Win32;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Controls
{
    /// <summary>
    /// Carries the selected point indexes and rejects a null array; it keeps the reference it is
    /// given, and OnSelectionChanged passes a fresh copy each time.
    /// </summary>
    public class CalibResultSelectionEventArgs : EventArgs
    {
        internal CalibResultSelectionEventArgs(int[] indexes)
        {
            if (indexes == null)
            {
                throw new ArgumentNullException(nameof(indexes));
            }

            PointIndexes = indexes;
        }

        public int[] PointIndexes { get; }
    }

    public class CalibResultViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Radius in view pixels of the circle drawn at each calibration point; it does not scale
        /// with ViewSize.
        /// </summary>
        private const double CalibrationPointIndicatorRadius = 8;

        /// <summary>
        /// Indexes into both _viewPoints and _data.CalibrationPoints, which share the same count
        /// and order.
        /// </summary>
        private readonly List<int> _selectedPoints = new List<int>();
        private List<Point> _viewPoints = new List<Point>();
        private readonly PlatformInfo _platformInfo;
        private CalibrationResult _data;
        private GeometryCollection _indicators = new GeometryCollection();
        private GeometryCollection _lResult = new GeometryCollection();
        private GeometryCollection _rResult = new GeometryCollection();
        private bool _allowMouseInteraction = true;
        private string _plotTitle = string.Empty;
        private Eye _presentedEyes;
        private bool _hasSelection;
        private int _grade;
        private double _screenRotation;
        /// <summary>
        /// Starts at 1 by 1, so until the control reports a real size the view points equal the
        /// normalized coordinates.
        /// </summary>
        private Size _viewSize = new Size(1, 1);

        public CalibResultViewModel(PlatformInfo platformInfo)
        {
            // Rotation is read once here and read again on each display-settings change raised by
            // the static SystemEvents class.
            SystemEvents.DisplaySettingsChanged += DisplaySettingsChangedHandler;
            _platformInfo = platformInfo;
            ScreenRotation = ScreenUtilities.ScreenRotation;
        }

        public void SetCalibResult(CalibrationResult data)
        {
            // The selection is cleared and announced before _data changes, because old indexes may
            // not exist in the new result.
            _selectedPoints.Clear();
            OnSelectionChanged();
            HasSelection = false;

            _data = data;
            
            // Runs before IsOneEyed and Grade are updated; the geometry depends only on the data,
            // PresentedEyes and ViewSize.
            UpdateViewSizeDependentProperties(); 
            Grade = data.Grade;
            IsOneEyed = data.IsOneEyed;

            if (IsOneEyed)
            {
                SetPlotTitleFor(Eye.UnknownEye);
            }
            else
            {
                SetPlotTitleFor(PresentedEyes);
            }
        }

        /// <summary>
        /// Drops the data and the eye lines; CalibPoints, Indicators, Grade, the title and the
        /// selection keep their last values.
        /// </summary>
        public void Clear()
        {
            _data = null;
            LeftEyeData = null;
            RightEyeData = null;
        }

        /// <summary>
        /// Every index is checked before anything changes, so a bad index throws ArgumentException
        /// and leaves the old selection intact. When AllowMouseInteraction is false, valid input is
        /// ignored. SelectionChanged fires before HasSelection updates.
        /// </summary>
        public void SetSelection(int[] pointIndexes)
        {
            foreach (int idx in pointIndexes)
            {
                if (idx < 0 || idx >= _viewPoints.Count)
                {
                    throw new ArgumentException("Index out of range.", nameof(pointIndexes));
                }
            }

            if (AllowMouseInteraction)
            {
                _selectedPoints.Clear();
                _selectedPoints.AddRange(pointIndexes);

                OnSelectionChanged();

                HasSelection = _selectedPoints.Count() > 0;
            }
        }

        public event EventHandler<CalibResultSelectionEventArgs> SelectionChanged;

        public bool IsOneEyed { get; private set; }

        public bool AllowMouseInteraction
        {
            get => _allowMouseInteraction;
            set => _allowMouseInteraction = value;
        }

        public string PlotTitle
        {
            get => _plotTitle;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(value));
                }

                _plotTitle = value;
                OnPropertyChanged(nameof(PlotTitle));
            }
        }

        public Eye PresentedEyes
        {
            get => _presentedEyes;
            set
            {
                _presentedEyes = value;
            }
        }

        /// <summary>
        /// Does nothing without a running Application; otherwise each Eye value picks a string
        /// resource by key, and FindResource throws if that key is missing.
        /// </summary>
        internal void SetPlotTitleFor(Eye presentedEyes)
        {
            var app = Application.Current;
            if (app == null)
            {
                return;
            }

            switch (presentedEyes)
            {
                case Eye.BothEyes:
                    PlotTitle = (string) app.FindResource("Common_BothEyes");
                    break;

                case Eye.LeftEye:
                    PlotTitle = (string) app.FindResource("Common_LeftEye");
                    break;

                case Eye.RightEye:
                    PlotTitle = (string) app.FindResource("Common_RightEye");
                    break;
                case Eye.UnknownEye:
                    PlotTitle = (string)app.FindResource("Common_OneEyed");
                    break;
                default:
                    PlotTitle = (string) app.FindResource("Common_Unknown");
                    break;
            }
        }

        /// <summary>
        /// Maps each selected index to its scaled point, so the list follows the current ViewSize.
        /// </summary>
        internal List<Point> SelectedViewPoints => _selectedPoints.Select(x => _viewPoints[x]).ToList();

        /// <summary>
        /// Applies the same indexes to the raw normalized calibration points, so _data must be set.
        /// </summary>
        internal List<Point> SelectedNormalizedPoints => _selectedPoints.Select(x => _data.CalibrationPoints[x]).ToList();

        internal Size ViewSize
        {
            get => _viewSize;
            set
            {
                // Equal sizes are ignored, so repeated resize notifications do not rebuild the
                // geometry.
                if (!_viewSize.Equals(value))
                {
                    _viewSize = value;
                    UpdateViewSizeDependentProperties();
                }
            }
        }

        public int Grade
        {
            get => _grade;
            private set
            {
                _grade = value;
                OnPropertyChanged(nameof(Grade));
            }
        }

        public List<Point> CalibPoints
        {
            get => _viewPoints;
            private set
            {
                // The scaled points are built one per calibration point, so a count mismatch means
                // the list did not come from the current data.
                if (value.Count != _data.CalibrationPoints.Count)
                {
                    throw new InvalidOperationException("Invariant violated");
                }

                bool dataChanged = false;
                // An empty list never replaces _viewPoints or raises a change. Example: old points
                // (400,150),(200,300) and new points (400,150),(200,300) match element by element,
                // so no notification is sent.
                if (value.Count > 0)
                {
                    if (_viewPoints == null || value.Count != _viewPoints.Count)
                    {
                        dataChanged = true;
                    }
                    else if (_viewPoints.Where((t, i) => t != value[i]).Any())
                    {
                        dataChanged = true;
                    }
                }

                if (dataChanged)
                {
                    _viewPoints = value;
                    OnPropertyChanged("CalibPoints");
                }
            }
        }

        public GeometryCollection Indicators
        {
            get => _indicators;
            private set
            {
                _indicators = value;
                OnPropertyChanged(nameof(Indicators));
            }
        }

        public GeometryCollection LeftEyeData
        {
            get => _lResult;
            private set
            {
                _lResult = value;
                OnPropertyChanged(nameof(LeftEyeData));
            }
        }

        public GeometryCollection RightEyeData
        {
            get => _rResult;
            private set
            {
                _rResult = value;
                OnPropertyChanged(nameof(RightEyeData));
            }
        }

        public bool HasSelection
        {
            get => _hasSelection;
            set
            {
                _hasSelection = value;
                OnPropertyChanged(nameof(HasSelection));
            }
        }

        public double ScreenRotation
        {
            get => _screenRotation;
            private set
            {
                // A new rotation is kept only when PlatformInfo reports rotation support;
                // otherwise ScreenRotation stays at 0.
                if (_screenRotation != value && _platformInfo != null && _platformInfo.SupportsRotation)
                {
                    _screenRotation = value;
                    OnPropertyChanged(nameof(ScreenRotation));
                }
            }
        }

        public void NotifySelectionChanged(IList selection)
        {
            // Points are matched back to indexes by equality in _viewPoints. A point that is not
            // found gives -1, which SetSelection rejects with ArgumentException, and equal points
            // both map to the first match.
            var indexes = selection.Cast<Point>().Select(x => _viewPoints.IndexOf(x)).ToArray();
            SetSelection(indexes);
        }

        private bool IsNear(Point p1, Point p2)
        {
            // Compares in normalized coordinates: the larger of the X and Y differences must be
            // under 0.001. Example: (0.5004, 0.25) is near (0.5, 0.25), but (0.502, 0.25) is not.
            return Math.Max(Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y)) < 0.001;
        }

        private void UpdateViewSizeDependentProperties()
        {
            if (_data == null)
            {
                return;
            }

            List<Point> cp = new List<Point>();
            // These capacities are only starting sizes; the collections grow when there are more
            // points or samples.
            GeometryCollection ind = new GeometryCollection(9);
            GeometryCollection lff = new GeometryCollection(100);
            GeometryCollection rff = new GeometryCollection(100);

            foreach (var point in _data.CalibrationPoints)
            {
                // Negative, NaN or infinite coordinates throw, but values above 1 pass and are
                // drawn beyond the view.
                if (IsInvalid(point.X) || IsInvalid(point.Y))
                {
                    throw new ArgumentException("Invalid calibration point.");
                }

                // Example: normalized (0.5, 0.25) in an 800 by 600 view becomes (400, 150).
                Point p0 = new Point(point.X * _viewSize.Width, point.Y * _viewSize.Height);
                cp.Add(p0);
                ind.Add(new EllipseGeometry(p0, CalibrationPointIndicatorRadius, CalibrationPointIndicatorRadius));

                if (PresentedEyes == Eye.BothEyes || PresentedEyes == Eye.LeftEye)
                {
                    // Samples belong to this point when their data key lies within IsNear of it.
                    // Each sample becomes a line from the point's scaled position to the sample's
                    // scaled position.
                    foreach (var p1 in _data.DataLeftEye.Where(item => IsNear(item.Key, point))
                                                        .SelectMany(item => item.Value))
                    {
                        lff.Add(new LineGeometry(p0, new Point(p1.X * _viewSize.Width, p1.Y * _viewSize.Height)));
                    }
                }

                if (PresentedEyes == Eye.BothEyes || PresentedEyes == Eye.RightEye)
                {
                    foreach (var p1 in _data.DataRightEye.Where(item => IsNear(item.Key, point))
                                                         .SelectMany(item => item.Value))
                    {
                        rff.Add(new LineGeometry(p0, new Point(p1.X * _viewSize.Width, p1.Y * _viewSize.Height)));
                    }
                }
            }

            // The collections are assigned together after the loop, so an invalid point that
            // throws leaves every previous collection unchanged.
            CalibPoints = cp;
            Indicators = ind;
            LeftEyeData = lff;
            RightEyeData = rff;
        }

        private static bool IsInvalid(double p)
        {
            return double.IsNaN(p) || double.IsInfinity(p) || p < 0;
        }

        private void OnSelectionChanged()
        {
            // Copying the delegate first stops a subscriber that is removed on another thread from
            // nulling it between the check and the call.
            var selChanged = SelectionChanged;
            if (selChanged != null)
            {
                selChanged(this, new CalibResultSelectionEventArgs(_selectedPoints.ToArray()));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, e);
            }
        }

        private void DisplaySettingsChangedHandler(object sender, EventArgs e)
        {
            ScreenRotation = ScreenUtilities.ScreenRotation;
        }

        internal bool HasCalibResult()
        {
            // Checks the left-eye lines; Clear sets that collection to null, which makes this
            // false.
            return _lResult != null && _lResult.Count() > 0;
        }
    }
}
