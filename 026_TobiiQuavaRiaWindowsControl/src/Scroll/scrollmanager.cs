/*
 * Coordinates the scroll feature. A scanner worker reports which scrollable element is under
 * focus, and the manager keeps that element and its areas and drives the toolbar and overlay
 * through their view models. Scanner events are queued onto the dispatcher captured at
 * construction, so element tracking and all toolbar and overlay changes run on that one thread. A
 * toolbar choice starts a scroll: the toolbar hides, the overlay covers the element, and each
 * cursor report from it becomes a signed scroll weight passed to the element. Scrolling ends when
 * the element changes or is lost, when the feature is disabled, or when a scroll step throws
 * ScrollException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.WindowsControl.Scroll.Scrollables;
using Mouse = System.Windows.Input.Mouse;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;

namespace Tobii.QuavaRia.WindowsControl.Scroll
{
    public sealed class ScrollManager : IDisposable
    {
        /// <summary>
        /// Pixels added on every side of the element's bounds to form the area the cursor may move
        /// into while scrolling without the scroll being ended.
        /// </summary>
        private static readonly Size ScrollFocusAreaMarginPixels = new Size(15, 15);
        private readonly IErrorReportingService _errorReportingService;
        private Dispatcher _dispatcher;
        /// <summary>
        /// The object used to lock the <see cref="_scrollableScannerWorker"/> during its lifetime.
        /// </summary>
        private readonly object _scannerWorkerLock = new object();
        private ScrollableScannerWorker _scrollableScannerWorker;
        private ScrollToolBarViewModel _toolBarViewModel;
        private OverlayWindowViewModel _overlayWindowViewModel;
        private IScrollable _scrollable;
        /// <summary>
        /// The element's bounds in screen pixels, grown by ScrollFocusAreaMarginPixels. Cursor
        /// points from the scanner are tested against this area.
        /// </summary>
        private Rect _scrollFocusAreaPixels;
        /// <summary>
        /// The element's bounds in device-independent units, without the margin. The toolbar, the
        /// overlay and the weight calculation all use this area.
        /// </summary>
        private Rect _scrollAreaDiu;

        private bool _isVerticalScroll;

        public ScrollManager(IErrorReportingService errorReportingService)
        {
            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            _errorReportingService = errorReportingService;

            // The toolbar and overlay windows created below belong to this same thread, so work
            // queued onto this dispatcher can reach them.
            _dispatcher = Dispatcher.CurrentDispatcher;

            _scrollableScannerWorker = new ScrollableScannerWorker(true);
            _scrollableScannerWorker.ActiveScrollableChanged += ScrollableScannerWorkerActiveScrollableChanged;
            _scrollableScannerWorker.InternalError += ScrollableScannerWorkerInternalError;

            _toolBarViewModel = new ScrollToolBarViewModel();
            _toolBarViewModel.HideToolBar += ToolBarViewModelOnHideToolbar;
            _toolBarViewModel.StartScrolling += ToolBarViewMOdelOnStartScrolling;

            ScrollToolBar = new ScrollToolBar(_toolBarViewModel, errorReportingService);

            _overlayWindowViewModel = new OverlayWindowViewModel();
            _overlayWindowViewModel.Scroll += OverlayWindowViewModelOnScroll;

            ScrollOverlayWindow = new OverlayWindow(_overlayWindowViewModel);
        }

        /// <summary>
        /// The finalizer path only drops references and never disposes the worker or the view
        /// models.
        /// </summary>
        ~ScrollManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The worker is disposed and nulled under the lock, so IsEnabled and Enable, which take
        /// the same lock, see either a live worker or null. Afterwards IsEnabled is false and
        /// Enable returns false.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (_scannerWorkerLock)
            {
                if (disposing)
                {
                    // Dispose _scrollableScannerWorker
                    if (_scrollableScannerWorker != null)
                    {
                        _scrollableScannerWorker.Dispose();
                    }
                }

                _scrollableScannerWorker = null;
            }

            // Handlers are removed before each view model is disposed. Disposing the overlay view
            // model raises Closing, which closes the overlay window.
            if (disposing)
            {
                if (_toolBarViewModel != null)
                {
                    _toolBarViewModel.HideToolBar -= ToolBarViewModelOnHideToolbar;
                    _toolBarViewModel.StartScrolling -= ToolBarViewMOdelOnStartScrolling;
                    _toolBarViewModel.Dispose();
                }

                if (_overlayWindowViewModel != null)
                {
                    _overlayWindowViewModel.Scroll -= OverlayWindowViewModelOnScroll;
                    _overlayWindowViewModel.Dispose();
                }
            }

            _dispatcher = null;
            _toolBarViewModel = null;
            _overlayWindowViewModel = null;
            _scrollable = null;
        }

        /// <summary>
        /// Indicates the 'enabled' state of the scroll system. The scroll system scans for in-focus scrollable 
        /// objects while being enabled. When disabled, no scanning is done and actively scrolling is stopped.
        /// </summary>
        public Boolean IsEnabled
        {
            get
            {
                // This property should not be accessed from multiple threads concurrently, since this is not thread safe. However, we
                // choose to lock here since it is dirt cheap, and will prevent deadlocks due to number of complicated private methods also potentially attempting to lock workerLock.
                lock (_scannerWorkerLock)
                {

                    return _scrollableScannerWorker != null && _scrollableScannerWorker.IsEnabled;
                }

            }
        }

        /// <summary>
        /// Setter for <see cref="IsEnabled"/>.
        /// </summary>
        /// <param name="isEnabled">Whether the scroll system shall be enabled or not.</param>
        public Boolean Enable(bool isEnabled)
        {
            _errorReportingService.LogDebugFormat("Setting ScrollManager.IsEnabled to {0}.", isEnabled);

            // Attempt to lock the object up until the if-else-clauses below are done. This is done because
            // FindActiveScrollableElement may set 'enabled' to false when errors
            // occur. This will cause problems if that event happens while 'enabled'
            // is being set below, in the wrong moment.
            // The reason we don't use Monitor.TryEnter() here is that the caller
            // does not want false (or any other value) to be returned if the settings
            // of the 'enabled' property is unsuccessful. We rather rely on the operation
            // "just working".
            // An exception to this rule is of course if the settings of 'enabled' fails,
            // for example if the UIElementUnderMouseScanner class threw an exception (for any reason)
            // when trying to set 'enabled' to true.
            lock (_scannerWorkerLock)
            {

                // After Dispose the worker is null and the request is refused with false.
                if (_scrollableScannerWorker == null)
                {
                    return false;
                }
                _scrollableScannerWorker.IsEnabled = isEnabled;
            }

            // Disabling forgets the element and ends any running scroll. StopScrolling's toolbar
            // refresh and the next line both leave the toolbar hidden.
            if (!isEnabled)
            {
                _scrollable = null;

                StopScrolling();
                IsToolBarVisible = false;
            }

            return true;
        }

        /// <summary>
        /// Checks the worker without the lock. After Dispose it returns false before the nulled
        /// overlay view model is read.
        /// </summary>
        public bool IsScrolling
        {
            get
            {
                if (_scrollableScannerWorker == null)
                {
                    return false;
                }

                return _overlayWindowViewModel.IsVisible;
            }
        }

        public event EventHandler IsScrollingChanged;

        public Rect ScrollArea
        {
            get
            {
                return _scrollAreaDiu;
            }
        }

        internal void UpdateToolbarVisibility()
        {
            // The toolbar is shown only while the feature is enabled and an element is known. For
            // example, once the element is lost this turns the toolbar off.
            IsToolBarVisible = IsEnabled && _scrollable != null;
        }

        public bool IsToolBarVisible
        {
            get
            {
                return _toolBarViewModel.IsVisible;
            }
            set
            {
                var wasVisible = _toolBarViewModel.IsVisible;
                // The toolbar's area is copied from the current element only when the toolbar is
                // asked to show, the feature is enabled and an element is known.
                var visible = value && IsEnabled && _scrollable != null;

                if (visible)
                {
                    _toolBarViewModel.ScrollArea = _scrollAreaDiu;
                }

                _toolBarViewModel.IsVisible = visible;

                // The view model's value is read again after the assignment, so
                // IsToolBarVisibleChanged fires only on a real change.
                if (wasVisible != _toolBarViewModel.IsVisible)
                {
                    _errorReportingService.LogDebugFormat("ScrollManager.IsToolBarVisible changed to {0}.", visible);
                    OnIsToolBarVisibleChanged();
                }
            }
        }

        public Rect ScrollToolBarBounds
        {
            get
            {
                if (!IsToolBarVisible)
                {
                    // Returns Rect.Empty while the toolbar is hidden instead of the bounds it last
                    // had.
                    return Rect.Empty;
                }

                return ScrollToolBar.ActualRect();
            }
        }

        private ScrollToolBar ScrollToolBar { get; set; }

        private OverlayWindow ScrollOverlayWindow { get; set; }

        public event EventHandler IsToolBarVisibleChanged;

        internal void StopScrolling()
        {
            // The overlay is hidden and the event raised only if a scroll was running. The toolbar
            // refresh always runs, so ending a scroll over an element that is still known brings
            // the toolbar back.
            if (IsScrolling)
            {
                _overlayWindowViewModel.Hide();

                OnIsScrollingChanged();
            }

            UpdateToolbarVisibility();
        }

        private static System.Drawing.Point GetCenter(Rect rect)
        {
            // Half the width and height are added to the corner and then truncated toward zero.
            // For example, a rect at (10, 20) sized 101 by 51 gives (60, 45).
            return new System.Drawing.Point((int)(rect.Left + rect.Width / 2), (int)(rect.Top + rect.Height / 2));
        }

        private void OnActiveElementChanged(ActiveScrollableChangedEventArgs e)
        {
            if (_scrollableScannerWorker == null)
            {
                return;
            }

            // While scrolling, any report whose cursor is still inside the element plus its margin
            // is ignored, so what the scanner finds under the cursor there cannot end the scroll.
            if (IsScrolling)
            {
                if (_scrollFocusAreaPixels.Contains(e.CursorPoint))
                {
                    return;
                }
            }

            if (e.Scrollable != null && e.IsInForeground && IsEnabled)
            {
                // Elements are compared with Equals, so a repeated report of the same element
                // keeps the current areas and the running scroll.
                if (_scrollable == null || !_scrollable.Equals(e.Scrollable))
                {
                    _scrollable = e.Scrollable;
                    _scrollFocusAreaPixels = _scrollable.BoundingRectangle;
                    _scrollFocusAreaPixels.Inflate(ScrollFocusAreaMarginPixels);
                    _scrollAreaDiu = ScreenArea.PixelsToDiu(_scrollable.BoundingRectangle);

                    // A different element ends any running scroll. StopScrolling also re-evaluates
                    // the toolbar for the new element.
                    StopScrolling();
                }

                // These settings are refreshed on every report, not only when the element changes,
                // so the toolbar follows the element's current scroll abilities.
                if (_scrollable != null)
                {
                    _toolBarViewModel.ScrollMethod = _scrollable.ScrollMethod;
                    _toolBarViewModel.VerticalScrollEnabled = _scrollable.HasVerticalScroll;
                    _toolBarViewModel.HorizontalScrollEnabled = _scrollable.HasHorizontalScroll;
                }
            }
            else
            {
                // A report with no element, a background element or a disabled manager drops the
                // element. StopScrolling then also hides the toolbar.
                if (_scrollable != null)
                {
                    _scrollable = null;
                    StopScrolling();
                }
            }
        }

        private void ToolBarViewModelOnHideToolbar(object sender, EventArgs e)
        {
            IsToolBarVisible = false;
        }

        private void ShowOverlayWindow()
        {
            if (_scrollable != null)
            {
                _overlayWindowViewModel.Show(_isVerticalScroll, _scrollAreaDiu);
            }
            else
            {
                _overlayWindowViewModel.Hide();
            }
        }

        private void ToolBarViewMOdelOnStartScrolling(object sender, ScrollToolBarViewModel.StartScrollEventArgs e)
        {
            // A second start request is ignored while the overlay is already shown.
            if (IsScrolling)
            {
                return;
            }

            // The direction is stored before ShowOverlayWindow because that method passes it to
            // the overlay, and CalculateScrollWeights reads it on every step.
            _isVerticalScroll = e.IsVertical;

            IsToolBarVisible = false;
            ShowOverlayWindow();

            if (_scrollable != null)
            {
                _scrollable.StartScrollSequence();
            }

            OnIsScrollingChanged();
        }

        private void OnIsScrollingChanged()
        {
            EventHandler isScrollingChanged = IsScrollingChanged;

            if (isScrollingChanged != null)
            {
                isScrollingChanged(this, EventArgs.Empty);
            }
        }

        private void OnIsToolBarVisibleChanged()
        {
            EventHandler isToolBarVisibleChanged = IsToolBarVisibleChanged;

            if (isToolBarVisibleChanged != null)
            {
                isToolBarVisibleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs for each cursor report from the overlay, roughly every 100 ms. A ScrollException
        /// ends the scroll; other exceptions are not caught here.
        /// </summary>
        private void OverlayWindowViewModelOnScroll(object sender, ScrollEventArgs e)
        {
            if (_scrollable != null)
            {
                double distance = CalculateScrollWeights(e.Coordinate);
                try
                {
                    _scrollable.Scroll(distance, _isVerticalScroll);
                }
                catch (ScrollException)
                {
                    StopScrolling();
                }
            }
        }

        /// <summary>
        /// Maps the pointer to a weight between -1/3 and 1/3. The weight is zero outside the scroll
        /// area or in the middle band, negative near the top or left edge, and positive near the
        /// bottom or right edge. For example, in a vertical scroll over an area 400 high, a pointer
        /// 40 from the top is 0.1 normalized, which gives (0.1 / 0.25) - 1 = -0.6, and dividing by
        /// 3 gives -0.2.
        /// </summary>
        private double CalculateScrollWeights(Point screenPointDiu)
        {
            double scrollWeight = 0.0;
            if (_scrollAreaDiu.Contains(screenPointDiu))
            {
                Point pointInScrollArea = new Point(screenPointDiu.X - _scrollAreaDiu.Left, screenPointDiu.Y - _scrollAreaDiu.Top);

                Point normalizedPoint = new Point(pointInScrollArea.X / _scrollAreaDiu.Width, pointInScrollArea.Y / _scrollAreaDiu.Height);

                if (_isVerticalScroll)
                {
                    scrollWeight = calcWeight(normalizedPoint.Y);
                }
                else
                {
                    scrollWeight = calcWeight(normalizedPoint.X);
                }
            }
            scrollWeight /= 3d;
            return scrollWeight;
        }

        /// <summary>
        /// Piecewise linear: the weight rises from -1 at 0 to 0 at 0.25, stays at zero up to 0.7,
        /// then rises from 0 to 1 at 1.0. For example, 0.85 gives 0.15 / 0.3 = 0.5. The zero band
        /// is not centred, so the low edge zone is shorter than the high one.
        /// </summary>
        private double calcWeight(double normalizedPointPos)
        {
            double _weight;
            if (normalizedPointPos <= 0.25)
            {
                _weight = (normalizedPointPos / 0.25) - 1.0;
            }
            else if (normalizedPointPos >= 0.7)
            {
                _weight = (normalizedPointPos - 0.7) / (1.0 - 0.7);
            }
            else
            {
                _weight = 0.0;
            }
            return _weight;
        }

        private void ScrollableScannerWorkerActiveScrollableChanged(object sender, ActiveScrollableChangedEventArgs e)
        {
            // BeginInvoke queues the call without waiting for it, so the worker's thread does not
            // wait for it, and OnActiveElementChanged always runs on the manager's dispatcher
            // thread.
            _dispatcher.BeginInvoke(new Action<ActiveScrollableChangedEventArgs>(OnActiveElementChanged), e);
        }

        private void ScrollableScannerWorkerInternalError(object sender, ScrollableScannerWorkerErrorEventArgs e)
        {
            // The error is only logged. The worker, the tracked element and any running scroll are
            // left as they are.
            _errorReportingService.LogError("Received an InternalError event from the ScrollableScannerWorker.", e.Exception);
        }
    }
}
