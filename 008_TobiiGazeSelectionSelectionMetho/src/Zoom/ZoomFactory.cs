/*
 * Builds zoom contexts and zoom UI controllers from one dispatcher, zoom bounds, coordinate
 * provider, settings store and starvation trigger held since construction. Each CreateZoom call
 * makes a new ZoomContext with its own DispatcherTimerRefreshPump at the given interval and a new
 * DateTimeProvider, so contexts share no pump or clock. The CreateZoomUI overloads wrap a given
 * context in a new ZoomUIController bound to the same dispatcher, bounds object and settings
 * store. They set the click-marker flag, and optionally the confirmation flag, through an object
 * initializer after construction.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using System;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Common.EyeTracking;


namespace Tobii.GazeSelection.SelectionMethods.Zoom
{
    public class ZoomFactory : IZoomFactory
    {
        private readonly Dispatcher _dispatcher;
        private readonly IZoomBounds _zoomBounds;
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly ISettingsStore _settingsStore;
        private readonly ITrigger _starvationTrigger;

        /// <summary>
        /// Captures a dispatcher for later use when creating zoom UI.
        /// </summary>
        public ZoomFactory(Dispatcher dispatcher, IZoomBounds zoomBounds, ICoordinateProvider coordinateProvider, ISettingsStore settingsStore, ITrigger starvationTrigger)
        {
            // Each of these null arguments throws ArgumentNullException naming the parameter.
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");
            if (zoomBounds == null)
                throw new ArgumentNullException("zoomBounds");
            if (coordinateProvider == null)
                throw new ArgumentNullException("coordinateProvider");
            if (settingsStore == null)
                throw new ArgumentNullException("settingsStore");

            _settingsStore = settingsStore;
            _dispatcher = dispatcher;
            _zoomBounds = zoomBounds;
            _coordinateProvider = coordinateProvider;
            _starvationTrigger = starvationTrigger;
        }

        /// <summary>
        /// The refresh interval sets how often the new pump fires, and each refresh updates the
        /// scaling while a zoom is initiated.
        /// </summary>
        public IZoomContext CreateZoom(TimeSpan refreshInterval, IRegionInteractionUiAccessPoint regionInteractionUiAccessPoint)
        {
            var zoom = 
                new ZoomContext(
                    new DispatcherTimerRefreshPump(refreshInterval), 
                    _coordinateProvider, 
                    _zoomBounds, 
                    new DateTimeProvider(),
                    _starvationTrigger, 
                    regionInteractionUiAccessPoint
                );
            return zoom;
        }


        /// <summary>
        /// Only the click-marker flag is set, so the confirmation flag keeps whatever value the
        /// controller starts with.
        /// </summary>
        public IZoomUIController CreateZoomUI(IZoomContext zoomContext, bool showClickMarker)
        {
            return new ZoomUIController(_dispatcher, zoomContext, _zoomBounds,  _settingsStore)
            {
                ShouldShowClickMarker = showClickMarker
            };
        }

        public IZoomUIController CreateZoomUI(IZoomContext zoomContext, bool showClickMarker, bool requestConfirmationAfterZoom)
        {
            return new ZoomUIController(_dispatcher, zoomContext, _zoomBounds, _settingsStore)
                {
                    ShouldShowClickMarker = showClickMarker,
                    ShouldRequestConfirmationAfterZoom = requestConfirmationAfterZoom
                };
        }

        /// <summary>
        /// Defaults to showing the click marker.
        /// </summary>
        public IZoomUIController CreateZoomUI(IZoomContext zoomContext)
        {
            return CreateZoomUI(zoomContext, true);
        }
    }
}
