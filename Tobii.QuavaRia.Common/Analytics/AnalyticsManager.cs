using System;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.QuavaRia.Common.Analytics
{
    /// <summary>
    /// Records usage events, with the installation's anonymous identifier and the current traits
    /// (e.g. the eye tracker model), to the error reporting service's log while the user allows
    /// statistics to be gathered.
    /// </summary>
    public sealed class AnalyticsManager : IDisposable
    {
        private static readonly AnalyticsManager _instance = new AnalyticsManager();

        private readonly Dictionary<string, string> _traits = new Dictionary<string, string>();
        private readonly object _lock = new object();
        private string _identifier;
        private IErrorReportingService _errorReportingService;

        private AnalyticsManager()
        {
        }

        public static AnalyticsManager Instance
        {
            get { return _instance; }
        }

        public bool IsEnabled { get; set; }

        public void Setup(string identifier, bool isEnabled, IErrorReportingService errorReportingService)
        {
            _identifier = identifier;
            IsEnabled = isEnabled;
            _errorReportingService = errorReportingService;
        }

        public void AddOrUpdateTrait(string name, string value)
        {
            lock (_lock)
            {
                _traits[name] = value;
            }
        }

        public void Record(AnalyticsEvent analyticsEvent, IDictionary<string, string> properties)
        {
            IErrorReportingService errorReportingService = _errorReportingService;
            if (!IsEnabled || errorReportingService == null)
            {
                return;
            }

            string traits;
            lock (_lock)
            {
                traits = string.Join(", ", _traits.Select(pair => pair.Key + "=" + pair.Value));
            }

            string details = properties == null ? string.Empty : string.Join(", ", properties.Select(pair => pair.Key + "=" + pair.Value));
            errorReportingService.LogInfoFormat("Analytics {0} [{1}] ({2}) {3}", analyticsEvent, _identifier, traits, details);
        }

        public void Dispose()
        {
            IsEnabled = false;
            _errorReportingService = null;
        }
    }
}
