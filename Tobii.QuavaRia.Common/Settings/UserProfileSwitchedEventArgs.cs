using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Tells which user profile is now the current one.
    /// </summary>
    public class UserProfileSwitchedEventArgs : EventArgs
    {
        public UserProfileSwitchedEventArgs(string currentUserProfileName)
        {
            CurrentUserProfileName = currentUserProfileName;
        }

        public string CurrentUserProfileName { get; private set; }
    }
}
