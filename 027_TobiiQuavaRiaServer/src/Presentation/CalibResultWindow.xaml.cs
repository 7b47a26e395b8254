/*
 * Shows a calibration result in two plots, one per eye, each bound to its own
 * DranemexCalibDataViewModel that is given the same data and grade. A change to
 * PointsForRecalibration on either view model is mirrored to the other by
 * CalibrationPropertyChanged, which uses _isSynchronizingProperty to stop the mirrored assignment
 * from echoing back. The window listens for display setting changes to keep both view models'
 * screen rotation current, and stops listening when it closes. The grade picks which of three
 * description panels is highlighted, the detected eye picks the plot titles, and the two buttons
 * end the dialog, with true meaning recalibrate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Presentation.Wpf.Controls;
using Tobii.QuavaRia.Client.Interaction.Wpf;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.PlatformServices;
using Tobii.QuavaRia.PlatformServices.Win32;
using MediaColor = System.Windows.Media.Color;

namespace Tobii.QuavaRia.Server.Presentation
{
    public partial class CalibResultWindow
    {
        /// <summary>
        /// Defaults to true, but the constructor always overwrites it; the window is its own
        /// DataContext, so XAML can bind to these registered properties.
        /// </summary>
        public static readonly DependencyProperty IsInteractiveProperty =
            DependencyProperty.Register("IsInteractive", typeof(bool), typeof(CalibResultWindow), new UIPropertyMetadata(true));

        public static readonly DependencyProperty LeftPlotTitleProperty =
            DependencyProperty.Register("LeftPlotTitle", typeof(string), typeof(CalibResultWindow));

        public static readonly DependencyProperty RightPlotTitleProperty =
            DependencyProperty.Register("RightPlotTitle", typeof(string), typeof(CalibResultWindow));

        private readonly IErrorReportingService _errorReportingService;
        /// <summary>
        /// True while one view model's change is being copied to the other; while set,
        /// CalibrationPropertyChanged returns at once, which breaks the copy-back loop.
        /// </summary>
        private bool _isSynchronizingProperty;

        /// <summary>
        /// The left view model is the one read by CalibrationResult and PointsForRecalibration; the
        /// right one is kept equal to it by synchronization.
        /// </summary>
        private readonly DranemexCalibDataViewModel _leftEyeCalibration = new DranemexCalibDataViewModel();
        private readonly DranemexCalibDataViewModel _rightEyeCalibration = new DranemexCalibDataViewModel();

        public CalibResultWindow(bool isInteractive, IErrorReportingService errorReportingService)
        {
            InitializeComponent();
            DataContext = this;

            // Set error handling service
            _errorReportingService = errorReportingService;

            // Both plots share the primary screen's ratio, for example 1920 / 1080 ≈ 1.78.
            _leftEyeCalibration.AspectRatio = _rightEyeCalibration.AspectRatio = SystemParameters.PrimaryScreenWidth / SystemParameters.PrimaryScreenHeight;

            _leftEyeCalibration.PropertyChanged += CalibrationPropertyChanged;
            _rightEyeCalibration.PropertyChanged += CalibrationPropertyChanged;

            _leftPlot.ViewModel = _leftEyeCalibration;
            _rightPlot.ViewModel = _rightEyeCalibration;

            // A static event, so the window stays subscribed until OnClosing removes the handler;
            // the direct call below sets the rotation once before any change arrives.
            SystemEvents.DisplaySettingsChanged += DisplaySettingsChangedHandler;
            UpdateScreenRotation();

            IsInteractive = isInteractive;

            // Let's not hardcode anything
            UpdatePlotTitles(Eye.Both);
        }

        /// <summary>
        /// Returns the left view model's data, which UpdateCalibrationResult sets to the same
        /// object as the right's; assignments through the setter are discarded.
        /// </summary>
        public IDranemexCalibData CalibrationResult
        {
            get { return _leftEyeCalibration.Data; }

            set
            {
                // Not implemented on purpose.
            }
        }

        public bool IsInteractive
        {
            get { return (bool)GetValue(IsInteractiveProperty); }
            set { SetValue(IsInteractiveProperty, value); }
        }

        public string LeftPlotTitle
        {
            get { return (string)GetValue(LeftPlotTitleProperty); }
            set { SetValue(LeftPlotTitleProperty, value); }
        }
        public string RightPlotTitle
        {
            get { return (string)GetValue(RightPlotTitleProperty); }
            set { SetValue(RightPlotTitleProperty, value); }
        }

        /// <summary>
        /// Gets the points that were given as input to the latest calibration request but were
        /// judged to be too badly calibrated.
        /// </summary>
        public Point[] PointsForRecalibration
        {
            get
            {
                // Each call builds a new array of new Point values from X and Y, so callers cannot
                // alter the view model's collection through it.
                var points = _leftEyeCalibration.PointsForRecalibration;
                return points.Select(p => new Point(p.X, p.Y)).ToArray();
            }
        }

        /// <summary>
        /// Gives both view models the same data and grade, then updates the highlighted panel and
        /// the titles; the flag's value on entry is put back afterwards even if a step throws.
        /// </summary>
        public void UpdateCalibrationResult(IDranemexCalibData calibData, bool isOneEyed, Eye detectedEye, int grade)
        {
            var oldIsSynchronizing = _isSynchronizingProperty;
            try
            {
                _leftEyeCalibration.Data = calibData;
                _leftEyeCalibration.Grade = grade;
                _rightEyeCalibration.Data = calibData;
                _rightEyeCalibration.Grade = grade;

                UpdateCalibrationDescriptionColors(grade);
                UpdatePlotTitles(detectedEye);
            }
            finally
            {
                _isSynchronizingProperty = oldIsSynchronizing;
            }
        }

        // Update the screen rotation that is used to convert absolute screen coordinates to
        // display coordinates.
        private void UpdateScreenRotation()
        {
            try
            {
                // If the platform call throws PlatformServicesException, both view models keep
                // whatever rotation they had before.
                int rotation = ScreenUtilities.ScreenRotation;
                _leftEyeCalibration.ScreenRotation = rotation;
                _rightEyeCalibration.ScreenRotation = rotation;
            }
            catch (PlatformServicesException)
            {
                // Unable to get screen rotation. Ignore this.
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            SystemEvents.DisplaySettingsChanged -= DisplaySettingsChangedHandler;
            base.OnClosing(e);
        }

        private void OnOkActivate(object sender, RoutedEventArgs e)
        {
            // OK ends the dialog with false and Recalibrate with true; the caller reads
            // DialogResult to decide whether to recalibrate.
            DialogResult = false;
        }

        private void OnRecalibrateActivate(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Grade 1 marks its panel red, 2 yellow and 3 green, each with a border at alpha 144
        /// (about 56%) and a fill at alpha 32 (about 13%); every case clears the other panels so
        /// only one stays highlighted across updates, and any other grade clears all three.
        /// </summary>
        private void UpdateCalibrationDescriptionColors(int grade)
        {
            switch (grade)
            {
                case 1:
                    {
                        _grade1CalibrationDescription.BorderBrush = new SolidColorBrush(MediaColor.FromArgb(144, 255, 0, 0));
                        _grade1CalibrationDescription.Background = new SolidColorBrush(MediaColor.FromArgb(32, 255, 0, 0));
                        _grade2CalibrationDescription.BorderBrush = null;
                        _grade2CalibrationDescription.Background = null;
                        _grade3CalibrationDescription.BorderBrush = null;
                        _grade3CalibrationDescription.Background = null;
                        break;
                    }

                case 2:
                    {
                        _grade1CalibrationDescription.BorderBrush = null;
                        _grade1CalibrationDescription.Background = null;
                        _grade2CalibrationDescription.BorderBrush = new SolidColorBrush(MediaColor.FromArgb(144, 255, 255, 0));
                        _grade2CalibrationDescription.Background = new SolidColorBrush(MediaColor.FromArgb(32, 255, 255, 0));
                        _grade3CalibrationDescription.BorderBrush = null;
                        _grade3CalibrationDescription.Background = null;
                        break;
                    }

                case 3:
                    {
                        _grade1CalibrationDescription.BorderBrush = null;
                        _grade1CalibrationDescription.Background = null;
                        _grade2CalibrationDescription.BorderBrush = null;
                        _grade2CalibrationDescription.Background = null;
                        _grade3CalibrationDescription.BorderBrush = new SolidColorBrush(MediaColor.FromArgb(144, 0, 255, 0));
                        _grade3CalibrationDescription.Background = new SolidColorBrush(MediaColor.FromArgb(32, 0, 255, 0));
                        break;
                    }

                default:
                    {
                        _grade1CalibrationDescription.BorderBrush = null;
                        _grade1CalibrationDescription.Background = null;
                        _grade2CalibrationDescription.BorderBrush = null;
                        _grade2CalibrationDescription.Background = null;
                        _grade3CalibrationDescription.BorderBrush = null;
                        _grade3CalibrationDescription.Background = null;
                        break;
                    }
            }
        }

        /// <summary>
        /// Left or Right gives both plots the same one-eyed title; any other value, such as Both,
        /// gives separate left-eye and right-eye titles. FindResource throws if a key is missing
        /// from the application resources.
        /// </summary>
        private void UpdatePlotTitles(Eye presentedEyes)
        {
            if (presentedEyes == Eye.Left)
            {
                LeftPlotTitle = RightPlotTitle = (string)Application.Current.FindResource("Common_OneEyed");
                return;
            }
            if (presentedEyes == Eye.Right)
            {
                LeftPlotTitle = RightPlotTitle = (string)Application.Current.FindResource("Common_OneEyed");
                return;
            }

            LeftPlotTitle = (string)Application.Current.FindResource("Common_LeftEye");
            RightPlotTitle = (string)Application.Current.FindResource("Common_RightEye");
        }

        /// <summary>
        /// Trace: a new PointsForRecalibration on the left sets the flag and assigns it to the
        /// right; if the right then raises PropertyChanged, this handler returns at the flag check,
        /// and the flag is cleared in finally.
        /// </summary>
        private void CalibrationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_isSynchronizingProperty)
            {
                return;
            }

            try
            {
                _isSynchronizingProperty = true;

                if (sender == _leftEyeCalibration)
                {
                    CopyPropertyValue(_leftEyeCalibration, _rightEyeCalibration, e.PropertyName);
                }
                else if (sender == _rightEyeCalibration)
                {
                    CopyPropertyValue(_rightEyeCalibration, _leftEyeCalibration, e.PropertyName);
                }
            }
            finally
            {
                _isSynchronizingProperty = false;
            }
        }

        private void DisplaySettingsChangedHandler(object sender, EventArgs e)
        {
            UpdateScreenRotation();
        }

        /// <summary>
        /// Only PointsForRecalibration is mirrored; other property names are ignored, since data
        /// and grade are already set on both view models by UpdateCalibrationResult.
        /// </summary>
        private static void CopyPropertyValue(DranemexCalibDataViewModel source, DranemexCalibDataViewModel target, string propertyName)
        {
            switch (propertyName)
            {
                case "PointsForRecalibration":
                    target.PointsForRecalibration = source.PointsForRecalibration;
                    break;
            }
        }
    }
}
