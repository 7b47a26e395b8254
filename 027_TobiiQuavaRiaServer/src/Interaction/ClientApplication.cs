/*
 * Tracks one connected client of the eye control service: its process id, name, callback channel
 * and trust flag, plus the settings that apply to it. Client settings come from a settings
 * provider, while interaction settings come from the current user profile, both globally and for
 * this client by name. The constructor subscribes to change events from both sources, and each
 * refresh compares the effective interaction settings before and after so that listeners are told
 * only about real changes. Dispose detaches those handlers and drops the references.
 */
namespace Tobii.QuavaRia.Server.Interaction
{
    using System;
    using System.ServiceModel;
    using Tobii.QuavaRia.Common.Data;
    using Tobii.QuavaRia.Common.ServiceContracts;
    using Tobii.QuavaRia.Common.Settings;

    /// <summary>
    /// Represents a client which use Eye Control Service. This object contains client
    /// properties that are not accessible through <see cref="IEyeControlServiceCallback"/>.
    /// </summary>
    public class ClientApplication : IClientApplication, IDisposable
    {
        private readonly int _processId;
        private readonly string _clientName;
        private IEyeControlServiceCallback _clientChannel;
        private IEyeControlService _service;

        private IProvideSettings _settingsProvider;
        private IManageUserProfileCollection _userProfileManager;

        private ClientSettings _clientSettings;
        private InteractionSettings _clientInteractionSettings;
        private InteractionSettings _userProfileInteractionSettings;

        /// <summary>
        /// Every reference argument except the service-only ones is checked for null, but processId
        /// is taken as given. The client refresh runs before the user profile manager is stored
        /// because it only needs the settings provider. The interaction refresh must come after,
        /// since it calls the profile manager.
        /// </summary>
        public ClientApplication(int processId, string clientName, IEyeControlServiceCallback clientChannel, IEyeControlService service, bool isTrusted, IProvideSettings settingsProvider, IManageUserProfileCollection userProfileManager)
        {
            if (clientName == null)
            {
                throw new ArgumentNullException("clientName");
            }

            if (clientChannel == null)
            {
                throw new ArgumentNullException("clientChannel");
            }

            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            if (settingsProvider == null)
            {
                throw new ArgumentNullException("settingsProvider");
            }

            if (userProfileManager == null)
            {
                throw new ArgumentNullException("userProfileManager");
            }

            _processId = processId;
            _clientName = clientName;
            _clientChannel = clientChannel;
            _service = service;
            IsTrusted = isTrusted;

            _settingsProvider = settingsProvider;
            _settingsProvider.ClientSettingsChanged += SettingsProviderClientSettingsChanged;
            RefreshClientSettings();

            _userProfileManager = userProfileManager;
            _userProfileManager.UserProfileSwitched += UserProfileManagerUserProfileSwitched;
            _userProfileManager.UserProfileChanged += UserProfileManagerUserProfileChanged;
            _userProfileManager.ClientInteractionSettingsChanged += UserProfileManagerClientInteractionSettingsChanged;
            RefreshInteractionSettings();
        }

        /// <summary>
        /// Handlers are detached only when called from Dispose(); the field and event clearing runs
        /// either way. Members that use the provider or profile manager must not be called after
        /// this.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_settingsProvider != null)
                {
                    _settingsProvider.ClientSettingsChanged -= SettingsProviderClientSettingsChanged;
                }

                if (_userProfileManager != null)
                {
                    _userProfileManager.UserProfileSwitched -= UserProfileManagerUserProfileSwitched;
                    _userProfileManager.UserProfileChanged -= UserProfileManagerUserProfileChanged;
                    _userProfileManager.ClientInteractionSettingsChanged -= UserProfileManagerClientInteractionSettingsChanged;
                }
            }

