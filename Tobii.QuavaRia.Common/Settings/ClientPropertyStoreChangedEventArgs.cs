using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Tells whose client property store changed in which user profile.
    /// </summary>
    public class ClientPropertyStoreChangedEventArgs : EventArgs
    {
        public ClientPropertyStoreChangedEventArgs(string userProfileName, string clientName)
        {
            UserProfileName = userProfileName;
            ClientName = clientName;
        }

        public string UserProfileName { get; private set; }

        public string ClientName { get; private set; }
    }
}
