namespace Tobii.GazeSelection.InputMethods.EyeTracking
{
    using System;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.EyeTracking;
    using Tobii.GazeSelection.Common.Selection;
    using ZalreRia.SharedComponents.Utilities;
    using DiuPoint = ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint;

    /// <summary>
    /// Provides selection coordinate from gaze data.
    /// </summary>
    public class GazeCoordinateProvider : DisposableBase, ICoordinateProvider
    {
        private readonly IGazeDataProvider _gazeDataProvider;

        private readonly IDisplayAreaProvider _displayAreaProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="GazeCoordinateProvider"/> class.
        /// </summary>
        /// <param name="gazeDataProvider">
        /// The gaze data provider.
        /// </param>
        /// <param name="displayAreaProvider">
        /// The display area provider.
        /// </param>
        public GazeCoordinateProvider(
            IGazeDataProvider gazeDataProvider, IDisplayAreaProvider displayAreaProvider)
        {
            if (gazeDataProvider == null)
            {
                throw new ArgumentNullException(nameof(gazeDataProvider));
            }

            if (displayAreaProvider == null)
            {
                throw new ArgumentNullException(nameof(displayAreaProvider));
            }

            _gazeDataProvider = gazeDataProvider;
            _displayAreaProvider = displayAreaProvider;

            // The constructor subscribes at once, so coordinates flow from the moment the provider
            // is created.
            this.Enable();
        }

        /// <summary>
        /// Occurs when the calculated coordinate chages.
        /// </summary>
        public event EventHandler<CoordinateChangedEventArgs> CoordinateChanged;

        /// <summary>
        /// Gets the last calculated coordinate.
        /// </summary>
        public TimestampedCoordinate LastCoordinate { get; private set; }

        /// <summary>
        /// Call this method to re-enable the input.
        /// </summary>
        public void Enable()
        {
            // The constructor rejects null, so this check only ever sees a provider.
            if (_gazeDataProvider != null)
            {
                // Calling Enable twice subscribes twice and raises CoordinateChanged twice per
                // sample; Disable removes one subscription at a time.
                _gazeDataProvider.GazeDataChanged += this.GazeDataChangedHandler;
            }
        }

        /// <summary>
        /// Call this method to disable the input.
        /// </summary>
        public void Disable()
        {
            if (_gazeDataProvider != null)
            {
                _gazeDataProvider.GazeDataChanged -= this.GazeDataChangedHandler;
            }
        }

        /// <summary>
        /// Called when the object is to be disposed.
        /// </summary>
        /// <param name="disposeManaged">
        /// A value indicating whether to dispose of managed objects.
        /// </param>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                this.Disable();
            }
        }

        /// <summary>
        /// Raises the CoordinateChanged event.
        /// </summary>
        /// <param name="e">
        /// Event data.
        /// </param>
        private void OnCoordinateChanged(CoordinateChangedEventArgs e)
        {
            // Copied to a local first so a handler unsubscribing on another thread cannot null the
            // event between the check and the call.
            EventHandler<CoordinateChangedEventArgs> handler = this.CoordinateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Process gaze data event.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event data. If gaze point data is valid, coordinate changed event is raised.
        /// </param>
        private void GazeDataChangedHandler(object sender, GazeDataChangedEventArgs e)
        {
            // Samples with no eye found or NaN coordinates are dropped; LastCoordinate keeps the
            // previous valid value.
            if (!e.IsValidGazePoint())
            {
                return;
            }

            // Projected onto the full DIU display area, with the result rounded to whole units.
            var coordinate = new TimestampedCoordinate(
                new DiuPoint(e.ProjectAtPlane(_displayAreaProvider, _displayAreaProvider.DiuSize)), e.Timestamp);
            
            LastCoordinate = coordinate;
            this.OnCoordinateChanged(new CoordinateChangedEventArgs(coordinate));
        }
    }
}
