using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PlatformServices;
using Tobii.QuavaRia.PlatformServices.PlatformInfo;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.Utilities.Threading;
using ZalreRia.SharedComponents.Localization;

namespace Tobii.QuavaRia.Server
{
    /// <summary>
    /// The context for the Tobii EyeControl server process.
    /// </summary>
    public sealed class TecServerContext : ITecServerContext
    {
        private readonly IProvideSettings _settingsProvider;
        private readonly IErrorReportingService _errorReportingService;
        private readonly ResourceDictionary _applicationResources;
        private readonly LocalizedResourceManager _resourceManager;

        private readonly Dispatcher _mainDispatcher;
        private readonly DispatcherThread _wcfDispatcherThread;
        
        private bool _isWindowsControlEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="TecServerContext"/> class.
        /// </summary>
        /// <param name="settingsProvider">The settings provider.</param>
        /// <param name="errorReportingService">The error reporting service.</param>
        /// <param name="applicationResources">The Wpf application resources.</param>
        /// <param name="resourceManager">The resource manager.</param>
        public TecServerContext(IProvideSettings settingsProvider, IErrorReportingService errorReportingService, ResourceDictionary applicationResources, LocalizedResourceManager resourceManager)
        {
            // The main dispatcher is captured from the calling thread, so this constructor must
            // run on the thread that owns the WPF application resources.
            if (settingsProvider == null)
            {
                throw new ArgumentNullException("settingsProvider");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            if (applicationResources == null)
            {
                throw new ArgumentNullException("applicationResources");
            }

            _settingsProvider = settingsProvider;
            _errorReportingService = errorReportingService;
            _applicationResources = applicationResources;
            // Taken from the constructing thread; ShutDown marshals onto it, so handlers of
            // ShutDownInvoked always run there.
            _mainDispatcher = Dispatcher.CurrentDispatcher;

            _wcfDispatcherThread = new DispatcherThread("WCF Dispatcher Thread");

            // load resources for the current Eye Control revision
            var assemblyInfo = new AssemblyInfo(System.Reflection.Assembly.GetExecutingAssembly());
            // The localized resource assembly is loaded by the exact version of this assembly, so
            // both must be built and deployed together; a mismatch makes Assembly.Load throw and
            // construction fail.
            var resourceAssembly = System.Reflection.Assembly.Load(string.Format("Tobii.QuavaRia.LocalizedResources, Version={0}, Culture=neutral", assemblyInfo.AssemblyVersion));

            _resourceManager = resourceManager;
            _resourceManager.SetSourceAssembly(resourceAssembly);

            // An empty or null saved culture means "follow the system language"; only then does a
            // later locale change in Windows switch the interface text.
            var currentCultureString = _settingsProvider.GetServerSettings().CurrentCultureString;
            var currentCulture = !string.IsNullOrEmpty(currentCultureString) ? new CultureInfo(currentCultureString) : CultureInfo.CurrentCulture;
            _resourceManager.ApplyResources(currentCulture, _applicationResources);

            // listen for user preference locale changed events
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
        }

        public Dispatcher MainDispatcher
        {
            get { return _mainDispatcher; }
        }

        public Dispatcher WcfDispatcher
        {
            get { return _wcfDispatcherThread.Dispatcher; }
        }

        public IErrorReportingService ErrorReportingService
        {
            get { return _errorReportingService; }
        }

        /// <summary>
        /// Marshals a request to shut down the server process to the main thread.
        /// </summary>
        public void ShutDown()
        {
            // Invoke blocks the caller until the handlers finish; calling this from the main
            // thread runs them inline.
            _mainDispatcher.Invoke(
                new Action(delegate()
                    {
                        // Handler failures are logged rather than rethrown so a failing handler
                        // does not propagate back to the thread that requested shutdown.
                        try
                        {
                            EventHandler<EventArgs> shutDownInvoked = ShutDownInvoked;
                            if (shutDownInvoked != null)
                            {
                                shutDownInvoked(this, EventArgs.Empty);
                            }
                        }
                        catch (Exception e)
                        {
                            _errorReportingService.LogError("Error in ShutDownInvoked handler", e);
                        }
                    })
            );
        }

        /// <summary>
        /// Invoked when the main object wants to shut down the server. Handlers should take appropriate steps to shut down.
        /// </summary>
        public event EventHandler<EventArgs> ShutDownInvoked;

        /// <summary>
        /// Gets or sets the current culture.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get { return _resourceManager.CurrentCulture; }
            set
            {
                // A culture set through the property is saved to the server settings, so it
                // overrides later system locale changes; setting null clears the saved value and
                // falls back to invariant text.
                SetCurrentCulture(value, true);
            }
        }

        /// <summary>
        /// Sent when the <see cref="ITecServerContext.CurrentCulture"/> has changed.
        /// </summary>
        public event EventHandler<EventArgs> CurrentCultureChanged;

        /// <summary>
        /// Gets or sets whether eye-controlled Windows input is enabled.
        /// </summary>
        public bool IsWindowsControlEnabled
        {
            get { return _isWindowsControlEnabled; }
            set
            {
                // The change event fires only on an actual transition, so setting the same value
                // twice raises it once.
                if (_isWindowsControlEnabled != value)
                {
                    _isWindowsControlEnabled = value;
                    OnIsWindowsControlEnabledChanged();
                }
            }
        }

        /// <summary>
        /// Sent when the <see cref="ITecServerContext.IsWindowsControlEnabled"/> has changed.
        /// </summary>
        public event EventHandler IsWindowsControlEnabledChanged;

        /// <summary>
        /// updateSettings is false for system-driven changes so the saved setting stays empty and
        /// the culture keeps tracking the system.
        /// </summary>
        private void SetCurrentCulture(CultureInfo culture, bool updateSettings)
        {
            if (updateSettings)
            {
                var settings = _settingsProvider.GetServerSettings();
                settings.CurrentCultureString = culture != null ? culture.Name : null;
                _settingsProvider.Update(settings);
            }

            // in case culture == null, use invariant culture. This will use text defined in the source code as a fail safe. 
            _resourceManager.ApplyResources(culture ?? CultureInfo.InvariantCulture, _applicationResources);

            // Raised after the resources are applied, so handlers already see the new text.
            OnCurrentCultureChanged();
        }

        private void OnCurrentCultureChanged()
        {
            var currentCultureChanged = CurrentCultureChanged;
            if (currentCultureChanged != null)
            {
                currentCultureChanged(this, EventArgs.Empty);
            }
        }

        private void OnIsWindowsControlEnabledChanged()
        {
            var windowsControlChanged = IsWindowsControlEnabledChanged;
            if (windowsControlChanged != null)
            {
                windowsControlChanged(this, EventArgs.Empty);
            }
        }

        private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only locale changes matter, and only while no culture has been saved explicitly.
            if (e.Category != UserPreferenceCategory.Locale ||
                !string.IsNullOrEmpty(_settingsProvider.GetServerSettings().CurrentCultureString))
            {
                return;
            }

            try
            {
                // The LCID constructor throws for identifiers it cannot map, which is why this is
                // wrapped and logged.
                var culture = new CultureInfo(Kernel32.GetUserDefaultLCID());
                SetCurrentCulture(culture, updateSettings: false);
            }
            catch (Exception exception)
            {
                _errorReportingService.LogError("Error applying user default locale to resource manager.", exception);
            }
        }
    }
}
