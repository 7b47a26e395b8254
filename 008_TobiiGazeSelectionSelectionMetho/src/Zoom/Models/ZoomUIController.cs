/*
 * Drives the zoom overlay window from the zoom context's events. The constructor creates a
 * background surface at opacity 0 and shows it, so later steps only change its opacity and owner.
 * Each event handler re-posts itself to the given dispatcher with Send priority when called off
 * that thread. Zoom start makes the surface visible, and zoom end either closes it or moves into a
 * confirmation step. Confirm or discard then closes it, and abort closes it at once. Dispose
 * detaches the handlers and releases the window, view model and cursor.
 */
namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    using System;
    using System.Windows.Threading;
    using Common;
    using Common.Mouse;
    using Common.Settings;
    using ZalreRia.SharedComponents.Utilities;
    using ViewModels;
    using Views;
	using SelectionMethods.ClickMarker;
    using ZalreRia.SharedComponents.DisplayAreaHandling;

    /// <summary>
    /// Owns the background surface and its view model for its whole lifetime.
    /// </summary>
    public class ZoomUIController : DisposableBase, IZoomUIController
    {
        private readonly IZoomContext _context;
        private readonly BackgroundSurfaceViewModel _backgroundSurfaceViewModel;
        private readonly Dispatcher _dispatcher;
	    /// <summary>
	    /// Used to mark selection points, either right after zoom ends or after confirmation.
	    /// </summary>
	    private readonly IClickMarker _clickMarker;
        private BackgroundSurface _backgroundSurface;
        private ITransparentCursor _transparentCursor;
        /// <summary>
        /// Holds the feedback parent that was in place before the confirmation step, so it can be
        /// restored afterwards.
        /// </summary>
        private System.Windows.Window _regionInteractionFeedbackParent;

        /// <summary>Initializes a new instance of the <see cref="ZoomUIController" /> class.</summary>
        /// <param name="dispatcher">Main GUI thread.</param>
        /// <param name="context">Zoom context.</param>
        /// <param name="zoomBounds">The bounds of the zoom area.</param>
        /// <param name="settingsStore">The settings store.</param>
        public ZoomUIController(
            Dispatcher dispatcher,
            IZoomContext context,
            IZoomBounds zoomBounds,
            ISettingsStore settingsStore)
            : this(
                dispatcher,
                context,
                zoomBounds,
                new ClickMarkerController(settingsStore),
                new TransparentCursor())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ZoomUIController" /> class.</summary>
        /// <param name="dispatcher">Main GUI thread.</param>
        /// <param name="context">Zoom context.</param>
        /// <param name="zoomBounds">The bounds of the zoom area.</param>
        /// <param name="clickMarker">The click marker implementation to use</param>
        /// <param name="transparentCursor">The transparent cursor implementation to use</param>
        public ZoomUIController(
            Dispatcher dispatcher,
            IZoomContext context,
            IZoomBounds zoomBounds,
            IClickMarker clickMarker,
            ITransparentCursor transparentCursor)
        {
            // Only these three arguments are checked; clickMarker and transparentCursor are stored
            // as given.
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (zoomBounds == null)
            {
                throw new ArgumentNullException("zoomBounds");
            }

            _context = context;
            _backgroundSurfaceViewModel = new BackgroundSurfaceViewModel(context, zoomBounds);
            // The surface is shown at opacity 0 during construction, so showing the zoom later
            // only needs a new owner and opacity 1 rather than a new window.
            _backgroundSurface = new BackgroundSurface
            {
                DataContext = _backgroundSurfaceViewModel,
                Title = "GazeSelectionZoomWindow"
            };
            _backgroundSurface.Opacity = 0;
            _backgroundSurface.Show();
            _dispatcher = dispatcher;
			_clickMarker = clickMarker;
            _transparentCursor = transparentCursor;

            // Every subscription made here is removed in Dispose.
            _context.ZoomStarting += this.ZoomStartingHandler;
            _context.ZoomEnding += this.ZoomEndingHandler;
            _context.ZoomAborting += this.ZoomAbortingHandler;
            _context.ZoomActionConfirmed += this.ZoomActionConfirmedHandler;
            _context.ZoomActionDiscarded += this.ZoomActionDiscardedHandler;
        }

        /// <summary>
        /// Read on each zoom end and confirmation, so it can be changed between zooms.
        /// </summary>
        public bool ShouldShowClickMarker { get; set; }

        /// <summary>
        /// When true, a zoom end opens the confirmation step instead of closing the zoom, and any
        /// click marker waits until the action is confirmed.
        /// </summary>
        public bool ShouldRequestConfirmationAfterZoom { get; set; }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _context.ZoomStarting -= this.ZoomStartingHandler;
                _context.ZoomEnding -= this.ZoomEndingHandler;
                _context.ZoomAborting -= this.ZoomAbortingHandler;
                _context.ZoomActionConfirmed -= this.ZoomActionConfirmedHandler;
                _context.ZoomActionDiscarded -= this.ZoomActionDiscardedHandler;

                // The parent is restored only while the background surface is still the current
                // parent, so a parent set elsewhere in the meantime is kept.
                if (_context.RegionInteractionUiAccessPoint != null
                    && _context.RegionInteractionUiAccessPoint.RegionInteractionFeedbackWindowParent == _backgroundSurface)
                {
                    _context.RegionInteractionUiAccessPoint.RegionInteractionFeedbackWindowParent = _regionInteractionFeedbackParent;
                }

                if (_backgroundSurface != null)
                {
                    _backgroundSurface.Close();
                }

                _backgroundSurfaceViewModel.Dispose();

                if (_transparentCursor != null)
                {
                    _transparentCursor.Dispose();
                    _transparentCursor = null;
                }
            }
        }

        private void ZoomStartingHandler(object sender, ZoomStartingEventArgs e)
        {
            // Called directly on the UI thread; from any other thread it is queued with Send
            // priority, the highest dispatcher priority.
            if (_dispatcher.CheckAccess())
            {
                this.ShowZoom();
            }
            else
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(this.ShowZoom));
            }
        }

        private void ShowZoom()
        {
            _transparentCursor.OverrideDefaultCursor();

            // The surface is owned by the keyboard window when that window exists, otherwise by
            // the taskbar, which keeps the z-order tied to that owner.
            var keyboardWindow = WindowExtensions.GetWindowHandle("GazeSelectionKeyboardWindow");
            if (keyboardWindow != IntPtr.Zero)
            {
                _backgroundSurface.SetOwner(keyboardWindow);
            }
            else
            {
                _backgroundSurface.SetOwner("TaskbarWindow");
            }

            _backgroundSurface.BringToTop();
            _backgroundSurface.Show();
            _backgroundSurface.Opacity = 1;
        }

        private void CloseZoom()
        {
            // Closing hides the surface by opacity and does not close the window, so the same
            // surface is reused by the next zoom.
            if (_context.RegionInteractionUiAccessPoint != null
                && _context.RegionInteractionUiAccessPoint.RegionInteractionFeedbackWindowParent == _backgroundSurface)
            {
                _context.RegionInteractionUiAccessPoint.RegionInteractionFeedbackWindowParent = _regionInteractionFeedbackParent;
            }

            if (_backgroundSurface != null)
            {
                _backgroundSurface.Opacity = 0;
            }
        }

        private void ShowConfirmationStepForSelectionPoint(DiuPoint selectionPoint)
        {
            if (_context.RegionInteractionUiAccessPoint != null)
            {
                // The previous parent is saved before the surface takes over; if there is no
                // access point, the saved value from an earlier step is left as it was.
                _regionInteractionFeedbackParent = _context.RegionInteractionUiAccessPoint.RegionInteractionFeedbackWindowParent;
                _context.RegionInteractionUiAccessPoint.RegionInteractionFeedbackWindowParent = _backgroundSurface;
            }

            _backgroundSurfaceViewModel.ZoomWindow.SetupForSafeClickConfirmation(selectionPoint);
        }

        private void CloseConfirmationZoomWindow()
        {
            _backgroundSurfaceViewModel.ZoomWindow.CloseSafeClickConfirmation();
            this.CloseZoom();
        }

        private void ZoomEndingHandler(object sender, ZoomEndingEventArgs e)
        {
            if (_dispatcher.CheckAccess())
            {
                // With the marker on and confirmation off, the point is marked now; with both on,
                // nothing is marked here and ZoomActionConfirmedHandler marks it once the user
                // confirms.
                if (this.ShouldShowClickMarker && !this.ShouldRequestConfirmationAfterZoom)
                {
					_clickMarker.Mark(e.SelectionPoint);
                }

                if (this.ShouldRequestConfirmationAfterZoom)
                {
                    this.ShowConfirmationStepForSelectionPoint(e.SelectionPoint);
                }
                else
                {
                    this.CloseZoom();
                }
            }
            else
            {
                // The handler re-posts itself with the same sender and arguments, and on the UI
                // thread CheckAccess is true, so the first branch runs.
                _dispatcher.BeginInvoke(
                    DispatcherPriority.Send,
                    new Action<object, ZoomEndingEventArgs>(this.ZoomEndingHandler),
                    sender,
                    e);
            }
        }

        private void ZoomAbortingHandler(object sender, ZoomAbortingEventArgs e)
        {
            if (_dispatcher.CheckAccess())
            {
                this.CloseZoom();
            }
            else
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(this.CloseZoom));
            }
        }

        private void ZoomActionConfirmedHandler(object sender, ZoomActionConfirmedEventArgs eventArgs)
        {
            if (_dispatcher.CheckAccess())
            {
				// The marker is drawn here only when ShouldShowClickMarker is set.
				if (this.ShouldShowClickMarker)
				{
					_clickMarker.Mark(eventArgs.SelectionPoint);
				}
                // After confirmation, the zoom window's confirmation setup is torn down and the
                // surface is hidden, which also restores the saved feedback parent.
                this.CloseConfirmationZoomWindow();
            }
            else
            {
                this._dispatcher.BeginInvoke(
                    DispatcherPriority.Send,
                    new Action<object, ZoomActionConfirmedEventArgs>(this.ZoomActionConfirmedHandler),
                    sender,
                    eventArgs);
            }
        }

        private void ZoomActionDiscardedHandler(object sender, ZoomActionDiscardedEventArgs eventArgs)
        {
            if (_dispatcher.CheckAccess())
            {
                // A discarded action closes the same way as a confirmed one but never marks the
                // point.
                this.CloseConfirmationZoomWindow();
            }
            else
            {
                this._dispatcher.BeginInvoke(
                    DispatcherPriority.Send,
                    new Action<object, ZoomActionDiscardedEventArgs>(this.ZoomActionDiscardedHandler),
                    sender,
                    eventArgs);
            }
        }
    }
}
