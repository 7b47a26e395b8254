using System;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    /// <summary>
    /// This class will make the cursor follow the coordinates from a <see cref="ICoordinateProvider"/>.
    /// </summary>
    public class GazeCursor {
        /// <summary>
        /// Coordinates are forwarded straight to SetPosition without smoothing or filtering.
        /// </summary>
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IUserInteraction _userInteraction;

        /// <summary>
        /// Initializes a new instance of the <see cref="GazeCursor"/> class.
        /// </summary>
        /// <param name="coordinateProvider">The coordinate provider.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="coordinateProvider"/> or <paramref name="userInteraction"/> was null.</exception>
        public GazeCursor(ICoordinateProvider coordinateProvider, IUserInteraction userInteraction) {
            if (coordinateProvider == null) {
                throw new ArgumentNullException("coordinateProvider");
            }

            if (userInteraction == null) {
                throw new ArgumentNullException("userInteraction");
            }

            _coordinateProvider = coordinateProvider;
            _userInteraction = userInteraction;
        }

        /// <summary>
        /// Start following the <see cref="ICoordinateProvider.CoordinateChanged"/> event.
        /// </summary>
        public void StartFollowGaze() {
            // Subscribing twice would move the cursor twice per coordinate; each StopFollowGaze
            // removes only one subscription.
            _coordinateProvider.CoordinateChanged += CoordinateChangedHandler;
        }

        /// <summary>
        /// Stop following the <see cref="ICoordinateProvider.CoordinateChanged"/> event.
        /// </summary>
        public void StopFollowGaze() {
            _coordinateProvider.CoordinateChanged -= CoordinateChangedHandler;
        }

        /// <summary>
        /// Runs on whichever thread raises the event.
        /// </summary>
        private void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e) {
            SetCursorPosition(e.Coordinate);
        }

        private void SetCursorPosition(DiuPoint point) {
            _userInteraction.SetPosition(point);
        }
    }
}
