using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Tells whose client interaction settings changed in which user profile.
    /// </summary>
    public class ClientInteractionSettingsChangedEventArgs : EventArgs
    {
        public ClientInteractionSettingsChangedEventArgs(string userProfileName, string clientName)
        {
            UserProfileName = userProfileName;
            ClientName = clientName;
        }

        public string UserProfileName { get; private set; }

        public string ClientName { get; private set; }
    }
}
