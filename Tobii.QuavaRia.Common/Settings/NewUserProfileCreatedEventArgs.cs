using System;
using Tobii.QuavaRia.Server;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Carries a new user profile and the name of the profile it was based on (null if none).
    /// </summary>
    public class NewUserProfileCreatedEventArgs : EventArgs
    {
        public NewUserProfileCreatedEventArgs(UserProfileDataContainer userProfile, string basedOnUserProfileName)
        {
            UserProfile = userProfile;
            BasedOnUserProfileName = basedOnUserProfileName;
        }

        public UserProfileDataContainer UserProfile { get; private set; }

        public string BasedOnUserProfileName { get; private set; }
    }
}
