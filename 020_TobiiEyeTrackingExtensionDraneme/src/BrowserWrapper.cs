/*
 * Wraps the SDK EyeTrackerBrowser so that device discovery runs only on machines where a Bonjour
 * directory exists under Program Files. The constructor makes sure the SDK library is initialized,
 * records IsBrowsingAvailable and creates the browser. The three events hand subscriptions
 * straight to that browser, and Start and Stop do nothing when browsing is unavailable.
 */
namespace Tobii.EyeTracking.Extension.Dranemex3
{
    using System;
    using Tobii.EyeTracking.IO;

    internal class BrowserWrapper : IDisposable
    {
        #region Fields

        private EyeTrackerBrowser _browser;

        #endregion Fields

        #region Constructors

        public BrowserWrapper()
        {
            // Initializes the SDK library before the EyeTrackerBrowser is created; Init throws
            // DranemexException on an SDK failure, which aborts construction.
            if (Dranemex3Library.IsInitialized == false)
            {
                Dranemex3Library.Init();
            }

            // Check if browsing is available on this PC.
            var programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // Plain concatenation, so a Program Files path of C:\Program Files gives C:\Program
            // Files\Bonjour.
            var bonjourDir = programFilesPath + @"\Bonjour";

            // Decided once, so the flag does not follow later changes to the folder.
            IsBrowsingAvailable = System.IO.Directory.Exists(bonjourDir);

            _browser = new EyeTrackerBrowser();
        }

        #endregion Constructors

        #region Events

        public event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerFound
        {
            add
            {
                _browser.EyeTrackerFound += value;
            }
            remove
            {
                _browser.EyeTrackerFound -= value;
            }
        }

        public event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerRemoved
        {
            add
            {
                _browser.EyeTrackerRemoved += value;
            }
            remove
            {
                _browser.EyeTrackerRemoved -= value;
            }
        }

        public event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerUpdated
        {
            add
            {
                _browser.EyeTrackerUpdated += value;
            }
            remove
            {
                _browser.EyeTrackerUpdated -= value;
            }
        }

        #endregion Events

        #region Properties

        public bool IsBrowsingAvailable { get; private set; }

        #endregion Properties

        #region Public Methods

        public void Start()
        {
            if (!IsBrowsingAvailable)
            {
                return;
            }

            // The IsStarted checks mean repeated Start or Stop calls send only one request to the
            // SDK.
            if (!_browser.IsStarted)
            {
                _browser.StartBrowsing();
            }
        }

        public void Stop()
        {
            if (!IsBrowsingAvailable)
            {
                return;
            }

            if (_browser.IsStarted)
            {
                _browser.StopBrowsing();
            }
        }

        #endregion Public Methods

        #region IDisposable Implementation

        public void Dispose()
        {
            if (_browser == null)
            {
                return;
            }

            _browser.StopBrowsing();
            // Clearing the field makes a repeat Dispose return at once.
            _browser = null;
        }

        #endregion IDisposable Implementation
    }
}
