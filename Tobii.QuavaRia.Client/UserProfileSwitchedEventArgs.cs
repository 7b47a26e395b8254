using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server switched to another user profile.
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
