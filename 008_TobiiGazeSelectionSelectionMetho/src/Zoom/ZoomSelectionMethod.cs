using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.SelectionMethods.Zoom
{
    /// <summary>
    /// Facilitates selection by zooming into a gaze area.
    /// </summary>
    public class ZoomSelectionMethod : DisposableBase
    {
        private readonly IZoomContext _context;
        private readonly IZoomUIController _zoomUIController;
        private readonly ITransformationCalculator _scalingCalculator;
        private readonly bool _showClickMarker;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomSelectionMethod"/> class.
        /// </summary>
        /// <param name="context">The related zoom context.</param>
        /// <param name="zoomUIController">The zoom UI.</param>
        /// <param name="scalingCalculator">The matrix calculator.</param>
        public ZoomSelectionMethod(IZoomContext context, IZoomUIController zoomUIController, ITransformationCalculator scalingCalculator)
            : this(context, zoomUIController, scalingCalculator, true) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomSelectionMethod"/> class.
        /// </summary>
        /// <param name="context">The related zoom context.</param>
        /// <param name="zoomUIController">The zoom UI.</param>
        /// <param name="scalingCalculator">The matrix calculator.</param>
        /// <param name="showClickMarker">Determines if the object should show a crosshair where the zoom was made.</param>
        public ZoomSelectionMethod(IZoomContext context, IZoomUIController zoomUIController, ITransformationCalculator scalingCalculator, bool showClickMarker) :
            this(context, zoomUIController, scalingCalculator, showClickMarker, false) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomSelectionMethod"/> class.
        /// </summary>
        /// <param name="context">The related zoom context.</param>
        /// <param name="zoomUIController">The zoom UI.</param>
        /// <param name="scalingCalculator">The matrix calculator.</param>
        /// <param name="showClickMarker">Determines if the object should show a crosshair where the zoom was made.</param>
        /// <param name="showConfirmationButton">Determines if the object should ask for action confirmation after a zoom action.</param>
        public ZoomSelectionMethod(IZoomContext context, IZoomUIController zoomUIController, ITransformationCalculator scalingCalculator, bool showClickMarker, bool showConfirmationButton)
        {
            _context = context;
            _context.ZoomStarted += ZoomStartedHandler;
            _context.ZoomEnded += ZoomEndedHandler;
            _context.ZoomAborted += ZoomAbortedHandler;
            _context.ZoomCanceled += ZoomCanceledHandler;
            // The handlers are subscribed for the lifetime of this object; Dispose removes all
            // six.
            _context.ZoomActionConfirmed += ZoomActionConfirmed;
            _context.ZoomActionDiscarded += ZoomActionDiscarded;
            _scalingCalculator = scalingCalculator;
            _zoomUIController = zoomUIController;
            _showClickMarker = showClickMarker;
            ShowConfirmationButton = showConfirmationButton;
        }

        /// <summary>
        /// Occurs when a selection is about to start.
        /// </summary>
        public event System.EventHandler<SelectionStartedEventArgs> SelectionStarted;

        /// <summary>
        /// Occurs when a selection has successfully been made.
        /// </summary>
        public event System.EventHandler<SelectionDoneEventArgs> SelectionDone;

        /// <summary>
        /// Occurs when a selection has not been made.
        /// </summary>
        public event System.EventHandler<SelectionAbortedEventArgs> SelectionAborted;

        /// <summary>
        /// Occurs when the zoom window has been closed before zoom was initiated.
        /// </summary>
        public event System.EventHandler<SelectionCanceledEventArgs> SelectionCanceled;

        /// <summary>
        /// Occurs when the selection has been confirmed.
        /// </summary>
        public event System.EventHandler<SelectionConfirmedEventArgs> SelectionConfirmed;

        /// <summary>
        /// Occurs when the selection has been discarded.
        /// </summary>
        public event System.EventHandler<SelectionDiscardedEventArgs> SelectionDiscarded;

        /// <summary>
        /// Provides information if UI should show an "yes/no" button after zooming.
        /// </summary>
        public bool ShowConfirmationButton { get; private set; }

        /// <summary>
        /// Starts the zooming process based on the gaze's current location.
        /// </summary>
        /// <param name="startPoint">The original gaze point.</param>
        public void BeginSelecting(DiuPoint startPoint)
        {
            ThrowIfDisposed();
            // Reapplied on every selection because the controller is shared and its flags may have
            // been changed elsewhere.
            _zoomUIController.ShouldShowClickMarker = _showClickMarker;
            _zoomUIController.ShouldRequestConfirmationAfterZoom = ShowConfirmationButton;

            // The UI flags are set before the zoom begins, so they are already in place when the
            // zoom starts or is canceled.
            _context.BeginZooming(startPoint, _scalingCalculator);
        }

        /// <summary>
        /// Ends the zooming process and retrieves the location where the user has zoomed into.
        /// </summary>
        public void EndSelecting()
        {
            ThrowIfDisposed();
            _context.EndZooming();
        }

        /// <summary>
        /// Aborts the zooming process.
        /// </summary>
        public void AbortSelecting()
        {
            ThrowIfDisposed();
            _context.AbortZooming();
        }

        /// <summary>
        /// Discards the zoom action.
        /// </summary>
        public void DiscardSelecting()
        {
            ThrowIfDisposed();
            _context.DiscardZoomAction();
        }

        protected override void Dispose(bool disposeManaged)
        {
            // Unsubscribing stops a disposed method from relaying context events, since the
            // context can outlive it.
            if (disposeManaged)
            {
                _context.ZoomEnded -= ZoomEndedHandler;
                _context.ZoomAborted -= ZoomAbortedHandler;
                _context.ZoomCanceled -= ZoomCanceledHandler;
                _context.ZoomStarted -= ZoomStartedHandler;
                _context.ZoomActionConfirmed -= ZoomActionConfirmed;
                _context.ZoomActionDiscarded -= ZoomActionDiscarded;
            }
        } 

        /// <summary>
        /// Occurs when a selection is about to start.
        /// </summary>
        protected virtual void OnSelectionStarted(SelectionStartedEventArgs e)
        {
            var handler = SelectionStarted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when a selection has successfully been made.
        /// </summary>
        protected virtual void OnSelectionDone(SelectionDoneEventArgs e)
        {
            var handler = SelectionDone;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when a selection has not been made.
        /// </summary>
        protected virtual void OnSelectionAborted(SelectionAbortedEventArgs e)
        {
            var handler = SelectionAborted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the zoom window has been closed before zoom was initiated.
        /// </summary>
        protected virtual void OnSelectionCanceled(SelectionCanceledEventArgs e)
        {
            var handler = SelectionCanceled;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the selection has been confirmed.
        /// </summary>
        protected virtual void OnSelectionConfirmed(SelectionConfirmedEventArgs e)
        {
            var handler = SelectionConfirmed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the selection has been discarded.
        /// </summary>
        protected virtual void OnSelectionDiscarded(SelectionDiscardedEventArgs e)
        {
            var handler = SelectionDiscarded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void ZoomStartedHandler(object sender, ZoomStartedEventArgs e)
        {
            OnSelectionStarted(new SelectionStartedEventArgs());
        }

        private void ZoomEndedHandler(object sender, ZoomEndedEventArgs e)
        {
            // Done carries the point computed when the zoom ended.
            OnSelectionDone(new SelectionDoneEventArgs(e.SelectionPoint));
        }

        private void ZoomAbortedHandler(object sender, ZoomAbortedEventArgs e)
        {
            // Both explicit aborts, gaze leaving the zoom area and lost tracking arrive here, and
            // they cannot be told apart.
            OnSelectionAborted(new SelectionAbortedEventArgs());
        }

        private void ZoomCanceledHandler(object sender, ZoomCanceledEventArgs e)
        {
            // Canceled means the start point was outside the working area, so no zoom ever began.
            OnSelectionCanceled(new SelectionCanceledEventArgs());
        }

        private void ZoomActionConfirmed(object sender, ZoomActionConfirmedEventArgs e)
        {
            // The confirmation event does not carry the point; listeners must keep the one
            // delivered with SelectionDone.
            OnSelectionConfirmed(new SelectionConfirmedEventArgs());
        }

        private void ZoomActionDiscarded(object sender, ZoomActionDiscardedEventArgs e)
        {
            OnSelectionDiscarded(new SelectionDiscardedEventArgs());
        }

        private void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                // Guards every public entry point, so a disposed instance cannot begin or end
                // zooms on the shared context.
                throw new System.ObjectDisposedException("Instance of type ZoomSelectionMethod has been disposed.");
            }
        }
    }
}
