using System;
using System.Collections.Generic;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The user profile the server uses now.
    /// </summary>
    public interface ICurrentUserSettings
    {
        event EventHandler<UserProfileSwitchedEventArgs> UserProfileSwitched;
        event EventHandler<UserProfileChangedEventArgs> UserProfileChanged;

        string Name { get; }

        UserProfile GetProfile();
        void UpdateProfile(UserProfile profile);
        void SwitchTo(string userProfileName);
        InteractionSettings GetClientInteractionSettings(string clientName);
        void UpdateClientInteractionSettings(string clientName, InteractionSettings settings);

        /// <summary>
        /// This client's own named values stored with the current profile.
        /// </summary>
        IDictionary<string, string> GetClientPropertyStore();

        void UpdateClientPropertyStore(IDictionary<string, string> properties);
    }
}
