/*
 * Factory for a zoom context, built from a refresh interval and a UI access point. It also creates
 * a UI controller bound to a given context.
 */
using System;
using Tobii.GazeSelection.Common.EyeTracking;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public interface IZoomFactory
    {
        IZoomContext CreateZoom(TimeSpan refreshInterval, IRegionInteractionUiAccessPoint regionInteractionUiAccessPoint);

        IZoomUIController CreateZoomUI(IZoomContext zoomContext, bool showClickMarker, bool requestConfirmationAfterZoom);
        /// <summary>
        /// The shorter overloads leave the unsupplied click marker and confirmation flags to the
        /// implementation.
        /// </summary>
        IZoomUIController CreateZoomUI(IZoomContext zoomContext, bool showClickMarker);
        IZoomUIController CreateZoomUI(IZoomContext zoomContext);
    }
}
