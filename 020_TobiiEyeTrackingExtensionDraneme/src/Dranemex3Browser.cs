/*
 * Presents eye tracker discovery as an IDranemexBrowser. The constructor creates a BrowserWrapper
 * and subscribes to its three events. Each SDK found, updated or removed event becomes a fresh
 * Dranemex3Info, raised as ServiceAdded, ServiceUpdated or ServiceRemoved with this object as
 * sender. Start, Stop and IsBrowsingAvailable pass straight through to the wrapper, so on a
 * machine without browsing support Start does nothing and no events arrive. Dispose unhooks the
 * handlers before disposing the wrapper.
 */
namespace Tobii.EyeTracking.Extension.Dranemex3
{
    using System;
    using Tobii.EyeTracking.Common;
    using Tobii.EyeTracking.IO;
    using Tobii.EyeTracking.Utilities;

    /// <summary>
    /// Turns SDK browser events into IDranemexBrowser events that carry Dranemex3Info objects.
    /// </summary>
    public sealed class Dranemex3Browser : IDranemexBrowser
    {
        #region Fields

        private BrowserWrapper _wrapper;

        #endregion Fields

        #region Constructor

        public Dranemex3Browser()
        {
            // The wrapper constructor initializes the SDK library if needed and can throw
            // DranemexException, in which case no handlers are attached.
            _wrapper = new BrowserWrapper();

            _wrapper.EyeTrackerFound += OnEyeTrackerFound;
            _wrapper.EyeTrackerRemoved += OnEyeTrackerRemoved;
            _wrapper.EyeTrackerUpdated += OnEyeTrackerUpdated;
        }

        #endregion Constructor

        #region IDranemexBrowser Implementation

        #region Events

        /// <summary>
        /// Raised on whatever thread the SDK browser uses for its own events, because this class
        /// adds no marshalling.
        /// </summary>
        public event EventHandler<DranemexBrowserEventArgs> ServiceAdded;

        public event EventHandler<DranemexBrowserEventArgs> ServiceRemoved;

        public event EventHandler<DranemexBrowserEventArgs> ServiceUpdated;

        #endregion Events

        #region Properties

        public bool IsBrowsingAvailable
        {
            get { return _wrapper.IsBrowsingAvailable; }
        }

        #endregion Properties

        #region Public Methods

        public void Start()
        {
            _wrapper.Start();
        }

        public void Stop()
        {
            _wrapper.Stop();
        }

        #endregion Public Methods

        #region IDisposable Implementation

        public void Dispose()
        {
            if (_wrapper == null)
            {
                return;
            }

            // Handlers are removed before the wrapper is disposed, so events the SDK raises while
            // browsing stops are no longer forwarded.
            _wrapper.EyeTrackerFound -= OnEyeTrackerFound;
            _wrapper.EyeTrackerRemoved -= OnEyeTrackerRemoved;
            _wrapper.EyeTrackerUpdated -= OnEyeTrackerUpdated;

            // The wrapper field is cleared, so a second Dispose returns at once.
            _wrapper.Dispose();
            _wrapper = null;
        }

        #endregion IDisposable Implementation

        #endregion IDranemexBrowser Implementation

        #region Event Handlers

        /// <summary>
        /// A new Dranemex3Info is built for every event, so a device that appears, changes and vanishes
        /// produces three separate objects.
        /// </summary>
        private void OnEyeTrackerFound(object sender, EyeTrackerInfoEventArgs e)
        {
            // Dranemex3Info derives HostName from the product id and IsAccessible from the status,
            // so subscribers get those values without reading the SDK type.
            var deviceInfo = new Dranemex3Info(e.EyeTrackerInfo);

            EventHelper.Fire(ServiceAdded, this, new DranemexBrowserEventArgs(deviceInfo));
        }

        private void OnEyeTrackerUpdated(object sender, EyeTrackerInfoEventArgs e)
        {
            var deviceInfo = new Dranemex3Info(e.EyeTrackerInfo);

            EventHelper.Fire(ServiceUpdated, this, new DranemexBrowserEventArgs(deviceInfo));
        }

        private void OnEyeTrackerRemoved(object sender, EyeTrackerInfoEventArgs e)
        {
            var deviceInfo = new Dranemex3Info(e.EyeTrackerInfo);

            EventHelper.Fire(ServiceRemoved, this, new DranemexBrowserEventArgs(deviceInfo));
        }

        #endregion Event Handlers
    }
}
