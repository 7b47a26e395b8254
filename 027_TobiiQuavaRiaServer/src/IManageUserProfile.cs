namespace Tobii.QuavaRia.Server
{
    using Tobii.QuavaRia.Common.Settings;

    /// <summary>
    /// Server side interface for user profile management.
    /// </summary>
    public interface IManageUserProfile
    {
        /// <summary>
        /// Gets the user profile name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <returns>
        /// The settings.
        /// </returns>
        UserProfile GetSettings();

        /// <summary>
        /// Gets the client interaction settings exclusive to this user profile. Will return default settings if the 
        /// profile has no exclusive settings for the given client.
        /// </summary>
        /// <param name="clientName">Name of the client.</param>
        /// <returns>
        /// The exclusive client interaction settings for the profile. 
        /// </returns>
        InteractionSettings GetClientInteractionSettings(string clientName);

        /// <summary>
        /// Gets the property store for the client. Will return a default property store if 
        /// no property store exits for the client.
        /// </summary>
        /// <param name="clientName">Name of the client.</param>
        /// <returns>The property store for the client.</returns>
        ClientPropertyCollection GetClientPropertyStore(string clientName);
    }
}
