using System;
using System.Windows;

namespace Tobii.GazeSelection.Common.Selection
{
    /// <summary>
    /// Provides weak event handling on a coordinate changed event.
    /// </summary>
    public class CoordinateChangedEventWeakEventManager : WeakEventManager
    {
        /// <summary>
        /// Private so the only instance is the one created by CurrentManager.
        /// </summary>
        private CoordinateChangedEventWeakEventManager()
        {
        }

        /// <summary>
        /// Gets current manager
        /// </summary>
        private static CoordinateChangedEventWeakEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(CoordinateChangedEventWeakEventManager);
                // WPF keeps one manager per type; it is created on first use and registered so
                // later calls reuse it.
                var manager = (CoordinateChangedEventWeakEventManager)GetCurrentManager(managerType);

                if (manager == null)
                {
                    manager = new CoordinateChangedEventWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        /// <summary>
        /// Add a listener of CoordinateChangedEvent to a ICoordinateProvider.
        /// </summary>
        /// <param name="source">The coordinate provider which raises the CoordinateChangedEvent.</param>
        /// <param name="listener">The listener.</param>
        public static void AddListener(ICoordinateProvider source, IWeakEventListener listener)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            // The manager holds the listener weakly, so a trigger that is never removed does not
            // stay alive through the provider.
            CurrentManager.ProtectedAddListener(source, listener);
        }

        /// <summary>
        /// Remove a listener from a coordinate provider which is no longer needed.
        /// </summary>
        /// <param name="source">The ICoordinateProvider which raise the CoordinateChangedEvent.</param>
        /// <param name="listener">The listener.</param>
        public static void RemoveListener(ICoordinateProvider source, IWeakEventListener listener)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        /// <summary>
        /// Start listening for events.
        /// </summary>
        /// <param name="source">The coordinate provider raising the event.</param>
        protected override void StartListening(object source)
        {
            var coordinateProvider = (ICoordinateProvider)source;
            // Called by WeakEventManager when the first listener for this source is added.
            coordinateProvider.CoordinateChanged += OnCoordinateChangedEvent;
        }

        /// <summary>
        /// Stop listening for events.
        /// </summary>
        /// <param name="source">The coordinate provider raising the event.</param>
        protected override void StopListening(object source)
        {
            var coordinateProvider = (ICoordinateProvider)source;
            // Called by WeakEventManager when no listeners remain for this source.
            coordinateProvider.CoordinateChanged -= OnCoordinateChangedEvent;
        }

        /// <summary>
        /// Catches raised events when listening and rethrows it to all listeners.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The EventArgs.</param>
        private void OnCoordinateChangedEvent(object sender, CoordinateChangedEventArgs e)
        {
            // Passes the event to every live listener for this sender through ReceiveWeakEvent.
            DeliverEvent(sender, e);
        }
    }
}
