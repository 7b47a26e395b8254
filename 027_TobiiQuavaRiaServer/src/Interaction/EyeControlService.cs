/*
 * Runs a single-instance WCF service that client applications call over a duplex callback channel
 * to register and then drive eye tracking, calibration, settings, user profiles and the on-screen
 * keyboard. Register checks an optional RSA-signed authorization code, wraps the caller's callback
 * channel in a ClientApplication and hands it to the interaction manager, which keys clients by
 * channel. Later per-client operations find their caller through that map with
 * GetClientApplication, so a client must register before using them. Work is done on the calling
 * thread, the thread pool, the async queue processor or the main dispatcher. Most failures are
 * logged and turned into null, false or default results, while selected argument errors become
 * typed ServiceFaultDescriptor faults.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Analytics;
using Tobii.QuavaRia.Common.ServiceBase;
using Tobii.QuavaRia.Common.ServiceContracts;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Interaction.Engines;
using Tobii.QuavaRia.Server.Keyboard;
using Tobii.QuavaRia.Server.Licensing;
using System.Collections.Generic;
using Tobii.QuavaRia.Common.Data;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;
using System.IO;

namespace Tobii.QuavaRia.Server.Interaction
{
    using Action = System.Action;
    using Callback = IEyeControlServiceCallback;

    /// <summary>
    /// One service object serves every client, and calls may run concurrently on it, so the fields
    /// below are all readonly and set once in the constructor. UseSynchronizationContext is false,
    /// so calls do not arrive on the UI thread; UI-bound work is posted to _dispatcher explicitly.
    /// With exception details turned off, an exception that escapes an operation reaches the client
    /// as a generic fault without its message.
    /// </summary>
    [ServiceBehavior(
        IncludeExceptionDetailInFaults = false,
        InstanceContextMode = InstanceContextMode.Single,
        UseSynchronizationContext = false,
        ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class EyeControlService :
       SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>,
       IEyeControlService
    {
        /// <summary>
        /// Holds the client-by-channel map, the settings provider, the user profile manager, the
        /// interaction engines and the shutdown flag that this service reads.
        /// </summary>
        private readonly ServerInteractionManager _interactionManager;
        private readonly IEyeTrackerManager _eyeTrackerManager;
        private readonly IKeyboardManager _keyboardManager;
        /// <summary>
        /// The server context's main dispatcher, captured in the constructor; used for the eye
        /// tracker browser, firmware upgrade, culture changes and the shutdown request.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly ITecServerContext _tecServer;
        private readonly IErrorReportingService _errorReportingService;
        private readonly GazeInteractionLicensingStrategy _licensingStrategy;
        /// <summary>
        /// Only the InteractionMode setter hands its work to this processor; the other deferred
        /// operations use the thread pool.
        /// </summary>
        private readonly AsyncQueueProcessor<Action> _queueProcessor;
        /// <summary>
        /// Appended after the client part of an authorization code to form the data whose signature
        /// VerifyAuthorizationCode checks.
        /// </summary>
        private const string filler = "BD78867E-6152-47AD-8476-32788764254D";
        /// <summary>
        /// RSA public key in XML form, loaded for every verification; it can verify signatures but
        /// cannot create them.
        /// </summary>
        private const string publicKey = "<RSAKeyValue><Modulus>wo4fWqJpWXBDCCWKqeLpG3cdtYGw7hM2Es/yM/DKnXV4nLh279nvK0N+8YQmy9vCsy+YSEJTJF8wya9SgPbPoPQZIiphTvSkygk8zL+1XciB4PxYSrHqN2whr41Fpu9EpkOonBjGJ6SuxGjiIV9bEoR+1zH3X6hlt6B6gDXvgc0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Throws ArgumentNullException when any of the first six arguments is null. The dispatcher
        /// is read from the server context here, so later calls post to the dispatcher that existed
        /// at construction.
        /// </summary>
        public EyeControlService(ITecServerContext tecServer, ServerInteractionManager interactionManager,
           IEyeTrackerManager eyeTrackerManager, IKeyboardManager keyboardManager,
           IErrorReportingService errorReportingService,
          GazeInteractionLicensingStrategy licensingStrategy, AsyncQueueProcessor<Action> queueProcessor)
           : base(errorReportingService)
        {
            if (tecServer == null)
                throw new ArgumentNullException("tecServer");
            if (interactionManager == null)
                throw new ArgumentNullException("interactionManager");
            if (eyeTrackerManager == null)
                throw new ArgumentNullException("eyeTrackerManager");
            if (keyboardManager == null)
                throw new ArgumentNullException("keyboardManager");
            if (errorReportingService == null)
                throw new ArgumentNullException("errorReportingService");
            if (licensingStrategy == null)
                throw new ArgumentNullException("licensingStrategy");

            _tecServer = tecServer;
            _errorReportingService = errorReportingService;
            _interactionManager = interactionManager;
            _eyeTrackerManager = eyeTrackerManager;
            _keyboardManager = keyboardManager;
            _dispatcher = _tecServer.MainDispatcher;
            _licensingStrategy = licensingStrategy;
            _queueProcessor = queueProcessor;
        }

        /// <summary>
        /// Resolves the client behind the current service call by its callback channel, so it only
        /// works inside an operation context. An unregistered caller gets an
        /// InvalidOperationException; methods that catch Exception turn it into a logged default
        /// result, while methods that call this outside their try let it reach the client as a
        /// generic fault.
        /// </summary>
        private IClientApplication GetClientApplication()
        {
            IClientApplication result;
            if (!_interactionManager.ClientByChannel.TryGetValue(base.GetCallbackChannel(), out result))
                throw new InvalidOperationException("Trying to get reference to calling client application that has not been registered.");
            return result;
        }

        /// <summary>
        /// Attached in Register to the client's channel Closed event; the sender is that channel,
        /// which is also the key in ClientByChannel. A channel missing from the map, for example
        /// one that closed before AddClient ran, only produces a warning.
        /// </summary>
        private void OnClientClosed(object sender, EventArgs e)
        {
            try
            {
                var channel = (Callback)sender;
                if (!_interactionManager.ClientByChannel.ContainsKey(channel))
                {
                    _errorReportingService.LogWarn(
                        "Trying to remove application that is not registered in interaction manager. " +
                        "Application might have closed during the registration process.");
                    return;
                }

                var client = _interactionManager.ClientByChannel[channel];
                _errorReportingService.LogInfoFormat("Client proxy closed, removing application '{0}'.", client.ClientName);
                // The two clients matched by IsIgnoredClient are removed without an analytics
                // record.
                if (!IsIgnoredClient(client.ClientName))
                {
                    AnalyticsManager.Instance.Record(
                        AnalyticsEvent.ClientUnregistered,
                        new Dictionary<string, string>() { { "name", client.ClientName } });
                }
                // Removing before disposing means the map no longer hands out the client once
                // Dispose has run.
                _interactionManager.RemoveClient(client);
                client.Dispose();
            }
            catch (Exception ex)
            {
                _errorReportingService.LogError("Error removing closed application.", ex);
            }
        }

        /// <summary>
        /// Only logs the fault; the client stays registered until OnClientClosed removes it. An
        /// unregistered channel makes the indexer throw KeyNotFoundException, which the catch logs.
        /// </summary>
        private void WcfChannelOnFaulted(object sender, EventArgs eventArgs)
        {
            try
            {
                var channel = (Callback)sender;
                var client = _interactionManager.ClientByChannel[channel];
                _errorReportingService.LogWarnFormat("Wcf channel faulted for application '{0}'.", client.ClientName);
            }
            catch (Exception ex)
            {
                _errorReportingService.LogError("Error in WcfChannelOnFaulted.", ex);
            }
        }

        /// <summary>
        /// StackFrame(1) is the caller's frame, so a failure inside the IsCalibrating getter logs
        /// "EyeControlService.get_IsCalibrating threw an exception." together with the exception.
        /// </summary>
        private static void LogMethodException(Exception ex, IErrorReportingService errorReportingService)
        {
            StackFrame callStack = new StackFrame(1);
            string exceptionString = callStack.GetMethod().ReflectedType.Name + "." + callStack.GetMethod().Name + " threw an exception.";
            errorReportingService.LogError(exceptionString, ex);
        }

        /// <summary>
        /// Expects "clientPart:signature", where the signature is Base64 and covers the UTF-8 bytes
        /// of the client part, a colon and the filler constant, hashed with SHA1. "abc:Zm9v" splits
        /// into "abc" and "Zm9v"; any code with zero or several colons yields a split length other
        /// than 2 and fails. Register only calls this for non-empty codes.
        /// </summary>
        private static bool VerifyAuthorizationCode(string authorizationCode)
        {
            var authSplit = authorizationCode.Split(':');
            if (authSplit.Length != 2)
                return false;

            var clientPartialKey = authSplit[0];
            var serverPartialKey = authSplit[1];

            // A fresh provider is created per call and disposed by the using block, so concurrent
            // registrations share no provider state.
            using (var rsaProvider = new RSACryptoServiceProvider())
            {
                rsaProvider.FromXmlString(publicKey);

                var data = string.Format("{0}:{1}", clientPartialKey, filler);

                try
                {
                    var encodedSignature = Convert.FromBase64String(serverPartialKey);
                    // A well-formed signature that does not match the data returns false rather
                    // than throwing.
                    return rsaProvider.VerifyData(Encoding.UTF8.GetBytes(data), "SHA1", encodedSignature);
                }
                catch (FormatException)
                {
                    // Don't throw a dedicated exception - treat it the same way as all other client
                    // authorization problems:
                    return false;
                }
            }
        }

        /// <summary>
        /// Rejects registration while the server shuts down, then classifies the caller: no code
        /// means an untrusted client, a valid code a trusted one, and an invalid code a fault plus
        /// a queued shutdown check. Only untrusted and trusted callers are wrapped and added to the
        /// interaction manager; analytics are recorded after a successful add.
        /// </summary>
        public void Register(int processId, string clientName, string authorizationCode)
        {
            if (_interactionManager.ServerIsShuttingDown)
            {
                string errorMessage = string.Format("Register called with PID {0}, " +
                    "client name '{1}', while the server was shutting down.", processId, clientName);
                throw new FaultException<ServiceFaultDescriptor>(
                    new ServiceFaultDescriptor(errorMessage, ServiceFault.LicenseInvalidOrNotSet),
                    errorMessage);
            }

            // Okay, the server is not shutting down yet, so it's safe to continue.

            _errorReportingService.LogInfoFormat("Register() called with PID {0}, client name '{1}'.", processId, clientName);
            // This callback channel becomes the client's key in ClientByChannel and is what
            // GetClientApplication later matches against.
            var callback = GetCallbackChannel();

            // At this point the flag only means a code was supplied; it remains true for a
            // registered client only because a failed verification throws below.
            var isTrusted = !string.IsNullOrEmpty(authorizationCode);

            if (isTrusted && !VerifyAuthorizationCode(authorizationCode))
            {
                _errorReportingService.LogInfo("The authorization code failed verification.");
                // The queued work item takes this same lock before posting a shutdown, so that
                // post cannot start until the throw below has left this lock block.
                object lockObj = new object();
                lock (lockObj)
                {
                    // When the rejected caller leaves no remote clients behind,
                    // IfNoClientsInvokeShutdown asks the server to shut down.
                    ThreadPool.QueueUserWorkItem(
                        a => IfNoClientsInvokeShutdown(lockObj),
                        null);

                    var message = "The specified authorization code is invalid.";
                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor(message, ServiceFault.AuthorizationCodeInvalid),
                            "The authorization code failed verification.");
                }
            }

            try
            {
                // The client gets the caller's channel, this service and its trust level, plus the
                // settings provider and profile manager it reads its own settings from.
                var clientApplication = new ClientApplication(processId, clientName, callback, this, isTrusted, 
                    _interactionManager.SettingsProvider, _interactionManager.UserProfileManager);

                // When the channel is not an IClientChannel, no close or fault handlers and no
                // timeout are attached, so OnClientClosed never removes such a client.
                var wcfChannel = clientApplication.Channel as IClientChannel;
                if (wcfChannel != null)
                {
                    wcfChannel.Closed += OnClientClosed;
                    wcfChannel.Faulted += WcfChannelOnFaulted;
                    // Calls the server makes to this client over its channel give up after 10
                    // seconds.
                    wcfChannel.OperationTimeout = TimeSpan.FromSeconds(10);
                }

                // Handlers are attached before the client is added, so a channel that closes in
                // between reaches the unregistered branch of OnClientClosed and is only logged.
                _interactionManager.AddClient(clientApplication);
            }
            catch (Exception ex)
            {
                // Logs with this method's name and rethrows, so a failed registration still
                // reaches the caller as a fault.
                LogMethodException(ex, _errorReportingService);
                throw;
            }
            _errorReportingService.LogInfoFormat("Client registration finished for PID {0}, client name '{1}'.", processId, clientName);

            if (!IsIgnoredClient(clientName))
            {
                AnalyticsManager.Instance.Record(
                    AnalyticsEvent.ClientRegistered,
                    new Dictionary<string, string>() { { "name", clientName } });
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison against two fixed client names; a null name throws
        /// NullReferenceException.
        /// </summary>
        private bool IsIgnoredClient(string clientName)
        {
            return clientName.Equals("Inproc client") || clientName.Equals("Tobii Gaze Selection");
        }

        /// <summary>
        /// Runs on a thread pool thread queued by a rejected Register. When the manager reports no
        /// remote clients, it posts ShutDown to the main dispatcher at Send, the highest dispatcher
        /// priority, and returns without waiting for it.
        /// </summary>
        private void IfNoClientsInvokeShutdown(object lockObj)
        {
            if (!_interactionManager.HasRemoteClients)
            {
                lock (lockObj)
                {
                    _dispatcher.BeginInvoke(
                        new Action(() => { _tecServer.ShutDown(); }),
                        DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// Names of the clients known to the settings provider; any failure is logged and the
        /// client receives null.
        /// </summary>
        public ReadOnlyCollection<string> RegisteredClients
        {
            get
            {
                try
                {
                    return _interactionManager.SettingsProvider.Clients;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return null;
                }
            }
        }

        /// <summary>
        /// Same failure handling as RegisteredClients, reading the provider's publicly visible
        /// client list.
        /// </summary>
        public ReadOnlyCollection<string> PubliclyVisibleClients
        {
            get
            {
                try
                {
                    return _interactionManager.SettingsProvider.PubliclyVisibleClients;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return null;
                }
            }
        }

        /// <summary>
        /// Sets the flag on the calling client's own ClientApplication; an unregistered caller's
        /// exception is logged and the call returns normally.
        /// </summary>
        public void SetOffWindowProcessingMode(bool enabled)
        {
            try
            {
                var clientApplication = GetClientApplication();
                clientApplication.OffWindowProcessing = enabled;
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// Delegates to the licensing strategy on the calling thread; failures are logged only.
        /// </summary>
        public void ShowLicenseManager(bool showActivationKey)
        {
            try
            {
                _licensingStrategy.ShowLicensingWindow(showActivationKey);
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
        }

        public void BringWindowToTop()
        {
            try
            {
                _licensingStrategy.BringWindowToTop();
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// The getter reads the manager directly, but the setter only queues the change and
        /// returns, so a get right after a set can still return the previous mode.
        /// </summary>
        public InteractionMode InteractionMode
        {
            get { return _interactionManager.InteractionMode; }
            set
            {
                _queueProcessor.Add(
                    () =>
                    {
                        try
                        {
                            _errorReportingService.LogDebug("EyeControlService.set_InteractionMode");
                            _interactionManager.InteractionMode = value;
                        }
                        catch (Exception ex)
                        {
                            LogMethodException(ex, _errorReportingService);
                        }
                    });
            }
        }

        /// <summary>
        /// The setter runs on the thread pool and returns at once, so the getter may report the old
        /// value until the work item finishes; the two log lines bracket the actual change.
        /// </summary>
        public bool IsWindowsControlEnabled
        {
            get { return _tecServer.IsWindowsControlEnabled; }
            set
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        _errorReportingService.LogInfoFormat("Service call to set Windows Control enabled to '{0}'...", value);
                        _tecServer.IsWindowsControlEnabled = value;
                        _errorReportingService.LogInfoFormat("Set Windows Control enabled to '{0}' done!", value);
                    }
                    catch (Exception ex)
                    {
                        LogMethodException(ex, _errorReportingService);
                    }
                });
            }
        }

        /// <summary>
        /// Fire-and-forget: the client gets no result and errors appear only in the log.
        /// </summary>
        public void ShowTrackStatus()
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogDebug("EyeControlService.ShowTrackStatus");
                    _eyeTrackerManager.ShowTrackStatus();
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Same deferred pattern as ShowTrackStatus, passing the caller's settings.
        /// </summary>
        public void ShowTrackStatusWith(TrackStatusSettings settings)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogDebug("EyeControlService.ShowTrackStatusWith");
                    _eyeTrackerManager.ShowTrackStatus(settings);
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Same deferred pattern, showing track status at the given location and size.
        /// </summary>
        public void ShowTrackStatusAt(Point location, Size size)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogDebug("EyeControlService.ShowTrackStatusAt");
                    _eyeTrackerManager.ShowTrackStatus(location, size);
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Unlike the Show operations, this runs on the calling thread.
        /// </summary>
        public void HideTrackStatus()
        {
            try
            {
                _errorReportingService.LogDebug("EyeControlService.HideTrackStatus");
                _eyeTrackerManager.HideTrackStatus();
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// Returns false when the manager throws, so false also covers a failed query.
        /// </summary>
        public bool IsTrackStatusVisible
        {
            get
            {
                try
                {
                    return _eyeTrackerManager.IsTrackStatusVisible;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return false;
                }
            }
        }

        /// <summary>
        /// Not wrapped in try, so an exception from the manager reaches the client as a generic
        /// fault.
        /// </summary>
        public string CurrentCalibrationFirmwareVersion
        {
            get { return _eyeTrackerManager.CurrentCalibrationFirmwareVersion; }
        }

        /// <summary>
        /// Runs on the thread pool. An InvalidOperationException is taken to mean a calibration is
        /// already running and logged as a warning; any other exception is logged as an error.
        /// </summary>
        public void Calibrate(CalibrationSettings settings)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfo("Service call to initiate calibration");
                    _eyeTrackerManager.Calibrate(settings);
                }
                catch (Exception ex)
                {
                    if (ex is InvalidOperationException)
                        _errorReportingService.LogWarn("Ongoing calibration, attempt to start calibration ignored");
                    else
                        LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Fire-and-forget on the thread pool; the client learns nothing of the outcome, and
        /// failures appear only in the log.
        /// </summary>
        public void RecalibrateWithSettings(CalibrationSettings settings, IEnumerable<Point> targetPointsForRecalibration)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfo("Service call to initiate re-calibration with settings");
                    _eyeTrackerManager.RecalibrateWithSettings(settings, targetPointsForRecalibration);
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Same deferred pattern, recalibrating only the given target points.
        /// </summary>
        public void Recalibrate(IEnumerable<Point> targetPointsForRecalibration)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfo("Service call to initiate re-calibration");
                    _eyeTrackerManager.Recalibrate(targetPointsForRecalibration);
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Same deferred pattern, asking the manager to drop the given calibration points.
        /// </summary>
        public void RemoveCalibrationPoints(IEnumerable<Point> targetPointsToBeRemoved)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfo("Service call to remove calibration points");
                    _eyeTrackerManager.RemovePoints(targetPointsToBeRemoved);
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Logs before and after the read; a failure returns null, so null also stands for a failed
        /// query.
        /// </summary>
        public CalibrationResult CurrentCalibration
        {
            get
            {
                try
                {
                    _errorReportingService.LogInfo("Service call to get current calibration...");
                    var result = _eyeTrackerManager.CurrentCalibration;
                    _errorReportingService.LogInfo("Service call to get current calibration done");
                    return result;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns false when the manager throws.
        /// </summary>
        public bool IsCalibrating
        {
            get
            {
                try
                {
                    return _eyeTrackerManager.IsCalibrating;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return false;
                }
            }
        }

        /// <summary>
        /// Deferred like the other calibration calls, so the calibration may still be running when
        /// this returns.
        /// </summary>
        public void InterruptCalibration()
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfo("Service call to interrupt calibration");
                    _eyeTrackerManager.InterruptCalibration();
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Deferred on the thread pool; failures are logged only.
        /// </summary>
        public void StepCalibration()
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfo("Service call to step calibration");
                    _eyeTrackerManager.StepCalibration();
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// The path is passed unchanged to the eye tracker manager on a thread pool thread; the
        /// "done" line is logged only when the save returns without throwing.
        /// </summary>
        public void SaveCalibrationToFile(string filePath)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfoFormat("Service call to save calibration to file '{0}'...", filePath);
                    _eyeTrackerManager.SaveCalibrationToFile(filePath);
                    _errorReportingService.LogInfo("Service call to save calibration to file done.");
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Mirror of SaveCalibrationToFile, loading from the given path.
        /// </summary>
        public void LoadCalibrationFromFile(string filePath)
        {
            ThreadPool.QueueUserWorkItem(o =>
           {
               try
               {
                   _errorReportingService.LogInfoFormat("Service call to load calibration from file '{0}'...", filePath);
                   _eyeTrackerManager.LoadCalibrationFromFile(filePath);
                   _errorReportingService.LogInfo("Service call to load calibration from file done");
               }
               catch (Exception ex)
               {
                   LogMethodException(ex, _errorReportingService);
               }
           });
        }
        /// <summary>
        /// The file lives in the server calibration folder under the profile's CalibrationFileName:
        /// a name "a.cal" gives ServerCalibrationFolder\a.cal. Path.Combine returns the second part
        /// unchanged when it is already rooted. An unknown profile name surfaces only in the log.
        /// </summary>
        public void SaveCalibrationToUserProfile(string userProfileName)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfoFormat("Service call to save calibration to user profile '{0}'...", userProfileName);
                    var userProfile = _interactionManager.UserProfileManager.GetUserProfile(userProfileName);

                    var path = Path.Combine(PathsAndConstants.ServerCalibrationFolder, userProfile.GetSettings().CalibrationFileName);
                    _eyeTrackerManager.SaveCalibrationToFile(path);
                    _errorReportingService.LogInfo("Service call to save calibration to user profile done");
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Builds the same path as SaveCalibrationToUserProfile and loads the calibration from it.
        /// </summary>
        public void LoadCalibrationFromUserProfile(string userProfileName)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfoFormat("Service call to load calibration from user profile '{0}'...", userProfileName);
                    var userProfile = _interactionManager.UserProfileManager.GetUserProfile(userProfileName);

                    var path = Path.Combine(PathsAndConstants.ServerCalibrationFolder, userProfile.GetSettings().CalibrationFileName);
                    _eyeTrackerManager.LoadCalibrationFromFile(path);
                    _errorReportingService.LogInfo("Service call to load calibration from user profile done");
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Reads the eye from the eye-tracking interaction engine; a missing engine or one of
        /// another type throws inside the try and yields Eye.None.
        /// </summary>
        public Eye TrackedEye
        {
            get 
            {
                try
                {
                    _errorReportingService.LogDebug("EyeControlService.get_TrackedEye");
                    EyeTrackingInteractionEngine eyeTrackingInteractionEngine =
                        (EyeTrackingInteractionEngine)_interactionManager.InteractionEngines[InteractionMethod.EyeTracking];
                    return eyeTrackingInteractionEngine.TrackedEye;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return Eye.None;
                }
            }
        }

        /// <summary>
        /// Returns null when the manager throws.
        /// </summary>
        public EyeTrackerInfo EyeTrackerInfo
        {
            get
            {
                try
                {
                    return _eyeTrackerManager.EyeTrackerInfo;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return null;
                }
            }
        }

        /// <summary>
        /// Maps to the manager's IsTrackerPresent; false is also returned on failure.
        /// </summary>
        public bool IsEyeTrackerAvailable
        {
            get
            {
                try
                {
                    return _eyeTrackerManager.IsTrackerPresent;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return false;
                }
            }
        }

        /// <summary>
        /// Converts the tracker's calibration plane into a screen size. On any exception it falls
        /// back to the size computed from the fixed CalibPlaneI15 plane; InvalidOperationException
        /// is logged as a warning, everything else as an error.
        /// </summary>
        public Size CalibrationPlaneSize
        {
            get
            {
                try
                {
                    _errorReportingService.LogInfo("Service call to get calibration plane size...");

                    var planeSize = CalibPlaneHelper.GetScreenSizeFromCalibPlane(_eyeTrackerManager.CalibPlane);

                    _errorReportingService.LogInfo("Service call to get calibration plane size done");

                    return planeSize;
                }
                catch (InvalidOperationException ex)
                {
                    // Likely caused by no tracker connected
                    _errorReportingService.LogWarn(
                        "Returning estimated screen size since value could not be retrieved from the eye tracker, possibly disconnected", ex);
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
                // Reached only from the two catch blocks, since the try returns on success.
                return CalibPlaneHelper.GetScreenSizeFromCalibPlane(CalibPlaneHelper.CalibPlaneI15);
            }
        }

        public void SetCalibrationPlane(CalibPlaneParameters calibPlaneParameters)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    _errorReportingService.LogInfo("Service call to set calibration plane...");
                    _eyeTrackerManager.SetCalibrationPlane(calibPlaneParameters);
                    _errorReportingService.LogInfo("Service call to set calibration plane done");
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            });
        }

        /// <summary>
        /// Posted to the main dispatcher without waiting, so the call returns before the browser is
        /// shown and errors stay in the log.
        /// </summary>
        public void ShowEyeTrackerBrowser()
        {
            _dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    _errorReportingService.LogDebug("EyeControlService.ShowEyeTrackerBrowser");
                    _eyeTrackerManager.SelectEyeTrackerAndConnect();
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            }));
        }

        /// <summary>
        /// Dispatcher.Invoke blocks this service thread until the UI thread runs the lambda; the
        /// Func&lt;bool&gt; cast makes Invoke return the boxed bool that is unboxed here.
        /// Exceptions are caught inside the lambda, so failure returns false.
        /// </summary>
        public bool CanUpgradeFirmware
        {
            get
            {
                return (bool)_dispatcher.Invoke((Func<bool>)(() =>
                {
                    try
                    {
                        return _eyeTrackerManager.CanUpgradeFirmware;
                    }
                    catch (Exception ex)
                    {
                        LogMethodException(ex, _errorReportingService);
                        return false;
                    }
                }));
            }
        }

        /// <summary>
        /// Same blocking dispatcher read as CanUpgradeFirmware, returning false on failure.
        /// </summary>
        public bool IsFirmwareUpgradeInProgress
        {
            get
            {
                return (bool)_dispatcher.Invoke((Func<bool>)(() =>
                {
                    try
                    {
                        return _eyeTrackerManager.IsFirmwareUpgradeInProgress;
                    }
                    catch (Exception ex)
                    {
                        LogMethodException(ex, _errorReportingService);
                        return false;
                    }
                }));
            }
        }

        /// <summary>
        /// The path goes to BeginInvoke as the delegate argument, and the method returns before the
        /// upgrade starts.
        /// </summary>
        public void BeginFirmwareUpgrade(string firmwareFilePath)
        {
            _dispatcher.BeginInvoke(new Action<string>((filePath) =>
            {
                try
                {
                    _errorReportingService.LogDebug("EyeControlService.BeginFirmwareUpgrade");
                    _eyeTrackerManager.BeginFirmwareUpgrade(filePath);
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            }), firmwareFilePath);
        }

        /// <summary>
        /// Returns null when the provider throws.
        /// </summary>
        public ServerSettings GetServerSettings()
        {
            try
            {
                return _interactionManager.SettingsProvider.GetServerSettings();
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
                return null;
            }
        }

        /// <summary>
        /// Only GatherStatisticsEnabled is copied onto the stored settings; every other value in
        /// newServerSettings is ignored. A request with statistics turned on and other fields
        /// changed stores just the statistics flag, and a null argument fails with a logged
        /// NullReferenceException.
        /// </summary>
        public void UpdateServerSettings(ServerSettings newServerSettings)
        {
            try
            {
                ServerSettings oldSettings = _interactionManager.SettingsProvider.GetServerSettings();
                oldSettings.GatherStatisticsEnabled = newServerSettings.GatherStatisticsEnabled;
                _interactionManager.SettingsProvider.Update(oldSettings);
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// Returns null on failure, including when the provider rejects the name.
        /// </summary>
        public ClientSettings GetClientSettings(string clientName)
        {
            try
            {
                return _interactionManager.SettingsProvider.GetClientSettings(clientName);
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
                return null;
            }
        }

        /// <summary>
        /// Hands the settings to the provider as they are; failures are logged and not reported to
        /// the client.
        /// </summary>
        public void UpdateClientSettings(string clientName, ClientSettings settings)
        {
            try
            {
                _interactionManager.SettingsProvider.Update(clientName, settings);
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// The ReadOnlyCollection constructor throws ArgumentNullException for a null list, which
        /// the catch turns into a null result.
        /// </summary>
        public ReadOnlyCollection<string> UserProfileNames
        {
            get
            {
                try
                {
                    return new ReadOnlyCollection<string>(_interactionManager.UserProfileManager.UserProfileNames);
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return null;
                }
            }
        }

        public string CurrentUserProfileName
        {
            get
            {
                try
                {
                    return _interactionManager.UserProfileManager.CurrentUserProfileName;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return null;
                }
            }

            // Synchronous. An ArgumentException, such as an unknown profile name, becomes an
            // ArgumentInvalid fault carrying its message; any other exception is logged and the
            // set returns normally.
            set
            {
                try
                {
                    _errorReportingService.LogInfoFormat("Service call to set current user profile to '{0}'", value);
                    _interactionManager.UserProfileManager.CurrentUserProfileName = value;
                }
                catch (ArgumentException argEx)
                {
                    _errorReportingService.LogError("set_CurrentUserProfileName failed.", argEx);

                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor(argEx.Message, ServiceFault.ArgumentInvalid));
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                }
            }
        }

        /// <summary>
        /// Returns the settings object of the current profile, or null on failure.
        /// </summary>
        public UserProfile CurrentUserProfile
        {
            get
            {
                try
                {
                    return _interactionManager.UserProfileManager.GetCurrentUserProfile().GetSettings();
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return null;
                }
            }
        }

        /// <summary>
        /// An InvalidOperationException becomes a fault with code ArgumentNotSet; any other
        /// exception, including ArgumentException, is logged and the method returns null.
        /// </summary>
        public UserProfile AddUserProfile(string userProfileName, string basedOnProfile)
        {
            try
            {
                _errorReportingService.LogInfoFormat("Service call to add user profile '{0}', based on profile '{1}'", userProfileName, basedOnProfile);
                return _interactionManager.UserProfileManager.AddUserProfile(userProfileName, basedOnProfile).GetSettings();
            }
            catch (InvalidOperationException invEx)
            {
                _errorReportingService.LogError("AddUserProfile failed.", invEx);

                throw new FaultException<ServiceFaultDescriptor>(
                        new ServiceFaultDescriptor(invEx.Message, ServiceFault.ArgumentNotSet));
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
            return null;
        }

        /// <summary>
        /// Every failure is logged first. An InvalidOperationException then becomes an
        /// ArgumentInvalid fault; any other exception is logged a second time through
        /// LogMethodException and swallowed.
        /// </summary>
        public void RemoveUserProfile(string userProfileName)
        {
            try
            {
                _errorReportingService.LogInfoFormat("Service call to remove user profile '{0}'", userProfileName);
                _interactionManager.UserProfileManager.RemoveUserProfile(userProfileName);
            }
            catch (Exception ex)
            {
                _errorReportingService.LogError("RemoveUserProfile failed.", ex);

                if (ex is InvalidOperationException)
                {
                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor(ex.Message, ServiceFault.ArgumentInvalid));
                }

                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// ArgumentException and its subclasses such as ArgumentNullException, as well as
        /// InvalidOperationException, become ArgumentInvalid faults; other exceptions are logged
        /// and return null.
        /// </summary>
        public UserProfile GetUserProfile(string userProfileName)
        {
            try
            {
                return _interactionManager.UserProfileManager.GetUserProfile(userProfileName).GetSettings();
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException || ex is InvalidOperationException)
                {
                    _errorReportingService.LogError("GetUserProfile failed.", ex);

                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor(ex.Message, ServiceFault.ArgumentInvalid));
                }

                LogMethodException(ex, _errorReportingService);
            }
            return null;
        }

        /// <summary>
        /// Same fault mapping as GetUserProfile.
        /// </summary>
        public void UpdateUserProfile(string userProfileName, UserProfile settings)
        {
            try
            {
                _errorReportingService.LogDebug("EyeControlService.UpdateUserProfile");
                // The update lambda ignores the stored settings and returns the supplied object,
                // so the whole profile settings are replaced.
                _interactionManager.UserProfileManager.UpdateUserProfileSettings(userProfileName, foo => settings); // Overwrite settings
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException || ex is InvalidOperationException)
                {
                    _errorReportingService.LogError("UpdateUserProfile failed.", ex);

                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor(ex.Message, ServiceFault.ArgumentInvalid));
                }

                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// Reads one client's interaction settings from the named profile; faults follow the
        /// GetUserProfile mapping.
        /// </summary>
        public InteractionSettings GetClientInteractionSettings(string userProfileName, string clientName)
        {
            try
            {
                return _interactionManager.UserProfileManager.GetUserProfile(userProfileName).GetClientInteractionSettings(clientName);
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException || ex is InvalidOperationException)
                {
                    _errorReportingService.LogError("GetClientInteractionSettings failed.", ex);

                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor(ex.Message, ServiceFault.ArgumentInvalid));
                }

                LogMethodException(ex, _errorReportingService);
            }
            return null;
        }

        /// <summary>
        /// Replaces the client's interaction settings in the profile wholesale, with the same fault
        /// mapping.
        /// </summary>
        public void UpdateClientInteractionSettings(string userProfileName, string clientName, InteractionSettings settings)
        {
            try
            {
                _errorReportingService.LogDebug("EyeControlService.UpdateClientInteractionSettings");
                _interactionManager.UserProfileManager.UpdateUserProfileClientInteractionSettings(userProfileName, clientName,
                    foo => settings); // Overwrite settings
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException || ex is InvalidOperationException)
                {
                    _errorReportingService.LogError("UpdateClientInteractionSettings failed.", ex);

                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor(ex.Message, ServiceFault.ArgumentInvalid));
                }

                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// The store is keyed by the caller's own registered name, so a client reads only its own
        /// properties. GetClientApplication runs outside the try, so an unregistered caller gets a
        /// generic fault rather than null.
        /// </summary>
        public ClientPropertyCollection GetClientPropertyStore(string userProfileName)
        {
            IClientApplication client = GetClientApplication();
            try
            {
                return _interactionManager.UserProfileManager.GetUserProfile(userProfileName).GetClientPropertyStore(client.ClientName);
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException || ex is InvalidOperationException)
                {
                    _errorReportingService.LogError("GetClientPropertyStore failed.", ex);

                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor(ex.Message, ServiceFault.ArgumentInvalid));
                }

                LogMethodException(ex, _errorReportingService);
            }
            return null;
        }

        /// <summary>
        /// Replaces the caller's own property store in the named profile, resolving the caller
        /// outside the try as GetClientPropertyStore does.
        /// </summary>
        public void UpdateClientPropertyStore(string userProfileName, ClientPropertyCollection properties)
        {
            IClientApplication client = GetClientApplication();
            try
            {
                _errorReportingService.LogDebug("EyeControlService.UpdateClientPropertyStore");
                _interactionManager.UserProfileManager.UpdateUserProfileClientPropertyStore(userProfileName, client.ClientName, foo => properties); // Overwrite settings
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException || ex is InvalidOperationException)
                {
                    _errorReportingService.LogError("UpdateClientPropertyStore failed.", ex);

                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor(ex.Message, ServiceFault.ArgumentInvalid));
                }

                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// Only trusted clients, those that registered with a verified code, may read the gaze
        /// coordinate; others get an AuthorizationCodeMissing fault. Both checks sit outside the
        /// try, so they reach the client. A later failure returns default(Point), which is (0,0).
        /// </summary>
        public Point CurrentCoordinate
        {
            get
            {
                if (!GetClientApplication().IsTrusted)
                {
                    _errorReportingService.LogInfo("CurrentCoordinate failed; client not authorized.");

                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor("This function is only available to clients that have registered with the TecClient " +
                                "using a valid password.", ServiceFault.AuthorizationCodeMissing));
                }

                try
                {
                    return _interactionManager.CurrentCoordinate;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return default(Point);
                }
            }
        }

        /// <summary>
        /// Returns false when the manager throws.
        /// </summary>
        public bool IsEyeTrackerConnected
        {
            get
            {
                try
                {
                    return _eyeTrackerManager.IsConnected;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return false;
                }
            }
        }

        /// <summary>
        /// The getter returns the culture's name, or null on failure.
        /// </summary>
        public string CurrentCulture
        {
            get
            {
                try
                {
                    return _tecServer.CurrentCulture.Name;
                }
                catch (Exception ex)
                {
                    LogMethodException(ex, _errorReportingService);
                    return null;
                }
            }
            // Posted to the main dispatcher, so the setter returns before the culture changes; an
            // unknown culture name throws CultureNotFoundException inside the posted action, which
            // is only logged.
            set
            {
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        _errorReportingService.LogDebug("EyeControlService.set_CurrentCulture");
                        _tecServer.CurrentCulture = new CultureInfo(value);
                    }
                    catch (Exception ex)
                    {
                        LogMethodException(ex, _errorReportingService);
                    }
                }));
            }
        }

        /// <summary>
        /// EyeTrackingDisabledEvent and UserPresenceEvent require a trusted caller; other events
        /// are open to any caller and do not look up the client. The trust check is outside the try
        /// so its fault reaches the caller, while a failure in the base subscription is only
        /// logged.
        /// </summary>
        public override void Subscribe(EyeControlServiceEventId eventId)
        {
            _errorReportingService.LogDebugFormat("EyeControlService.Subscribe {0}", eventId);
            if (eventId == EyeControlServiceEventId.EyeTrackingDisabledEvent ||
                eventId == EyeControlServiceEventId.UserPresenceEvent)
            {
                if (!GetClientApplication().IsTrusted)
                {
                    _errorReportingService.LogInfo("Subscribe failed; client not authorized.");

                    throw new FaultException<ServiceFaultDescriptor>(
                            new ServiceFaultDescriptor("This function is only available to clients that have registered with the TecClient " +
                                "using a valid password.", ServiceFault.AuthorizationCodeMissing));
                }
            }

            try
            {
                base.Subscribe(eventId);
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// Synchronous; dock may be null and is passed through unchanged.
        /// </summary>
        public void ShowKeyboard(WindowsControlKeyboardDockSide? dock, bool enterCloses)
        {
            try
            {
                _errorReportingService.LogDebug("EyeControlService.ShowKeyboard");
                _keyboardManager.ShowKeyboard(dock, enterCloses);
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
        }

        /// <summary>
        /// Runs on the calling thread; failures are logged only.
        /// </summary>
        public void HideKeyboard()
        {
            try
            {
                _errorReportingService.LogDebug("EyeControlService.HideKeyboard");
                _keyboardManager.HideKeyboard();
            }
            catch (Exception ex)
            {
                LogMethodException(ex, _errorReportingService);
            }
        }
    }
}
