using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Tobii.EyeTracking.Presentation.Wpf.Controls
{
    /// <summary>
    /// Calibration procedure control viewmodel: the stimuli settings, and where the stimuli stands
    /// and goes next as the procedure moves between its points.
    /// </summary>
    public class DranemexCalibProcControlViewModel : INotifyPropertyChanged
    {
        private readonly IDranemexCalibProc _calibProc;
        private Size _viewSize;
        private Point _stimuliPos;
        private Point _nextStimuliPos;
        private Visibility _stimuliVisibility = Visibility.Hidden;
        private Brush _backgroundBrush = Brushes.Black;
        private Brush _stimuliBrush = Brushes.White;
        private Brush _stimuliCenterBrush = Brushes.Black;
        private Size _stimuliCenterSize = new Size(4, 4);
        private Size _originalStimuliSize = new Size(35, 35);
        private DranemexCalibStimuliType _stimuliType = DranemexCalibStimuliType.Dot;
        private Uri _stimuliSource;
        private double _screenRotation;
        private double _dpiScaleFactor = 1;

        public DranemexCalibProcControlViewModel(IDranemexCalibProc calibProc)
        {
            if (calibProc == null)
                throw new ArgumentNullException("calibProc");

            _calibProc = calibProc;
            MediaLoadTimeout = TimeSpan.FromSeconds(10);
            StimuliSizeShrinkFactor = 0.8;
            StimuliMoveDuration = TimeSpan.FromSeconds(1.2);
            UseFixedStimuliMoveDuration = true;
            StimuliMoveSpeed = 800;
            ImageFormats = new List<string> { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };
            VideoFormats = new List<string> { ".wmv", ".avi", ".mp4", ".mpg", ".mpeg", ".mov" };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<EventArgs> Starting;

        /// <summary>
        /// Raised with NextStimuliPos set to the new point; StimuliPos becomes that point once
        /// every handler has returned.
        /// </summary>
        public event EventHandler<DranemexCalibPointEventArgs> MoveToPoint;

        public event EventHandler<EventArgs> ActivateStimuli;

        public event EventHandler<EventArgs> DeactivateStimuli;

        public event EventHandler<DranemexCalibProcCompletedEventArgs> Completing;

        public IList<string> ImageFormats { get; private set; }

        public IList<string> VideoFormats { get; private set; }

        public TimeSpan MediaLoadTimeout { get; set; }

        public double StimuliSizeShrinkFactor { get; set; }

        public bool AnimateStimuliSize { get; set; }

        public bool AnimateStimuliMove { get; set; }

        public TimeSpan StimuliMoveDuration { get; set; }

        public bool UseFixedStimuliMoveDuration { get; set; }

        public int StimuliMoveSpeed { get; set; }

        /// <summary>
        /// The size of the control; calibration points (0 to 1) are placed on it.
        /// </summary>
        public Size ViewSize
        {
            get { return _viewSize; }
            set { SetField(ref _viewSize, value, "ViewSize"); }
        }

        public Point StimuliPos
        {
            get { return _stimuliPos; }
            set { SetField(ref _stimuliPos, value, "StimuliPos"); }
        }

        public Point NextStimuliPos
        {
            get { return _nextStimuliPos; }
            set { SetField(ref _nextStimuliPos, value, "NextStimuliPos"); }
        }

        public Visibility StimuliVisibility
        {
            get { return _stimuliVisibility; }
            set { SetField(ref _stimuliVisibility, value, "StimuliVisibility"); }
        }

        public Brush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set { SetField(ref _backgroundBrush, value, "BackgroundBrush"); }
        }

        public Brush StimuliBrush
        {
            get { return _stimuliBrush; }
            set { SetField(ref _stimuliBrush, value, "StimuliBrush"); }
        }

        public Brush StimuliCenterBrush
        {
            get { return _stimuliCenterBrush; }
            set { SetField(ref _stimuliCenterBrush, value, "StimuliCenterBrush"); }
        }

        public Size StimuliCenterSize
        {
            get { return _stimuliCenterSize; }
            set { SetField(ref _stimuliCenterSize, value, "StimuliCenterSize"); }
        }

        public Size OriginalStimuliSize
        {
            get { return _originalStimuliSize; }
            set { SetField(ref _originalStimuliSize, value, "OriginalStimuliSize"); }
        }

        public DranemexCalibStimuliType StimuliType
        {
            get { return _stimuliType; }
            set { SetField(ref _stimuliType, value, "StimuliType"); }
        }

        public Uri StimuliSource
        {
            get { return _stimuliSource; }
            set { SetField(ref _stimuliSource, value, "StimuliSource"); }
        }

        /// <summary>
        /// The screen rotation in degrees; the stimuli is turned with the screen.
        /// </summary>
        public double ScreenRotation
        {
            get { return _screenRotation; }
            set { SetField(ref _screenRotation, value, "ScreenRotation"); }
        }

        /// <summary>
        /// Pixels per device independent unit; an image stimuli is shown at its pixel size.
        /// </summary>
        public double DpiScaleFactor
        {
            get { return _dpiScaleFactor; }
            set { SetField(ref _dpiScaleFactor, value, "DpiScaleFactor"); }
        }

        public void Subscribe()
        {
            _calibProc.Starting += OnStarting;
            _calibProc.MoveToPoint += OnMoveToPoint;
            _calibProc.ActivateStimuli += OnActivateStimuli;
            _calibProc.DeactivateStimuli += OnDeactivateStimuli;
            _calibProc.Completing += OnCompleting;
        }

        public void Unsubscribe()
        {
            _calibProc.Starting -= OnStarting;
            _calibProc.MoveToPoint -= OnMoveToPoint;
            _calibProc.ActivateStimuli -= OnActivateStimuli;
            _calibProc.DeactivateStimuli -= OnDeactivateStimuli;
            _calibProc.Completing -= OnCompleting;
        }

        private void OnStarting(object sender, EventArgs e)
        {
            // The first move starts from the centre of the view.
            StimuliPos = new Point(ViewSize.Width / 2, ViewSize.Height / 2);
            Raise(Starting, e);
        }

        private void OnMoveToPoint(object sender, DranemexCalibPointEventArgs e)
        {
            NextStimuliPos = new Point(e.Point.X * ViewSize.Width, e.Point.Y * ViewSize.Height);
            Raise(MoveToPoint, e);
            StimuliPos = NextStimuliPos;
        }

        private void OnActivateStimuli(object sender, EventArgs e)
        {
            Raise(ActivateStimuli, e);
        }

        private void OnDeactivateStimuli(object sender, EventArgs e)
        {
            Raise(DeactivateStimuli, e);
        }

        private void OnCompleting(object sender, DranemexCalibProcCompletedEventArgs e)
        {
            Raise(Completing, e);
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
                handler(this, e);
        }

        private void SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
