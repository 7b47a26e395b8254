namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// A client's registration settings on the server.
    /// </summary>
    public class ClientSettings
    {
        public bool SupportsWindowsControl { get; set; }
        public bool PubliclyVisible { get; set; }
    }
}
