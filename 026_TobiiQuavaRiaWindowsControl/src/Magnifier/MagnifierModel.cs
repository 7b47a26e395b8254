/*
 * Runs a screen magnifier through the Disabled, Standard, Magnified and Clicked states by driving
 * a lens window and its view model, both created here and kept for the object's life. Every state
 * change goes through the private State setter, which pushes the state to the view model and asks
 * the window to animate. ZoomIn captures the screen under the lens around the point last given to
 * CenterAround. Click maps the simulated cursor's spot on the zoomed image back to a real screen
 * pixel, which OnClicked reports in the Clicked event. Click reads the cursor point that
 * SetCursorPosition stored, so SetCursorPosition must run first.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.PlatformServices.Win32.Win32Types;

namespace Tobii.QuavaRia.WindowsControl.Magnifier
{
    public class MagnifierModel : IMagnifierModel
    {
        private readonly MagnifierWindow _window;
        private readonly MagnifierWindowViewModel _viewModel;

        /// <summary>
        /// Lens center in device-independent units, set by CenterAround; ZoomIn captures around it
        /// and AdjustZoomedPosition uses it as the origin.
        /// </summary>
        private Point _currentDiuPosition;
        /// <summary>
        /// Simulated cursor position in device-independent units, stored by SetCursorPosition and
        /// read by Click.
        /// </summary>
        private Point _currentFakeCursorPosition;
        /// <summary>
        /// Screen pixel point computed by Click and handed to Clicked handlers by OnClicked.
        /// </summary>
        private Point _clickedScreenPixelPoint;

        private MagnifierState _state = MagnifierState.Disabled;

        private double _zoomFactor = 3;
        private double _magnifierWidth = 100;
        private double _magnifierHeight = 100;

        /// <summary>
        /// The window is built on the view model and the view model holds this model, so the view
        /// model must be created first.
        /// </summary>
        public MagnifierModel()
        {
            _viewModel = new MagnifierWindowViewModel(this);
            _window = new MagnifierWindow(_viewModel);
        }

        public bool IsEnabled
        {
            get { return _state != MagnifierState.Disabled; }
            // Enabling from Disabled or Clicked moves to Standard. Enabling while Standard or
            // Magnified keeps the current state, so an active zoom is not reset.
            set
            {
                if (value)
                {
                    if (_state == MagnifierState.Disabled || _state == MagnifierState.Clicked)
                    {
                        State = MagnifierState.Standard;
                    }
                }
                else
                {
                    State = MagnifierState.Disabled;
                }
            }
        }

        /// <summary>
        /// Send upon completion of zoom out animation
        /// </summary>
        public event EventHandler ZoomedOut;

        public event EventHandler<MagnifierClickEventArgs> Clicked;

        public event EventHandler WindowBroughtToTop;

        public void CenterAround(Point diuPoint)
        {
            _currentDiuPosition = diuPoint;
            _viewModel.CenterAround(_currentDiuPosition);
        }

        private MagnifierState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    if (_state == MagnifierState.Disabled)    // starting magnifier from disabled state
                    {
                        ShowWindow();  // makes sure window is visible
                        var dp = ScreenArea.PixelsToDiu(CursorUtilities.GetCursorPosition());
                        CenterAround(dp);  // move it with the magnifier pane in the middle of the cursor
                    }

                    // The view model gets the new state before AnimateStateChange runs, because
                    // the window picks its storyboard from the view model's state.
                    _state = value;
                    _viewModel.State = _state;
                    _window.AnimateStateChange();

                    // Hiding comes after AnimateStateChange, so the window has already begun its
                    // disabled storyboard and stopped its topmost timer.
                    if (_state == MagnifierState.Disabled)
                    {
                        HideWindow();
                    }
                }
            }
        }

        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                // Values of 1 or less become 1.5 rather than 1. For example, 0.8 or 1 is stored as
                // 1.5, while 1.2 is kept.
                if (value <= 1) {
                    value = 1.5;
                }
                _zoomFactor = value;
                _viewModel.ZoomFactor = _zoomFactor;
            }
        }

        public double MagnifierWidth
        {
            get { return _magnifierWidth; }
            set
            {
                // Width and height each have a floor of 100 units, so 60 is stored as 100. The
                // view model is kept equal to the stored value.
                if (value < 100) {
                    value = 100;
                }
                _magnifierWidth = value;
                _viewModel.MagnifierWidth = _magnifierWidth;
            }
        }

        public double MagnifierHeight
        {
            get { return _magnifierHeight; }
            set {
                if (value < 100) {
                    value = 100;
                }
                _magnifierHeight = value;
                _viewModel.MagnifierHeight = _magnifierHeight;
            }
        }

        public void ZoomIn()
        {
            // Zooming in is ignored while disabled or already magnified.
            if (_state == MagnifierState.Standard || _state == MagnifierState.Clicked)
            {
                _viewModel.CenterAround(_currentDiuPosition);
                HideWindow();  // hide window before capturing the screen below it
                // The captured area is the lens size centered on the current point. With center
                // (500, 300) and a 100 by 100 lens, it spans (450, 250) to (550, 350) in
                // device-independent units, converted to pixels for the capture.
                _viewModel.ScreenPartImage =
                    ScreenUtilities.CaptureRect(
                        ScreenArea.DiuToPixels(new Rect(_currentDiuPosition - new Vector(_magnifierWidth / 2, _magnifierHeight / 2), new Size(_magnifierWidth, _magnifierHeight))));
                // The current system cursor is copied into the view model so a cursor can be drawn
                // over the still captured image.
                UpdateCursorImage();
                ShowWindow();
                State = MagnifierState.Magnified;
            }
        }

        public void SetCursorPosition(Point diuPoint)
        {
            // Callers may be on any thread. Invoke reruns this method on the window's thread and
            // blocks until it is done.
            if (!_window.Dispatcher.CheckAccess())
            {
                _window.Dispatcher.Invoke(new Action<Point>(SetCursorPosition), diuPoint);
            }
            else
            {
                _currentFakeCursorPosition = diuPoint;
                // Cursor coordinates are made relative to the lens content by removing the window
                // position, its margin and the shift that keeps the lens on screen.
                _viewModel.CursorTop =
                    diuPoint.Y - _viewModel.Top - _viewModel.MarginHeight -
                    _viewModel.AdjustWindowTranslateY;
                _viewModel.CursorLeft =
                    diuPoint.X - _viewModel.Left - _viewModel.MarginWidth -
                    _viewModel.AdjustWindowTranslateX;
                // Hover is decided by asking Windows which window lies under the point, so another
                // window covering the lens counts as leaving it.
                if (User32.WindowFromPoint(new POINT(ScreenArea.DiuToPixels(diuPoint))) == new WindowInteropHelper(_window).Handle) {
                    _viewModel.MouseEnter();
                } else {
                    _viewModel.MouseLeave();
                }
            }
        }

        public void ZoomOut()
        {
            // Only a magnified lens zooms out; the other states are left as they are.
            if (State == MagnifierState.Magnified)
            {
                State = MagnifierState.Standard;
            }
        }

        public void Click()	//this function is called when performing a dwell click in magnifier mode
        {
            var dp = _currentFakeCursorPosition;

            // Outside the Magnified state a click does nothing and raises nothing.
            if (State == MagnifierState.Magnified)
            {
                // Finding out the location of the mousedown position in the zoomed image
                Point translation = new Point(
                    (dp.X - (_viewModel.Left + _viewModel.MarginWidth + _viewModel.AdjustWindowTranslateX) - _viewModel.MagnifierWidth / 2 * _viewModel.ZoomFactor) /
                    _viewModel.ZoomFactor - _viewModel.AdjustWindowTranslateX,
                    (dp.Y - (_viewModel.Top + _viewModel.MarginHeight + _viewModel.AdjustWindowTranslateY) - _viewModel.MagnifierHeight / 2 * _viewModel.ZoomFactor) /
                    _viewModel.ZoomFactor - _viewModel.AdjustWindowTranslateY);

                _viewModel.ClickTranslateX = translation.X;
                _viewModel.ClickTranslateY = translation.Y;

                // This is the point Clicked handlers will receive, so it is fixed before the state
                // change starts the clicked animation.
                _clickedScreenPixelPoint = ScreenArea.DiuToPixels(AdjustZoomedPosition(dp));  // dp is fake cursor position

                State = MagnifierState.Clicked;
            }
        }

        private void UpdateCursorImage()
        {
            System.Windows.Forms.Cursor cursor = System.Windows.Forms.Cursor.Current;
            int width = cursor.Size.Width;
            int height = cursor.Size.Height;
            int vertShift = cursor.HotSpot.Y;
            int horizShift = cursor.HotSpot.X;

            using (System.Drawing.Bitmap bm = NativeMethods.BitmapFromCursor(cursor))
            {
                _viewModel.CursorHeight = height;
                _viewModel.CursorWidth = width;
                // The hotspot offsets are negated, which shifts the image up and left so the
                // hotspot sits on the simulated cursor point.
                _viewModel.CursorVerticalShift = -vertShift;
                _viewModel.CursorHorizontalShift = -horizShift;

                // GetHicon creates a native icon handle, which DestroyIcon releases once the
                // bitmap source has been built from it.
                IntPtr hIcon = bm.GetHicon();

                _viewModel.CursorImage =
                    Imaging.CreateBitmapSourceFromHIcon(
                        hIcon, new Int32Rect(0, 0, width, height), BitmapSizeOptions.FromEmptyOptions());

                User32.DestroyIcon(hIcon);
            }
        }

        #region Window methods
        private void HideWindow()
        {
            _window.HideWithCheck();
        }

        private void ShowWindow()
        {
            _window.ShowWithCheck();
        }
        #endregion Window methods
        #region events
        #region firing events
        internal void OnZoomOutCompleted()
        {
            // Copying the handler to a local keeps an unsubscribe on another thread between the
            // check and the call from causing a null reference.
            var handler = ZoomedOut;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void OnClicked()
        {
            var handler = Clicked;
            if (handler != null)
            {
                handler(this, new MagnifierClickEventArgs(_clickedScreenPixelPoint));
            }
        }

        internal void NotifyBringingMagnifierWindowToTop()
        {
            var handler = WindowBroughtToTop;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion firing events
        #endregion events

        /// <summary>
        /// Maps a point on the zoomed image back to the screen point it shows. Inside the lens
        /// content rectangle, the offset from the lens center is divided by the zoom factor. With
        /// zoom 3, center (500, 300), no window shift and a point at (530, 330), the offset (30,
        /// 30) becomes (10, 10) and the result is (510, 310). Points outside the rectangle are
        /// returned unchanged.
        /// </summary>
        private Point AdjustZoomedPosition(Point diuPosition)
        {
            var magnifierRectangle = new Rect(
                _viewModel.Left + _viewModel.MarginWidth + _viewModel.AdjustWindowTranslateX,
                _viewModel.Top + _viewModel.MarginHeight + _viewModel.AdjustWindowTranslateY,
                _viewModel.ContentWidth,
                _viewModel.ContentHeight);

            if (magnifierRectangle.Contains(diuPosition))
            {
                Vector vector = new Vector(
                    (diuPosition.X - (_currentDiuPosition.X + _viewModel.AdjustWindowTranslateX)) / _zoomFactor,
                    (diuPosition.Y - (_currentDiuPosition.Y + _viewModel.AdjustWindowTranslateY)) / _zoomFactor);
                return _currentDiuPosition + vector;
            }

            return diuPosition;
        }
    }
}
