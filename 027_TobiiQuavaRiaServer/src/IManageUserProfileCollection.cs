namespace Tobii.QuavaRia.Server
{
    using System;
    using System.Collections.Generic;

    using Tobii.QuavaRia.Common.Data;
    using Tobii.QuavaRia.Common.Settings;

    /// <summary>
    /// Interface for managing a collection of user profiles on the server side.
    /// </summary>
    public interface IManageUserProfileCollection : IDisposable
    {
        /// <summary>
        /// Gets the collection of user profile names.
        /// </summary>
        IList<string> UserProfileNames { get; }

        /// <summary>
        /// Occurs when user profiles has changed.
        /// </summary>
        event EventHandler<UserProfileChangedEventArgs> UserProfileChanged;

        /// <summary>
        /// Gets or sets the name of the current user profile.
        /// </summary>
        string CurrentUserProfileName { get; set; }

        /// <summary>
        /// Occurs when the active profile has been switched, either because the user profile has been changed or as a result of changing the current user profile on a client.
        /// </summary>
        event EventHandler<UserProfileSwitchedEventArgs> UserProfileSwitched;

        /// <summary>
        /// Gets the specified user profile.
        /// </summary>
        /// <param name="userProfileName">Name of the user profile.</param>
        /// <returns>The user profile.</returns>
        IManageUserProfile GetUserProfile(string userProfileName);

        /// <summary>
        /// Adds a user profile.
        /// </summary>
        /// <param name="userProfileName">Name of the user profile to add.</param>
        /// <param name="basedOn">Name of the user profile to base the new profile on. May be null to base the new profile on default settings.</param>
        /// <returns>The added user profile, if it was not already added, otherwise null.</returns>
        IManageUserProfile AddUserProfile(string userProfileName, string basedOn);

        /// <summary>
        /// Removes the specified user profile.
        /// </summary>
        /// <remarks>
        /// Does nothing if the profile is not found.
        /// 
        /// The profile will not be removed if it is the current or default user profile.
        /// </remarks>
        /// <param name="userProfileName">Name of the user profile.</param>
        void RemoveUserProfile(string userProfileName);

        /// <summary>
        /// Modifies settings in the given user profile. 
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="modifySettingsFunc">Function performing the modifications. The current user profile is passed as input and the modified settings are to be returned from the function.</param>
        void UpdateUserProfileSettings(string userName, Func<UserProfile, UserProfile> modifySettingsFunc);

        /// <summary>
        /// Modifies client interaction settings in the given user profile.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="clientName">the name of the client.</param>
        /// <param name="modifySettingsFunc">Function performing the modifications. The current interaction settings exclusive to the user profile is passed as input and the modified settings are to be returned from the function.</param>
        void UpdateUserProfileClientInteractionSettings(string userName, string clientName, Func<InteractionSettings, InteractionSettings> modifySettingsFunc);

        /// <summary>
        /// Modifies client property store in the given user profile.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="clientName">the name of the client.</param>
        /// <param name="modifyPropertiesFunc">Function performing the modifications. The current property store is passed as input and the modified store is to be returned from the function.</param>
        void UpdateUserProfileClientPropertyStore(string userName, string clientName, Func<ClientPropertyCollection, ClientPropertyCollection> modifyPropertiesFunc);

        /// <summary>
        /// Gets the current user profile.
        /// </summary>
        /// <returns>The current user profile</returns>
        IManageUserProfile GetCurrentUserProfile();

        /// <summary>
        /// Occurs when a user profile has been created.
        /// </summary>
        event EventHandler<NewUserProfileCreatedEventArgs> NewUserProfileCreated;

        /// <summary>
        /// Occurs when the exclusive interaction settings for a client in the current user profile has changed.
        /// </summary>
        event EventHandler<ClientInteractionSettingsChangedEventArgs> ClientInteractionSettingsChanged;

        /// <summary>
        /// Occurs when the exclusive property store for a client in the current user profile has changed.
        /// </summary>
        event EventHandler<ClientPropertyStoreChangedEventArgs> ClientPropertyStoreChanged;

        /// <summary>
        /// Saves the settings to disk.
        /// </summary>
        void SaveSettings();
    }
}
