/*
 * Wraps the DranemexComp COM service browser behind IDranemexBrowser. The constructor tries to
 * create the COM browser and attach its added, updated and removed callbacks. If that fails with a
 * COMException or DllNotFoundException, _browser stays null and IsBrowsingAvailable stays false,
 * so Start and Stop return without doing anything and Dispose returns early. Each native callback
 * becomes a Dranemex2Info raised through the matching managed event, and Dispose stops browsing
 * before releasing the COM object.
 */
namespace Tobii.EyeTracking.Extension.Dranemex2 {
    using System;
    using System.Runtime.InteropServices;
    using Tobii.EyeTracking.Common;
    using Tobii.EyeTracking.Utilities;
    using DranemexComp;

    /// <summary>
    /// Service browser wrapper for IDranemexServiceBrowser
    /// </summary>
    public sealed class Dranemex2Browser : IDranemexBrowser, IDisposable {
        /// <summary>
        /// The Browser
        /// </summary>
        private IDranemexServiceBrowser _browser;

        public Dranemex2Browser() {
            try {
                var browser = new DranemexServiceBrowserClass();
                browser.OnServiceAdded += OnServiceAdded;
                browser.OnServiceUpdated += OnServiceUpdated;
                browser.OnServiceRemoved += OnServiceRemoved;
                // _browser and the availability flag are set only after all three handlers are
                // attached, so a failure part way through leaves the wrapper unavailable.
                _browser = browser;
                IsBrowsingAvailable = true;
            }
            catch (Exception ex) when (ex is COMException || ex is DllNotFoundException) {
                // Without a registered DranemexComp server, or without COM, there is nothing to browse with.
            }
        }


        public void Start() {
            if (!this.IsBrowsingAvailable) {
                return;
            }
            _browser.Start();
        }

        public void Stop() {
            if (!this.IsBrowsingAvailable) {
                return;
            }
            _browser.Stop();
        }

        public bool IsBrowsingAvailable { get; private set; }

        public event EventHandler<DranemexBrowserEventArgs> ServiceAdded;

        public event EventHandler<DranemexBrowserEventArgs> ServiceRemoved;

        public event EventHandler<DranemexBrowserEventArgs> ServiceUpdated;

        /// <summary>
        /// Disposes the specified disposable.
        /// </summary>
        public void Dispose() {
            // If our browser doesn't support browsing we can just return now
            if (_browser == null) {
                return;
            }

            // Stop browse for additional dranemex servers
            _browser.Stop();

            // Dispose browser
            Marshal.FinalReleaseComObject(_browser);
            // Clearing the field makes a second Dispose call return at the null check instead of
            // stopping and releasing the COM object again.
            _browser = null;
        }

        private void OnServiceAdded(ref DranemexServiceEntry serviceEntry) {
            var dranemexServiceEntry = new Dranemex2Info(ref serviceEntry);
            ServiceAdded.Fire(this, new DranemexBrowserEventArgs(dranemexServiceEntry));
        }

        private void OnServiceUpdated(ref DranemexServiceEntry serviceEntry) {
            var dranemexServiceEntry = new Dranemex2Info(ref serviceEntry);
            ServiceUpdated.Fire(this, new DranemexBrowserEventArgs(dranemexServiceEntry));
        }

        private void OnServiceRemoved(string serviceName) {
            // A removed service is reported by name only: the other string fields stay empty from
            // the parameterless constructor, Port is 0 and IsAccessible is false.
            var dranemexRemovedEventArgs = new Dranemex2Info { ServiceName = serviceName };
            ServiceRemoved.Fire(this, new DranemexBrowserEventArgs(dranemexRemovedEventArgs));
        }
    }
}
