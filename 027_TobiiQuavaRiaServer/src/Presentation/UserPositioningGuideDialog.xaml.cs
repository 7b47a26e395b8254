using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Tobii.EyeTracking;
using Tobii.EyeTracking.Presentation.Wpf.Controls;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.PlatformServices;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking;
using Microsoft.Win32;
using Tobii.QuavaRia.PlatformServices.Win32;


namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// The standard DRANEMEX t1/t2 positioning guide UI
    /// </summary>
    public partial class UserPositioningGuideDialog : Window
    {
        #region Fields
        private readonly UserPositioningGuideViewModel _viewModel;
        private readonly PlatformInfo _platform;

        // Must keep a reference to this or it will be GC'd
        private readonly ExtrapolatedDataProvider _dataProvider;
        #endregion
    
        #region Constructor
        /// <summary>
        /// Constructs an instance of the <see cref="UserPositioningGuideDialog"/>.
        /// </summary>
        /// <param name="viewModel">ViewModel containing the logic of this dialog <see cref="UserPositioningGuideViewModel"/></param>
        /// <param name="platform">PlatformInfo with details from what platform (OS and CPU) we are running on </param>
        public UserPositioningGuideDialog(UserPositioningGuideViewModel viewModel, PlatformInfo platform)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }
            if (platform == null)
            {
                throw new ArgumentNullException("platform");
            }

            _viewModel = viewModel;
            _platform = platform;
            DataContext = _viewModel;

            InitializeComponent();

            // Set up the guide boxes once the window has loaded
            Loaded += OnLoaded;

            // Must be at this level otherwise NativeMethods.SetHiddenOwnerTopmost IsVisible property does not return correct value
            this.Loaded += (s, e) => NativeMethods.SetHiddenOwnerTopmost(this);

            // Attach custom closing logic that works in all scenarios.
            Closing += OnClosing;

            // Set up the data source
            _dataProvider = new ExtrapolatedDataProvider(_viewModel.DataProvider);
            _statusControl.SetDataProvider(_dataProvider);

            //Attach a handler to the status control to close this window on mouse down
            _statusControl.MouseLeftButtonDown += OnLeftMouseButtonDown;

            // Set up min and max depths
            var info = _viewModel.EyeTrackerInfo;
            if (info != null)
            {
                // Without tracker info, the control keeps its own default distance limits.
                _statusControl.MinDistance = info.DynamicMinDistance;
                _statusControl.MaxDistance = info.DistanceToFarLimitOfBox;
            }

        }
        #endregion

        #region Private Methods
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The template must supply both parts. If either is missing, no boxes are set, no
            // view-model events are attached and rotation is never tracked.
            var canvas = _statusControl.Template.FindName("PART_RenderSurface", _statusControl) as Canvas;
            var distanceSlider = _statusControl.Template.FindName("PART_DistanceSlider", _statusControl) as Slider;
            if (canvas == null || distanceSlider == null)
            {
                return;
            }

            // Preferred sizes are fractions of the canvas. For example, 0.5 × 800 gives a width of
            // 400, so the GuideBox starts at x = 400 − 200 = 200 and is centred.
            var guideWidth = _viewModel.PreferredBoxWidth * canvas.ActualWidth;
            var guideHeight = _viewModel.PreferredBoxHeight * canvas.ActualHeight;
            // Depth is scaled by the canvas height because the distance range is drawn as a
            // vertical bar. For example, 0.5 × 400 gives a bar 200 units tall.
            var guideDepth = _viewModel.PreferredBoxDepth * canvas.ActualHeight;

            _viewModel.TrackBox = new Rect(0, 0, canvas.ActualWidth, canvas.ActualHeight);
            _viewModel.GuideBox = new Rect(canvas.ActualWidth / 2 - guideWidth / 2, canvas.ActualHeight / 2 - guideHeight / 2, guideWidth, guideHeight);
            // Distance bar starts one unit past the canvas's right edge, is 20 units wide and is
            // centred vertically on the window height, so it sits beside the track box rather than
            // over it.
            _viewModel.GuideDistanceBox = new Rect((canvas.ActualWidth+1), (ActualHeight/2 - (guideDepth/2)), 20, guideDepth);

            _viewModel.GuideCompleted += OnGuideCompleted;

            _viewModel.AttachEvents();

            // Subscribe to screen rotation events so we can rotate the gui guide accordingly. Used in very rare cases on some Windows 8 tablet (e.g. Asus t201)
            SystemEvents.DisplaySettingsChanged += DisplaySettingsChangedHandler;
            // Applies the current rotation now, since the handler only runs when display settings
            // change.
            UpdateScreenRotation();
        }

        /// <summary>
        /// Undoes every subscription made in the constructor and OnLoaded. The static SystemEvents
        /// subscription would otherwise keep this dialog alive after it closes.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            _statusControl.MouseLeftButtonDown -= OnLeftMouseButtonDown;
            // Removing a handler that OnGuideCompleted already removed has no effect.
            _viewModel.GuideCompleted -= OnGuideCompleted;

            SystemEvents.DisplaySettingsChanged -= DisplaySettingsChangedHandler;
            
            _viewModel.DetachEvents();
            // The provider is detached from the control before it is closed, so the control stops
            // reading from it first.
            _statusControl.SetDataProvider(null);
            _dataProvider.Close();
        }

        private void OnGuideCompleted(object sender, EventArgs e)
        {
            // GuideCompleted may be raised off the UI thread, so the window work is marshalled to
            // the dispatcher.
            Dispatcher.Invoke(new Action(() =>
                {
                    // Unsubscribing here stops a repeated completion from starting the fade again.
                    _viewModel.GuideCompleted -= OnGuideCompleted;

                    var animation = new DoubleAnimation
                        {
                            From = 1,
                            To = 0,
                            Duration = new Duration(TimeSpan.FromSeconds(0.5))
                        };
                    // Setting the dialog result closes the modal window once the fade has finished.
                    animation.Completed += (s, arg) => this.DialogResult = true;
                    this.BeginAnimation(OpacityProperty, animation);
                }));
        }

        private void OnLeftMouseButtonDown(object sender, EventArgs e)
        {
            // A click anywhere on the status control cancels the guide.
            DialogResult = false;
            Close();
        }

        private void UpdateScreenRotation()
        {
            // Rotate the UI box to match the screen rotation if running on the rear camera. The Orientation-sensor
            // cannot be used on rear camera models since the camera is mounted the wrong way around on the tablet.
            try
            {
                // Rotation is only followed on Windows 8 tablets. If the platform query throws,
                // the previous rotation is kept.
                if (_platform.PlatformType == PlatformType.Windows8Tablet)
                {
                    _statusControl.ScreenRotation = ScreenUtilities.ScreenRotation;
                }
            }
            catch (PlatformServicesException)
            {
            }
        }

        private void DisplaySettingsChangedHandler(object sender, EventArgs e) 
        { 
          UpdateScreenRotation(); 
        }

    #endregion
    }
}
