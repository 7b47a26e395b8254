namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// This client's registration settings.
    /// </summary>
    public interface ICurrentClientSettings
    {
        ClientSettings GetSettings();
        void UpdateSettings(ClientSettings settings);
    }
}
