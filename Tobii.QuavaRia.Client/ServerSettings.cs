namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Settings of the server itself.
    /// </summary>
    public class ServerSettings
    {
        public bool GatherStatisticsEnabled { get; set; }
    }
}
