using System;
using System.Collections.Generic;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Common.EyeTracking;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom
{
    /// <summary>
    /// Handles all logic and collaborative work between ZoomModelFactory and ZoomSelectionMethod.
    /// </summary>
    public class ZoomContext : IZoomContext
    {
        private readonly ZoomAbortHandler _zoomAbortHandler;
        private readonly IRefreshPump _refreshPump;
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IZoomBounds _zoomBounds;
        private readonly ITrigger _starvationTrigger;
        private readonly List<object> _vetoMembers;
        private DiuPoint _selectionPoint;
        private ITransformationCalculator _scalingCalculator;


        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomContext" /> class.
        /// </summary>
        /// <param name="refreshPump">The refresh pump whose refreshes are used for zooming.</param>
        /// <param name="coordinateProvider">The provider of gaze coordinates.</param>
        /// <param name="zoomBounds">The zoom bounds.</param>
        /// <param name="dateTimeProvider">The provider for the current DateTime.</param>
        /// <param name="starvationTrigger">Trigger for when gaze starvation has occurred.</param>
        /// <param name="regionInteractionUiAccessPoint">Provides access to region interaction UI thread</param>
        /// <exception cref="System.ArgumentNullException">If some of the arguments are null.</exception>
        public ZoomContext(IRefreshPump refreshPump,
            ICoordinateProvider coordinateProvider,
            IZoomBounds zoomBounds, 
            IDateTimeProvider dateTimeProvider,
            ITrigger starvationTrigger,
            IRegionInteractionUiAccessPoint regionInteractionUiAccessPoint)
        {
            if (refreshPump == null)
                throw new ArgumentNullException("refreshPump");
            if (coordinateProvider == null)
                throw new ArgumentNullException("coordinateProvider");
            if (zoomBounds == null)
                throw new ArgumentNullException("zoomBounds");

            // The abort threshold is read from the global settings once, in milliseconds, so later
            // changes to the setting do not affect this context.
            int zoomTimeout = SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.ZoomAbortThreshold);
            _zoomAbortHandler = new ZoomAbortHandler(zoomBounds, dateTimeProvider, zoomTimeout);
            _refreshPump = refreshPump;
            _coordinateProvider = coordinateProvider;
            _zoomBounds = zoomBounds;
            _starvationTrigger = starvationTrigger;

            // Subscribed for the whole lifetime of the context and never removed here; refreshes
            // only act while a zoom is initiated.
            _refreshPump.Refreshed += RefreshedHandler;
            _vetoMembers = new List<object>();

            RegionInteractionUiAccessPoint = regionInteractionUiAccessPoint;
        }

        /// <summary>
        /// Occurs when a zoom action is about to begin.
        /// </summary>
        public event EventHandler<PreparingZoomEventArgs> PreparingZoom;

        /// <summary>
        /// Occurs when a zoom action should begin.
        /// </summary>
        public event EventHandler<ZoomStartingEventArgs> ZoomStarting;

        /// <summary>
        /// Occurs after a zoom action has been initiated.
        /// </summary>
        public event EventHandler<ZoomStartedEventArgs> ZoomStarted;

        /// <summary>
        /// Occurs when the zoom action should end.
        /// </summary>
        public event EventHandler<ZoomEndingEventArgs> ZoomEnding;

        /// <summary>
        /// Occurs after a zoom action has ended.
        /// </summary>
        public event EventHandler<ZoomEndedEventArgs> ZoomEnded;

        /// <summary>
        /// Occurs when the zoom will be aborted.
        /// </summary>
        public event EventHandler<ZoomAbortingEventArgs> ZoomAborting;

        /// <summary>
        /// Occurs when the zoom was successfully aborted, before returning to working screen.
        /// </summary>
        public event EventHandler<ZoomAbortedEventArgs> ZoomAborted;

        /// <summary>
        /// Occurs when the zoom window was canceled before zoom beginning.
        /// </summary>
        public event EventHandler<ZoomCanceledEventArgs> ZoomCanceled;

        /// <summary>
        /// Occurs when the zooming factor changes.
        /// </summary>
        public event EventHandler<ScalingChangedEventArgs> ScalingChanged;

        /// <summary>
        /// Occurs after a zoom action has been confirmed.
        /// </summary>
        public event EventHandler<ZoomActionConfirmedEventArgs> ZoomActionConfirmed;

        /// <summary>
        /// Occurs after a zoom action has been discarded.
        /// </summary>
        public event EventHandler<ZoomActionDiscardedEventArgs> ZoomActionDiscarded;

        /// <summary>
        /// Gets a bool describing whether a zoom has been initiated.
        /// </summary>
        public bool IsZoomingInitiated { get; private set; }

        /// <summary>
        /// Gets a bool describing whether a zoom has started.
        /// </summary>
        public bool HasZoomingStarted { get; private set; }

        public IRegionInteractionUiAccessPoint RegionInteractionUiAccessPoint { get; private set; }

        /// <summary>
        /// Prepares and initiates a zoom action, or cancels it if the start point is outside the working area.
        /// </summary>
        /// <param name="startPoint">The starting point of the zoom action.</param>
        /// <param name="scalingCalculator">The calculator used for the scaling.</param>
        public void BeginZooming(DiuPoint startPoint, ITransformationCalculator scalingCalculator)
        {
            if (IsZoomingInitiated)
            {
                // Only one zoom can run per context at a time.
                throw new InvalidOperationException("Cannot begin new zoom, zoom already in progress.");
            }
            _scalingCalculator = scalingCalculator;
            if (_zoomBounds.WithinWorkingAreaMargin(startPoint))
            {
                _zoomAbortHandler.Reset();
                // The window must be placed before PreparingZoom so handlers see the new bounds.
                _zoomBounds.PlaceZoomWindowBoundsAround(startPoint);
                OnPreparingZoom(new PreparingZoomEventArgs());
                _starvationTrigger.Triggered += TrackingLostTriggeredHandler;
                _scalingCalculator.PrepareTransformation(startPoint);
                UpdateScalingChanged();
                // Veto members are cleared before ZoomStarting so that handlers of that event can
                // register themselves for this zoom.
                _vetoMembers.Clear();
                OnZoomStarting(new ZoomStartingEventArgs());
                // Set only after ZoomStarting, so a ReportReadyForZoom made during that event does
                // not start the zoom early.
                IsZoomingInitiated = true;
                _coordinateProvider.CoordinateChanged += CoordinateChangedHandler;
                // With no veto members the zoom starts right away; otherwise it starts when the
                // last one reports ready.
                TryStartZoom();
            }
            else
            {
                OnZoomCanceled(new ZoomCanceledEventArgs());
            }
        }

        /// <summary>
        /// Raises the ZoomEnding event.
        /// </summary>
        public void EndZooming()
        {
            if (!IsZoomingInitiated)
            {
                throw new InvalidOperationException("Cannot end zoom, not currently zooming.");
            }

            // Ending before all veto members are ready is treated as an abort, so no selection
            // point is produced.
            if (!HasZoomingStarted)
            {
                AbortZooming();
                return;
            }

            // The point must be taken before ResetZoom, which stops the calculator and clears it.
            _selectionPoint = _scalingCalculator.CalculateSelectionPoint();
            OnZoomEnding(new ZoomEndingEventArgs(_selectionPoint));

            ResetZoom();

            OnZoomEnded(new ZoomEndedEventArgs(_selectionPoint));
        }

        /// <summary>
        /// Raises the ZoomAborting and ZoomAborted events.
        /// </summary>
        public void AbortZooming()
        {
            if (!IsZoomingInitiated)
            {
                throw new InvalidOperationException("Cannot abort zoom, not currently zooming.");
            }

            OnZoomAborting(new ZoomAbortingEventArgs());

            ResetZoom();

            OnZoomAborted(new ZoomAbortedEventArgs());
        }

        /// <summary>
        /// Raises the ZoomActionConfirm event.
        /// </summary>
        public void ConfirmZoomAction()
        {
            // Reports the point from the last ended zoom; it can be called at any time without a
            // state check.
            OnActionConfirmed(new ZoomActionConfirmedEventArgs(_selectionPoint));
        }

        /// <summary>
        /// Raises the ZoomActionDiscarded event.
        /// </summary>
        public void DiscardZoomAction()
        {
            OnActionDiscarded(new ZoomActionDiscardedEventArgs());
        }

        /// <summary>
        /// Adds a member to the list of veto members.
        /// </summary>
        public void RegisterVetoMember(object vetoMember)
        {
            _vetoMembers.Add(vetoMember);
        }

        /// <summary>
        /// Removes a member from the list of veto members.
        /// </summary>
        public void ReportReadyForZoom(object vetoMember)
        {
            // Unknown or already-removed members are ignored, so a repeated report never starts
            // the zoom twice.
            if (_vetoMembers.Contains(vetoMember))
            {
                _vetoMembers.Remove(vetoMember);
                TryStartZoom();
            }
        }

        /// <summary>
        /// The preparing zoom.
        /// </summary>
        protected virtual void OnPreparingZoom(PreparingZoomEventArgs e)
        {
            EventHandler<PreparingZoomEventArgs> handler = PreparingZoom;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the zoom is starting.
        /// </summary>
        protected virtual void OnZoomStarting(ZoomStartingEventArgs e)
        {
            var handler = ZoomStarting;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the zoom is aborting.
        /// </summary>
        protected virtual void OnZoomAborting(ZoomAbortingEventArgs e)
        {
            var handler = ZoomAborting;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the zoom is aborted.
        /// </summary>
        protected virtual void OnZoomAborted(ZoomAbortedEventArgs e)
        {
            var handler = ZoomAborted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the zoom has finished priming and is ready to go.
        /// </summary>
        protected virtual void OnZoomStarted(ZoomStartedEventArgs e)
        {
            var handler = ZoomStarted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the zoom is ending.
        /// </summary>
        protected virtual void OnZoomEnding(ZoomEndingEventArgs e)
        {
            var handler = ZoomEnding;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the zoom has ended.
        /// </summary>
        protected virtual void OnZoomEnded(ZoomEndedEventArgs e)
        {
            var handler = ZoomEnded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the zoom window has been closed before zoom was initiated.
        /// </summary>
        protected virtual void OnZoomCanceled(ZoomCanceledEventArgs e)
        {
            var handler = ZoomCanceled;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        /// <summary>
        /// Occurs when scaling has changed.
        /// </summary>
        /// <param name="e">The <see cref="ScalingChangedEventArgs"/> with the information on scaling factor an center.</param>
        protected virtual void OnScalingChanged(ScalingChangedEventArgs e)
        {
            var handler = ScalingChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        /// <summary>
        /// Occurs when a zoom action has been confirmed.
        /// </summary>
        protected virtual void OnActionConfirmed(ZoomActionConfirmedEventArgs e)
        {
            var handler = ZoomActionConfirmed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        /// <summary>
        /// Occurs when a zoom action has been discarded.
        /// </summary>
        protected virtual void OnActionDiscarded(ZoomActionDiscardedEventArgs e)
        {
            var handler = ZoomActionDiscarded;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        /// <summary>
        /// Starts zoom if the preconditions are met.
        /// </summary>
        private void TryStartZoom()
        {
            // Guards against starting after an abort or before BeginZooming has finished its
            // setup.
            if (_vetoMembers.Count != 0 || !IsZoomingInitiated)
            {
                return;
            }
            HasZoomingStarted = true;
            _scalingCalculator.StartTransformation();
            _refreshPump.StartPumping();
            OnZoomStarted(new ZoomStartedEventArgs());
        }
        
        /// <summary>
        /// Updates the zoom factor.
        /// </summary>
        private void UpdateScalingChanged()
        {
            OnScalingChanged(new ScalingChangedEventArgs(_scalingCalculator.CalculateScaling()));
        }

        /// <summary>
        /// Resets the zoom features after the zoom has ended.
        /// </summary>
        private void ResetZoom()
        {
            // The pump is only started in TryStartZoom, so it is only stopped when the zoom
            // actually started.
            if (HasZoomingStarted)
            {
                _refreshPump.StopPumping();
            }

            IsZoomingInitiated = false;
            HasZoomingStarted = false;
            _scalingCalculator.StopTransformation();
            // Cleared so that a later EndZooming or refresh cannot use the calculator of a
            // finished zoom.
            _scalingCalculator = null;
            _starvationTrigger.Triggered -= TrackingLostTriggeredHandler;
            _coordinateProvider.CoordinateChanged -= CoordinateChangedHandler;
        }

        /// <summary>
        /// Raises the ZoomAborting and ZoomAborted events.
        /// </summary>
        private void TrackingLostTriggeredHandler(object sender, TriggeredEventArgs<object> e)
        {
            if (IsZoomingInitiated)
            {
                AbortZooming();
            }
        }

        /// <summary>
        /// Refreshed handler.
        /// </summary>
        private void RefreshedHandler(object sender, RefreshedEventArgs e)
        {
            if (IsZoomingInitiated)
            {
                UpdateScalingChanged();
            }
        }

        /// <summary>
        /// Event handler for when coordinate changes.
        /// </summary>
        /// <param name="e">Where the gaze is currently located.</param>
        private void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
        {
            var shouldAbort = _zoomAbortHandler.ZoomShouldBeAborted(e.Coordinate.AsPoint());

            if (shouldAbort)
            {
                // This path repeats AbortZooming without its state check, because this handler is
                // only subscribed while a zoom is initiated.
                OnZoomAborting(new ZoomAbortingEventArgs());
                ResetZoom();
                OnZoomAborted(new ZoomAbortedEventArgs());
            }
        }
    }
}
