using System;
using System.Windows;
using Tobii.EyeTracking.Presentation.Wpf.Controls;

namespace Tobii.EyeTracking.Presentation.Wpf
{
    using System.Windows.Media;

    /// <summary>
    /// Fullscreen window for eye tracker calibration.
    /// 
    /// This class is a WPF window that supports running an eye tracker calibration. The window is fullscreen,
    /// and contains a panel that visualizes the current calibration status by moving a small dot around the screen.
    /// 
    /// @ingroup EyeTrackingWPF_Utils
    /// </summary>
    public sealed partial class DranemexCalibProcWindow
    {
        /// <summary>
        /// Set only by the constructors that take a procedure. It stays null after the
        /// parameterless constructor, which is why the first Closing handler checks it before
        /// unsubscribing.
        /// </summary>
        private readonly IDranemexCalibProc _calibProc;

        /// <summary>
        /// Initializes a new instance of the <see cref="DranemexCalibProcWindow"/> class.
        /// </summary>
        public DranemexCalibProcWindow()
        {
            InitializeComponent();

            // According to MSDN, setting Top = -240 in XAML.CS does not work. This appears to cause weird ways of moving and resizing of the window.
            // https://msdn.microsoft.com/en-us/library/system.windows.window.top%28v=vs.110%29.aspx
            // We do it here, and it works fine.
            Loaded += (s, e) => {
                // Position and size are applied once the window has loaded, not in the
                // constructor. The window then covers the primary screen from its top-left corner,
                // in the device-independent units that SystemParameters reports.
                Top = 0;
                Left = 0;
                Width = SystemParameters.PrimaryScreenWidth;
                Height = SystemParameters.PrimaryScreenHeight;
            };
            // On close the window detaches from Starting and clears the control's procedure, so a
            // procedure that outlives the window no longer calls back into it.
            Closing += (s, e) => {
                if (_calibProc != null)
                    _calibProc.Starting -= OnStarting;
                _calibProcControl.SetCalibProc(null);
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DranemexCalibProcWindow"/> class.
        /// </summary>
        /// <param name="calibProc">The calibration procedure.</param>
        public DranemexCalibProcWindow(IDranemexCalibProc calibProc)
            : this()
        {
            // The parameterless constructor has already run, so the window is initialized and its
            // Loaded and Closing handlers are attached before a null argument throws.
            if (calibProc == null)
                throw new ArgumentNullException("calibProc");
            _calibProc = calibProc;
            // Starting moves keyboard focus to this window; see OnStarting.
            _calibProc.Starting += OnStarting;
            _calibProcControl.SetCalibProc(calibProc);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DranemexCalibProcWindow"/> class.
        /// </summary>
        /// <param name="calibProc">The calibration procedure.</param>
        /// <param name="screenPosition">The screen position (location) where to show the window.</param>
        /// <param name="screenSize">The screen size (width and height) of the window.</param>
        public DranemexCalibProcWindow(IDranemexCalibProc calibProc, Point screenPosition, Size screenSize)
        {
            // This overload does not chain to the parameterless constructor. It repeats the
            // initialization and uses the caller's position and size instead of the primary
            // screen.
            InitializeComponent();

            Loaded += (s, e) => {
                // Values are in WPF device-independent units and are applied on Loaded, as in the
                // full-screen case.
                Top = screenPosition.Y;
                Left = screenPosition.X;
                Width = screenSize.Width;
                Height = screenSize.Height;
            };
            Closing += (s, e) => {
                // No null check is needed here, because a null argument throws before the window
                // reaches the caller and can be shown or closed.
                _calibProc.Starting -= OnStarting;
                _calibProcControl.SetCalibProc(null);
            };

            if (calibProc == null)
                throw new ArgumentNullException("calibProc");
            _calibProc = calibProc;
            _calibProc.Starting += OnStarting;
            _calibProcControl.SetCalibProc(calibProc);
        }

        /// <summary>
        /// Gets / sets the brush used to render the window background.
        /// </summary>
        /// <value>The background brush.</value>
        public Brush BackgroundBrush
        {
            // The appearance properties below forward to the hosted control and keep no copy here,
            // so a read always returns the control's current value.
            get { return _calibProcControl.BackgroundBrush; }
            set { _calibProcControl.BackgroundBrush = value; }
        }

        /// <summary>
        /// Gets / sets the brush used to render the stimuli.
        /// </summary>
        /// <value>The stimuli brush.</value>
        public Brush StimuliBrush
        {
            get { return _calibProcControl.StimuliBrush; }
            set { _calibProcControl.StimuliBrush = value; }
        }

        /// <summary>
        /// Gets / sets the brush used to render the stimuli center.
        /// </summary>
        /// <value>The stimuli center brush.</value>
        public Brush StimuliCenterBrush
        {
            get { return _calibProcControl.StimuliCenterBrush; }
            set { _calibProcControl.StimuliCenterBrush = value; }
        }

        /// <summary>
        /// Gets / sets the size of the stimuli center.
        /// </summary>
        /// <value>The stimuli center size.</value>
        public Size StimuliCenterSize
        {
            get { return _calibProcControl.StimuliCenterSize; }
            set { _calibProcControl.StimuliCenterSize = value; }
        }

        /// <summary>
        /// Gets / sets the original size of the stimuli.
        /// </summary>
        /// <value>The original size of the stimuli.</value>
        public Size OriginalStimuliSize
        {
            get { return _calibProcControl.OriginalStimuliSize; }
            set { _calibProcControl.OriginalStimuliSize = value; }
        }

        /// <summary>
        /// Gets / sets the stimuli size shrink factor.
        /// </summary>
        /// <value>The stimuli size shrink factor.</value>
        public double StimuliSizeShrinkFactor
        {
            get { return _calibProcControl.StimuliSizeShrinkFactor; }
            set { _calibProcControl.StimuliSizeShrinkFactor = value; }
        }

        /// <summary>
        /// Gets / sets whether stimuli size animation is enabled.
        /// </summary>
        /// <value>True if animate stimuli size, false if not.</value>
        public bool AnimateStimuliSize
        {
            get { return _calibProcControl.AnimateStimuliSize; }
            set { _calibProcControl.AnimateStimuliSize = value; }
        }

        /// <summary>
        /// Gets / sets whether stimuli move animation is enabled.
        /// </summary>
        /// <value>True if animate stimuli move, false if not.</value>
        public bool AnimateStimuliMove
        {
            get { return _calibProcControl.AnimateStimuliMove; }
            set { _calibProcControl.AnimateStimuliMove = value; }
        }

        /// <summary>
        /// Gets / sets the stimuli move duration.
        /// </summary>
        /// <value>The stimuli move duration.</value>
        public TimeSpan StimuliMoveDuration
        {
            get { return _calibProcControl.StimuliMoveDuration; }
            set { _calibProcControl.StimuliMoveDuration = value; }
        }

        /// <summary>
        /// Gets whether a fixed value shall be used as the stimuli move duration, instead of automatically adapting to the distance to the next stimuli point.
        /// </summary>
        /// <value>True to use fixed stimuli move duration, false to use adaptable from move distance.</value>
        public bool UseFixedStimuliMoveDuration
        {
            get { return _calibProcControl.UseFixedStimuliMoveDuration; }
            set { _calibProcControl.UseFixedStimuliMoveDuration = value; }
        }

        /// <summary>
        /// Gets / sets the stimuli move speed when the stimuli moves between calibration points when <see cref="StimuliType"/> is <see cref="DranemexCalibStimuliType.Image"/>.
        /// This value, in combination with <see cref="AnimateStimuliMove"/>, controls the speed of the stimuli when it moves.
        /// </summary>
        /// <value>The stimuli move speed (as a percentage).</value>
        public int StimuliMoveSpeed
        {
            get { return _calibProcControl.StimuliMoveSpeed; }
            set { _calibProcControl.StimuliMoveSpeed = value; }
        }

        /// <summary>
        /// Gets / sets the DPI scale factor that is used to convert the calibration stimuli when <see cref="StimuliType"/> is <see cref="DranemexCalibStimuliType.Image"/>.
        /// </summary>
        /// <value>The DPI scale factor (as a percentage).</value>
        public double DpiScaleFactor
        {
            get { return _calibProcControl.DpiScaleFactor; }
            set { _calibProcControl.DpiScaleFactor = value; }
        }

        /// <summary>
        /// Gets / sets which type of stimuli to use during calibration.
        /// </summary>
        /// <value>The type of stimuli.</value>
        /// <seealso cref="StimuliSource"/>
        public DranemexCalibStimuliType StimuliType
        {
            get { return _calibProcControl.StimuliType; }
            set { _calibProcControl.StimuliType = value; }
        }

        /// <summary>
        /// Gets / sets where to find the source of an external stimuli to use during calibration.
        /// </summary>
        /// <value>The stimuli source.</value>
        /// <seealso cref="StimuliType"/>
        public Uri StimuliSource
        {
            get { return _calibProcControl.StimuliSource; }
            set { _calibProcControl.StimuliSource = value; }
        }

        public double ScreenRotation
        {
            get { return _calibProcControl.ScreenRotation; }
            set { _calibProcControl.ScreenRotation = value; }
        }

        private void OnStarting(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs Focus on the window's thread, so Starting may be raised from
            // any thread. The raising thread waits until Focus has run.
            Dispatcher.Invoke((Action)(() => {
                Focus();
            }));
        }
    }
}
