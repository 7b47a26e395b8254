using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Tells which user profile changed and how.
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
