/*
 * Coordinates server-side interaction for eye-tracking or mouse-emulation input. It keeps the
 * registered client applications, the interaction engines that report what should be focused, and
 * the activation engines that trigger the focused object. It routes focus and activation between
 * these and the clients' callback channels. RegionFromPoint queries clients in parallel into an
 * object cache, and SetFocusedObject validates the result on the WCF dispatcher, informs the
 * clients, drives the feedback window and may switch the active application. The active
 * application's effective interaction settings pick the activation method and push switch,
 * feedback and blink settings onward, while settings-provider and user-profile events are relayed
 * to subscribed clients through FireSubscriptionEvent. Server settings and the feedback window
 * must exist before the first settings refresh, because that refresh reads both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Analytics;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceBase;
using Tobii.QuavaRia.Common.ServiceContracts;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PlatformServices;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.Server.Interaction.Engines;
using Tobii.QuavaRia.Server.Interaction.Activation;
using Tobii.QuavaRia.Server.Presentation;
using Tobii.QuavaRia.Utilities;
using Tobii.QuavaRia.Utilities.Registry;

namespace Tobii.QuavaRia.Server.Interaction
{
    /// <summary>
    /// Focus changes and activations are carried out on the WCF dispatcher thread. Pause-window and
    /// feedback-settings updates are marshalled to the main dispatcher, and cache queries run on
    /// thread-pool tasks.
    /// </summary>
    public class ServerInteractionManager : IDisposable, IServerInteractionManager
    {
        /// <summary>
        /// Holds the objects that clients returned from QueryPoint. RegionFromPoint looks them up
        /// by point and client, and a client's entries are purged when it is removed, times out or
        /// denies focus.
        /// </summary>
        private readonly ClientInteractionObjectCache _clientInteractionObjectCache;
        /// <summary>
        /// Registered clients, indexed by callback channel and by process id. It also resolves
        /// windows and points to clients and reports whether any remote client remains.
        /// </summary>
        private readonly ClientApplicationCache _clientApplicationCache;
        /// <summary>
        /// One engine per interaction method; AddInteractionEngine throws on a duplicate method.
        /// </summary>
        private readonly Dictionary<InteractionMethod, IInteractionEngine> _interactionEngines = new Dictionary<InteractionMethod, IInteractionEngine>();
        /// <summary>
        /// One engine per activation method; AddActivationEngine throws on a duplicate method.
        /// </summary>
        private readonly Dictionary<ActivationMethod, IActivationEngine> _activationEngines = new Dictionary<ActivationMethod, IActivationEngine>();
        /// <summary>
        /// Guards _disposed. Dispose holds the write lock for its whole teardown, so readers of
        /// IsDisposed block until the teardown finishes.
        /// </summary>
        private readonly ReaderWriterLockSlim _disposeLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Per client, the UTC start time of a QueryPoint that is still in flight;
        /// default(DateTime) means none. This stops repeated RegionFromPoint calls from stacking
        /// queries on a slow client.
        /// </summary>
        private readonly IDictionary<IClientApplication, DateTime> _clientApplicationQueryPointRecursion = new Dictionary<IClientApplication, DateTime>();
        /// <summary>
        /// Needed because the recursion dictionary is read and written from thread-pool tasks
        /// started by RegionFromPoint.
        /// </summary>
        private readonly ReaderWriterLockSlim _clientApplicationQueryPointRecursionLock = new ReaderWriterLockSlim();
        /// <summary>
        /// How long an in-flight query blocks new queries to the same client before its entry is
        /// treated as stale and cleared.
        /// </summary>
        private readonly TimeSpan _updateObjectCacheTimeout = TimeSpan.FromSeconds(11);
        private readonly IErrorReportingService _errorReportingService;

        private readonly ITecServerContext _tecServerContext;
        /// <summary>
        /// Created in the constructor and set to null only in Dispose.
        /// </summary>
        private IRegionFeedbackWindow _regionFeedbackWindow;
        /// <summary>
        /// Non-null only while the pause window is shown; it is created and closed only on the main
        /// dispatcher.
        /// </summary>
        private PauseNotificationWindow _pauseIndicator;

        /// <summary>
        /// Built on first access to InteractionEngines and reused afterwards.
        /// </summary>
        private ReadOnlyDictionary<InteractionMethod, IInteractionEngine> _readOnlyInteractionEngines;
        private ReadOnlyDictionary<ActivationMethod, IActivationEngine> _readOnlyActivationEngines;

        /// <summary>
        /// The currently focused object, or null. It is assigned in SetFocusedObject, which keeps
        /// an object only while its owner is still registered.
        /// </summary>
        private ClientInteractionObject _focusedObject;
        private IManageUserProfileCollection _userProfileManager;
        private IProvideSettings _settingsProvider;
        private ServerSettings _serverSettings;
        /// <summary>
        /// Settings of the active application, or profile-overridden defaults when there is none.
        /// They decide the activation method and supply the switch, feedback and blink settings.
        /// </summary>
        private InteractionSettings _effectiveInteractionSettings;
        private InteractionMethod _currentInteractionMethod;
        private ActivationMethod _currentActivationMethod;
        private InteractionMode _interactionMode;
        private bool _disposed;
        /// <summary>
        /// True while Activate is sending Down, Up and Press to a client. RegionFromPoint and
        /// SetFocusedObject return early meanwhile, so focus cannot move mid-activation.
        /// </summary>
        private bool _isActivating;
        /// <summary>
        /// The client whose effective settings are in force; the property setter rejects null.
        /// </summary>
        private IClientApplication _activeApplication;
        /// <summary>
        /// The mode to restore when SuspendInteraction(false) is called.
        /// </summary>
        private InteractionMode _savedInteractionMode;

        public ServerInteractionManager(ITecServerContext tecServerContext, IProvideSettings settingsProvider, IManageUserProfileCollection userProfileManager, IErrorReportingService errorReportingService)
        {
            // All four collaborators are required; the rest of the constructor dereferences them
            // at once.
            if (tecServerContext == null)
            {
                throw new ArgumentNullException("tecServerContext");
            }

            if (settingsProvider == null)
            {
                throw new ArgumentNullException("settingsProvider");
            }

            if (userProfileManager == null)
            {
                throw new ArgumentNullException("userProfileManager");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            _tecServerContext = tecServerContext;
            _settingsProvider = settingsProvider;
            _userProfileManager = userProfileManager;
            _errorReportingService = errorReportingService;

            // The feedback window must exist before RefreshUserProfile below, because applying
            // feedback settings writes to it.
            _regionFeedbackWindow = new RegionFeedbackWindow(this, _settingsProvider, _errorReportingService);
            _clientInteractionObjectCache = new ClientInteractionObjectCache(_errorReportingService);
            _clientApplicationCache = new ClientApplicationCache();

            _tecServerContext.CurrentCultureChanged += TecServerContextCurrentCultureChanged;

            _settingsProvider = settingsProvider;
            _settingsProvider.ServerSettingsChanged += SettingsProviderServerSettingsChanged;
            _settingsProvider.ClientsChanged += SettingsProviderClientsChanged;
            _settingsProvider.ClientSettingsChanged += SettingsProviderClientSettingsChanged;
            // Server settings must be loaded before RefreshUserProfile, because
            // UpdateActivationMethod reads MouseEngineAlwaysUsesSwitch from them.
            RefreshServerSettings();

            _userProfileManager = userProfileManager;
            _userProfileManager.UserProfileSwitched += UserProfileManagerUserProfileSwitched;
            _userProfileManager.UserProfileChanged += UserProfileManagerUserProfileChanged;
            _userProfileManager.ClientInteractionSettingsChanged += UserProfileManagerClientInteractionSettingsChanged;
            _userProfileManager.ClientPropertyStoreChanged += UserProfileManagerClientPropertyStoreChanged;
            // Computes the first effective settings: with no active application yet, these are the
            // defaults overridden by the current profile. It also syncs the autostart registry
            // entry and raises UpdateSystemSettingsInvoked.
            RefreshUserProfile();
        }

        /// <summary>
        /// Relayed from each SubscriptionService-based client service hooked up in AddClient.
        /// </summary>
        public event EventHandler<SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>.SubscriptionsChangedEventArgs> SubscribersChanged;

        /// <summary>
        /// Raised by RefreshUserProfile on every profile switch or change. That method also runs
        /// inside the constructor, before anyone can subscribe.
        /// </summary>
        public event EventHandler<EventArgs> UpdateSystemSettingsInvoked;

        public event EventHandler<ClientApplicationEventArgs> ClientApplicationAdded;

        public event EventHandler<ClientApplicationEventArgs> ClientApplicationRemoved;

        public event EventHandler InteractionModeChanged;

        public event EventHandler CurrentInteractionMethodChanged;

        public event EventHandler CurrentActivationMethodChanged;

        public event EventHandler FocusedObjectChanged;

        public event EventHandler<InteractionSettingsEventArgs> EffectiveInteractionSettingsChanged;

        /// <summary>
        /// Returns the stored instance, whereas subscribers to EffectiveInteractionSettingsChanged
        /// receive a clone.
        /// </summary>
        public InteractionSettings EffectiveInteractionSettings
        {
            get
            {
                return _effectiveInteractionSettings;
            }
        }

        public InteractionMethod CurrentInteractionMethod
        {
            get
            {
                return _currentInteractionMethod;
            }

            // Throws when no engine is registered for value. Otherwise it disables the previous
            // engine, hides feedback only on a real change, enables the new engine, recomputes the
            // activation method, and raises CurrentInteractionMethodChanged even when the method
            // is unchanged.
            set
            {
                _errorReportingService.LogDebugFormat("Setting CurrentInteractionMethod to {0}.", value);

                if (!_interactionEngines.ContainsKey(value))
                {
                    throw new InvalidOperationException(string.Format("No interaction engine for method {0} exists. Can not set CurrentInteractionMethod.", value));
                }

                // The current method may have no registered engine (before the first set it holds
                // the enum default), so the lookup is checked first.
                if (_interactionEngines.ContainsKey(_currentInteractionMethod))
                {
                    _interactionEngines[_currentInteractionMethod].Enabled = false;
                }

                if (_currentInteractionMethod != value
                    && _regionFeedbackWindow != null)
                {
                    _regionFeedbackWindow.HideFeedback();
                }

                _currentInteractionMethod = value;
                // Enabling after the disable above also covers setting the same method again,
                // which leaves that engine enabled.
                _interactionEngines[_currentInteractionMethod].Enabled = true;

                // Forcing Switch for MouseEmulation depends on the current interaction method, so
                // the activation method is recomputed here.
                UpdateActivationMethod();

                OnCurrentInteractionMethodChanged();
            }
        }

        public ActivationMethod CurrentActivationMethod
        {
            get
            {
                return _currentActivationMethod;
            }

            // Only assigns and notifies. Engines are enabled and disabled by
            // UpdateActivationMethod, which is the caller inside this class.
            set
            {
                if (_currentActivationMethod != value)
                {
                    _currentActivationMethod = value;
                    OnCurrentActivationMethodChanged();
                }
            }
        }

        public IRegionFeedbackWindow RegionFeedbackWindow
        {
            get
            {
                return _regionFeedbackWindow;
            }
        }

        public ClientInteractionObject FocusedObject
        {
            get
            {
                return _focusedObject;
            }
        }

        public IClientApplication ActiveApplication
        {
            get
            {
                return _activeApplication;
            }

            // Compared by reference. A real change refreshes the effective settings, which can
            // switch the activation method and update the engines and feedback window.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Setting ActiveApplication to null is not supported.");
                }

                if (!ReferenceEquals(_activeApplication, value))
                {
                    _activeApplication = value;
                    RefreshEffectiveInteractionSettings();
                }
            }
        }

        /// <summary>
        /// Created on first access and the same wrapper returned afterwards.
        /// </summary>
        public ReadOnlyDictionary<InteractionMethod, IInteractionEngine> InteractionEngines
        {
            get
            {
                if (_readOnlyInteractionEngines == null)
                {
                    _readOnlyInteractionEngines = new ReadOnlyDictionary<InteractionMethod, IInteractionEngine>(_interactionEngines);
                }

                return _readOnlyInteractionEngines;
            }
        }

        /// <summary>
        /// Created on first access and the same wrapper returned afterwards.
        /// </summary>
        public ReadOnlyDictionary<ActivationMethod, IActivationEngine> ActivationEngines
        {
            get
            {
                if (_readOnlyActivationEngines == null)
                {
                    _readOnlyActivationEngines = new ReadOnlyDictionary<ActivationMethod, IActivationEngine>(_activationEngines);
                }

                return _readOnlyActivationEngines;
            }
        }

        public ReadOnlyDictionary<IEyeControlServiceCallback, IClientApplication> ClientByChannel
        {
            get
            {
                return _clientApplicationCache.ClientByChannel;
            }
        }

        public ReadOnlyDictionary<int, IClientApplication> ClientByPid
        {
            get
            {
                return _clientApplicationCache.ClientByPid;
            }
        }

        public InteractionMode InteractionMode
        {
            get
            {
                return _interactionMode;
            }

            // Order matters here. ReportPauseStatistics runs before the assignment so it still
            // sees the old mode; local listeners are notified next, then subscribed clients, and
            // finally the pause window, which shows only for Paused.
            set
            {
                if (_interactionMode != value)
                {
                    _errorReportingService.LogDebugFormat("Setting InteractionMode to {0}.", value);

                    ReportPauseStatistics(value);

                    _interactionMode = value;
                    OnInteractionModeChanged();

                    FireSubscriptionEvent(EyeControlServiceEventId.InteractionModeChanged, _interactionMode);

                    SetPauseIndicatorState(value == InteractionMode.Paused);
                }
            }
        }

        /// <summary>
        /// The last point passed to Coordinate.
        /// </summary>
        public Point CurrentCoordinate { get; private set; }

        public IProvideSettings SettingsProvider
        {
            get
            {
                return _settingsProvider;
            }
        }

        public IManageUserProfileCollection UserProfileManager
        {
            get
            {
                return _userProfileManager;
            }
        }

        /// <summary>
        /// Set to true when the server is instructed to shut down by the client.
        /// </summary>
        public bool ServerIsShuttingDown { get; set; }

        /// <summary>
        /// Blocks while Dispose holds the write lock, so it never reports false for an instance
        /// that is partway through teardown.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                try
                {
                    _disposeLock.EnterReadLock();
                    return _disposed;
                }
                finally
                {
                    _disposeLock.ExitReadLock();
                }
            }
        }

        public bool HasRemoteClients
        {
            get
            {
                return _clientApplicationCache.HasRemoteClients;
            }
        }

        /// <summary>
        /// Null when no EyeTracking engine is registered; a cast failure throws if an engine of
        /// another type is registered under that method.
        /// </summary>
        private EyeTrackingInteractionEngine EyeTrackingEngine
        {
            get
            {
                return (EyeTrackingInteractionEngine)GetInteractionEngine(InteractionMethod.EyeTracking);
            }
        }

        /// <summary>
        /// Finds the interaction region under a point by querying clients in parallel and then
        /// reading the object cache. It returns null during an activation, during shutdown, on any
        /// exception, or when no cached region matches.
        /// </summary>
        public InteractionRegion RegionFromPoint(Point point)
        {
            try
            {
                _errorReportingService.LogDebug("RegionFromPoint() called.");

                if (_isActivating)
                {
                    _errorReportingService.LogDebug("RegionFromPoint() returns null since an activation is currently being performed.");
                    return null;
                }

                if (ServerIsShuttingDown)
                {
                    return null;
                }

                var tasks = new List<Task>();

                var clientsWithOffWindowProcessing = new List<IClientApplication>();
                // Clients with OffWindowProcessing are queried for every point, whatever window
                // lies under it.
                clientsWithOffWindowProcessing.AddRange(_clientApplicationCache.ClientByPid.Values.Where(a => a.OffWindowProcessing));

                foreach (var client in clientsWithOffWindowProcessing)
                {
                    // Also referenced later by the lambda below.
                    var clientRef = client; // Capturing a variable in closure that is modified in diff iterations of loop leads to unpredictable behavior.
                    // Each query runs on the thread pool; UpdateObjectCacheForPoint itself skips a
                    // client that already has a query in flight.
                    Task task = Task.Factory.StartNew(() => UpdateObjectCacheForPoint(point, clientRef));
                    tasks.Add(task);
                }

                // The client owning the top-level window under the point is also queried.
                IntPtr hWnd = User32.WindowFromPoint(new Tobii.QuavaRia.PlatformServices.Win32.Win32Types.POINT(point));
                IClientApplication appFromWindow = _clientApplicationCache.ClientApplicationFromWindow(hWnd);

                // An off-window client under the point is already in the list, so the window owner
                // is only added when it is not off-window.
                if ((appFromWindow != null)
                    && !appFromWindow.OffWindowProcessing)
                {
                    Task task = Task.Factory.StartNew(() => UpdateObjectCacheForPoint(point, appFromWindow));
                    tasks.Add(task);
                    // Appended last, so off-window clients' cached regions take precedence. For
                    // example, with off-window clients A and B and window owner C, the cache is
                    // checked in the order A, B, C, and the first non-null region is returned.
                    clientsWithOffWindowProcessing.Add(appFromWindow);
                }

                // Waits at most 20 ms. Queries still running keep going and fill the cache for
                // later calls, while this call reads whatever is cached now.
                Task.WaitAll(tasks.ToArray(), 20);

                foreach (var app in clientsWithOffWindowProcessing)
                {
                    InteractionRegion result = _clientInteractionObjectCache.GetObject(point, app);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                _errorReportingService.LogError("Error in ServerInteractionManager.RegionFromPoint()", ex);
            }

            return null;
        }

        /// <summary>
        /// Passes the current method's engine as caller so the method check in SetFocusedObject
        /// passes. The dictionary indexer throws KeyNotFoundException when no engine is registered
        /// for the current method.
        /// </summary>
        public void ClearFocusedObject()
        {
            SetFocusedObject(null, _interactionEngines[_currentInteractionMethod]);
        }

        /// <summary>
        /// Sets focus to an object, or clears it when given null. After the threading and validity
        /// checks, it tells the previous owner to drop focus, asks the new owner to accept it,
        /// updates the feedback window and the active application, and raises FocusedObjectChanged.
        /// </summary>
        public void SetFocusedObject(ClientInteractionObject focusedObject, IInteractionEngine caller)
        {
            // SetFocusedObject now makes sure we are invoked on the WCF dispatcher thread
            // if we weren't the thread that this method will recalls itself on.
            // This is to prevent crashes experienced when a client process that
            // calls Close() on the Tec API at application exit time has ended before this
            // callback was made.

            if (IsDisposed)
            {
                // Returns silently once disposal has started or finished.
                return;
            }

            if (_isActivating)
            {
                _errorReportingService.LogDebug("SetFocusedObject() ignored since an activation is currently being performed.");
                return;
            }

            if (!_tecServerContext.WcfDispatcher.CheckAccess())
            {
                // Re-posts the same call asynchronously and returns at once; the later run repeats
                // every check from the top.
                _tecServerContext.WcfDispatcher.BeginInvoke(
                    new Action<ClientInteractionObject, IInteractionEngine>(SetFocusedObject),
                    new object[] { focusedObject, caller });

                return;
            }

            try
            {
                if (caller == null)
                {
                    throw new ArgumentNullException("caller");
                }

                // Only the engine for the current interaction method may change focus; calls from
                // other engines are logged and ignored.
                if (_currentInteractionMethod != caller.Method)
                {
                    _errorReportingService.LogDebugFormat("SetFocusedObject() called from interaction engine instance of type '{0}' with method '{1}'. CurrentInteractionMethod is '{2}' making this call invalid.",
                                                 caller.GetType().Name, caller.Method, _currentInteractionMethod);
                    return;
                }

                // Thrown inside the try, so the outer catch logs it and focus stays unchanged.
                if (focusedObject != null
                    && focusedObject.Owner == null)
                {
                    throw new NotSupportedException(string.Format("SetFocusedObject() called on object with NULL owner from interaction engine of type '{0}'.", caller.GetType().Name));
                }

                if (focusedObject != null && !focusedObject.Valid)
                {
                    _errorReportingService.LogDebugFormat("Interaction Engine of type '{0}' is trying to set focus on object id '{1}' which is marked as invalid.", caller.GetType().Name, focusedObject.Id);
                    return;
                }

                _errorReportingService.LogDebug(string.Format("SetFocusedObject() called on object with id {0} and appid {1}.", focusedObject != null ? focusedObject.Id.ToString() : "NULL", focusedObject != null ? focusedObject.Owner.ProcessId.ToString(CultureInfo.InvariantCulture) : "NULL"));


                // A disabled object clears focus instead of taking it.
                bool clearCurrentFocus = (focusedObject != null && focusedObject.Enabled == false);

                // While Paused, only objects whose AlwaysInteractive is true can take focus; any
                // other object clears focus instead.
                bool clickAroundUiElement = (_interactionMode == InteractionMode.Paused && focusedObject != null && focusedObject.AlwaysInteractive != true);

                if (clearCurrentFocus || clickAroundUiElement)
                {
                    focusedObject = null;
                }

                // Reference comparison. Passing the already-focused object takes the else branch
                // below, which only re-shows feedback.
                if (!ReferenceEquals(_focusedObject, focusedObject))
                {
                    // The old owner is told to clear its focus (Guid.Empty) only when focus leaves
                    // it, either cleared or moved to another client's object. A move within one
                    // client is handled by that client's own SetFocusedObject call below.
                    if (_focusedObject != null
                        && (focusedObject == null || (!ReferenceEquals(_focusedObject.Owner, focusedObject.Owner))))
                    {
                        // Clients that are already unregistered are skipped.
                        if (_clientApplicationCache.IsClientRegistered(_focusedObject.Owner))
                        {
                            try
                            {
                                _focusedObject.Owner.Channel.SetFocusedObject(Guid.Empty);
                            }
                            catch (CommunicationException inner)
                            {
                                _errorReportingService.LogInfoFormat(inner, "Failed to communicate 'clear focus' to client '{0}'.", _focusedObject.Owner);
                            }
                            catch (Exception ex)
                            {
                                _errorReportingService.LogWarnFormat(ex, "SetFocusedObject() (clear focus) failed on client '{0}'.", _focusedObject.Owner);
                            }
                        }
                    }

                    // An object whose owner has been removed is not kept; focus becomes null
                    // instead.
                    _focusedObject = focusedObject != null
                                      && _clientApplicationCache.IsClientRegistered(focusedObject.Owner)
                                      ? focusedObject : null;

                    // The focused object's own ActivationMethod can override the settings, so the
                    // method is recomputed now that focus changed.
                    UpdateActivationMethod();

                    if (_focusedObject == null)
                    {
                        _regionFeedbackWindow.HideFeedback();
                    }
                    else
                    {
                        // Feedback is hidden for a non-activatable object before the client is
                        // asked; the accept branch below will not show it either.
                        if (_focusedObject.CanActivate == false)
                        {
                            _regionFeedbackWindow.HideFeedback();
                        }

                        try
                        {
                            // The client returns whether it accepts the focus. On true, feedback
                            // is shown unless the object hides its indicator or cannot activate.
                            if (_focusedObject.Owner.Channel.SetFocusedObject(_focusedObject.Id))
                            {
                                if (_focusedObject.HideFeedbackIndicator == true)
                                {
                                    _regionFeedbackWindow.HideFeedback();
                                }
                                else if (_focusedObject.CanActivate != false)
                                {
                                    _regionFeedbackWindow.ShowFeedback(_focusedObject, FeedbackState.Focus);
                                }
                            }
                            else
                            {
                                _errorReportingService.LogDebugFormat("SetFocusedObject() on object with id {0} denied by owning client.", _focusedObject.Id);

                                // A denial drops every cached object of that client, so its stale
                                // objects are not returned from the cache again.
                                _clientInteractionObjectCache.RemoveObjectsForClient(_focusedObject.Owner);
                                _focusedObject = null;
                                _regionFeedbackWindow.HideFeedback();
                            }
                        }
                        catch (Exception inner)
                        {
                            _errorReportingService.LogWarnFormat("SetFocusedObject() failed on client {0}.", _focusedObject != null ? _focusedObject.Owner : null);
                            _errorReportingService.LogDebug("SetFocusedObject() error details", inner);

                            // Any failure while contacting the client leaves nothing focused.
                            _focusedObject = null;
                            _regionFeedbackWindow.HideFeedback();
                        }
                    }

                    // Update active application when focus is changed
                    if (_focusedObject != null && !ReferenceEquals(_focusedObject.Owner, ActiveApplication))
                    {
                        // Changing the active application can change the effective settings, and
                        // with them the activation method again.
                        ActiveApplication = _focusedObject.Owner;
                    }

                    _errorReportingService.LogDebug("Focused object was changed.");

                    // Raised for every change of the focused object, including a change to null.
                    OnFocusedObjectChanged();
                }
                else if (_focusedObject != null)
                {
                    // The same object was focused again: feedback is re-shown under the same rules
                    // as above, without contacting the client.
                    if (_focusedObject.HideFeedbackIndicator != true && _focusedObject.CanActivate != false)
                    {
                        _regionFeedbackWindow.ShowFeedback(_focusedObject, FeedbackState.Focus);
                    }
                }
            }
            catch (Exception ex)
            {
                _errorReportingService.LogError("Error in ServerInteractionManager.SetFocusedObject()", ex);
            }
        }

        /// <summary>
        /// A null region from the lookup clears focus, and any exception is logged rather than
        /// thrown.
        /// </summary>
        public void SetFocusedObjectFromPoint(Point point, IInteractionEngine caller)
        {
            try
            {
                InteractionRegion pointedAtRegion = RegionFromPoint(point);
                SetFocusedObject(pointedAtRegion, caller);
            }
            catch (Exception ex)
            {
                _errorReportingService.LogWarn("Failed to get region and set focus.", ex);
            }
        }

        /// <summary>
        /// Activates through the engine registered for the current activation method; does nothing
        /// when there is none.
        /// </summary>
        public void TriggerActivation()
        {
            IActivationEngine engine;
            if (_activationEngines.TryGetValue(_currentActivationMethod, out engine))
            {
                Activate(engine);
            }
        }

        // Activate makes sure the activation runs on the WCF dispatcher thread
        // by passing it there as a lambda.
        // This same issue is present in SetFocusedObject above, but that is not
        // visible from outside and it is handled the "standard" way there.
        public void Activate(IActivationEngine caller)
        {
            _errorReportingService.LogDebug("Activate() called.");

            if (caller == null)
            {
                throw new ArgumentNullException("caller");
            }

            // Only the engine for the current activation method may activate. This check runs on
            // the calling thread, before the work is posted.
            if (CurrentActivationMethod != caller.Method)
            {
                _errorReportingService.LogDebugFormat("Activate() called from activation engine instance of type '{0}' with method '{1}'. CurrentActivationMethod is '{2}' making this call invalid.",
                                             caller.GetType().Name, caller.Method, CurrentActivationMethod);
                return;
            }

            // Posted, not invoked: Activate returns before the activation runs, and the focused
            // object is read on the dispatcher at that later time.
            _tecServerContext.WcfDispatcher.BeginInvoke(new Action(() =>
            {
                if (_focusedObject != null && !_focusedObject.Valid)
                {
                    _errorReportingService.LogDebugFormat("Trying to activate object with id {0} which is marked as invalid.", _focusedObject.Id);
                    return;
                }

                // Only InteractionRegion objects can be activated; any other focused object is
                // treated like null.
                InteractionRegion focusedRegion = _focusedObject as InteractionRegion;
                if (focusedRegion == null)
                {
                    // This is unexpected, but can occur due to a race condition.
                    _errorReportingService.LogDebug("Activate called when the focused region is null.");
                    return;
                }

                if (focusedRegion.HideFeedbackIndicator != true)
                {
                    _regionFeedbackWindow.ShowFeedback(focusedRegion, FeedbackState.Activation);
                }

                // Set before the client is contacted so that RegionFromPoint and SetFocusedObject
                // ignore calls while this runs; the finally resets it even when a call fails.
                _isActivating = true;
                try
                {
                    // The client receives Down, then, after a 200 ms pause with activation
                    // feedback visible, Up and Press. The sleep holds the WCF dispatcher for that
                    // time.
                    focusedRegion.Owner.Channel.ActivateObject(focusedRegion.Id, ActivationAction.Down);
                    Thread.Sleep(200);
                    _regionFeedbackWindow.HideActivation();
                    focusedRegion.Owner.Channel.ActivateObject(focusedRegion.Id, ActivationAction.Up);
                    focusedRegion.Owner.Channel.ActivateObject(focusedRegion.Id, ActivationAction.Press);
                }
                catch (Exception ex)
                {
                    _errorReportingService.LogWarnFormat(ex, "ActivateObject() failed on client {0}.", focusedRegion.Owner);
                }
                finally
                {
                    _isActivating = false;
                }
                // Focus is cleared after every attempt that reached the client, successful or not.
                // This runs after _isActivating is reset, so SetFocusedObject does not ignore it.
                ClearFocusedObject();
            }));
        }

        /// <summary>
        /// Stores the latest point, then broadcasts it to subscribed clients.
        /// </summary>
        public void Coordinate(TimestampedPoint item)
        {
            CurrentCoordinate = item.Point;
            FireSubscriptionEvent(EyeControlServiceEventId.Coordinate, item);
        }

        /// <summary>
        /// Triggers the specified subscription event in all registered clients
        /// </summary>
        /// <param name="eventId">
        /// The event Id.
        /// </param>
        /// <param name="args">
        /// The arguments to the event.
        /// </param>
        public void FireSubscriptionEvent(EyeControlServiceEventId eventId, params object[] args)
        {
            // If we are shutting down then clients will begin to lose references to the server.
            // This will cause client side exceptions when invoking events in some scenarios.
            // The only event that is important in this circumstance is the ServerStopped event.
            if (ServerIsShuttingDown && eventId != EyeControlServiceEventId.ServerStopped)
            {
                // While shutting down, only ServerStopped is still delivered.
                return;
            }

            // Several channels may share one service object, so services are de-duplicated and
            // each event fires once per service. ToList takes a snapshot before firing, and
            // services that are not a SubscriptionService are skipped.
            _clientApplicationCache.ClientByChannel.Values
                .Select(client => client.Service)
                .Distinct()
                .ToList()
                .ForEach(service =>
                    {
                        if (service is SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>)
                        {
                            ((SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>)service).FireEvent(eventId, args);
                        }
                    });
        }

        /// <summary>
        /// Get the IClientApplication for the process owning the window at the specified point.
        /// </summary>
        /// <param name="point">Point in desktop coordinate system.</param>
        /// <returns>The client application at the specified point.</returns>
        public IClientApplication ClientApplicationFromPoint(Point point)
        {
            // Delegates to the client cache.
            return _clientApplicationCache.ClientApplicationFromPoint(point);
        }

        /// <summary>
        /// Registers a client: it hooks the service's subscriber changes and the client's
        /// settings-changed event, makes sure settings exist for the client name, makes the first
        /// local client active, then caches it and raises ClientApplicationAdded.
        /// </summary>
        public void AddClient(IClientApplication app)
        {
            _errorReportingService.LogInfoFormat("AddClient() called on application '{0}'.", app);

            if (app.Service is SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>)
            {
                ((SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>)app.Service).SubscribersChanged += OnSubscribersChanged;
            }

            // Touch the user profile since there may not be one yet.
            _settingsProvider.TouchClientSettings(app.ClientName);

            app.EffectiveInteractionSettingsChanged += AppInteractionSettingsChanged;
            // Only a local client becomes active automatically, and only when none is active yet.
            // This happens before the cache add, so effective settings are refreshed before the
            // client appears in the cache.
            if (_activeApplication == null && !app.IsRemote)
            {
                ActiveApplication = app;
            }

            _clientApplicationCache.AddClient(app);

            if (ClientApplicationAdded != null)
            {
                ClientApplicationAdded(this, new ClientApplicationEventArgs(app));
            }
        }

        /// <summary>
        /// Unregistering comes first, so IsClientRegistered is already false for this client, and
        /// SetFocusedObject no longer keeps its objects, while the rest runs.
        /// </summary>
        public void RemoveClient(IClientApplication app)
        {
            _errorReportingService.LogInfoFormat("RemoveClient() called on application '{0}'.", app);

            _clientApplicationCache.RemoveClient(app);

            app.EffectiveInteractionSettingsChanged -= AppInteractionSettingsChanged;

            if (ReferenceEquals(app, ActiveApplication))
            {
                // The active application falls back to the in-process client.
                ActiveApplication = _clientApplicationCache.InprocClient;
            }

            // The client's cached objects are dropped so RegionFromPoint cannot return them.
            _clientInteractionObjectCache.RemoveObjectsForClient(app);

            if (ClientApplicationRemoved != null)
            {
                ClientApplicationRemoved(this, new ClientApplicationEventArgs(app));
            }

            // The server shuts itself down once no remote client remains, unless
            // KeepServerAliveAfterLastClient is set.
            if (!_serverSettings.KeepServerAliveAfterLastClient && !_clientApplicationCache.HasRemoteClients)
            {
                _errorReportingService.LogInfo("Last client has disconnected, shutting down server.");
                _tecServerContext.ShutDown();
            }
        }

        /// <summary>
        /// Suspending saves the current mode and switches to Suspended; resuming restores the saved
        /// mode. For example, from Paused, suspending saves Paused and sets Suspended, and resuming
        /// sets Paused again.
        /// </summary>
        public void SuspendInteraction(bool suspend)
        {
            if (suspend)
            {
                _savedInteractionMode = InteractionMode;
            }

            InteractionMode = suspend ? InteractionMode.Suspended : _savedInteractionMode;
        }

        /// <summary>
        /// Returns null rather than throwing for an unregistered method.
        /// </summary>
        public IInteractionEngine GetInteractionEngine(InteractionMethod interactionMethod)
        {
            IInteractionEngine engine;
            if (_interactionEngines.TryGetValue(interactionMethod, out engine))
            {
                return engine;
            }

            return null;
        }

        /// <summary>
        /// Registers one engine per method and throws NotSupportedException on a duplicate. Adding
        /// does not enable the engine; that happens when CurrentInteractionMethod selects it.
        /// </summary>
        public void AddInteractionEngine(IInteractionEngine engine)
        {
            _errorReportingService.LogInfo(string.Format("AddInteractionEngine() called with engine of type {0}.", engine.Method));
            if (_interactionEngines.ContainsKey(engine.Method))
            {
                throw new NotSupportedException("Interaction engine with method: " + engine.Method + " has already been added.");
            }

            _interactionEngines.Add(engine.Method, engine);
        }

        public void AddActivationEngine(IActivationEngine engine)
        {
            _errorReportingService.LogInfo(string.Format("AddActivationEngine() called with engine of type {0}.", engine.Method));
            if (_activationEngines.ContainsKey(engine.Method))
            {
                throw new NotSupportedException("Activation engine with method: " + engine.Method + " has already been added.");
            }

            _activationEngines.Add(engine.Method, engine);
            // Recomputing lets a newly added engine for the already selected method get enabled.
            UpdateActivationMethod();
        }

        /// <summary>
        /// Shows or closes the pause window on the main dispatcher, re-posting itself there when
        /// called from another thread. Repeating the same state does nothing, because the window is
        /// created only when absent and closed only when present.
        /// </summary>
        private void SetPauseIndicatorState(bool paused)
        {
            if (!_tecServerContext.MainDispatcher.CheckAccess())
            {
                _tecServerContext.MainDispatcher.BeginInvoke(
                    new Action<bool>(SetPauseIndicatorState),
                    new object[] { paused });
                return;
            }

            if (paused)
            {
                if (_pauseIndicator == null)
                {
                    _pauseIndicator = new PauseNotificationWindow(_settingsProvider);
                    _pauseIndicator.Show();
                }
            }
            else
            {
                if (_pauseIndicator != null)
                {
                    _pauseIndicator.Close();
                    _pauseIndicator = null;
                }
            }
        }

        /// <summary>
        /// Queries one client for the object at a point and stores the answer in the object cache,
        /// allowing one query in flight per client. For example, if a query starts at t = 0 s, a
        /// call at t = 5 s returns at once, and a call at t = 12 s logs, clears the entry and also
        /// returns. The call after that queries again.
        /// </summary>
        private void UpdateObjectCacheForPoint(Point point, IClientApplication app)
        {
            if (app == null)
            {
                return;
            }

            DateTime now = DateTime.UtcNow;

            DateTime cachedTime;
            try
            {
                _clientApplicationQueryPointRecursionLock.EnterReadLock();
                _clientApplicationQueryPointRecursion.TryGetValue(app, out cachedTime);
            }
            finally
            {
                _clientApplicationQueryPointRecursionLock.ExitReadLock();
            }

            // TryGetValue leaves default(DateTime) when the client has no entry, so a missing
            // entry and a cleared one are treated alike.
            if (cachedTime == default(DateTime))
            {
                SetApplicationQueryPointRecursionDictionaryValue(app, now);
            }
            else if (now - cachedTime < _updateObjectCacheTimeout)
            {
                return;
            }
            else
            {
                _errorReportingService.LogWarnFormat("Client '{0}' still in recursion dictionary after recursion timeout.", app.ClientName);
                SetApplicationQueryPointRecursionDictionaryValue(app, default(DateTime));
                return;
            }

            try
            {
                ClientObjectData data = app.Channel.QueryPoint(point);
                _clientInteractionObjectCache.UpdateObject(data, app, point);
            }
            catch (TimeoutException inner)
            {
                _errorReportingService.LogWarnFormat(inner, "Timeout updating cache for client '{0}'", app);
                // A timeout drops the client's cached objects so stale results are not returned;
                // other failures keep the cache.
                _clientInteractionObjectCache.RemoveObjectsForClient(app);
            }
            catch (CommunicationException inner)
            {
                _errorReportingService.LogInfoFormat(inner, "Failed to communicate with client '{0}'.", app);
            }
            catch (Exception ex)
            {
                _errorReportingService.LogWarnLogarithmic("QueryPoint() failed on client '" + app + "'.", ex);
            }
            finally
            {
                // The in-flight marker is always cleared, even after a failure, so the next point
                // can query this client.
                SetApplicationQueryPointRecursionDictionaryValue(app, default(DateTime));
            }
        }

        /// <summary>
        /// Inserts or overwrites under the write lock. Clearing stores default(DateTime) rather
        /// than removing the key.
        /// </summary>
        private void SetApplicationQueryPointRecursionDictionaryValue(IClientApplication app, DateTime time)
        {
            if (app == null)
            {
                return;
            }

            try
            {
                _clientApplicationQueryPointRecursionLock.EnterWriteLock();
                if (_clientApplicationQueryPointRecursion.ContainsKey(app))
                {
                    _clientApplicationQueryPointRecursion[app] = time;
                }
                else
                {
                    _clientApplicationQueryPointRecursion.Add(app, time);
                }
            }
            finally
            {
                _clientApplicationQueryPointRecursionLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Effective settings come from the active application or, when there is none, from the
        /// defaults overridden by the current profile's interaction settings. On a change, the
        /// activation method and the switch, feedback and blink settings are updated before
        /// listeners receive a clone.
        /// </summary>
        private void RefreshEffectiveInteractionSettings()
        {
            InteractionSettings settings;
            if (_activeApplication != null)
            {
                settings = _activeApplication.EffectiveInteractionSettings;
            }
            else
            {
                settings = InteractionSettings.Default;
                settings.OverrideBy(_userProfileManager.GetCurrentUserProfile().GetSettings().InteractionSettings);
            }

            // Nothing is pushed when the new settings equal the stored ones.
            if (!settings.Equals(_effectiveInteractionSettings))
            {
                _effectiveInteractionSettings = settings;

                UpdateActivationMethod();
                UpdateSwitchSettings();
                UpdateFeedbackSettings();
                UpdateBlinkSetting();

                OnEffectiveInteractionSettingsChanged(new InteractionSettingsEventArgs((InteractionSettings)_effectiveInteractionSettings.Clone()));
            }
        }

        /// <summary>
        /// Picks the activation method by precedence: first the effective settings, then the
        /// focused object's own method if it has one, then a forced Switch when mouse emulation is
        /// current and the server requires it. For example, if the settings name one method and the
        /// focused object names Switch, Switch wins; if the object's method is null, the settings'
        /// method stays.
        /// </summary>
        private void UpdateActivationMethod()
        {
            // .Value throws if the effective settings carry no activation method.
            ActivationMethod method = _effectiveInteractionSettings.ActivationMethod.Value;

            // If the focused object specifies an activation method, use that one.
            if (_focusedObject != null)
            {
                method = _focusedObject.ActivationMethod ?? method;
            }

            // If the current interaction method _requires_ an activation method, force it
            if (_currentInteractionMethod == InteractionMethod.MouseEmulation
                && _serverSettings.MouseEngineAlwaysUsesSwitch)
            {
                method = ActivationMethod.Switch;
            }

            // The engines are left alone only when the method is already current and its engine
            // exists and is enabled. Otherwise they are re-toggled, which also enables an engine
            // registered late.
            if (CurrentActivationMethod == method && _activationEngines.ContainsKey(method) && _activationEngines[method].Enabled)
            {
                return;
            }

            _errorReportingService.LogDebugFormat("Changing activation method to {0}.", method);

            IActivationEngine engine;
            // The previous engine is disabled before the switch.
            if (_activationEngines.TryGetValue(CurrentActivationMethod, out engine))
            {
                engine.Enabled = false;
            }

            // The property setter raises CurrentActivationMethodChanged only when the value
            // differs.
            CurrentActivationMethod = method;

            if (_activationEngines.TryGetValue(method, out engine))
            {
                engine.Enabled = true;
            }
            else
            {
                // The method stays selected even without an engine, and TriggerActivation then
                // does nothing.
                _errorReportingService.LogInfoFormat("No activation engine for method {0} exists. Can not set CurrentActivationMethod.", method);
            }
        }

        private void UpdateSwitchSettings()
        {
            // The engine under Switch is cast to SwitchActivationEngine; an engine of another type
            // there would throw on the cast.
            if (_activationEngines.ContainsKey(ActivationMethod.Switch))
            {
                ((SwitchActivationEngine)_activationEngines[ActivationMethod.Switch]).UpdateSwitchSettings(_effectiveInteractionSettings.SwitchSettings);
            }
        }

        private void UpdateFeedbackSettings()
        {
            // Runs on the main dispatcher because the feedback window is updated there; it runs
            // inline when already on that thread.
            Action updateFeedbackSettingsImpl = () =>
                _regionFeedbackWindow.FeedbackSettings = _effectiveInteractionSettings.FeedbackSettings;

            if (!_tecServerContext.MainDispatcher.CheckAccess())
            {
                _tecServerContext.MainDispatcher.BeginInvoke(updateFeedbackSettingsImpl);
            }
            else
            {
                updateFeedbackSettingsImpl();
            }
        }

        private void UpdateBlinkSetting()
        {
            // Skipped when no eye-tracking engine is registered.
            var engine = EyeTrackingEngine;
            if (engine != null)
            {
                engine.UpdateBlinkSettings(_effectiveInteractionSettings.BlinkSettings);
            }
        }

        /// <summary>
        /// Keeps the current user's Run registry key in step with the profile's AutoStart. The
        /// entry is written only if missing and deleted only if present, so an existing entry's
        /// value is not rewritten.
        /// </summary>
        private void UpdateAutoStartSettings()
        {
            WindowsControlSettings settings = _userProfileManager.GetCurrentUserProfile().GetSettings().WindowsControlSettings;
            try
            {
                using (RegistryHelper helper = RegistryHelper.OpenSubkeyOfCurrentUser(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                {
                    if (settings.AutoStart && helper.GetValue("TobiiWindowsControl") == null)
                    {
                        helper.SetValue("TobiiWindowsControl", Path.Combine(PathsAndConstants.TecSuiteProgramFilesFolder, PathsAndConstants.TecOptionsExecutable) + " -AutoStartWindowsControl");
                    }
                    else if (!settings.AutoStart && helper.GetValue("TobiiWindowsControl") != null)
                    {
                        helper.DeleteValue("TobiiWindowsControl");
                    }
                }
            }
            catch (RegistryException inner)
            {
                // Only RegistryException is caught; it is logged, and the profile refresh
                // continues.
                _errorReportingService.LogWarn("Could not update the registry.", inner);
            }
        }

        private void UpdateSystemSettings()
        {
            // The delegate is copied to a local so that an unsubscribe between the check and the
            // call cannot null it.
            var updateSystemSettingsEvent = UpdateSystemSettingsInvoked;
            if (updateSystemSettingsEvent != null)
            {
                updateSystemSettingsEvent(this, EventArgs.Empty);
            }
        }

        private void RefreshServerSettings()
        {
            _serverSettings = _settingsProvider.GetServerSettings();
        }

        /// <summary>
        /// Runs in the constructor and on every profile switch or change.
        /// </summary>
        private void RefreshUserProfile()
        {
            RefreshEffectiveInteractionSettings();
            UpdateAutoStartSettings();
            UpdateSystemSettings();
        }

        private void ReportPauseStatistics(InteractionMode value)
        {
            // Leaving Suspended records nothing, and only the Active and Paused targets are
            // recorded.
            if (_interactionMode == InteractionMode.Suspended)
            {
                // Suspension due to system pause
                return;
            }

            if (value == InteractionMode.Active)
            {
                AnalyticsManager.Instance.Record(AnalyticsEvent.Resumed, null);
            }
            else if (value == InteractionMode.Paused)
            {
                AnalyticsManager.Instance.Record(AnalyticsEvent.Paused, null);
            }
        }

        // *** HANDLERS ***

        private void TecServerContextCurrentCultureChanged(object sender, EventArgs e)
        {
            CultureInfo cultureInfo = _tecServerContext.CurrentCulture;
            // Clients receive the culture's name string rather than the CultureInfo object.
            FireSubscriptionEvent(EyeControlServiceEventId.CurrentCultureChanged, cultureInfo.Name);
        }

        private void SettingsProviderServerSettingsChanged(object sender, ServerSettingsChangedEventArgs e)
        {
            // Refreshed before broadcasting, so this manager already uses the new values when
            // clients hear of them.
            RefreshServerSettings();
            FireSubscriptionEvent(EyeControlServiceEventId.ServerSettingsChanged, e.Settings);
        }

        private void SettingsProviderClientsChanged(object sender, EventArgs e)
        {
            FireSubscriptionEvent(EyeControlServiceEventId.ClientsChanged);
        }

        private void SettingsProviderClientSettingsChanged(object sender, ClientSettingsChangedEventArgs e)
        {
            FireSubscriptionEvent(EyeControlServiceEventId.ClientSettingsChanged, e.ClientName, e.Settings);
        }

        private void UserProfileManagerUserProfileChanged(object sender, UserProfileChangedEventArgs e)
        {
            // Effective settings, autostart and system settings are recomputed before clients are
            // told.
            RefreshUserProfile();
            FireSubscriptionEvent(EyeControlServiceEventId.UserProfileChanged, e.UserProfileName, e.ChangeType);
        }

        private void UserProfileManagerUserProfileSwitched(object sender, UserProfileSwitchedEventArgs e)
        {
            RefreshUserProfile();
            FireSubscriptionEvent(EyeControlServiceEventId.UserProfileSwitched, e.CurrentUserProfileName);
        }

        private void UserProfileManagerClientInteractionSettingsChanged(object sender, ClientInteractionSettingsChangedEventArgs e)
        {
            _errorReportingService.LogDebugFormat("ClientInteractionSettings for user '{0}' and client '{1}' changed.", e.UserProfileName, e.ClientName);

            // Only the active client's settings feed the effective settings; changes for other
            // clients are just relayed.
            if (ActiveApplication != null
                && ActiveApplication.ClientName == e.ClientName)
            {
                RefreshEffectiveInteractionSettings();
            }

            FireSubscriptionEvent(EyeControlServiceEventId.ClientEyeTrackerSettingsChanged, e.UserProfileName, e.ClientName);
        }

        private void UserProfileManagerClientPropertyStoreChanged(object sender, ClientPropertyStoreChangedEventArgs e)
        {
            _errorReportingService.LogDebugFormat("ClientPropertyStore for user '{0}' and client '{1}' changed.", e.UserProfileName, e.ClientName);

            FireSubscriptionEvent(EyeControlServiceEventId.ClientPropertyStoreChanged, e.UserProfileName, e.ClientName);
        }

        private void AppInteractionSettingsChanged(object sender, EventArgs e)
        {
            // Only the active application's settings matter; events from other clients are
            // ignored.
            if (!ReferenceEquals(sender, ActiveApplication))
            {
                return;
            }

            // The refresh applies the settings only if they actually changed.
            RefreshEffectiveInteractionSettings();
        }

        private void OnEffectiveInteractionSettingsChanged(InteractionSettingsEventArgs e)
        {
            if (EffectiveInteractionSettingsChanged != null)
            {
                EffectiveInteractionSettingsChanged(this, e);
            }
        }

        private void OnFocusedObjectChanged()
        {
            if (FocusedObjectChanged != null)
            {
                FocusedObjectChanged(this, EventArgs.Empty);
            }
        }

        private void OnInteractionModeChanged()
        {
            if (InteractionModeChanged != null)
            {
                InteractionModeChanged(this, EventArgs.Empty);
            }
        }

        private void OnCurrentInteractionMethodChanged()
        {
            if (CurrentInteractionMethodChanged != null)
            {
                CurrentInteractionMethodChanged(this, EventArgs.Empty);
            }
        }

        private void OnCurrentActivationMethodChanged()
        {
            if (CurrentActivationMethodChanged != null)
            {
                AnalyticsManager.Instance.AddOrUpdateTrait("interaction_type", _currentActivationMethod.ToString());
                CurrentActivationMethodChanged(this, EventArgs.Empty);
            }
        }

        private void OnSubscribersChanged(object sender, SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>.SubscriptionsChangedEventArgs eventArgs)
        {
            // Forwards with the original sender, the client's service, rather than this manager.
            EventHandler<SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>.SubscriptionsChangedEventArgs> handler = SubscribersChanged;

            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        // *** DISPOSE ***

        [SuppressMessage("Microsoft.ManagedDebugging", "CA2202", Justification = "This has been fixed and the fix has not yet reached the analysis tool.")]
        protected virtual void Dispose(bool disposing)
        {
            // Teardown runs at most once. _disposed is set first under the write lock; then
            // handlers are unhooked, the provider and profile manager are released, all engines
            // are disposed and cleared, and the feedback window is disposed. Exceptions are
            // logged, and the lock is always released.
            _errorReportingService.LogInfo("Dispose() called on ServerInteractionManager.");

            try
            {
                _disposeLock.EnterWriteLock();

                // Dispose(false) does nothing beyond logging.
                if (disposing && !_disposed)
                {
                    _disposed = true;

                    if (_tecServerContext != null)
                    {
                        _tecServerContext.CurrentCultureChanged -= TecServerContextCurrentCultureChanged;
                    }

                    if (_settingsProvider != null)
                    {
                        _settingsProvider.ServerSettingsChanged -= SettingsProviderServerSettingsChanged;
                        _settingsProvider.ClientsChanged -= SettingsProviderClientsChanged;
                        _settingsProvider.ClientSettingsChanged -= SettingsProviderClientSettingsChanged;
                        _settingsProvider = null;
                    }

                    if (_userProfileManager != null)
                    {
                        _userProfileManager.UserProfileSwitched -= UserProfileManagerUserProfileSwitched;
                        _userProfileManager.UserProfileChanged -= UserProfileManagerUserProfileChanged;
                        _userProfileManager.ClientInteractionSettingsChanged -= UserProfileManagerClientInteractionSettingsChanged;
                        _userProfileManager.ClientPropertyStoreChanged -= UserProfileManagerClientPropertyStoreChanged;
                        _userProfileManager = null;
                    }

                    foreach (var engine in _interactionEngines.Values)
                    {
                        engine.Dispose();
                    }
                    _interactionEngines.Clear();

                    foreach (var engine in _activationEngines.Values)
                    {
                        engine.Dispose();
                    }
                    _activationEngines.Clear();
                    
                    if (_regionFeedbackWindow != null)
                    {
                        _regionFeedbackWindow.Dispose();
                        _regionFeedbackWindow = null;
                    }
                }
            }
            catch (Exception ex)
            {
                _errorReportingService.LogError("Exception was thrown when disposing ServerInteractionManager", ex);
            }
            finally
            {
                _disposeLock.ExitWriteLock();
            }
        }

        public void Dispose()
        {
            // Suppressing finalization is harmless here, since no finalizer is declared in this
            // class.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
