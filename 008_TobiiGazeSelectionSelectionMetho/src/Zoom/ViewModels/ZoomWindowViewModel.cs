/*
 * Drives the zoom window view: its placement in the working area, the screenshot it magnifies, the
 * current scale and centre, and a crosshair with a confirmation button for safe-click
 * confirmation. On PreparingZoom the window is positioned relative to the working area, and the
 * zoom area plus configured margins is captured in physical pixels. Each ScalingChanged event
 * stores the factor and converts the centre to window-relative coordinates.
 * SetupForSafeClickConfirmation maps a selection point through that zoom to place the crosshair,
 * then either shows the crosshair and button or discards the zoom action.
 */
using System;
using System.Linq.Expressions;
using Tobii.GazeSelection.Common;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Mouse;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.ViewModels
{
    public class ZoomWindowViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Crosshair width and height; CrosshairTop and CrosshairLeft subtract its integer half,
        /// 15.
        /// </summary>
        private const int CrosshairSize = 30;
        /// <summary>
        /// Used for the border and also to make the confirmation button overlap the window edge by
        /// the border's width.
        /// </summary>
        private const int BorderThicknessInteger = 3;
        private readonly IZoomBounds _zoomBounds;
        private readonly IZoomContext _context;
        private readonly IScreenshotProvider _screenCapture;
        private readonly IDiuConverter _diuConverter;
        private double _windowHeight;
        private double _windowWidth;
        /// <summary>
        /// Extra capture width on each side, read from settings; the screenshot is captured larger
        /// by twice this value along each axis.
        /// </summary>
        private double _screenShotMarginX;
        private double _screenShotMarginY;
        private bool _useMagnifierGlassEffect;
        private ImageSource _screenshotImage;
        private double _windowTop;
        private double _windowLeft;
        /// <summary>
        /// Scale and centre last received from ScalingChanged; the centre is relative to the zoom
        /// window's top-left corner.
        /// </summary>
        private double _scalingFactor;
        private double _horizontalScalingCenter;
        private double _verticalScalingCenter;
        private bool _isConfirmationVisible;
        private DiuPoint _selectionPoint;
        private bool _isCrosshairVisible;

        public ZoomWindowViewModel(IZoomBounds zoomBounds, IZoomContext context, IScreenshotProvider screenCapture)
        {
            _zoomBounds = zoomBounds;
            _context = context;
            _screenCapture = screenCapture;
            _context.ScalingChanged += ScalingChangedHandler;

            _context.PreparingZoom += PreparingZoomHandler;
            _diuConverter = new DiuConverter(RealTimeScreenDpiProvider.Instance);

            ReadSettings();

            ConfirmActionCommand = new DelegateCommand(() => _context.ConfirmZoomAction());
        }

        public static Thickness BorderThickness
        {
            get { return new Thickness(BorderThicknessInteger); }
        }

        public static double ConfirmationButtonHeight
        {
            get { return 100; }
        }

        public static double CrosshairWidth
        {
            get { return CrosshairSize; }
        }

        public static double CrosshairHeight
        {
            get { return CrosshairSize; }
        }

        public ICommand ConfirmActionCommand { get; private set; }

        public ImageSource ScreenshotImage
        {
            get { return _screenshotImage; }
            set
            {
                _screenshotImage = value;
                NotifyPropertyChanged(() => ScreenshotImage);
            }
        }

        public double HorizontalScreenshotOffset
        {
            // The negative margin shifts the enlarged screenshot so that its inner part lines up
            // with the window; a margin of 20 gives -20.
            get { return -_screenShotMarginX; }
        }

        public double VerticalScreenshotOffset
        {
            get { return -_screenShotMarginY; }
        }

        public bool UseMagnifierGlassEffect
        {
            get { return _useMagnifierGlassEffect; }
        }

        public double WindowHeight
        {
            get { return _windowHeight; }
            set
            {
                // ConfirmationButtonTop depends on height and top, so both setters also notify it;
                // width and left do not affect it.
                if (value != _windowHeight)
                {
                    _windowHeight = value;
                    NotifyPropertyChanged(() => ConfirmationButtonTop);
                    NotifyPropertyChanged(() => WindowHeight);
                }
            }
        }

        public double WindowWidth
        {
            get { return _windowWidth; }
            set
            {
                if (value != _windowWidth)
                {
                    _windowWidth = value;
                    NotifyPropertyChanged(() => WindowWidth);
                }
            }
        }

        public double WindowTop
        {
            get { return _windowTop; }
            set
            {
                if (value != _windowTop)
                {
                    _windowTop = value;
                    NotifyPropertyChanged(() => ConfirmationButtonTop);
                    NotifyPropertyChanged(() => WindowTop);
                }
            }
        }

        public double WindowLeft
        {
            get { return _windowLeft; }
            set
            {
                if (value != _windowLeft)
                {
                    _windowLeft = value;
                    NotifyPropertyChanged(() => WindowLeft);
                }
            }
        }

        public double ScalingFactor
        {
            get { return _scalingFactor; }
            set
            {
                if (!value.Equals(_scalingFactor))
                {
                    _scalingFactor = value;
                    NotifyPropertyChanged(() => ScalingFactor);
                }
            }
        }

        public double HorizontalScalingCenter
        {
            get { return _horizontalScalingCenter; }
            set
            {
                if (!value.Equals(_horizontalScalingCenter))
                {
                    _horizontalScalingCenter = value;
                    NotifyPropertyChanged(() => HorizontalScalingCenter);
                }
            }
        }

        public double VerticalScalingCenter
        {
            get { return _verticalScalingCenter; }
            set
            {
                if (!value.Equals(_verticalScalingCenter))
                {
                    _verticalScalingCenter = value;
                    NotifyPropertyChanged(() => VerticalScalingCenter);
                }
            }
        }

        public bool IsConfirmationVisible
        {
            get { return _isConfirmationVisible; }
            private set
            {
                if (!value.Equals(_isConfirmationVisible))
                {
                    _isConfirmationVisible = value;
                    NotifyPropertyChanged(() => IsConfirmationVisible);
                }
            }
        }

        public double ConfirmationButtonTop
        {
            get
            {
                // By default the button sits below the window, overlapping its bottom border.
                // Example: WindowTop 500 and WindowHeight 300 give 797; with WorkingBounds.Bottom
                // 800, 797 + 100 exceeds it, so the button moves to 500 - 100 + 3 = 403 and
                // overlaps the top border instead.
                double confirmationButtonTop = WindowTop + WindowHeight - BorderThicknessInteger;

                // If the button would be out of bounds, place it above the zoom window.
                if (confirmationButtonTop + ConfirmationButtonHeight > _zoomBounds.WorkingBounds.Bottom)
                {
                    confirmationButtonTop = WindowTop - ConfirmationButtonHeight + BorderThicknessInteger;
                }

                return confirmationButtonTop;
            }
        }

        public double CrosshairTop
        {
            get { return CrosshairScreenLocation.Y - (CrosshairSize / 2); }
        }

        public double CrosshairLeft
        {
            get { return CrosshairScreenLocation.X - (CrosshairSize / 2); }
        }

        public DiuPoint SelectionPoint
        {
            get { return _selectionPoint; }
            set
            {
                _selectionPoint = value;
                NotifyPropertyChanged(() => SelectionPoint);
            }
        }

        public bool IsCrosshairVisibleAndWithinZoomArea
        {
            get { return IsCrosshairVisible && IsCrosshairWithinZoomArea; }
        }

        /// <summary>
        /// Crosshair centre, in the same working-area-relative frame as WindowLeft and WindowTop;
        /// set by CalculateCrosshairCenterPoint.
        /// </summary>
        private DiuPoint CrosshairScreenLocation { get; set; }

        private bool IsCrosshairVisible
        {
            get
            {
                return _isCrosshairVisible;
            }
            set
            {
                _isCrosshairVisible = value;
                // Also notifies the combined property, because IsCrosshairVisibleAndWithinZoomArea
                // depends on this flag.
                NotifyPropertyChanged(() => IsCrosshairVisible);
                NotifyPropertyChanged(() => IsCrosshairVisibleAndWithinZoomArea);
            }
        }

        private bool IsCrosshairWithinZoomArea
        {
            get
            {
                bool isWithinZoomArea = true;
                // Edges are inclusive: a crosshair exactly on the window border counts as inside.
                if (CrosshairScreenLocation.X < WindowLeft || CrosshairScreenLocation.X > WindowLeft + WindowWidth)
                {
                    isWithinZoomArea = false;
                }
                else if (CrosshairScreenLocation.Y < WindowTop || CrosshairScreenLocation.Y > WindowTop + WindowHeight)
                {
                    isWithinZoomArea = false;
                }
                return isWithinZoomArea;
            }
        }

        public void SetupForSafeClickConfirmation(DiuPoint selectionPoint)
        {
            // Converts the screen point to working-area-relative coordinates, the frame that
            // WindowLeft and WindowTop use.
            SelectionPoint = new DiuPoint(
                selectionPoint.X - _zoomBounds.WorkingBounds.X,
                selectionPoint.Y - _zoomBounds.WorkingBounds.Y);
            CalculateCrosshairCenterPoint();

            // If the magnified position falls outside the window, the zoom action is discarded and
            // the crosshair and button stay hidden.
            if (!IsCrosshairWithinZoomArea)
            {
                _context.DiscardZoomAction();
                return;
            }

            IsCrosshairVisible = true;
            IsConfirmationVisible = true;
        }

        public void CloseSafeClickConfirmation()
        {
            IsCrosshairVisible = false;
            IsConfirmationVisible = false;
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
                // Detaches both handlers attached in the constructor so the context no longer
                // references this instance through them.
                _context.ScalingChanged -= ScalingChangedHandler;
                _context.PreparingZoom -= PreparingZoomHandler;
            }
        }

        private void CalculateCrosshairCenterPoint()
        {
            // Converts the window-relative scaling centre back to working-area-relative
            // coordinates.
            var scalingCenter = new DiuPoint(WindowLeft + HorizontalScalingCenter, WindowTop + VerticalScalingCenter);
            // Forward zoom, which pushes the point away from the centre by the factor. Example:
            // centre (400,300), factor 2 and selection (410,300) give a crosshair at (420,300).
            CrosshairScreenLocation = scalingCenter + ScalingFactor * (SelectionPoint - scalingCenter);
            NotifyPropertyChanged(() => CrosshairTop);
            NotifyPropertyChanged(() => CrosshairLeft);
            NotifyPropertyChanged(() => IsCrosshairVisibleAndWithinZoomArea);
        }

        private void ScalingChangedHandler(object sender, ScalingChangedEventArgs e)
        {
            ScalingFactor = e.ScalingFactor;
            // The event's centre is in screen coordinates, and WindowLeft equals
            // ZoomWindowBounds.Left minus WorkingBounds.Left, so subtracting both leaves the
            // offset from the zoom window's left edge. Example: zoom window left 300 and centre x
            // 450 give 150.
            HorizontalScalingCenter = e.ScalingCenter.X - (WindowLeft + _zoomBounds.WorkingBounds.Left);
            VerticalScalingCenter = e.ScalingCenter.Y - (WindowTop + _zoomBounds.WorkingBounds.Top);
        }

        private void PreparingZoomHandler(object sender, PreparingZoomEventArgs e)
        {
            // Window coordinates are relative to the working area: a zoom window at top 400 in a
            // working area that starts at 40 gets WindowTop 360.
            WindowTop = _zoomBounds.ZoomWindowBounds.Top - _zoomBounds.WorkingBounds.Top;
            WindowLeft = _zoomBounds.ZoomWindowBounds.Left - _zoomBounds.WorkingBounds.Left;
            WindowWidth = _zoomBounds.ZoomWindowBounds.Width;
            WindowHeight = _zoomBounds.ZoomWindowBounds.Height;

            // Extend the size of the screenshot with the value in settings.
            var areaToCap = new Rect(
                (_zoomBounds.ZoomWindowBounds.Left - _screenShotMarginX) / _diuConverter.CurrentScreenDpiScaleFactor,
                (_zoomBounds.ZoomWindowBounds.Top - _screenShotMarginY) / _diuConverter.CurrentScreenDpiScaleFactor,
                (_zoomBounds.ZoomWindowBounds.Width + (_screenShotMarginX * 2)) / _diuConverter.CurrentScreenDpiScaleFactor,
                (_zoomBounds.ZoomWindowBounds.Height + (_screenShotMarginY * 2)) / _diuConverter.CurrentScreenDpiScaleFactor);


            FakeCursor.Instance.HideFakeCursor(false);
            ImageSource screenshot = _screenCapture.CaptureScreenRegion(areaToCap, _diuConverter);
            // A capture that returns null becomes an empty DrawingImage, so the bound image and
            // the Freeze call below never see null.
            if (screenshot == null)
            {
                screenshot = new DrawingImage();
            }
            ScreenshotImage = screenshot;
            // Freezes the stored image, making it unmodifiable from here on.
            _screenshotImage.Freeze();
        }

        private void ReadSettings()
        {
            var settings = SettingsStore.Instance;
            // The margins are read as whole numbers and stored as doubles; the magnifier flag is
            // set only here and is exposed read-only.
            _screenShotMarginX = settings.GetValueOrDefault<int>(GazeSelectionSettings.ScreenshotMarginX);
            _screenShotMarginY = settings.GetValueOrDefault<int>(GazeSelectionSettings.ScreenshotMarginY);
            _useMagnifierGlassEffect = settings.GetValueOrDefault<bool>(GazeSelectionSettings.UseMagnifierGlassEffect);
        }
    }
}
