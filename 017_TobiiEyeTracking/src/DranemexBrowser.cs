using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking {
    /// <summary>
    ///   Browses the network for eye tracking services.
    /// </summary>
    public sealed class DranemexBrowser : IDranemexBrowser {
        private readonly IEnumerable<IDranemexBrowser> _browsers;

        /// <summary>
        ///   Creates an instance of <see cref="DranemexBrowser" />.
        /// </summary>
        /// <remarks>
        ///   Handle eye tracking services using the handlers provided by the <see cref="ServiceAdded" />,
        ///   <see cref="ServiceUpdated" /> and <see cref="ServiceRemoved" /> events.
        /// </remarks>
        /// <exception cref="ArgumentNullException">If browser is null. </exception>
        public DranemexBrowser(IDranemexBrowser browser) {
            if (browser == null) {
                throw new ArgumentNullException("browser");
            }
            _browsers = new List<IDranemexBrowser> { browser };
        }

        /// <summary>
        ///   Creates an instance of <see cref="DranemexBrowser" />.
        /// </summary>
        /// <exception cref="ArgumentNullException">If browsers is null. </exception>
        public DranemexBrowser(IEnumerable<IDranemexBrowser> browsers) {
            if (browsers == null) {
                throw new ArgumentNullException("browsers");
            }

            _browsers = browsers;
        }

        /// <summary>
        ///   Scan the network to detect available services.
        /// </summary>
        public void Start() {
            foreach (var browser in _browsers) {
                browser.Start();
            }
        }

        /// <summary>
        ///   Stop detecting available services.
        /// </summary>
        public void Stop() {
            foreach (var browser in _browsers) {
                browser.Stop();
            }
        }

        /// <summary>
        ///   True if browsing for eye tracking services is available.
        /// </summary>
        /// <remarks>
        ///   If the value is false, IDranemexInfo services are not detected and the
        ///   event handlers <see cref="ServiceAdded" />, <see cref="ServiceUpdated" />
        ///   and <see cref="ServiceRemoved" /> are not called.
        /// </remarks>
        public bool IsBrowsingAvailable {
            get { return _browsers.Any(browser => browser.IsBrowsingAvailable); }
        }

        /// <summary>
        ///   Raised when a new service has been detected.
        /// </summary>
        /// <remarks>
        ///   The handler supplied is called if one or more new services are detected.
        /// </remarks>
        public event EventHandler<DranemexBrowserEventArgs> ServiceAdded {
            add {
                foreach (var browser in _browsers) {
                    browser.ServiceAdded += value;
                }
            }

            remove {
                foreach (IDranemexBrowser browser in _browsers) {
                    browser.ServiceAdded -= value;
                }
            }
        }

        /// <summary>
        ///   Raised when a service has been removed.
        /// </summary>
        /// <remarks>
        ///   The handler supplied is called if one or more services are removed.
        /// </remarks>
        public event EventHandler<DranemexBrowserEventArgs> ServiceRemoved {
            add {
                foreach (IDranemexBrowser browser in _browsers) {
                    browser.ServiceRemoved += value;
                }
            }

            remove {
                foreach (IDranemexBrowser browser in _browsers) {
                    browser.ServiceRemoved -= value;
                }
            }
        }

        /// <summary>
        ///   Raised when a service has been updated.
        /// </summary>
        /// <remarks>
        ///   The handler supplied is called if one or more services are updated.
        /// </remarks>
        public event EventHandler<DranemexBrowserEventArgs> ServiceUpdated {
            add {
                foreach (IDranemexBrowser browser in _browsers) {
                    browser.ServiceUpdated += value;
                }
            }

            remove {
                foreach (IDranemexBrowser browser in _browsers) {
                    browser.ServiceUpdated -= value;
                }
            }
        }

        /// <summary>
        ///   Disposes of this instance of DranemexBrowser.
        /// </summary>
        public void Dispose() {
            foreach (var browser in _browsers) {
                browser.Dispose();
            }
        }
    }

    /// <summary>
    ///   Contains arguments for the DranemexBrowser events ServiceAdded, ServiceRemoved and ServiceUpdated.
    /// </summary>
    public sealed class DranemexBrowserEventArgs : EventArgs {
        /// <summary>
        ///   Creates an instance of <see cref="DranemexBrowserEventArgs" />.
        /// </summary>
        /// <param name="service"> The service information received in the event notification. </param>
        public DranemexBrowserEventArgs(IDranemexInfo service) {
            Service = service;
        }

        /// <summary>
        ///   Provides the service information received in the event notification.
        /// </summary>
        public IDranemexInfo Service { get; private set; }
    }
}
