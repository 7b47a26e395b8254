using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// A user profile was added, removed or modified on the server.
    /// </summary>
    public class UserProfileChangedEventArgs : EventArgs
    {
        public UserProfileChangedEventArgs(string userProfileName, UserProfileChangeType changeType)
        {
            UserProfileName = userProfileName;
            ChangeType = changeType;
        }

        public string UserProfileName { get; private set; }
        public UserProfileChangeType ChangeType { get; private set; }
    }
}
