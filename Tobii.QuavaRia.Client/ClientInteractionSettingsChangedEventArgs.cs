using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// A client's own interaction settings changed for a user profile.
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
