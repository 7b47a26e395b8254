using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Threading;
using System.Windows.Threading;
using Tobii.QuavaRia.Client.Loss;
using Tobii.QuavaRia.Client.Services;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.ServiceContracts;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The client's connection to the eye control server. Init registers the client under its
    /// name (an authorization code makes it trusted) and subscribes to the server's events,
    /// which the facades (Settings, EyeTracker, Calibration, ...) raise again. The thread that
    /// calls Init is the client's main thread.
    /// </summary>
    public static class TecClient
    {
        /// <summary>
        /// Name of the client endpoint in the configuration (the process's, else this library's
        /// own .dll.config) that leads to the server.
        /// </summary>
        public const string EndpointConfigurationName = "EyeControlService";

        private static readonly EyeControlServiceEventId[] StateEvents =
        {
            EyeControlServiceEventId.InteractionModeChanged,
            EyeControlServiceEventId.TrackerConnectionStateChanged,
            EyeControlServiceEventId.TrackStatusVisibilityChanged,
            EyeControlServiceEventId.EyeTrackingActivationEvent,
            EyeControlServiceEventId.EyeTrackerInfo,
            EyeControlServiceEventId.CalibrationFinished,
            EyeControlServiceEventId.CalibrationChanged,
            EyeControlServiceEventId.CalibrationPlaneChanged,
            EyeControlServiceEventId.FirmwareUpgradeProgress,
            EyeControlServiceEventId.FirmwareUpgradeEnded,
            EyeControlServiceEventId.CurrentCultureChanged,
            EyeControlServiceEventId.ServerSettingsChanged,
            EyeControlServiceEventId.ClientsChanged,
            EyeControlServiceEventId.ClientSettingsChanged,
            EyeControlServiceEventId.UserProfileChanged,
            EyeControlServiceEventId.UserProfileSwitched,
            EyeControlServiceEventId.ClientEyeTrackerSettingsChanged,
            EyeControlServiceEventId.ShuttingDown,
            EyeControlServiceEventId.ServerStopped
        };

        private static readonly object _lock = new object();
        private static readonly HashSet<EyeControlServiceEventId> _extraSubscriptions = new HashSet<EyeControlServiceEventId>();
        private static IEyeControlService _service;
        private static ChannelFactory<IEyeControlService> _factory;
        private static ClientInteractionManager _callback;
        private static string _authorizationCode;
        private static bool _reconnect;
        private static Timer _reconnectTimer;
        private static int _mainThreadId;
        private static IErrorReportingService _errorReportingService;

        public static event EventHandler<InteractionModeChangedEventArgs> InteractionModeChanged;
        public static event EventHandler<CurrentCultureChangedEventArgs> CurrentCultureChanged;
        public static event EventHandler ServerIsShuttingDown;
        public static event EventHandler<CommunicationFaultedEventArgs> CommunicationFaulted;
        public static event EventHandler Reregistered;

        public static bool IsInitialized { get; private set; }

        public static bool IsServerRunning { get; private set; }

        public static string ClientName { get; private set; }

        /// <summary>
        /// The client's log, there from the first Init on.
        /// </summary>
        public static ClientLog DalvirenErrorReportingService { get; private set; }

        public static InteractionMode InteractionMode
        {
            get { return DataMapper.Map<InteractionMode>(Call(s => s.InteractionMode)); }
            set { Call(s => s.InteractionMode = DataMapper.Map<Common.Data.InteractionMode>(value)); }
        }

        public static CultureInfo CurrentCulture
        {
            get { return new CultureInfo(Call(s => s.CurrentCulture)); }
            set { Call(s => s.CurrentCulture = value.Name); }
        }

        public static bool IsOnMainThread()
        {
            return Thread.CurrentThread.ManagedThreadId == _mainThreadId;
        }

        public static void Init(string clientName)
        {
            Init(clientName, string.Empty);
        }

        /// <summary>
        /// Connects to the server through the configured endpoint and registers. A non-empty
        /// authorization code the server does not accept fails the call.
        /// </summary>
        public static void Init(string clientName, string authorizationCode)
        {
            var callback = new ClientInteractionManager(Dispatcher.FromThread(Thread.CurrentThread), null);
            Init(clientName, authorizationCode, null, true, callback, null);
        }

        /// <summary>
        /// Registers over the given service (null: connect through the configured endpoint),
        /// whose events reach the given callback. With reconnect, a lost connection is tried
        /// again every few seconds and Reregistered raised once it is back.
        /// </summary>
        public static void Init(string clientName, string authorizationCode, IEyeControlService service, bool reconnect,
            ClientInteractionManager callback, IErrorReportingService errorReportingService)
        {
            if (string.IsNullOrEmpty(clientName))
            {
                throw new ArgumentNullException("clientName");
            }
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            lock (_lock)
            {
                if (IsInitialized)
                {
                    throw new InvalidOperationException("TecClient is already initialized.");
                }
                _errorReportingService = errorReportingService;
                DalvirenErrorReportingService = new ClientLog(errorReportingService, Loss.LogLevel.Error);
                ClientName = clientName;
                _authorizationCode = authorizationCode ?? string.Empty;
                _callback = callback;
                _reconnect = reconnect;
                _mainThreadId = Thread.CurrentThread.ManagedThreadId;
                Connect(service);
                IsInitialized = true;
            }
        }

        public static void Close()
        {
            lock (_lock)
            {
                if (!IsInitialized)
                {
                    return;
                }
                IsInitialized = false;
                IsServerRunning = false;
                StopReconnecting();
                _extraSubscriptions.Clear();
                CloseChannel();
                _service = null;
            }
        }

        internal static void Subscribe(EyeControlServiceEventId eventId)
        {
            lock (_lock)
            {
                if (_extraSubscriptions.Add(eventId) && IsServerRunning)
                {
                    Call(s => s.Subscribe(eventId));
                }
            }
        }

        internal static void Unsubscribe(EyeControlServiceEventId eventId)
        {
            lock (_lock)
            {
                if (_extraSubscriptions.Remove(eventId) && IsServerRunning)
                {
                    Call(s => s.Unsubscribe(eventId));
                }
            }
        }

        /// <summary>
        /// Runs a call on the server. Fails with InvalidOperationException before Init, and with
        /// QuavaRiaException when the server refuses the call (its fault is the inner exception)
        /// or cannot be reached.
        /// </summary>
        internal static T Call<T>(Func<IEyeControlService, T> call)
        {
            var service = _service;
            if (!IsInitialized || service == null)
            {
                throw new InvalidOperationException("TecClient is not initialized.");
            }
            if (!IsServerRunning)
            {
                throw new QuavaRiaException("The server is not running.", null);
            }
            try
            {
                return call(service);
            }
            catch (FaultException ex)
            {
                throw new QuavaRiaException(ex.Message, ex);
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException || ex is ObjectDisposedException)
            {
                OnConnectionLost(ex);
                throw new QuavaRiaException("The server could not be reached.", ex);
            }
        }

        internal static void Call(Action<IEyeControlService> call)
        {
            Call<object>(s =>
            {
                call(s);
                return null;
            });
        }

        /// <summary>
        /// An event from the server, on the thread the callback chose.
        /// </summary>
        internal static void OnServerEvent(EyeControlServiceEventId eventId, object[] args)
        {
            args = args ?? new object[0];
            switch (eventId)
            {
                case EyeControlServiceEventId.InteractionModeChanged:
                    Raise(InteractionModeChanged, new InteractionModeChangedEventArgs(DataMapper.Map<InteractionMode>(args[0])));
                    break;
                case EyeControlServiceEventId.CurrentCultureChanged:
                    Raise(CurrentCultureChanged, new CurrentCultureChangedEventArgs());
                    break;
                case EyeControlServiceEventId.ShuttingDown:
                case EyeControlServiceEventId.ServerStopped:
                    if (IsServerRunning)
                    {
                        IsServerRunning = false;
                        var handler = ServerIsShuttingDown;
                        if (handler != null)
                        {
                            handler(null, EventArgs.Empty);
                        }
                    }
                    break;
                case EyeControlServiceEventId.TrackerConnectionStateChanged:
                case EyeControlServiceEventId.EyeTrackerInfo:
                case EyeControlServiceEventId.CalibrationPlaneChanged:
                case EyeControlServiceEventId.FirmwareUpgradeProgress:
                case EyeControlServiceEventId.FirmwareUpgradeEnded:
                    EyeTracker.OnServerEvent(eventId, args);
                    break;
                case EyeControlServiceEventId.TrackStatusVisibilityChanged:
                    TrackStatus.OnVisibilityChanged((bool)args[0]);
                    break;
                case EyeControlServiceEventId.EyeTrackingActivationEvent:
                    WindowsControl.OnIsEnabledChanged((bool)args[0]);
                    break;
                case EyeControlServiceEventId.CalibrationFinished:
                case EyeControlServiceEventId.CalibrationChanged:
                    Calibration.OnServerEvent(eventId, args);
                    break;
                case EyeControlServiceEventId.RawGaze:
                    Interaction.Gaze.OnRawGazeData(Interaction.Gaze.FromServer((Common.Data.RawGazeDataItem)args[0]));
                    break;
                default:
                    Settings.OnServerEvent(eventId, args);
                    break;
            }
        }

        internal static void Raise<TArgs>(EventHandler<TArgs> handler, TArgs args) where TArgs : EventArgs
        {
            if (handler != null)
            {
                handler(null, args);
            }
        }

        /// <summary>
        /// Registers and subscribes over the service, or over a new channel through the
        /// configured endpoint when none is given. A fault (such as a refused authorization
        /// code) or an unreachable server fails with QuavaRiaException.
        /// </summary>
        private static void Connect(IEyeControlService service)
        {
            try
            {
                if (service == null)
                {
                    _factory = CreateChannelFactory();
                    service = _factory.CreateChannel();
                    ((ICommunicationObject)service).Faulted += OnChannelFaulted;
                }
                service.Register(Process.GetCurrentProcess().Id, ClientName, _authorizationCode);
                foreach (var eventId in StateEvents.Concat(_extraSubscriptions))
                {
                    service.Subscribe(eventId);
                }
            }
            catch (FaultException ex)
            {
                Abandon(service);
                throw new QuavaRiaException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                Abandon(service);
                throw ex as QuavaRiaException ?? new QuavaRiaException("The server could not be reached.", ex);
            }
            _service = service;
            IsServerRunning = true;
        }

        /// <summary>
        /// The endpoint named EyeControlService in the process's configuration, else in the
        /// configuration file of this library.
        /// </summary>
        private static DuplexChannelFactory<IEyeControlService> CreateChannelFactory()
        {
            var instanceContext = new InstanceContext(_callback);
            if (HasClientEndpoint(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)))
            {
                return new DuplexChannelFactory<IEyeControlService>(instanceContext, EndpointConfigurationName);
            }
            var own = ConfigurationManager.OpenExeConfiguration(typeof(TecClient).Assembly.Location);
            if (!HasClientEndpoint(own))
            {
                throw new QuavaRiaException(string.Format("No client endpoint named '{0}' is configured.", EndpointConfigurationName), null);
            }
            return new ConfigurationDuplexChannelFactory<IEyeControlService>(instanceContext, EndpointConfigurationName, null, own);
        }

        private static bool HasClientEndpoint(Configuration configuration)
        {
            var group = ServiceModelSectionGroup.GetSectionGroup(configuration);
            return group != null && group.Client.Endpoints.Cast<ChannelEndpointElement>().Any(e => e.Name == EndpointConfigurationName);
        }

        private static void OnChannelFaulted(object sender, EventArgs e)
        {
            OnConnectionLost(null);
        }

        private static void OnConnectionLost(Exception ex)
        {
            lock (_lock)
            {
                if (!IsServerRunning || !IsInitialized)
                {
                    return;
                }
                IsServerRunning = false;
                if (_factory != null)
                {
                    CloseChannel();
                    if (_reconnect)
                    {
                        _reconnectTimer = new Timer(TryReconnect, null, 2000, 2000);
                    }
                }
            }
            Raise(CommunicationFaulted, new CommunicationFaultedEventArgs(ex));
        }

        private static void TryReconnect(object state)
        {
            lock (_lock)
            {
                if (!IsInitialized || IsServerRunning)
                {
                    StopReconnecting();
                    return;
                }
                try
                {
                    Connect(null);
                }
                catch (Exception ex)
                {
                    DalvirenErrorReportingService.LogDebug("Reconnecting to the server failed: " + ex.Message);
                    return;
                }
                StopReconnecting();
            }
            var handler = Reregistered;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }

        private static void StopReconnecting()
        {
            if (_reconnectTimer != null)
            {
                _reconnectTimer.Dispose();
                _reconnectTimer = null;
            }
        }

        private static void CloseChannel()
        {
            var service = _service;
            _service = null;
            Abandon(service);
        }

        private static void Abandon(IEyeControlService service)
        {
            CloseQuietly(service as ICommunicationObject);
            if (_factory != null)
            {
                CloseQuietly(_factory);
                _factory = null;
            }
        }

        private static void CloseQuietly(ICommunicationObject communicationObject)
        {
            if (communicationObject == null)
            {
                return;
            }
            try
            {
                if (communicationObject.State == CommunicationState.Faulted)
                {
                    communicationObject.Abort();
                }
                else
                {
                    communicationObject.Close(TimeSpan.FromSeconds(1));
                }
            }
            catch (Exception)
            {
                communicationObject.Abort();
            }
        }
    }
}
