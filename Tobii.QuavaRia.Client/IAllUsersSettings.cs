using System;
using System.Collections.Generic;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Every user profile on the server.
    /// </summary>
    public interface IAllUsersSettings
    {
        event EventHandler<UserProfileChangedEventArgs> ProfileAdded;
        event EventHandler<UserProfileChangedEventArgs> ProfileRemoved;
        event EventHandler<UserProfileChangedEventArgs> ProfileModified;
        event EventHandler<ClientInteractionSettingsChangedEventArgs> ClientInteractionSettingsChanged;

        IList<string> RegisteredProfiles { get; }

        /// <summary>
        /// Adds a profile as a copy of basedOnProfile (null: of the defaults).
        /// </summary>
        void AddProfile(string name, string basedOnProfile);

        void RemoveProfile(string name);
        UserProfile GetProfile(string name);
        void UpdateProfile(string name, UserProfile profile);
        InteractionSettings GetClientInteractionSettings(string userProfileName, string clientName);
        void UpdateClientInteractionSettings(string userProfileName, string clientName, InteractionSettings settings);
    }
}