            _clientChannel = null;
            _service = null;
            _settingsProvider = null;
            _userProfileManager = null;
            _clientSettings = null;
            _clientInteractionSettings = null;
            // Dropping all subscribers means nothing further is notified even if a detached source
            // still raises an event.
            EffectiveInteractionSettingsChanged = null;
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that this object needs no finalization once it is disposed.
            GC.SuppressFinalize(this);
        }

        public int ProcessId
        {
            get
            {
                return _processId;
            }
        }

        public string ClientName
        {
            get
            {
                return _clientName;
            }
        }

        public IEyeControlServiceCallback Channel
        {
            get
            {
                return _clientChannel;
            }
        }

        public IEyeControlService Service
        {
            get
            {
                return _service;
            }
        }

        public bool IsRemote
        {
            get
            {
                // A service channel proxy implements ICommunicationObject, while an in-process
                // callback object need not. After Dispose the channel is null, so this reads
                // false.
                return _clientChannel is ICommunicationObject;
            }
        }

        public bool IsTrusted
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating that this client uses off-window processing (eye-events sent)
        /// even when the client window has no input focus.
        /// </summary>
        public bool OffWindowProcessing
        {
            get;
            set;
        }

        /// <summary>
        /// The setter does not store the value. It hands it to the provider, and the field changes
        /// only when the provider raises ClientSettingsChanged and RefreshClientSettings reads the
        /// settings back.
        /// </summary>
        public ClientSettings ClientSettings
        {
            get
            {
                return _clientSettings;
            }
            set
            {
                _settingsProvider.Update(ClientName, value);
            }
        }

        public InteractionSettings ClientInteractionSettings
        {
            get
            {
                return _clientInteractionSettings;
            }
        }

        public InteractionSettings EffectiveInteractionSettings
        {
            get
            {
                // Layers are applied in order: defaults, then the current user profile's settings,
                // then this client's own settings. The client layer is used only when no client
                // settings are known or the client is publicly visible.
                InteractionSettings settings = InteractionSettings.Default;
                settings.OverrideBy(_userProfileInteractionSettings);
                if (ClientSettings == null || ClientSettings.PubliclyVisible)
                {
                    settings.OverrideBy(_clientInteractionSettings);
                }

                return settings;
            }
        }

        public event EventHandler<InteractionSettingsEventArgs> EffectiveInteractionSettingsChanged;

        public override string ToString()
        {
            // For example, a client named Viewer with process id 1234 gives "Viewer (PID: 1234)".
            // A null or empty name gives "Unnamed client (PID: 1234)".
            return string.Format("{0} (PID: {1})", string.IsNullOrEmpty(_clientName) ? "Unnamed client" : _clientName, _processId);
        }

        public override bool Equals(object obj)
        {
            ClientApplication client = obj as ClientApplication;
            // Identity is the process id alone, so two instances with different names but the same
            // PID are equal. GetHashCode returns that same id to stay consistent.
            return client != null && _processId == client._processId;
        }

        public override int GetHashCode()
        {
            return _processId;
        }

        private void SettingsProviderClientSettingsChanged(object sender, ClientSettingsChangedEventArgs e)
        {
            RefreshClientSettings();
        }

        /// <summary>
        /// A null result or an equal value is ignored, so an existing value is never cleared. The
        /// effective settings are captured before the assignment because PubliclyVisible decides
        /// whether the client layer counts, so new client settings alone can change them.
        /// </summary>
        private void RefreshClientSettings()
        {
            ClientSettings clientSettings = _settingsProvider.GetClientSettings(_clientName);
            if (clientSettings != null && !clientSettings.Equals(_clientSettings))
            {
                InteractionSettings effectiveSettings = EffectiveInteractionSettings;
                _clientSettings = clientSettings;
                if (!EffectiveInteractionSettings.Equals(effectiveSettings))
                {
                    OnEffectiveInteractionSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Only updates to a profile matter here. Other change types are ignored, and switching
        /// profiles is handled by its own event.
        /// </summary>
        private void UserProfileManagerUserProfileChanged(object sender, UserProfileChangedEventArgs e)
        {
            if (e.ChangeType == UserProfileChangeType.Updated)
            {
                RefreshInteractionSettings();
            }
        }

        private void UserProfileManagerClientInteractionSettingsChanged(object sender, ClientInteractionSettingsChangedEventArgs e)
        {
            // The manager reports changes for every client, so only those matching this client's
            // name, by exact string equality, trigger a refresh.
            if (ClientName == e.ClientName)
            {
                RefreshInteractionSettings();
            }
        }

        private void UserProfileManagerUserProfileSwitched(object sender, UserProfileSwitchedEventArgs e)
        {
            RefreshInteractionSettings();
        }

        /// <summary>
        /// Captures the current effective settings, reloads both profile layers, and raises the
        /// event only if the result differs. With no current profile, nothing changes and no event
        /// fires. The profile-wide layer is always replaced. The client layer is replaced only when
        /// the profile returns a non-null, different value, so a null keeps the previous one.
        /// </summary>
        private void RefreshInteractionSettings()
        {
            InteractionSettings effectiveSettings = EffectiveInteractionSettings;

            IManageUserProfile currentProfile = _userProfileManager.GetCurrentUserProfile();
            if (currentProfile != null)
            {
                _userProfileInteractionSettings = currentProfile.GetSettings().InteractionSettings;
                InteractionSettings clientInteractionSettings = currentProfile.GetClientInteractionSettings(_clientName);
                if (clientInteractionSettings != null && !clientInteractionSettings.Equals(_clientInteractionSettings))
                {
                    _clientInteractionSettings = clientInteractionSettings;
                }

                if (!EffectiveInteractionSettings.Equals(effectiveSettings))
                {
                    OnEffectiveInteractionSettingsChanged();
                }
            }
        }

        private void OnEffectiveInteractionSettingsChanged ()
        {
            // Copying the delegate to a local before the null check means a handler removed on
            // another thread between the check and the call cannot cause a null invocation. The
            // event arguments carry freshly computed effective settings.
            EventHandler<InteractionSettingsEventArgs> effectiveInteractionSettingsChanged = EffectiveInteractionSettingsChanged;
            if (effectiveInteractionSettingsChanged != null)
            {
                effectiveInteractionSettingsChanged(this, new InteractionSettingsEventArgs(this.EffectiveInteractionSettings));
            }
        }
    }
}
