/*
 * Drives one magnifier window. It holds the window's position, size, zoom factor and margins, and
 * recomputes the sizes that depend on them whenever the zoom factor, the zoomed-out magnifier size
 * or a margin changes. It raises PropertyChanged for every value a recomputation touches, so bound
 * XAML stays in step. Setting State to Magnified fills the AdjustWindowTranslate values so the
 * enlarged window stays on the primary screen, and moving to any state but Clicked clears them.
 * Mouse leave and enter start and stop a dispatcher timer that asks the parent MagnifierModel to
 * zoom out, and completion and bring-to-front calls from the view go straight on to that model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.WindowsControl.Magnifier
{
    /// <summary>
    /// The view model for the individual magnifier windows.
    /// </summary>
    public class MagnifierWindowViewModel : INotifyPropertyChanged
    {
        private ImageSource _image;
        private double _posLeft;
        private double _posTop;
        private MagnifierState _state = MagnifierState.Disabled;
        private readonly MagnifierModel _magnifier;
        /// <summary>
        /// Bound to the dispatcher of the thread that runs the constructor, so its tick and the
        /// ZoomOut call it makes always run on that thread.
        /// </summary>
        private readonly DispatcherTimer _closeTimer;
        /// <summary>
        /// Delay in milliseconds between the pointer leaving a magnified window and the zoom out.
        /// </summary>
        private const int _defaultCloseTimeout = 800;
        /// <summary>
        /// Extra space added on each side of the content, horizontally; it feeds both Width and
        /// MagnifierMarginWidth.
        /// </summary>
        private double _marginWidth = 20;
        private double _marginHeight = 20;
        /// <summary>
        /// Ratio of content size to zoomed-out magnifier size; with the defaults a 100 by 100 area
        /// is shown as 300 by 300.
        /// </summary>
        private double _zoomFactor = 3;
        private double _magnifierHeight = 100;
        private double _magnifierWidth = 100;
        private double _clickTranslateX;
        private double _clickTranslateY;
        private double _adjustWindowTranslateX;
        private double _adjustWindowTranslateY;
        private double cursorHorizontalShift;
        private double cursorVerticalShift;
        private double _cursorWidth;
        private double _cursorHeight;
        private double _cursorTop;
        private double _cursorLeft;
        private ImageSource _cursorImage;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentModel">The magnifier model</param>
        public MagnifierWindowViewModel(MagnifierModel parentModel)
        {
            _magnifier = parentModel;
            // Fills the derived sizes from the field defaults; until this runs ContentWidth, Width
            // and the other auto-properties are zero. No notification is needed because nothing
            // can be subscribed yet.
            CalculateWidths();
            CalculateHeights();

            // Created disabled, so nothing happens until MouseLeave starts it.
            _closeTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(_defaultCloseTimeout), DispatcherPriority.Normal, CloseTimerTimeout, Dispatcher.CurrentDispatcher)
            {
                IsEnabled = false,
            };
        }

        /// <summary>
        /// Sets ContentWidth, MagnifierMarginWidth and Width without raising notifications, so
        /// every caller after construction must announce them itself. With the defaults,
        /// MagnifierWidth 100, zoom 3 and margin 20 give ContentWidth 300, MagnifierMarginWidth
        /// (300 - 100) / 2 + 20 = 120 and Width 340.
        /// </summary>
        private void CalculateWidths()
        {
            // First, calculate ContentWidth to be zoom factor times larger than magnifier width
            ContentWidth = MagnifierWidth * _zoomFactor;

            // Then, calculate margin widths added to the content width to get the window width.
            // The margin is set so that zoomed in part of the screen is in the middle of the window
            MagnifierMarginWidth = (ContentWidth - MagnifierWidth) / 2 + MarginWidth;

            // Because the margin is added on both sides, Width minus twice MagnifierMarginWidth
            // comes back to MagnifierWidth: 340 - 240 = 100 with the defaults.
            Width = ContentWidth + MarginWidth * 2;
        }

        /// <summary>
        /// With the defaults, MagnifierHeight 100, zoom 3 and margin 20 give ContentHeight 300,
        /// MagnifierMarginHeight 120 and Height 340.
        /// </summary>
        private void CalculateHeights()
        {
            // Same as for width
            ContentHeight = MagnifierHeight * _zoomFactor;

            MagnifierMarginHeight = (ContentHeight - MagnifierHeight) / 2 + MarginHeight;

            Height = ContentHeight + MarginHeight * 2;
        }

        private void CloseTimerTimeout(object sender, EventArgs e)
        {
            // Zooms out first and then stops the timer, so each start leads to a single zoom out.
            _magnifier.ZoomOut();
            _closeTimer.Stop();
        }

        /// <summary>
        /// Image of the part of the screen currently displayed
        /// </summary>
        public ImageSource ScreenPartImage
        {
            get { return _image; }
            set
            {
                // Setting the same value again raises no notification; the numeric setters below
                // follow the same rule.
                if (_image != value)
                {
                    _image = value;
                    NotifyPropertyChanged("ScreenPartImage");
                }
            }
        }


        /// <summary>
        /// The window left position in the view
        /// </summary>
        public double Left
        {
            get { return _posLeft; }
            set
            {
                // Written by CenterAround and read by the State setter to decide how far to shift
                // the window back on screen.
                if (_posLeft != value)
                {
                    _posLeft = value;
                    NotifyPropertyChanged("Left");
                }
            }
        }

        /// <summary>
        /// The window top position in the view
        /// </summary>
        public double Top
        {
            get { return _posTop; }
            set
            {
                if (_posTop != value)
                {
                    _posTop = value;
                    NotifyPropertyChanged("Top");
                }
            }
        }

        /// <summary>
        /// The window width
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// The window height
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// The margin used for resizing the magnifier window
        /// </summary>
        public double MarginWidth
        {
            get { return _marginWidth; }
            set
            {
                if (_marginWidth != value)
                {
                    _marginWidth = value;
                    // Width depends on the margin, so it is recomputed from the current
                    // ContentWidth and announced along with the margin.
                    Width = ContentWidth + MarginWidth * 2;
                    MagnifierMarginWidth = (ContentWidth - MagnifierWidth) / 2 + MarginWidth;
                    NotifyPropertyChanged("Width");
                    NotifyPropertyChanged("MagnifierMarginWidth");
                    NotifyPropertyChanged("MarginWidth");
                }
            }
        }

        /// <summary>
        /// The margin used for resizing the magnifier window
        /// </summary>
        public double MarginHeight
        {
            get { return _marginHeight; }
            set
            {
                if (_marginHeight != value)
                {
                    _marginHeight = value;
                    // Height is recomputed from the current ContentHeight and announced along with
                    // the margin.
                    Height = ContentHeight + MarginHeight * 2;
                    MagnifierMarginHeight = (ContentHeight - MagnifierHeight) / 2 + MarginHeight;
                    NotifyPropertyChanged("Height");
                    NotifyPropertyChanged("MagnifierMarginHeight");
                    NotifyPropertyChanged("MarginHeight");
                }
            }
        }

        /// <summary>
        /// The window ContentWidth is the width of the screen area displayed
        /// </summary>
        public double ContentWidth { get; set; }

        /// <summary>
        /// The window ContentHeight is the height of the screen area displayed
        /// </summary>
        public double ContentHeight { get; set; }

        /// <summary>
        /// The margin that has to be added to the content to get the zoomed out magnifier window size
        /// Used by the xaml
        /// </summary>
        public double MagnifierMarginWidth { get; set; } // the margin in Diu

        /// <summary>
        /// The margin that has to be added to the content to get the magnifier window size when zoomed out
        /// Used by the xaml
        /// </summary>
        public double MagnifierMarginHeight { get; set; }

        /// <summary>
        /// The width of the magnifier while zoomed out
        /// </summary>
        public double MagnifierWidth
        {
            get { return _magnifierWidth; }
            set
            {
                if (_magnifierWidth != value)
                {
                    _magnifierWidth = value;
                    // CalculateWidths changes Width, MagnifierMarginWidth and ContentWidth
                    // silently, so each is announced here. Leaving one out would leave its binding
                    // showing the old size.
                    CalculateWidths();
                    NotifyPropertyChanged("Width");
                    NotifyPropertyChanged("MagnifierMarginWidth");
                    NotifyPropertyChanged("ContentWidth");
                    NotifyPropertyChanged("MagnifierWidth");          
                }
            }
        }

        /// <summary>
        /// The height of the magnifier while zoomed out
        /// </summary>
        public double MagnifierHeight
        {
            get { return _magnifierHeight; }
            set
            {
                if (_magnifierHeight != value)
                {
                    _magnifierHeight = value;
                    // The same pattern as MagnifierWidth, on the vertical values.
                    CalculateHeights();
                    NotifyPropertyChanged("Height");
                    NotifyPropertyChanged("MagnifierMarginHeight");
                    NotifyPropertyChanged("ContentHeight");
                    NotifyPropertyChanged("MagnifierHeight");          
                }
            }
        }

        /// <summary>
        /// The zoom factor that is used when the magnifier is zoomed in
        /// </summary>
        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                if (_zoomFactor != value)
                {
                    _zoomFactor = value;
                    // The zoom affects both axes, so both recalculations run and all six derived
                    // values are announced. Changing the zoom from 3 to 2 with the defaults gives
                    // ContentWidth 200, MagnifierMarginWidth 70 and Width 240.
                    CalculateWidths();
                    CalculateHeights();
                    NotifyPropertyChanged("Width");
                    NotifyPropertyChanged("Height");
                    NotifyPropertyChanged("MagnifierMarginWidth");
                    NotifyPropertyChanged("MagnifierMarginHeight");
                    NotifyPropertyChanged("ContentWidth");
                    NotifyPropertyChanged("ContentHeight");
                    NotifyPropertyChanged("ZoomFactor");
                }
            }
        }

        /// <summary>
        /// Returns the translation in the x-axis since the click
        /// Used by the xaml
        /// </summary>
        public double ClickTranslateX
        {
            get { return _clickTranslateX; }
            set
            {
                if (_clickTranslateX != value)
                {
                    _clickTranslateX = value;
                    NotifyPropertyChanged("ClickTranslateX");      
                }
            }
        }

        /// <summary>
        /// Returns the translation in the y-axis since the click
        /// Used by the xaml
        /// </summary>
        public double ClickTranslateY
        {
            get { return _clickTranslateY; }
            set
            {
                if (_clickTranslateY != value)
                {
                    _clickTranslateY = value;
                    NotifyPropertyChanged("ClickTranslateY");      
                }
            }
        }

        /// <summary>
        /// Horizontal shift that the State setter computes on magnifying: negative moves the window
        /// left, positive moves it right, and zero means it already fits.
        /// </summary>
        public double AdjustWindowTranslateX
        {
            get { return _adjustWindowTranslateX; }
            set
            {
                if (_adjustWindowTranslateX != value)
                {
                    _adjustWindowTranslateX = value;
                    NotifyPropertyChanged("AdjustWindowTranslateX");
                }
            }
        }

        /// <summary>
        /// Vertical counterpart of AdjustWindowTranslateX: negative moves the window up and
        /// positive moves it down.
        /// </summary>
        public double AdjustWindowTranslateY
        {
            get { return _adjustWindowTranslateY; }
            set
            {
                if (_adjustWindowTranslateY != value)
                {
                    _adjustWindowTranslateY = value;
                    NotifyPropertyChanged("AdjustWindowTranslateY");
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises a notification even when the same image is
        /// assigned again.
        /// </summary>
        public ImageSource CursorImage
        {
            get { return _cursorImage; }
            set
            {
                _cursorImage = value;
                NotifyPropertyChanged("CursorImage");
            }
        }

        public double CursorHeight
        {
            get { return _cursorHeight; }
            set
            {
                if (_cursorHeight != value)
                {
                    _cursorHeight = value;
                    NotifyPropertyChanged("CursorHeight");
                }
            }
        }

        public double CursorWidth
        {
            get { return _cursorWidth; }
            set
            {
                if (_cursorWidth != value)
                {
                    _cursorWidth = value;
                    NotifyPropertyChanged("CursorWidth");
                }
            }
        }

        public double CursorVerticalShift
        {
            get { return cursorVerticalShift; }
            set
            {
                if (cursorVerticalShift != value)
                {
                    cursorVerticalShift = value;
                    NotifyPropertyChanged("CursorVerticalShift");
                }
            }
        }

        public double CursorHorizontalShift
        {
            get { return cursorHorizontalShift; }
            set
            {
                if (cursorHorizontalShift != value)
                {
                    cursorHorizontalShift = value;
                    NotifyPropertyChanged("CursorHorizontalShift");
                }
            }
        }

        public double CursorTop
        {
            get { return _cursorTop; }
            set
            {
                if (_cursorTop != value)
                {
                    _cursorTop = value;
                    NotifyPropertyChanged("CursorTop");
                }
            }
        }

        public double CursorLeft
        {
            get { return _cursorLeft; }
            set
            {
                if (_cursorLeft != value)
                {
                    _cursorLeft = value;
                    NotifyPropertyChanged("CursorLeft");
                }
            }
        }

        /// <summary>
        /// Returns the current state of the magnifier
        /// </summary>
        public MagnifierState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;

                    // The right-edge test comes first, so a window wider than the screen is
                    // aligned to the right edge and its left side still extends past the left
                    // edge. On a 1920-wide screen with Left 1700 and Width 340, the overflow is
                    // 1700 + 340 - 1920 = 120, so the shift is -120.
                    if (_state == MagnifierState.Magnified)
                    {
                        // Keep the magnified window within the screen at activation time
                        if (Left + Width > ScreenArea.PrimaryScreenSizeDiu.Width) // if the window is going off the right screen edge, move it the left
                        {
                            AdjustWindowTranslateX = -1 * (Left + Width - ScreenArea.PrimaryScreenSizeDiu.Width);
                        }
                        else if (Left < 0) // if the window is going off the left screen edge, move it to the right
                        {
                            // With Left at -50, the shift is +50, which puts the window's left
                            // edge at zero.
                            AdjustWindowTranslateX = -1 * Left;
                        }
                        else
                        {
                            AdjustWindowTranslateX = 0;
                        }

                        // The bottom-edge test likewise takes precedence over the top-edge test.
                        // On a 1080-high screen with Top 900 and Height 340, the shift is -(900 +
                        // 340 - 1080) = -160.
                        if (Top + Height > ScreenArea.PrimaryScreenSizeDiu.Height) // if the window is going off the bottom screen edge, move it upwards
                        {
                            AdjustWindowTranslateY = -1 * (Top + Height - ScreenArea.PrimaryScreenSizeDiu.Height);
                        }
                        else if (Top < 0) // if the window is going off the upper screen edge, move it downwards
                        {
                            AdjustWindowTranslateY = -1 * Top;
                        }
                        else
                        {
                            AdjustWindowTranslateY = 0;
                        }
                    }
                    else if (_state != MagnifierState.Clicked) // reset the adjustment distance once the magnifier is deactivated
                    {
                        AdjustWindowTranslateX = 0;
                        AdjustWindowTranslateY = 0;
                    }
                 
                    // Raised after the translate notifications, so a listener reacting to State
                    // already sees the final shift.
                    NotifyPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Called to deactivate the magnifier when the mouse leaves the magnifier window
        /// </summary>
        public void MouseLeave()
        {
            // Counts only while the window is magnified. The running check stops repeated leave
            // events from calling Start again, so the delay runs from the first leave.
            if (_state == MagnifierState.Magnified && !_closeTimer.IsEnabled)
            {
                _closeTimer.Start();
            }
        }

        /// <summary>
        /// Called to cancel the deactivation timer as the mouse enters the window
        /// </summary>
        public void MouseEnter()
        {
            // Stops the timer whatever the state; this does nothing when it is not running.
            _closeTimer.Stop();
        }

        /// <summary>
        /// Called after zoom out has completed
        /// </summary>
        public void ZoomOutCompleted()
        {
            // Passes the view's notice that the zoom-out has finished to the parent model.
            _magnifier.OnZoomOutCompleted();
        }

        /// <summary>
        /// Called after click has completed
        /// </summary>
        public void ClickedCompleted()
        {
            // Reports the finished click to the parent model through its OnClicked method.
            _magnifier.OnClicked();
        }

        internal void NotifyBringingMagnifierWindowToTop()
        {
            // Forwards the bring-to-front notice unchanged to the parent model.
            _magnifier.NotifyBringingMagnifierWindowToTop();
        }

        /// <summary>
        /// Centers the magnified area around the point given as parameter
        /// </summary>
        /// <param name="diuPoint">The point to center the magnifier around</param>
        public void CenterAround(Point diuPoint)
        {
            // Uses the full window size including margins. Since the margins are equal on both
            // sides, the point ends up at the centre of both the window and the zoomed-out area.
            // With Width and Height 340 and the point (500, 400), Left becomes 330 and Top 230.
            // Any shift to keep the window on screen happens only when State becomes Magnified.
            Left = diuPoint.X - (Width / 2);
            Top = diuPoint.Y - (Height / 2);
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Fired when a property changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            var pe = new PropertyChangedEventArgs(propertyName);
            // The null-conditional call makes raising safe when no one is subscribed. A new args
            // object is built for each property name.
            PropertyChanged?.Invoke(this, pe);
        }

        #endregion
    }
}
