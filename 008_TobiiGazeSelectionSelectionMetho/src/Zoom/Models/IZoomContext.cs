/*
 * Contract for one zoom session. BeginZooming starts it from a point with a transformation
 * calculator; EndZooming or AbortZooming finish it. ConfirmZoomAction or DiscardZoomAction then
 * settles the result. Events report each phase, scaling changes and the confirmation outcome.
 */
using System;
using Tobii.GazeSelection.Common.EyeTracking;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public interface IZoomContext
    {
        event EventHandler<PreparingZoomEventArgs> PreparingZoom;
        event EventHandler<ZoomStartingEventArgs> ZoomStarting;
        event EventHandler<ZoomStartedEventArgs> ZoomStarted;
        event EventHandler<ZoomEndingEventArgs> ZoomEnding;
        event EventHandler<ZoomEndedEventArgs> ZoomEnded;
        event EventHandler<ZoomAbortingEventArgs> ZoomAborting;
        event EventHandler<ZoomAbortedEventArgs> ZoomAborted;
        event EventHandler<ZoomCanceledEventArgs> ZoomCanceled;

        event EventHandler<ScalingChangedEventArgs> ScalingChanged;

        event EventHandler<ZoomActionConfirmedEventArgs> ZoomActionConfirmed;
        event EventHandler<ZoomActionDiscardedEventArgs> ZoomActionDiscarded;

        bool IsZoomingInitiated { get; }

        IRegionInteractionUiAccessPoint RegionInteractionUiAccessPoint { get; }

        void BeginZooming(DiuPoint startPoint, ITransformationCalculator scalingCalculator);
        void EndZooming();
        void AbortZooming();

        void ConfirmZoomAction();
        void DiscardZoomAction();

        /// <summary>
        /// Objects registered here report separately through ReportReadyForZoom, passing the same
        /// object.
        /// </summary>
        void RegisterVetoMember(object vetoMember);
        void ReportReadyForZoom(object vetoMember);
    }
}
